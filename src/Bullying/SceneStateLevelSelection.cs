/*
 * Drives the level-selection scene. On entry it loads the player's custom data and progress, from
 * local storage in offline mode or through a chain of GET and POST web calls otherwise. It then
 * takes the player through avatar choice, an optional intro dialogue and mentor choice before
 * showing the level panel. All web replies arrive in WebCallResult, which routes them by
 * currentCallDescription, while nextActionAfterResponse says which step follows a reply, so both
 * must be set before a call is sent. Missing server data is seeded from dummy JSON files and
 * posted back, and player events from panels and buttons come in through PlayerEvent.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Template.Helpers;
using System;

namespace Template.Bullying
{
    /// <summary>
    /// Scene state for choosing a unit; the constructor tags it as SceneStateType.levelSelection,
    /// and its managers and panels arrive through Zenject injection.
    /// </summary>
    public class SceneStateLevelSelection : SceneStateAny
    {
        /// <summary>
        /// True only when offline mode and saveDummyDataOnEditor are both set; it is passed to the
        /// userDataManager update calls in this class.
        /// </summary>
        private bool useLocalSaves;
        /// <summary>
        /// Names the step to run after a custom-data or progress-data reply: "LoadProgressData",
        /// "ReadyToSelectLevel", "ShowFinalResultPanel" or "ResetUserData". It is never cleared
        /// after use, so a later reply reuses the last value set.
        /// </summary>
        private string nextActionAfterResponse = "none";
        Settings settings;

        /// <summary>
        /// Inspector settings; the event keys are compared with PlayerEvent descriptions, and the
        /// locale keys fill the reset confirmation panel.
        /// </summary>
        [Serializable]
        public class Settings : BaseSettings
        {
            public string musicClipName;

            [Header("Button event keys")]
            public string backButtonEvent;
            public string finalResultButtonEvent;
            public string resetButtonEvent;

            [Header("Player event keys")]

            public string avatarSelected;

            [Header("Confirm Reset panel locale keys")]
            public string titleLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }

        ContentManager contentManager;
        LevelManager levelManager;
        PlayManager playManager;
        DialogueUI dialogueUI;
        MentorSelectUI mentorSelectUI;
        MentorManager mentorManager;
        PlayerGUI playerGUI;
        LevelSelectionPanel levelSelectionPanel;
        TaskSelectionPanel taskSelectionPanel;
        FinalResultPanel finalResultPanel;
        ConfirmPanel confirmPanel;
        AvatarPanel avatarPanel;

        JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();

        [Zenject.Inject]
        public SceneStateLevelSelection(Settings settings, ContentManager contentManager, LevelManager levelManager, PlayManager playManager, DialogueUI dialogueUI, MentorSelectUI mentorSelectUI, MentorManager mentorManager, PlayerGUI playerGUI, LevelSelectionPanel levelSelectionPanel, TaskSelectionPanel taskSelectionPanel, FinalResultPanel finalResultPanel, ConfirmPanel confirmPanel, AvatarPanel avatarPanel)
        {
            this.settings = settings;
            this.contentManager = contentManager;
            this.levelManager = levelManager;
            this.playManager = playManager;
            this.dialogueUI = dialogueUI;
            this.mentorSelectUI = mentorSelectUI;
            this.mentorManager = mentorManager;
            this.playerGUI = playerGUI;
            this.levelSelectionPanel = levelSelectionPanel;
            this.taskSelectionPanel = taskSelectionPanel;
            this.finalResultPanel = finalResultPanel;
            this.confirmPanel = confirmPanel;
            this.avatarPanel = avatarPanel;

            SetStateType(SceneStateType.levelSelection);
        }

        /// <summary>
        /// Resets per-visit state and picks the data source: local user data in offline mode,
        /// otherwise the GET_UserCustomData call.
        /// </summary>
        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.menu);

            useLocalSaves = commManager.settings.offlineMode && commManager.settings.saveDummyDataOnEditor;

            jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;

            // Clearing the current unit here means ShowLevelSelectionPanel will not reopen a unit
            // on a fresh entry unless something sets it again before then.
            playManager.currentUnit = null;

            if (commManager.settings.offlineMode)
                GetDataOffline();
            else
                GetCustomUserData();
        }

        /// <summary>
        /// An avatarId of -1 means no avatar is chosen yet; the avatar panel then waits for the
        /// avatarSelected player event, which resumes the flow through AvatarSelected.
        /// </summary>
        private void GetDataOffline()
        {
            userDataManager.LoadActiveUserData();
            if (userDataManager.activeUserData.userSavedData.userCustomData.avatarId == -1)
            {
                ShowAvatarPanel(true);
            }
            else
            {
                LoadProgressDataOffline();
            }
        }

        /// <summary>
        /// No progress call is made offline; the home flow starts directly.
        /// </summary>
        private void LoadProgressDataOffline()
        {
            ReadyToShowHome();
        }

        /// <summary>
        /// Marks that a successful custom-data reply should continue to the progress fetch; the
        /// base ConnectionAttempt then runs GetCustomUserDataAttempt.
        /// </summary>
        private void GetCustomUserData()
        {
            nextActionAfterResponse = "LoadProgressData";
            base.ConnectionAttempt(GetCustomUserDataAttempt);
        }

        /// <summary>
        /// currentCallDescription must be set before the call, since WebCallResult routes the reply
        /// by it.
        /// </summary>
        private void GetCustomUserDataAttempt()
        {
            currentCallDescription = "GET_UserCustomData";
            commManager.GetCall(currentCallDescription, this, userDataManager.ReturnAccessToken());
        }


        /// <summary>
        /// Single entry point for every reply of this state. Replies flagged by
        /// WebCallHasBadResponse stop here; the rest are parsed into the root model matching the
        /// last call and handed to a result method.
        /// </summary>
        public override void WebCallResult(WebCallResult webCallResult)
        {
            if (base.WebCallHasBadResponse(webCallResult, out serverResponseError, out var debugError))
                return;
            if (currentCallDescription == "GET_UserCustomData")
            {
                // When the check returns a debug error for the custom-data GET, the reply is not
                // parsed; the custom data held locally is posted instead, and that POST reply
                // comes back to GetUserCustomDataResult.
                if (debugError != null)
                {
                    PostUserCustomDataAttempt();
                }
                else
                {
                    var rootUserCustomData = new RootUserCustomData();
                    base.CallResult(rootUserCustomData, (rootUserCustomData, serverResponseError) =>
                    {
                        GetUserCustomDataResult(rootUserCustomData.userCustomData, serverResponseError);
                    }, webCallResult, out debugError);
                }
            }
            else if (currentCallDescription == "POST_UserCustomData")
            {
                // POST replies for custom data are handled like GET replies, so after any save the
                // flow continues from nextActionAfterResponse.
                var rootUserCustomData = new RootUserCustomData();
                base.CallResult(rootUserCustomData, (rootUserCustomData, serverResponseError) =>
                {
                    GetUserCustomDataResult(rootUserCustomData.userCustomData, serverResponseError);
                }, webCallResult, out debugError);
            }
            else if (currentCallDescription == "GET_ProgressData" || currentCallDescription == "POST_ProgressData")
            {
                // Fetching and posting progress both lead to GetProgressDataResult, so a freshly
                // seeded progress record continues the same flow once it is saved.
                var rootProgressData = new RootProgressData();
                base.CallResult(rootProgressData, (rootProgressData, serverResponseError) =>
                {
                    GetProgressDataResult(rootProgressData.progressData, serverResponseError);
                }, webCallResult, out debugError);
            }
            else
                Debug.LogWarning("Unknown callback Description: " + currentCallDescription);
        }

        /// <summary>
        /// Stores the server's custom data and continues with the step in nextActionAfterResponse.
        /// Data counts as missing when it is null or when gameStatus is null or empty; it is then
        /// seeded and posted, and the POST reply comes back here.
        /// </summary>
        public void GetUserCustomDataResult(UserCustomData userCustomData, ServerResponseError serverResponseError = null)
        {
            if (userCustomData == null || (userCustomData != null && userCustomData.gameStatus.IsNullOrEmpty()))
            {
                Debug.LogWarning("No UserCustomData");
                InitUserCustomDataOnline();
            }
            else
            {
                var rootUserCustomData = new RootUserCustomData(userCustomData);
                if (settings.debugOn)
                    Debug.Log("Loaded UserCustomData:\n" + JsonConvert.SerializeObject(rootUserCustomData.userCustomData, Formatting.Indented));

                if (rootUserCustomData.userCustomData != null)
                {
                    userDataManager.activeUserData.userSavedData.userCustomData = rootUserCustomData.userCustomData;
                    ShowConnectingPanel(false);

                    if (settings.debugOn)
                        Debug.Log("Next Action after Response: " + nextActionAfterResponse);

                    // Example: on entry the step is "LoadProgressData". With avatarId -1 the
                    // avatar panel opens; AvatarSelected posts the new id, and the reply returns
                    // here with the same step, now finds an avatar and fetches progress.
                    if (nextActionAfterResponse == "LoadProgressData")
                    {
                        bool selectAvatar = userDataManager.activeUserData.userSavedData.userCustomData.avatarId == -1;
                        // Passing false also hides the panel when an avatar already exists.
                        ShowAvatarPanel(selectAvatar);
                        if (selectAvatar)
                        {
                            if (settings.debugOn)
                                Debug.Log("Missing AvatarId - Select avatar");
                        }
                        else
                        {
                            LoadProgressData();
                        }
                    }
                    else if (nextActionAfterResponse == "ReadyToSelectLevel")
                        ReadyToSelectLevel(true);
                    else if (nextActionAfterResponse == "ShowFinalResultPanel")
                        ShowFinalResultPanel();
                    else if (nextActionAfterResponse == "ResetUserData")
                    {
                        // After a reset the cleared custom data has been saved; progress is posted
                        // next, and its reply ends in ResetUserDataCompleted.
                        ConnectionAttempt(PostProgressDataAttempt);
                    }
                }
            }
        }

        private void LoadProgressData()
        {
            ConnectionAttempt(GetProgressDataAttempt);
        }

        private void GetProgressDataAttempt()
        {
            currentCallDescription = "GET_ProgressData";
            commManager.GetCall(currentCallDescription, this, userDataManager.ReturnAccessToken());
        }
        /// <summary>
        /// Progress counts as present only when it is non-null and has at least one unit. Otherwise
        /// a new record is seeded and posted, and the POST reply comes back here.
        /// </summary>
        public void GetProgressDataResult(ProgressData progressData, ServerResponseError serverResponseError)
        {
            if (progressData != null && progressData.units.Any())
            {
                userDataManager.activeUserData.userSavedData.progressData = progressData;
                if (settings.debugOn)
                    Debug.Log("Next Action after Response: " + nextActionAfterResponse);

                // Only these two steps are acted on; with any other value of
                // nextActionAfterResponse the progress is stored and nothing more happens.
                if (nextActionAfterResponse == "LoadProgressData")
                    ReadyToShowHome();
                else if (nextActionAfterResponse == "ResetUserData")
                    ResetUserDataCompleted();
            }
            else
            {
                Debug.LogWarning("No progressData, Initializing new");
                InitProgressDataOnline();
            }
        }

        /// <summary>
        /// Seeds progress from the dummy JSON file, stores it through activeUserData and copies it
        /// into userSavedData, which PostProgressDataAttempt reads.
        /// </summary>
        private void InitProgressDataOnline()
        {
            RootProgressData rootProgressData = new RootProgressData();
            rootProgressData = Helpers.Tools.LoadDataModelFromJsonFile(rootProgressData, userDataManager.ReturnDummyJsonpath("progressData"), settings.debugOn);
            userDataManager.activeUserData.SetProgressData(rootProgressData.progressData);
            userDataManager.activeUserData.userSavedData.progressData = userDataManager.activeUserData.GetProgressData();
            ConnectionAttempt(PostProgressDataAttempt);
        }

        void PostProgressDataAttempt()
        {
            // Sends whatever progress userSavedData currently holds, wrapped in its root model.
            RootProgressData rootProgressData = new RootProgressData(userDataManager.activeUserData.userSavedData.progressData);
            base.currentCallDescription = "POST_ProgressData";
            commManager.PostCall(currentCallDescription, rootProgressData, this, userDataManager.ReturnAccessToken());
        }

        /// <summary>
        /// Same seeding pattern as for progress; the POST reply reaches GetUserCustomDataResult
        /// with nextActionAfterResponse unchanged.
        /// </summary>
        void InitUserCustomDataOnline()
        {
            Debug.LogWarning("Initialize new userCustomData");
            RootUserCustomData rootUserCustomData = new RootUserCustomData();
            rootUserCustomData = Helpers.Tools.LoadDataModelFromJsonFile(rootUserCustomData, userDataManager.ReturnDummyJsonpath("userCustomData"), settings.debugOn);
            userDataManager.SetUserCustomData(rootUserCustomData.userCustomData);
            userDataManager.activeUserData.userSavedData.userCustomData = userDataManager.activeUserData.GetUserCustomData();
            ConnectionAttempt(PostUserCustomDataAttempt);
        }

        void PostUserCustomDataAttempt()
        {
            RootUserCustomData rootUserCustomData = new RootUserCustomData(userDataManager.activeUserData.userSavedData.userCustomData);
            base.currentCallDescription = "POST_UserCustomData";
            commManager.PostCall(currentCallDescription, rootUserCustomData, this, userDataManager.ReturnAccessToken());
        }


        public void ShowAvatarPanel(bool enable)
        {
            // Avatar items are created only the first time the panel is shown, while the list is
            // still empty.
            if (enable && !avatarPanel.avatarItems.Any())
            {
                avatarPanel.CreateAvatars(avatarManager.ReturnAvatarItems(), true);
            }
            avatarPanel.Show(enable);
        }

        /// <summary>
        /// Saves the chosen avatar and then resumes: offline goes straight to the home flow, online
        /// posts custom data and continues from the reply.
        /// </summary>
        private void AvatarSelected()
        {
            userDataManager.UpdateUserAvatar(avatarPanel.selectedAvatar, useLocalSaves);
            if (commManager.settings.offlineMode)
                LoadProgressDataOffline();
            else
                base.ConnectionAttempt(PostUserCustomDataAttempt);
        }

        /// <summary>
        /// With showMentorSelect on, a player without a mentor gets the selection UI, whose
        /// callback is MentorSelectCompleted, and a stored mentor is reselected by name. With it
        /// off, a player without a mentor gets SelectMentor(null), and the flow goes on to the
        /// level panel.
        /// </summary>
        public void ShowMentorSelection(bool introCompleted)
        {
            if (gameManager.settings.showMentorSelect)
            {
                if (!userDataManager.HasMentor())
                {
                    mentorSelectUI.PrepareAndShow(new NextAction(MentorSelectCompleted, true));
                }
                else
                {
                    mentorManager.SelectMentor(userDataManager.ReturnMentorName());
                    ReadyToSelectLevel(false);
                }
            }
            else
            {
                if (!userDataManager.HasMentor())
                {
                    mentorManager.SelectMentor(null);
                }

                ReadyToSelectLevel(false);
            }
        }

        /// <summary>
        /// Stores the chosen mentor's name; online, the level panel opens only after the
        /// custom-data POST returns, through the "ReadyToSelectLevel" step.
        /// </summary>
        void MentorSelectCompleted(bool newMentor)
        {
            userDataManager.UpdateMentorName(mentorManager.ReturnCurrentMentorSet().name, useLocalSaves);

            if (commManager.settings.offlineMode)
                ReadyToSelectLevel(true);
            else
            {
                nextActionAfterResponse = "ReadyToSelectLevel";
                base.ConnectionAttempt(PostUserCustomDataAttempt);
            }
        }

        private void ReadyToShowHome()
        {
            ShowConnectingPanel(false);

            // The intro runs only when both the game setting and the player's showIntro flag are
            // true; IntroCompleted clears the flag, so it plays once.
            if (gameManager.settings.showIntro && userDataManager.activeUserData.userSavedData.userCustomData.showIntro)
                ShowIntroDialogue();
            else
                ShowMentorSelection(false);
        }

        void ShowIntroDialogue()
        {
            if (settings.debugOn)
                Debug.Log("Show Intro dialogue");

            dialogueUI.CreateDialogue("intro-man", new NextAction(IntroCompleted, false), true, false, true, true);
        }

        public void IntroCompleted(bool skip)
        {
            userDataManager.UpdateShowIntroStatus(false, useLocalSaves);
            ShowMentorSelection(true);
        }

        /// <summary>
        /// Runs each time the level panel is built or rebuilt: task sets are loaded and the music
        /// clip from settings is checked before the panel is shown.
        /// </summary>
        private void ReadyToSelectLevel(bool selectedMentor)
        {
            ShowConnectingPanel(false);
            contentManager.LoadTaskSets();
            CheckMusic(settings.musicClipName);
            ShowLevelSelectionPanel();
        }

        /// <summary>
        /// Shows the panel and updates the score, then either posts results and stops early or
        /// fills the GUI, units and final-result button and reopens a unit if currentUnit is set.
        /// </summary>
        void ShowLevelSelectionPanel()
        {
            levelSelectionPanel.Show(true);

            userDataManager.UpdateScore(useLocalSaves);

            // Online, when UpdateResults returns true, custom data is posted and the reply calls
            // ReadyToSelectLevel, which rebuilds this panel. Offline, the && short-circuits so
            // UpdateResults is never called and gameStatus is set to completed directly, as it
            // also is online when UpdateResults returns false.
            if (userDataManager.AllUnitsCompleted(userDataManager.activeUserData.userSavedData))
            {
                if (!commManager.settings.offlineMode &&
                    finalResultPanel.UpdateResults(userDataManager.activeUserData.userSavedData))
                {
                    nextActionAfterResponse = "ReadyToSelectLevel";
                    base.ConnectionAttempt(PostUserCustomDataAttempt);
                    return;
                }
                else
                {
                    userDataManager.UpdateGameStatus(GameStatus.completed.ToString());
                }
            }

            UpdatePlayerGUI();
            levelManager.Init();
            UpdateLevelSelectionSceneStatus();

            // currentUnit is cleared on entry, on back and on reset, so a unit is reopened only if
            // another part of the game set it after that.
            if (playManager.currentUnit != null)
            {
                OpenSelectedUnit(playManager.currentUnit);
            }
        }

        /// <summary>
        /// Also runs on the "ReturnToLevelSelect" player event, refreshing the score, unit states
        /// and final-result button without rebuilding the panel.
        /// </summary>
        public void UpdateLevelSelectionSceneStatus()
        {
            playerGUI.UpdateScore(userDataManager.ReturnScoreTxt());
            levelManager.UpdateUnits(userDataManager.activeUserData.userSavedData);
            CheckFinalResultButton();
        }

        public void UpdatePlayerGUI()
        {
            playerGUI.UpdateGUI(loginManager.ReturnActiveUserName(), avatarManager.ReturnCurrentAvatarSprite(),
                                localization.Txt(mentorManager.ReturnCurrentMentorSet().nameLocaleKey), mentorManager.ReturnCurrentMentorSet().dialogueSprite);
        }

        void CheckFinalResultButton()
        {
            // The button is visible only when gameStatus equals the text of GameStatus.completed,
            // which ShowLevelSelectionPanel sets once all units are done.
            levelSelectionPanel.finalResultsButton.gameObject.SetActive(userDataManager.activeUserData.userSavedData.userCustomData.gameStatus == GameStatus.completed.ToString());
        }
        
        public void UnitButtonClicked(Unit unit)
        {
            if (settings.debugOn)
                Debug.Log("Clicked Room: " + localization.Txt(levelManager.settings.ReturnUnitLocaleKey(unit.settings)) + ", level: " + unit.settings.level);

            menuManager.PlayDefaultUIButtonSound();
            
            OpenSelectedUnit(unit);
        }

        /// <summary>
        /// Looks up the unit's progress by unitId and passes both to the task panel before
        /// switching state. Special-category units use the lesson of their first task id, so they
        /// need at least one task id and a progress node; while that lesson is unlock or
        /// incomplete, the "final-intro-mentor" dialogue plays first and then leads to
        /// TaskSelection.
        /// </summary>
        private void OpenSelectedUnit(Unit unit)
        {
            var unitProgress = userDataManager.activeUserData.userSavedData.progressData.ReturnNodeById(unit.settings.unitId);
            taskSelectionPanel.UpdateCurrentUnit(unit, unitProgress);
            
            if (unit.settings.categoryId == levelManager.settings.specialCategoryId)
            {
                LessonProgress lessonProgress = unitProgress.ReturnLessonById(unit.settings.taskIds[0]);
                if (lessonProgress.gameState == UnitStatus.unlock.ToString() || lessonProgress.gameState == UnitStatus.incomplete.ToString())
                    dialogueUI.CreateDialogue("final-intro-mentor", new NextAction(TaskSelection), false, false, true, true);
                else
                {
                    TaskSelection();
                }
            }
            else
            {
                TaskSelection();
            }
        }

        void TaskSelection()
        {
            ChangeSceneState(SceneStateType.taskSelection);
        }

        void FinalResultButtonClicked()
        {
            // Results are recomputed before the panel is shown; the return value is not needed
            // here.
            finalResultPanel.UpdateResults(userDataManager.activeUserData.userSavedData);
            ShowFinalResultPanel();
        }
        void ShowFinalResultPanel()
        {
            finalResultPanel.ShowPanel();
        }


        void ResetButtonClicked()
        {
            // ConfirmReset runs only if the player confirms on the panel.
            confirmPanel.Init(localization.Txt(settings.titleLocaleKey), localization.Txt(settings.confirmLocaleKey), localization.Txt(settings.cancelLocaleKey), ConfirmReset);
            confirmPanel.Show(true);
        }

        /// <summary>
        /// Clears the unit and task in progress and resets user data. Offline, the data is saved
        /// locally when saveDummyDataOnEditor is set and the reset finishes at once. Online,
        /// callAttempts is set to zero and custom data is posted; the "ResetUserData" step then
        /// posts progress and ends in ResetUserDataCompleted.
        /// </summary>
        void ConfirmReset()
        {
            playManager.currentUnit = null;
            playManager.currentTaskSavedData = null;
            userDataManager.ResetUserData(false, false);
            if (commManager.settings.offlineMode)
            {
                if (commManager.settings.saveDummyDataOnEditor)
                    userDataManager.SaveActiveUserDataLocally();
                ResetUserDataCompleted();
            }
            else
            {
                nextActionAfterResponse = "ResetUserData";
                callAttempts = 0;
                base.ConnectionAttempt(PostUserCustomDataAttempt);
            }
            // Runs right after the request is sent, without waiting for the reply.
            playManager.ReturnToMenu();
        }

        /// <summary>
        /// Hides the final-result panel and clears the play state again, since this runs after the
        /// server replies as well as offline.
        /// </summary>
        void ResetUserDataCompleted()
        {
            finalResultPanel.Show(false);
            playManager.currentUnit = null;
            playManager.currentTaskSavedData = null;
            playManager.ReturnToMenu();
        }

        void BackButtonClicked()
        {
            // Clearing currentUnit keeps a later visit from reopening the last unit.
            playManager.currentUnit = null;
            ChangeSceneState(SceneStateType.menu);
        }


        public override void OnStateExit(SceneStateType newState)
        {
            // Base exit logic runs before the level panel is hidden.
            base.OnStateExit(newState);
            levelSelectionPanel.Show(false);
        }

        /// <summary>
        /// Base handling runs first. The description is then compared with fixed strings and
        /// settings keys in turn, so the first match wins, and an event that matches none only logs
        /// a warning.
        /// </summary>
        public override void PlayerEvent(string description, params object[] values)
        {
            base.PlayerEvent(description, values);
            
            if (settings.debugOn)
                DebugEvent("PlayerEvent:", description, values);

            if (description.Equals("UnitClicked"))
            {
                // values[0] must be non-null, and only an exact Unit type passes, since GetType is
                // compared rather than using a type test that would also accept subclasses.
                if (values[0].GetType() == typeof(Unit))
                {
                    UnitButtonClicked(values[0] as Unit);
                }
            }
            else if(description == settings.avatarSelected)
            {
                AvatarSelected();
            }
            else if (description.Equals("ReturnToLevelSelect"))
            {
                UpdateLevelSelectionSceneStatus();
            }
            else if (description == settings.finalResultButtonEvent)
            {
                FinalResultButtonClicked();
            }
            else if (description == settings.resetButtonEvent)
            {
                ResetButtonClicked();
            }
            else if (description == settings.backButtonEvent)
            {
                BackButtonClicked();
            }
            else if (description == retryCallButtonEvent)
            {
                RetryCallButtonClicked();
            }
            else if (description == logoutCallButtonEvent)
            {
                LogoutCallButtonClicked();
            }
            else Debug.LogWarning("Missing PlayerEvent: " + description);
        }


    }
}
