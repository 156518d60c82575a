/*
 * Tests reusable UI and audio components one by one in scenes built by hand, without loading the
 * game. Kit.Begin resets the player and captures the log, and Kit.Add creates objects with
 * components the way a loaded scene would. Kit.Scene binds a state manager, data manager and audio
 * manager in a Zenject container for the components that ask for them. Time moves only through
 * PlayerLoop.Frame and PlayerLoop.Run, so each timed assertion is placed against known durations.
 * Every test ends with Kit.Clean, which fails on any exception the player logged while running
 * Unity messages.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Template.Helpers;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using Zenject;

namespace Template.Tests
{
    /// <summary>What the toolkit tests share: a fresh player with its log kept, and the small scene parts a caller builds.</summary>
    static class Kit
    {
        /// <summary>
        /// Fresh clears the log writer, so the capture is set only after it.
        /// </summary>
        public static StringWriter Begin()
        {
            TestEnv.Fresh();
            StringWriter log = new StringWriter();
            Debug.logWriter = log;
            return log;
        }

        /// <summary>The player logs an exception thrown in a Unity message and goes on; a test must not have any.</summary>
        public static void Clean(StringWriter log) => Assert.DoesNotContain("Exception: ", log.ToString());

        /// <summary>A scene object named name (under parent), its component added as a loaded scene adds it.</summary>
        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            GameObject gameObject = new GameObject(name);
            // With worldPositionStays false, the new object keeps its local position under the
            // parent.
            if (parent != null) gameObject.transform.SetParent(parent, false);
            // Adding through SceneLoading gives the component the same start-up a scene load
            // gives.
            return SceneLoading.Add<T>(gameObject);
        }

        /// <summary>A container with the game state, data and audio managers that toolkit components ask for.</summary>
        public static DiContainer Scene(GameState gameState, out StateManager state, out AudioManager audio, SoundSettings sound = null)
        {
            // Binds what toolkit components ask for: the state manager, the data manager with its
            // settings, the sound settings (a new empty set if none is given) and the audio
            // manager.
            DiContainer container = new DiContainer();
            state = new StateManager();
            container.BindInstance(state);
            container.BindInstance(new DataManager.Settings());
            container.Bind<DataManager>().AsSingle();
            container.BindInstance(sound ?? new SoundSettings());
            // The audio manager is made as a scene object, not by the container, so it is injected
            // explicitly.
            audio = Add<AudioManager>("audio");
            container.BindInstance(audio);
            container.Inject(audio);
            // The state is switched last, after the audio manager is bound and injected.
            state.SwitchState(gameState);
            return container;
        }

        /// <summary>A part of the game that the job does not reach.</summary>
        public static void Absent<T>(DiContainer container) => container.Bind<T>().FromInstance(null);

        /// <summary>
        /// The audio manager finds clips by description, while the tests read the clip's name, so
        /// both are set to the same text.
        /// </summary>
        public static ClipSet Clip(string name) => new ClipSet { description = name, clip = new AudioClip { name = name } };

        /// <summary>
        /// Calls the button's click handler directly, with an event that has no event system.
        /// </summary>
        public static void Click(Button button) => button.OnPointerClick(new PointerEventData(null));

        /// <summary>
        /// All keys go down before the single frame, so a combination like Shift+Tab is seen
        /// together.
        /// </summary>
        public static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys) Input.PressKey(key);
            PlayerLoop.Frame();
        }

        /// <summary>Sets a serialized private field, as the Inspector does.</summary>
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    public class ToolkitTests
    {
        [Fact]
        public void T1_AudioManager_PlaysSwapsFollowsPauseAndFades()
        {
            StringWriter log = Kit.Begin();
            // Each fade in this test takes half a second.
            SoundSettings sound = new SoundSettings { fadeDuration = 0.5f };
            sound.musicClips.AddRange(new[] { Kit.Clip("menu"), Kit.Clip("play") });
            sound.effectClips.AddRange(new[] { Kit.Clip("click"), Kit.Clip("win") });
            Kit.Scene(GameState.inGame, out StateManager state, out AudioManager audio, sound);
            // One frame lets the new components run their start-up before the first call.
            PlayerLoop.Frame();

            audio.SelectAndStartMusic(false, "menu");
            Assert.True(audio.IsMusicPlaying("menu"));
            audio.PauseMusic(true);
            Assert.False(audio.musicSource.isPlaying);
            audio.PauseMusic(false);
            Assert.True(audio.IsMusicPlaying("menu"));

            // A swap fades the old music out, then the new one in.
            audio.SwapMusic("play");
            // At 0.3 s into the swap the old clip is still fading out. By 1.1 s both half-second
            // fades are done, and the new clip plays at full volume.
            PlayerLoop.Run(0.3f);
            Assert.Equal("menu", audio.musicSource.clip.name);
            Assert.InRange(audio.musicSource.volume, 0.05f, 0.9f);
            PlayerLoop.Run(0.8f);
            Assert.True(audio.IsMusicPlaying("play"));
            Assert.Equal(1f, audio.musicSource.volume, 3);

            // The music follows the state manager. Pausing the game pauses it after a frame, and
            // going back in game resumes it.
            state.SwitchState(GameState.paused);
            PlayerLoop.Frame();
            Assert.False(audio.musicSource.isPlaying);
            state.SwitchState(GameState.inGame);
            PlayerLoop.Frame();
            Assert.True(audio.musicSource.isPlaying);

            // A zero delay plays the effect at once on the effect source. The default UI click
            // goes to its own UI source.
            audio.PlayEffectClip(0f, "win");
            Assert.Equal("win", audio.effectSource.lastOneShot.name);
            audio.PlayDefaultUIClick();
            Assert.Equal("click", audio.uiSource.lastOneShot.name);
            // With a half-second delay, the click has not played at 0.3 s, so the last one-shot is
            // still the earlier effect. It has played by 0.6 s.
            audio.PlayEffectClip(0.5f, "click");
            PlayerLoop.Run(0.3f);
            Assert.Equal("win", audio.effectSource.lastOneShot.name);
            PlayerLoop.Run(0.3f);
            Assert.Equal("click", audio.effectSource.lastOneShot.name);

            // After a second the fade-out has left the music at volume 0 and stopped. The fade-in
            // then starts it again at full volume.
            audio.FadeSource(0f, 5f, audio.musicSource, Fade.Out, AudioControl.Stop);
            PlayerLoop.Run(1f);
            Assert.Equal(0f, audio.musicSource.volume);
            Assert.False(audio.musicSource.isPlaying);
            audio.FadeSource(0f, 5f, audio.musicSource, Fade.In, AudioControl.Play);
            PlayerLoop.Run(1f);
            Assert.True(audio.musicSource.isPlaying);
            Assert.Equal(1f, audio.musicSource.volume, 3);

            // Ambient started while effects are off stays paused.
            sound.ambientClips.Add(Kit.Clip("birds"));
            sound.effectsOn = false;
            audio.SelectAndStartAmbient(false, "birds");
            // The clip is assigned even though the source does not start.
            Assert.Equal("birds", audio.ambientSource.clip.name);
            Assert.False(audio.ambientSource.isPlaying);
            Kit.Clean(log);
        }

        [Fact]
        public void T4_CustomList_AddsSelectsAndClearsItems()
        {
            StringWriter log = Kit.Begin();
            // Unlike AddListener, a persistent listener is part of the prefab's serialized data,
            // so each clone's button calls its own Selected.
            GameObject prefab = SceneLoading.Prefab("item");
            CustomListItem prefabItem = SceneLoading.Add<CustomListItem>(prefab);
            UnityEventTools.AddPersistentListener(prefabItem.button.onClick, prefabItem.Selected);
            CustomList list = Kit.Add<CustomList>("list");
            list.settings.itemPrefab = prefab;
            // -2 cannot be mistaken for a real index or for -1.
            int selected = -2;
            list.onItemSelected.AddListener(index => selected = index);

            // Each id is paired with the text at the same position, so the second item shows the
            // second text.
            list.AddItems(list.PrepareListItemsContent(new List<string> { "a", "b" }, new List<string> { "Anna", "Bob" }));
            Assert.Equal(2, list.itemParent.transform.childCount);
            Assert.Equal("Bob", list.items[1].textMesh.text);
            // A click on an item reports its index and makes it the selected item.
            Kit.Click(list.items[1].button);
            Assert.Equal(1, selected);
            Assert.Same(list.items[1], list.selectedItem);
            // Selection by id works without a click.
            list.SelectItem("a");
            Assert.Same(list.items[0], list.selectedItem);

            list.ClearItems();
            // Destroyed objects leave only at the end of a frame, so one frame runs before the
            // child count is checked.
            PlayerLoop.Frame();
            Assert.Empty(list.items);
            Assert.Equal(0, list.itemParent.transform.childCount);
            Kit.Clean(log);
        }

        [Fact]
        public void T4_CustomDropdownList_OpensSelectsAndRaisesItemActions()
        {
            StringWriter log = Kit.Begin();
            GameObject prefab = SceneLoading.Prefab("option");
            CustomDropdownItem prefabItem = SceneLoading.Add<CustomDropdownItem>(prefab);
            // Both the item button and its action button are wired on the prefab, so every clone
            // carries both.
            UnityEventTools.AddPersistentListener(prefabItem.button.onClick, prefabItem.Selected);
            UnityEventTools.AddPersistentListener(prefabItem.actionButton.onClick, prefabItem.Activate);
            CustomDropdownList dropdown = Kit.Add<CustomDropdownList>("users");
            dropdown.settings.itemPrefab = prefab;
            int picked = -1;
            string action = null;
            dropdown.onItemSelected.AddListener(index => picked = index);
            // The action reports the item's description followed by its index.
            dropdown.onItemAction.AddListener((description, index) => action = description + index);

            dropdown.AddItems(new List<CustomDropdownItem.Settings> { new CustomDropdownItem.Settings("Anna"), new CustomDropdownItem.Settings("Bob") });
            Assert.Equal(2, dropdown.ReturnItemCount());
            // The item overlay stays hidden until the main button opens it.
            Assert.False(dropdown.itemOverlay.activeSelf);
            dropdown.MainButtonClicked();
            Assert.True(dropdown.itemOverlay.activeSelf);

            CustomDropdownItem bob = dropdown.itemParent.transform.GetChild(1).GetComponent<CustomDropdownItem>();
            // Picking an item reports its index and closes the overlay.
            Kit.Click(bob.button);
            Assert.Equal(1, picked);
            Assert.False(dropdown.itemOverlay.activeSelf);
            // Selecting by index puts the item's text on the main button.
            dropdown.SelectItem(1);
            Assert.Equal("Bob", dropdown.mainButtonTxt.text);

            // The action button shows while the pointer is over its item.
            Assert.False(bob.actionButton.gameObject.activeSelf);
            // Entering the item with the pointer shows its action button. A null event is enough
            // here.
            bob.OnPointerEnter(null);
            Kit.Click(bob.actionButton);
            Assert.Equal("Bob1", action);
            // Using the action also makes that item the selected one.
            Assert.Same(bob, dropdown.selectedItem);
            Kit.Clean(log);
        }

        [Fact]
        public void T5_UISelectorManager_RowsSelectIntFloatAndRangeValues()
        {
            StringWriter log = Kit.Begin();
            GameObject prefab = SceneLoading.Prefab("selector");
            UISelectorItem prefabRow = SceneLoading.Add<UISelectorItem>(prefab);
            // The slider itself is passed as the argument, so the row can read the new value from
            // it.
            UnityEventTools.AddObjectPersistentListener<Slider>(prefabRow.slider.onValueChanged, prefabRow.UpdateSettingValue, prefabRow.slider);
            UISelectorInstaller installer = new GameObject("installer").AddComponent<UISelectorInstaller>();
            installer.settings.uISelectorItemPrefab = prefab;
            UISelectorManager manager = new GameObject("selectors").AddComponent<UISelectorManager>();
            SceneContext context = new GameObject("context").AddComponent<SceneContext>();
            context.Installers.Add(installer);
            // Running the context installs the prefab binding and injects the scene's objects, the
            // manager among them, before any row is created.
            context.Run();

            SettingInt lives = new SettingInt { text = "Lives" };
            lives.items.AddRange(new[] { 1, 3, 5 });
            SettingIntMinMax enemies = new SettingIntMinMax { text = "Enemies" };
            enemies.items.AddRange(new[] { new IntMinMax { min = 10, max = 11 }, new IntMinMax { min = 20, max = 21 } });
            SettingFloat speed = new SettingFloat { text = "Speed" };
            speed.items.AddRange(new[] { 0.5f, 2f });
            SettingFloatMinMax gravity = new SettingFloatMinMax { text = "Gravity" };
            gravity.items.AddRange(new[] { new FloatMinMax { min = 1f, max = 1f }, new FloatMinMax { min = 9f, max = 9f } });
            // One row is created for each setting, in this order.
            foreach (SettingItem setting in new SettingItem[] { lives, enemies, speed, gravity })
            {
                manager.CreateUISelectorItem(setting);
            }

            UISelectorItem[] rows = manager.GetComponentsInChildren<UISelectorItem>();
            Assert.Equal(4, rows.Length);
            Assert.Equal("Lives", rows[0].textMesh.text);
            // The slider runs over item indexes. Three items give a maximum of 2, and the starting
            // value 0 selects the first item, 1.
            Assert.Equal(2f, rows[0].slider.maxValue);
            Assert.Equal(1, lives.ReturnSelected());
            // Index 2 selects 5, and index 1 selects the second item of each other setting.
            rows[0].slider.value = 2;
            for (int i = 1; i < 4; i++) rows[i].slider.value = 1;
            Assert.Equal(5, lives.ReturnSelected());
            // The range items are narrow, 20 to 21 and 9 to 9, and the assertions expect 20 and 9
            // from them.
            Assert.Equal(20, enemies.ReturnSelected());
            Assert.Equal(2f, speed.ReturnSelected());
            Assert.Equal(9f, gravity.ReturnSelected());
            Kit.Clean(log);
        }

        [Fact]
        public void T6_UITabNavigator_TabAndShiftTabMoveTheSelection()
        {
            StringWriter log = Kit.Begin();
            Kit.Add<EventSystem>("events");
            // Each button is placed by height, and they are made out of visual order to show that
            // the Tab order comes from position.
            Button Make(string name, float y)
            {
                Button button = Kit.Add<Button>(name);
                button.transform.position = new Vector3(0f, y, 0f);
                return button;
            }
            // Creation order is bottom, top, middle, but Tab goes top, middle, bottom.
            Button bottom = Make("bottom", 0f), top = Make("top", 100f), middle = Make("middle", 50f);
            UITabNavigator navigator = Kit.Add<UITabNavigator>("navigator");
            navigator.keyCodes = new[] { KeyCode.Tab };
            navigator.wrapAround = true;
            // One frame lets the navigator start and collect the buttons present at that moment.
            PlayerLoop.Frame();

            GameObject Tab(bool shift)
            {
                // Shift is pressed in the same frame as Tab.
                if (shift) Kit.Press(KeyCode.LeftShift, KeyCode.Tab);
                else Kit.Press(KeyCode.Tab);
                return EventSystem.current.currentSelectedGameObject;
            }
            Assert.Same(top.gameObject, Tab(false));
            Assert.Same(middle.gameObject, Tab(false));
            Assert.Same(bottom.gameObject, Tab(false));
            // With wrap-around on, Tab from the last control goes back to the first, and Shift+Tab
            // from the first goes to the last.
            Assert.Same(top.gameObject, Tab(false));
            Assert.Same(bottom.gameObject, Tab(true));
            Assert.Same(middle.gameObject, Tab(true));
            // A control made after Start is left out of the order: Shift+Tab from it wraps to the last one.
            Make("late", 200f).Select();
            Assert.Same(bottom.gameObject, Tab(true));
            Kit.Clean(log);
        }

        [Fact]
        public void T7_QuestionGUI_ShowsTheQuestionOnceItsScrollIsOpen()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = Kit.Scene(GameState.inGame, out _, out _);
            // The question GUI's settings must be bound before injection.
            container.BindInstance(new Template.Bullying.QuestionGUI.Settings());
            Template.Bullying.QuestionGUI question = Kit.Add<Template.Bullying.QuestionGUI>("question");
            // The scroll is a child of the question, so injecting the question's object injects it
            // too.
            ScrollGUI scroll = Kit.Add<ScrollGUI>("scroll", question.transform);
            question.scrollGUI = scroll;
            // The links run both ways: the question holds the scroll, and the scroll's reporter is
            // the question's object.
            scroll.reporter = question.gameObject;
            // The scroll acts only in the in-game state, which Kit.Scene set.
            scroll.settings.activeStates.Add(GameState.inGame);
            scroll.settings.openSpeed = scroll.settings.closeSpeed = 2f;
            scroll.settings.startDelay = 0.2f;
            container.InjectGameObject(question.gameObject);

            // Closing at once leaves the text hidden.
            question.ToggleScrollImmediate(false);
            Assert.False(question.questionTxt.enabled);
            // The text is set straight away but shown only once the scroll has opened.
            question.ShowNextQuestion(true, "Who can help?", 1);
            Assert.Equal("Who can help?", question.questionTxt.text);
            // With the 0.2 s start delay, the scroll is partway open at 0.45 s and the text is
            // still hidden. By 0.95 s it is fully open and the text shows.
            PlayerLoop.Run(0.45f);
            Assert.InRange(scroll.leftTopPanel.fillAmount, 0.2f, 0.8f);
            Assert.False(question.questionTxt.enabled);
            PlayerLoop.Run(0.5f);
            Assert.True(scroll.IsOpen());
            Assert.True(question.questionTxt.enabled);

            // Hiding disables the text at once. The scroll closes over the next second and ends
            // with no fill.
            question.ShowNextQuestion(false);
            Assert.False(question.questionTxt.enabled);
            PlayerLoop.Run(1f);
            Assert.True(scroll.IsClosed());
            Assert.Equal(0f, scroll.rightBottomPanel.fillAmount);

            // Deactivated while opening, the scroll opens on the next toggle once active again.
            scroll.Toggle(0f, true);
            PlayerLoop.Run(0.2f);
            scroll.gameObject.SetActive(false);
            scroll.gameObject.SetActive(true);
            scroll.Toggle(0f, true);
            PlayerLoop.Run(1f);
            Assert.True(scroll.IsOpen());
            Kit.Clean(log);
        }

        [Fact]
        public void T8_PopUpManager_PopUpFloatsUpFadesAndIsDestroyed()
        {
            StringWriter log = Kit.Begin();
            DiContainer container = Kit.Scene(GameState.inGame, out _, out _);
            // The prefab carries the pop-up component, and the factory below makes each pop-up
            // from it.
            GameObject prefab = SceneLoading.Prefab("popUp");
            SceneLoading.Add<CollectiblePopUp>(prefab);
            Sprite coin = new Sprite { name = "coin" };
            PopUpManager.Settings settings = new PopUpManager.Settings();
            settings.defaultSettings.suffix = "!";
            // The coin entry supplies the sprite and the prefix, and the suffix comes from the
            // defaults.
            settings.popUpItems.Add(new PopUpManager.CollectiblePopUpItem { collectibleType = CollectibleType.Coin, sprite = coin, prefix = "Coins " });
            container.BindInstance(settings);
            container.BindFactory<CollectiblePopUp, CollectiblePopUp.Factory>().FromComponentInNewPrefab(prefab);
            container.Bind<PopUpManager>().AsSingle();
            GameObject target = new GameObject("target");
            target.transform.position = new Vector3(0f, 2f, 0f);

            // Prefix, signed amount and default suffix give "Coins +5!".
            CollectiblePopUp popUp = container.Resolve<PopUpManager>().CreatePopUpAndReturn(target.transform, CollectibleType.Coin, 5);
            Assert.Equal("Coins +5!", popUp.textMesh.text);
            Assert.Same(coin, popUp.icon.sprite);
            // After a second the pop-up has risen above its start height of 2 and is still fully
            // opaque. By 1.75 s it is partly faded, and by 2.25 s it is gone.
            PlayerLoop.Run(1f);
            Assert.InRange(popUp.transform.position.y, 2.5f, 5f);
            Assert.Equal(1f, popUp.textMesh.canvasRenderer.GetAlpha());
            PlayerLoop.Run(0.75f);
            Assert.InRange(popUp.textMesh.canvasRenderer.GetAlpha(), 0.05f, 0.95f);
            PlayerLoop.Run(0.5f);
            // Unity's equality operator reports a destroyed object as null, so this checks the
            // destruction.
            Assert.True(popUp == null);
            Kit.Clean(log);
        }

        /// <summary>
        /// Builds a button bar with a play, a pause and a replay control, each a child object that
        /// the bar shows or hides.
        /// </summary>
        static VideoButtonBar Bar(string name, Transform parent)
        {
            VideoButtonBar bar = Kit.Add<VideoButtonBar>(name, parent);
            foreach (ControlType type in new[] { ControlType.play, ControlType.pause, ControlType.replay })
            {
                GameObject button = new GameObject(type.ToString());
                button.transform.SetParent(bar.transform, false);
                bar.mediaControls.Add(new VideoButtonBar.MediaControl { controlType = type, button = button });
            }
            return bar;
        }

        /// <summary>
        /// Tells whether the bar's control of that type is shown. First throws if the bar has none
        /// of that type.
        /// </summary>
        static bool Shown(VideoButtonBar bar, ControlType type) => bar.mediaControls.First(control => control.controlType == type).button.activeSelf;

        [Fact]
        public void T9_VideoPanel_PlaysPausesSkipsReplaysAndEnds()
        {
            StringWriter log = Kit.Begin();
            VideoPanel panel = Kit.Add<VideoPanel>("video");
            panel.videoPlayer.targetTexture = new RenderTexture();
            panel.settings.useButtonBar = true;
            panel.settings.pauseOnClick = true;
            // One bar serves the window and one fullscreen, and only the window bar shows outside
            // fullscreen.
            panel.UIWindow = Bar("window", panel.transform);
            panel.UIFullscreen = Bar("fullscreen", panel.transform);
            // The progress bar's private fields are set as the Inspector would. Its own transform
            // is the fill parent, so press positions are measured against it.
            VideoProgressBar progress = new GameObject("progress").AddComponent<VideoProgressBar>();
            progress.transform.SetParent(panel.transform, false);
            RectTransform fill = (RectTransform)new GameObject("fill").transform;
            fill.SetParent(progress.transform, false);
            Kit.Set(progress, "videoPlayer", panel.videoPlayer);
            Kit.Set(progress, "fillParent", (RectTransform)progress.transform);
            Kit.Set(progress, "fillRect", fill);
            Kit.Set(progress, "handleRect", (RectTransform)new GameObject("handle").transform);
            VideoStatusIcon statusIcon = Kit.Add<VideoStatusIcon>("status", panel.transform);
            // The status icon's tween lasts 0.3 s. The first sprite is the paused icon and the
            // second the playing icon.
            Kit.Set(statusIcon, "settings", new VideoStatusIcon.Settings { maxScaleValue = 1f, tweenTime = 0.3f, ease = Ease.Linear, statusIcons = new List<Sprite> { new Sprite { name = "paused" }, new Sprite { name = "playing" } } });
            // The icon starts hidden and appears on a click on the video.
            statusIcon.gameObject.SetActive(false);
            panel.statusIcon = statusIcon;
            // Init runs after every reference is set.
            panel.Init();
            int ended = 0;
            panel.onVideoEnd.AddListener(() => ended++);

            panel.PlayClip(new VideoClip { name = "intro", length = 2 });
            Assert.True(panel.IsPlaying);
            Assert.True(panel.UIWindow.gameObject.activeSelf);
            Assert.False(panel.UIFullscreen.gameObject.activeSelf);
            Assert.True(Shown(panel.UIWindow, ControlType.pause));
            Assert.False(Shown(panel.UIWindow, ControlType.play));
            PlayerLoop.Run(0.5f);
            // Half a second into a two-second clip the fill is about a quarter, and the fill's
            // right anchor matches it.
            Assert.InRange(progress.ProgressBarFill(), 0.2f, 0.3f);
            Assert.Equal(progress.ProgressBarFill(), fill.anchorMax.x, 3);

            panel.OnPausedPressed();
            double time = panel.videoPlayer.time;
            PlayerLoop.Run(0.5f);
            // While paused, the playback time does not move.
            Assert.Equal(time, panel.videoPlayer.time);
            Assert.True(Shown(panel.UIWindow, ControlType.play));
            panel.OnPlayPressed();
            Assert.True(panel.IsPlaying);

            // A press three quarters along the bar skips to three quarters of the clip.
            progress.OnPointerDown(new PointerEventData(null) { position = new Vector2(25f, 0f) });
            Assert.Equal(45, panel.videoPlayer.frame);
            // From three quarters, 1.5 s, another 0.6 s passes the end. The end event fires once
            // and the replay control shows.
            PlayerLoop.Run(0.6f);
            Assert.Equal(1, ended);
            Assert.False(panel.IsPlaying);
            Assert.True(Shown(panel.UIWindow, ControlType.replay));
            panel.OnReplayPressed();
            Assert.True(panel.IsPlaying);
            // Replay starts again from the beginning.
            Assert.True(panel.videoPlayer.time < 0.1);

            // The windowed size is kept so the test can check it returns after fullscreen.
            Vector2 size = panel.videoTexture.sizeDelta;
            panel.OnFullScreenPressed();
            Assert.True(panel.IsFullScreen);
            Assert.True(panel.fullscreenCover.activeSelf);
            // Fullscreen stretches the video to its parent's full anchors and shows a cover.
            Assert.Equal(Vector2.one, panel.videoTexture.anchorMax);
            panel.OnFullScreenPressed();
            Assert.False(panel.fullscreenCover.activeSelf);
            Assert.Equal(size, panel.videoTexture.sizeDelta);

            // A click on the video pauses it and pops up the status icon, which then hides.
            panel.OnPointerDown(null);
            Assert.False(panel.IsPlaying);
            Assert.True(statusIcon.gameObject.activeSelf);
            Assert.Equal("paused", statusIcon.GetComponentInChildren<Image>(true).sprite.name);
            // 0.4 s is longer than the 0.3 s tween, so the icon has hidden again.
            PlayerLoop.Run(0.4f);
            Assert.False(statusIcon.gameObject.activeSelf);

            // A video can also be played by URL, which is passed to the player.
            panel.PlayClip("https://example.org/clip.mp4");
            Assert.True(panel.IsPlaying);
            Assert.Equal("https://example.org/clip.mp4", panel.videoPlayer.url);
            // Closing counts as an end of the video and hides the panel.
            panel.OnClosedClicked();
            Assert.Equal(2, ended);
            Assert.False(panel.gameObject.activeSelf);

            // With its player field unset, a panel uses the player on its own object once enabled.
            GameObject bare = new GameObject("bare");
            // The object stays inactive while its components are added, so nothing runs before the
            // end event is set.
            bare.SetActive(false);
            VideoPlayer barePlayer = bare.AddComponent<VideoPlayer>();
            VideoPanel barePanel = bare.AddComponent<VideoPanel>();
            barePanel.onVideoEnd = new UnityEngine.Events.UnityEvent();
            // Activation enables the panel, and with no player set it takes the one on its own
            // object.
            bare.SetActive(true);
            Assert.Same(barePlayer, barePanel.videoPlayer);
            Kit.Clean(log);
        }
    }
}
