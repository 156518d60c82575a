// The host's part: builds what the game's Unity scene and prefab assets would hold (no scene or prefab file is
// written). Every GameObject and project component, the prefabs that the factories and Instantiate calls use, the
// scene data the code reads, and the persistent listeners, with event keys read from the loaded settings asset.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Template.Bullying;
using Template.Helpers;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Template.Host
{
    /// <summary>
    /// All state here is static, so one Build runs at a time. Each call starts a fresh root list
    /// and overwrites settings and events.
    /// </summary>
    public static class Scene
    {
        /// <summary>The settings asset the scene was built with (the one the SceneContext installs).</summary>
        public static GameSettingsInstaller settings;

        /// <summary>
        /// Set while the managers are built. Every Send and click-sfx listener below reads it, so
        /// the managers must be built before any panel.
        /// </summary>
        static GameEvents events;
        /// <summary>
        /// Filled by Root and activated only at the end of Build, after injection.
        /// </summary>
        static List<GameObject> roots;

        #region Helpers

        /// <summary>
        /// A top-level object, created inactive so that no component on it or below it wakes before
        /// the SceneContext has injected it.
        /// </summary>
        static GameObject Root(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            roots.Add(go);
            return go;
        }

        static GameObject Child(Component parent, string name, bool active = true)
        {
            GameObject go = new GameObject(name);
            // worldPositionStays false keeps the child's local position, rotation and scale as
            // created instead of compensating for the parent.
            go.transform.SetParent(parent.transform, false);
            // A child built inactive stays inactive when Build activates the roots; the code that
            // shows it decides when it wakes.
            go.SetActive(active);
            return go;
        }

        static GameObject Child(GameObject parent, string name, bool active = true) => Child(parent.transform, name, active);

        static T Add<T>(GameObject parent, string name, bool active = true) where T : Component => SceneLoading.Add<T>(Child(parent, name, active));

        static T Add<T>(Component parent, string name, bool active = true) where T : Component => Add<T>(parent.gameObject, name, active);

        /// <summary>
        /// call is optional. Without it the button has no handler of its own, and the caller wires
        /// its onClick, often straight to GameEvents.
        /// </summary>
        static Button NewButton(Component parent, string name, UnityAction call = null)
        {
            Button button = Child(parent, name).AddComponent<Button>();
            if (call != null) Click(button, call);
            return button;
        }

        /// <summary>
        /// A persistent listener is stored in the event the way an Inspector entry is, unlike
        /// AddListener at run time. UnityEventTools is an editor API, so this builder runs only in
        /// the Editor.
        /// </summary>
        static void Click(Button button, UnityAction call) => UnityEventTools.AddPersistentListener(button.onClick, call);

        /// <summary>An event sent on to GameEvents with its key (ButtonClicked, PlayerEvent, GenericEvent…).</summary>
        static void Send(UnityEventBase unityEvent, UnityAction<string> call, string key) => UnityEventTools.AddStringPersistentListener(unityEvent, call, key);

        /// <summary>
        /// Reparents pieces that already exist, keeping their local transforms, for parts that must
        /// sit under another part, such as a label under its button.
        /// </summary>
        static void Under(Component parent, params Component[] children)
        {
            foreach (Component child in children) child.transform.SetParent(parent.transform, false);
        }

        /// <summary>A private [SerializeField] value, as the Inspector sets it.</summary>
        static void Field(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// GetField on the runtime type does not find private fields declared in a base class. As
        /// with the setter above, a wrong name gives null and a NullReferenceException.
        /// </summary>
        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        /// <summary>
        /// The component goes on the prefab root, where the installer's FromComponentInNewPrefab
        /// bindings look for it.
        /// </summary>
        static GameObject Prefab<T>(string name, out T component) where T : Component
        {
            GameObject prefab = SceneLoading.Prefab(name);
            component = SceneLoading.Add<T>(prefab);
            return prefab;
        }

        /// <summary>A toggle group that starts with no toggle on (the code resets its toggles off).</summary>
        static void Group(ToggleGroup group) => group.allowSwitchOff = true;

        #endregion

        /// <summary>
        /// Builds the scene: its roots are inactive while building, the SceneContext installs and injects, then the
        /// roots wake (Awake/OnEnable after injection, as in Unity); the init state starts on the next frame.
        /// </summary>
        public static SceneContext Build(bool online = false, string serverUrl = null)
        {
            // Reset first. Root appends to this list, and a list left from an earlier Build would
            // reactivate that build's objects.
            roots = new List<GameObject>();
            // Resources.Load hands back the same asset object on each call, so settings and s are
            // the instance the SceneContext installs. If no asset by that name exists it returns
            // null, and the first use of s throws.
            GameSettingsInstaller s = settings = Resources.Load<GameSettingsInstaller>("GameSettingsInstaller");
            // These writes change the loaded asset itself, so a later Build without online does
            // not undo them.
            if (online)
            {
                s.commManager.offlineMode = false;
                s.loginManager.useUserList = false;
                // A null serverUrl keeps the address the selected server set already holds.
                if (serverUrl != null) s.commManager.ReturnSelectedServerSet().baseAddress = serverUrl;
            }

            #region Camera, event system, managers

            GameObject cameraRoot = Root("Main Camera");
            // The MainCamera tag is what Camera.main looks up.
            cameraRoot.tag = "MainCamera";
            // At z -10 the camera, which looks along +z, sees objects placed at z 0.
            cameraRoot.transform.position = new Vector3(0f, 0f, -10f);
            cameraRoot.AddComponent<Camera>();
            Root("EventSystem").AddComponent<EventSystem>();

            GameObject managers = Root("Managers");
            Add<AudioManager>(managers, "AudioManager");
            // Stored before any panel is wired, since every Send below uses it.
            events = Add<GameEvents>(managers, "GameEvents");
            Add<CommManager>(managers, "CommManager");
            Timer timer = Add<Timer>(managers, "Timer");
            Add<AnimHelper>(managers, "AnimHelper");

            #endregion

            GameObject canvas = Root("Canvas");
            canvas.AddComponent<Canvas>();

            #region Level selection: the map, its header and the task selection room

            LevelSelectionPanel levelSelectionPanel = Add<LevelSelectionPanel>(canvas, "LevelSelectionPanel", false);
            Send(levelSelectionPanel.backButton.onClick, events.ButtonClicked, s.sceneStateLevelSelection.backButtonEvent);
            Send(levelSelectionPanel.finalResultsButton.onClick, events.ButtonClicked, s.sceneStateLevelSelection.finalResultButtonEvent);
            Add<Template.Bullying.PlayerGUI>(levelSelectionPanel, "PlayerGUI");
            LevelManager levelManager = Add<LevelManager>(levelSelectionPanel, "LevelManager");
            // The blocker starts hidden so the map takes input.
            levelManager.interactionBlocker.SetActive(false);
            // The level map: the level 1 row holds units 1 and 2, level 2 row the special final unit 3.
            int[][] rows = { new[] { 1, 2 }, new[] { 3 } };
            // One entry per unit id, in id order, not per row.
            int[][] taskIds = { new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 7 } };
            for (int row = 0; row < rows.Length; row++)
            {
                Transform rowTransform = Child(levelManager, "row" + (row + 1)).transform;
                levelManager.rows.Add(rowTransform);
                foreach (int id in rows[row])
                {
                    Unit unit = Add<Unit>(rowTransform, "unit" + id);
                    unit.enable = true;
                    // Worked ids: row 0 gives units 101 and 102, and row 1 gives unit 203. taskIds
                    // is indexed by id - 1, so unit 1 gets tasks 1–3, unit 2 gets tasks 4–6 and
                    // unit 3 gets task 7. A new unit id needs its own taskIds entry, or the index
                    // is out of range.
                    unit.settings = new Unit.Settings { unitId = (row + 1) * 100 + id, categoryId = id, level = row + 1, taskIds = taskIds[id - 1].ToList() };
                    Click(unit.button, unit.ButtonClicked);
                    levelManager.units.Add(unit);
                }
            }

            TaskSelectionPanel taskSelectionPanel = Add<TaskSelectionPanel>(canvas, "TaskSelectionPanel", false);
            NewButton(taskSelectionPanel, "backButton", taskSelectionPanel.BackButtonClicked);
            Send(taskSelectionPanel.onBackButtonClicked, events.ButtonClicked, s.sceneStateTaskSelection.backButtonEvent);
            // Three room items. Each gets an outline on its item image and a completed mark that
            // starts hidden.
            for (int i = 1; i <= 3; i++)
            {
                RoomItem roomItem = Add<RoomItem>(taskSelectionPanel.roomItemParent, "roomItem" + i);
                roomItem.spriteOutline = SceneLoading.Add<SpriteOutline>(roomItem.itemImage.gameObject);
                roomItem.completedMark.AddComponent<Image>().sprite = Resources.Load<Sprite>("mark-completed");
                roomItem.completedMark.SetActive(false);
                Click(roomItem.button, roomItem.ButtonClicked);
                taskSelectionPanel.roomItems.Add(roomItem);
            }

            #endregion

            #region Play: the play panel with its header, timer, task parent, time-up and intro panels

            // Added active, unlike the panels. Only its play panel and its blocker start hidden.
            PlayManager playManager = Add<PlayManager>(canvas, "PlayManager");
            playManager.playPanel.SetActive(false);
            playManager.interactionBlocker.gameObject.SetActive(false);
            UnityEventTools.AddPersistentListener(timer.onTimeUp, playManager.TimeUp);
            GameObject playPanel = playManager.playPanel;
            LevelGUI levelGUI = Add<LevelGUI>(playPanel, "LevelGUI");
            levelGUI.timerGUI = Add<Template.Helpers.TimerGUI>(levelGUI, "TimerGUI");
            levelGUI.timerGUI.showValueTxt = true;
            // The options button has no handler of its own. Its click goes straight to GameEvents
            // with the play state's key.
            Send(NewButton(playPanel.transform, "optionsButton").onClick, events.ButtonClicked, s.sceneStatePlay.optionsButtonEvent);
            TaskManager taskManager = Add<TaskManager>(playPanel, "TaskManager");
            taskManager.timeUpPanel.SetActive(false);
            NewButton(taskManager.timeUpPanel.transform, "okButton", taskManager.TimeUpOkButtonClicked);
            IntroTaskPanel introTaskPanel = Add<IntroTaskPanel>(playPanel, "IntroTaskPanel", false);
            Click(introTaskPanel.okButton, introTaskPanel.OkButtonClicked);

            #endregion

            #region Results

            SavePanel savePanel = Add<SavePanel>(canvas, "SavePanel", false);
            Click(savePanel.saveButton, savePanel.SaveButtonClicked);
            Click(savePanel.discardButton, savePanel.DiscardButtonClicked);
            Send(savePanel.onSaveButtonClicked, events.ButtonClicked, s.sceneStateResults.saveButtonEvent);
            Send(savePanel.onDiscardButtonClicked, events.ButtonClicked, s.sceneStateResults.discardButtonEvent);

            ResultPanel resultPanel = Add<ResultPanel>(canvas, "ResultPanel", false);
            Click(resultPanel.okButton, resultPanel.OkButtonClicked);
            Send(resultPanel.onOkButtonClicked, events.ButtonClicked, s.sceneStateResults.resultsOkButtonEvent);

            #endregion

            #region Dialogues, mentor and avatar selection

            DialogueUI dialogueUI = Add<DialogueUI>(canvas, "DialogueUI", false);
            dialogueUI.blocker.SetActive(false);
            // The ok and skip buttons start hidden even though their listeners are wired here.
            dialogueUI.okButton.gameObject.SetActive(false);
            dialogueUI.skipButton.gameObject.SetActive(false);
            Click(dialogueUI.okButton, dialogueUI.OkButtonClicked);
            Click(dialogueUI.skipButton, dialogueUI.SkipButtonClicked);

            MentorSelectUI mentorSelectUI = Add<MentorSelectUI>(canvas, "MentorSelectUI", false);
            mentorSelectUI.mentorDialogue = Add<DialogueItem>(mentorSelectUI, "mentorDialogue");
            mentorSelectUI.playerDialogue = Add<DialogueItem>(mentorSelectUI, "playerDialogue");
            mentorSelectUI.clearItems = mentorSelectUI.mentorItemParent.gameObject.AddComponent<ClearChildren>();
            Group(mentorSelectUI.toggleGroup);
            mentorSelectUI.interactionBlocker.SetActive(false);
            Click(mentorSelectUI.okButton, mentorSelectUI.OkButtonClicked);
            // Click sounds from the selection UIs all route to GameEvents' default click sound.
            UnityEventTools.AddPersistentListener(mentorSelectUI.clickSfx, events.PlayDefaulClickSfx);

            AvatarPanel avatarPanel = Add<AvatarPanel>(canvas, "AvatarPanel", false);
            avatarPanel.clearChildren = avatarPanel.itemParent.gameObject.AddComponent<ClearChildren>();
            Group(avatarPanel.group);
            // OKButton is private and is read by reflection. Renaming it breaks Build with a
            // NullReferenceException.
            Click(Field<Button>(avatarPanel, "OKButton"), avatarPanel.OkButtonClicked);
            // Sent as a PlayerEvent with the level selection key, not as a ButtonClicked.
            Send(avatarPanel.onOKButtonClicked, events.PlayerEvent, s.sceneStateLevelSelection.avatarSelected);
            UnityEventTools.AddPersistentListener(avatarPanel.clickSFX, events.PlayDefaulClickSfx);

            #endregion

            #region Menu, help, leaderboard, options, final results

            MainMenuPanel mainMenuPanel = Add<MainMenuPanel>(canvas, "MainMenuPanel", false);
            NewButton(mainMenuPanel, "playButton", mainMenuPanel.PlayButtonClicked);
            NewButton(mainMenuPanel, "optionsButton", mainMenuPanel.OptionsButtonClicked);
            Send(NewButton(mainMenuPanel, "helpButton").onClick, events.ButtonClicked, s.sceneStateMenu.helpButtonEvent);
            Button leaderboardButton = NewButton(mainMenuPanel, "leaderboardButton");
            // The leaderboard button shows only in online mode, but its listener is wired either
            // way.
            leaderboardButton.gameObject.SetActive(online);
            Send(leaderboardButton.onClick, events.ButtonClicked, s.sceneStateMenu.leaderboardButtonEvent);
            // The logout button calls BackButtonClicked, and onBackButtonClicked then carries the
            // menu's logout key.
            NewButton(mainMenuPanel, "logoutButton", mainMenuPanel.BackButtonClicked);
            NewButton(mainMenuPanel, "exitButton", mainMenuPanel.ExitButtonClicked);
            Send(mainMenuPanel.OnPlayButtonClicked, events.ButtonClicked, s.sceneStateMenu.playButtonEvent);
            Send(mainMenuPanel.OnOptionsButtonClicked, events.ButtonClicked, s.sceneStateMenu.optionsButtonEvent);
            Send(mainMenuPanel.onBackButtonClicked, events.ButtonClicked, s.sceneStateMenu.logoutButtonEvent);
            Send(mainMenuPanel.OnExitButtonClicked, events.ButtonClicked, s.sceneStateMenu.exitButtonEvent);

            HelpPanel helpPanel = Add<HelpPanel>(canvas, "HelpPanel", false);
            NewButton(helpPanel, "closeButton", helpPanel.CloseButtonClicked);
            UnityEventTools.AddPersistentListener(helpPanel.clickSfx, events.PlayDefaulClickSfx);

            LeaderboardPanel leaderboardPanel = Add<LeaderboardPanel>(canvas, "LeaderboardPanel", false);
            leaderboardPanel.clearChildren = leaderboardPanel.itemParent.gameObject.AddComponent<ClearChildren>();
            NewButton(leaderboardPanel, "backButton", leaderboardPanel.BackButtonClicked);

            OptionsPanel optionsPanel = Add<OptionsPanel>(canvas, "OptionsPanel", false);
            Click(optionsPanel.resumeButton, optionsPanel.CloseButtonClicked);
            // ExitButtonClicked always receives the fixed argument false from this button.
            UnityEventTools.AddBoolPersistentListener(optionsPanel.exitButton.onClick, optionsPanel.ExitButtonClicked, false);
            // Void listeners drop the toggle's new bool, so these handlers take no argument.
            UnityEventTools.AddVoidPersistentListener(optionsPanel.sfxToggle.onValueChanged, optionsPanel.SfxToggleClicked);
            UnityEventTools.AddVoidPersistentListener(optionsPanel.musicToggle.onValueChanged, optionsPanel.MusicToggleClicked);
            // Dynamic listeners pass the slider's float to the handler.
            UnityEventTools.AddPersistentListener(optionsPanel.sfxSlider.onValueChanged, optionsPanel.SfxSliderValueChanged);
            UnityEventTools.AddPersistentListener(optionsPanel.musicSlider.onValueChanged, optionsPanel.MusicSliderValueChanged);
            Send(optionsPanel.onClosed, events.ButtonClicked, s.sceneStateOptions.resumeButtonEvent);
            Send(optionsPanel.onExit, events.ButtonClicked, s.sceneStateOptions.exitButtonEvent);
            UnityEventTools.AddPersistentListener(optionsPanel.clickSfx, events.PlayDefaulClickSfx);

            FinalResultPanel finalResultPanel = Add<FinalResultPanel>(canvas, "FinalResultPanel", false);
            finalResultPanel.clearChildren = finalResultPanel.restultItemParent.gameObject.AddComponent<ClearChildren>();
            NewButton(finalResultPanel, "closeButton", finalResultPanel.CloseButtonClicked);
            NewButton(finalResultPanel, "resetButton", finalResultPanel.ResetButtonClicked);
            Send(finalResultPanel.onReset, events.ButtonClicked, s.sceneStateLevelSelection.resetButtonEvent);

            #endregion

            #region Login: user list, online login, new user, language

            LoginPanel loginPanel = Add<LoginPanel>(canvas, "LoginPanel", false);
            CustomDropdownList userList = loginPanel.customDDList = Add<CustomDropdownList>(loginPanel, "customDDList");
            Under(userList.mainButton, userList.mainButtonTxt);
            Under(userList.itemOverlay.transform, userList.itemParent.transform);
            userList.settings.description = "users";
            // The user item prefab is reachable only through the list's settings, not through a
            // factory.
            userList.settings.itemPrefab = Prefab("UserItem", out CustomDropdownItem userItem);
            Under(userItem.button, userItem.textMesh);
            Click(userItem.button, userItem.Selected);
            Click(userItem.actionButton, userItem.Activate);
            Click(userList.mainButton, userList.MainButtonClicked);
            UnityEventTools.AddPersistentListener(userList.onItemSelected, loginPanel.SelectUser);
            UnityEventTools.AddPersistentListener(userList.onItemAction, loginPanel.RemoveUserAttempt);
            UnityEventTools.AddPersistentListener(userList.clickSfxEvent, events.PlayDefaulClickSfx);
            Click(loginPanel.loginButton, loginPanel.LoginButtonClicked);
            Click(loginPanel.newUserButton, loginPanel.NewUserButtonClicked);
            Click(loginPanel.languageButton, loginPanel.LanguageButtonClicked);
            Click(loginPanel.exitButton, loginPanel.ExitButtonClicked);
            Send(loginPanel.onLoginButtonClicked, events.ButtonClicked, s.sceneStateLogin.loginButtonEvent);
            Send(loginPanel.onNewUserButtonClicked, events.ButtonClicked, s.sceneStateLogin.newUserButtonEvent);
            Send(loginPanel.onLanguageButtonClicked, events.ButtonClicked, s.sceneStateLogin.languageButtonEvent);
            Send(loginPanel.onExitButtonClicked, events.ButtonClicked, s.sceneStateLogin.exitButtonEvent);
            // These two keys are stored on the panel rather than bound with Send. onSelectUser and
            // onRemoveUserEvent reach PlayerEventInt with the event's own arguments.
            loginPanel.selectUserEvent = s.sceneStateLogin.selectUser;
            loginPanel.removeUserEvent = s.sceneStateLogin.removeUser;
            UnityEventTools.AddPersistentListener(loginPanel.onSelectUser, events.PlayerEventInt);
            UnityEventTools.AddPersistentListener(loginPanel.onRemoveUserEvent, events.PlayerEventInt);

            LoginOnlinePanel loginOnlinePanel = Add<LoginOnlinePanel>(canvas, "LoginOnlinePanel", false);
            // Masks the typed password.
            loginOnlinePanel.playerPasswordInput.contentType = TMP_InputField.ContentType.Password;
            loginOnlinePanel.loginProgress.SetActive(false);
            UnityEventTools.AddPersistentListener(loginOnlinePanel.playerNameInput.onValueChanged, loginOnlinePanel.InputFieldValueChanged);
            UnityEventTools.AddPersistentListener(loginOnlinePanel.playerPasswordInput.onValueChanged, loginOnlinePanel.InputFieldValueChanged);
            Click(loginOnlinePanel.loginButton, loginOnlinePanel.LoginButtonClicked);
            Click(loginOnlinePanel.languageButton, loginOnlinePanel.LanguageButtonClicked);
            Click(loginOnlinePanel.exitButton, loginOnlinePanel.ExitButtonClicked);
            // The online panel sends the same login state keys as the offline LoginPanel.
            Send(loginOnlinePanel.onLoginButtonClicked, events.ButtonClicked, s.sceneStateLogin.loginButtonEvent);
            Send(loginOnlinePanel.onLanguageButtonClicked, events.ButtonClicked, s.sceneStateLogin.languageButtonEvent);
            Send(loginOnlinePanel.onExitButtonClicked, events.ButtonClicked, s.sceneStateLogin.exitButtonEvent);

            NewUserPanel newUserPanel = Add<NewUserPanel>(canvas, "NewUserPanel", false);
            Click(newUserPanel.okButton, newUserPanel.OkButtonClicked);
            Click(newUserPanel.cancelButton, newUserPanel.CancelButtonClicked);
            Send(newUserPanel.onAddUserCompleted, events.PlayerEvent, s.sceneStateLogin.addUserCompleted);

            LanguagePanel languagePanel = Add<LanguagePanel>(canvas, "LanguagePanel", false);
            languagePanel.clearChildren = languagePanel.itemParent.gameObject.AddComponent<ClearChildren>();
            Send(languagePanel.languageSelected, events.PlayerEvent, s.sceneStateLogin.languageSelected);

            #endregion

            #region Logo, confirmation and connection panels (on top)

            LogoScene logoScene = Add<LogoScene>(canvas, "LogoScene", false);
            logoScene.logo.sprite = Resources.Load<Sprite>("logo");
            logoScene.mainSettings = new LogoScene.MainSettings { startDelay = 0.5f, endDelay = 0.5f };
            logoScene.fadeInSettings = new LogoScene.FadeSettings { useFade = true, fadeDuration = 1f, fadeDelay = 0.5f };
            logoScene.fadeOutSettings = new LogoScene.FadeSettings { useFade = true, fadeDuration = 1f };
            Send(logoScene.OnFadeOutComplete, events.GenericEvent, s.sceneStateLogin.logoCompleted);

            ConfirmPanel confirmPanel = Add<ConfirmPanel>(canvas, "ConfirmPanel", false);
            Under(confirmPanel.confirmButton, confirmPanel.confirmButtonTxt);
            Under(confirmPanel.cancelButton, confirmPanel.cancelButtonTxt);
            Click(confirmPanel.confirmButton, confirmPanel.ConfirmButtonClicked);
            Click(confirmPanel.cancelButton, confirmPanel.CancelButtonClicked);

            ConnectingPanel connectingPanel = Add<ConnectingPanel>(canvas, "ConnectingPanel", false);
            Click(connectingPanel.retryButton, connectingPanel.RetryButtonClicked);
            Click(connectingPanel.logoutButton, connectingPanel.LogoutButtonClicked);
            // The connection call cycle's keys are fixed in SceneStateAny, not in the settings.
            Send(connectingPanel.onRetryButtonClicked, events.ButtonClicked, "retryCallButtonEvent");
            Send(connectingPanel.onLogoutButtonClicked, events.ButtonClicked, "logoutCallButtonEvent");

            #endregion

            #region Prefabs of the factories and of the Instantiate calls

            // The SceneContext root is created here, but it gets its SceneContext component only
            // after every installer prefab field is filled.
            GameObject context = Root("SceneContext");
            GameInstaller installer = context.AddComponent<GameInstaller>();

            installer.avatarItemPrefab = Prefab("AvatarItem", out AvatarItem avatarItem);
            UnityEventTools.AddPersistentListener(avatarItem.toggle.onValueChanged, avatarItem.OnValueChanged);

            installer.languageItemPrefab = Prefab("LanguageItem", out LanguageItem languageItem);
            Under(languageItem.button, languageItem.textMesh);
            Click(languageItem.button, languageItem.Selected);

            // Only the prefab is needed here, so the DialogueItem component is discarded.
            installer.dialogueItemPrefab = Prefab("DialogueItem", out DialogueItem _);

            installer.mentorSelectItemPrefab = Prefab("MentorSelectItem", out MentorSelectItem mentorSelectItem);
            Under(mentorSelectItem.subTxtPanel.transform, mentorSelectItem.subTxt);
            UnityEventTools.AddVoidPersistentListener(mentorSelectItem.toggle.onValueChanged, mentorSelectItem.OnValueChanged);

            installer.finalResultItemPrefab = Prefab("FinalResultItem", out FinalResultItem _);
            installer.resultItemPrefab = Prefab("ResultItem", out ResultItem _);
            installer.leaderboardItemPrefab = Prefab("LeaderboardItem", out LeaderboardItem _);

            GameObject answerTogglePrefab = Prefab("AnswerToggle", out AnswerToggle answerToggle);
            Under(answerToggle.toggle, answerToggle.buttonTxt);
            UnityEventTools.AddPersistentListener(answerToggle.toggle.onValueChanged, answerToggle.ToggleValueChanged);
            // One AnswerToggle prefab serves both true/false and multiple choice tasks. These
            // writes go to the settings asset, as the online writes do.
            s.taskManager.taskTrueFalseUISettings.answerTogglePrefab = answerTogglePrefab;
            s.taskManager.taskMultipleChoiceSettings.answerTogglePrefab = answerTogglePrefab;

            GameObject decisionTogglePrefab = Prefab("DecisionTreeToggle", out DecisionTreeToggle decisionToggle);
            Under(decisionToggle.toggle, decisionToggle.buttonTxt);
            UnityEventTools.AddPersistentListener(decisionToggle.toggle.onValueChanged, decisionToggle.ToggleValueChanged);
            s.taskManager.taskDecisionTreeUISettings.desicionTreeToggle = decisionTogglePrefab;

            installer.taskTrueFalsePrefab = Prefab("TaskTrueFalse", out TaskTrueFalseUI trueFalse);
            Group(trueFalse.toggleGroup);
            trueFalse.interactionBlocker.SetActive(false);
            Click(trueFalse.continueButton, trueFalse.ContinueButtonClicked);

            installer.taskMultipleChoicePrefab = Prefab("TaskMultipleChoice", out TaskMultipleChoiceUI multipleChoice);
            Under(multipleChoice.questionPanel.transform, multipleChoice.questionNumber, multipleChoice.questionTxt, multipleChoice.questionImage, multipleChoice.answerParent);
            Under(multipleChoice.feedbackpanel.transform, multipleChoice.feedbackTxt);
            Group(multipleChoice.toggleGroup);
            // numberOfAnswerToggles is private, so it is set by reflection, as the Inspector would
            // set it.
            Field(multipleChoice, "numberOfAnswerToggles", 4);
            multipleChoice.feedbackpanel.SetActive(false);
            multipleChoice.interactionBlocker.SetActive(false);
            multipleChoice.endTaskButton.gameObject.SetActive(false);
            Click(multipleChoice.continueButton, multipleChoice.ContinueButtonClicked);
            Click(multipleChoice.endTaskButton, multipleChoice.EndTaskButtonClicked);

            installer.taskDecisionTreePrefab = Prefab("TaskDecisionTree", out TaskDecisionTreeUI decisionTree);
            Group(decisionTree.toggleGroup);
            Field(decisionTree, "numberOfAnswerToggles", 3);
            decisionTree.interactionBlocker.SetActive(false);
            decisionTree.endTaskButton.gameObject.SetActive(false);
            Click(decisionTree.continueButton, decisionTree.ContinueButtonClicked);
            Click(decisionTree.endTaskButton, decisionTree.EndTaskButtonClicked);

            installer.taskMemoryPrefab = Prefab("TaskMemory", out TaskMemoryUI memory);
            Under(memory.questionPanel.transform, memory.questionTxt);
            Under(memory.feedbackpanel.transform, memory.feedbackTxt);
            // Six memory buttons are built into the prefab itself and listed in memoryButtons.
            // Each button gets an Image and has its label placed under it.
            for (int i = 1; i <= 6; i++)
            {
                MemoryButton memoryButton = Add<MemoryButton>(memory.answerParent, "memoryButton" + i);
                memoryButton.button.gameObject.AddComponent<Image>();
                Under(memoryButton.button, memoryButton.buttonTxt);
                Click(memoryButton.button, memoryButton.OnButtonClicked);
                memory.memoryButtons.Add(memoryButton);
            }
            memory.feedbackpanel.SetActive(false);
            memory.interactionBlocker.SetActive(false);
            memory.endTaskButton.gameObject.SetActive(false);
            memory.continueButton.gameObject.SetActive(false);
            Click(memory.endTaskButton, memory.EndTaskButtonClicked);

            installer.taskDragPrefab = Prefab("TaskDrag", out TaskDragUI drag);
            Under(drag.questionPanel.transform, drag.questionTxt);
            Under(drag.feedbackpanel.transform, drag.feedbackTxt);
            drag.feedbackpanel.SetActive(false);
            drag.interactionBlocker.SetActive(false);
            drag.endTaskButton.gameObject.SetActive(false);
            drag.continueButton.gameObject.SetActive(false);
            Click(drag.endTaskButton, drag.EndTaskButtonClicked);

            // Built by hand rather than with Prefab<T> so that canvasGroup and both transforms are
            // set before SceneLoading.Fill(dragItem) runs.
            GameObject dragItemPrefab = SceneLoading.Prefab("DragItem");
            DragItem dragItem = dragItemPrefab.AddComponent<DragItem>();
            dragItem.canvasGroup = dragItemPrefab.AddComponent<CanvasGroup>();
            // rootTransform and startParent both point at the prefab's own transform.
            dragItem.rootTransform = dragItem.startParent = dragItemPrefab.transform;
            SceneLoading.Fill(dragItem);
            installer.dragItemPrefab = dragItemPrefab;
            installer.dropZoneItemPrefab = Prefab("DropZoneItem", out DropZoneItem _);
            installer.dragPointPrefab = Prefab("DragPoint", out DragPoint _);

            #endregion

            // Added last, once every installer field is set. Its GameObject is still inactive, so
            // Unity does not run its Awake on AddComponent, and Run is called here instead.
            SceneContext sceneContext = context.AddComponent<SceneContext>();
            // The settings asset installs its own bindings alongside GameInstaller's.
            sceneContext.ScriptableObjectInstallers.Add(s);
            sceneContext.Installers.Add(installer);
            sceneContext.Run();
            // Roots wake only now, so Awake and OnEnable see injected members. Children built
            // inactive stay hidden.
            foreach (GameObject root in roots) root.SetActive(true);
            return sceneContext;
        }
    }
}
