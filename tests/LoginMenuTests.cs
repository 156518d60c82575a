/*
 * Plays the offline login, user, language, exit, menu, options and help flows through text
 * commands. Each test checks both the rendered screen text and the JSON files the game writes to
 * the folder named by UNITY_PERSISTENT_DATA_PATH. Game.Start opens a session, and Game.Do runs
 * clicks, typing, hovers and slides, returning the screen text that the assertions search as
 * substrings. Helpers read the saved files straight from disk and resolve services from the
 * scene's Zenject container, so in-memory state is checked too, not just the UI.
 */
using System;
using System.IO;
using Template.Bullying;
using Template.Helpers;
using Template.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace Template.Tests
{
    /// <summary>G2 to G9, offline: login, users, language, exit, menu, options and help, played from the login screen.</summary>
    public class LoginMenuTests
    {
        /// <summary>
        /// Reads the whole file from the persistent data folder. If the environment variable is
        /// unset, Path.Combine throws on the null path.
        /// </summary>
        static string DataFile(string name) =>
            File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH"), name));

        /// <summary>
        /// The file name is taken from the scene's save settings, so a renamed file in the settings
        /// needs no change here.
        /// </summary>
        static string UserListFile() => DataFile(Scene.settings.saveUtility.userListFileName);

        /// <summary>
        /// Passing true lets FindObjectOfType also return a SceneContext on an inactive object.
        /// </summary>
        static T Resolve<T>() => UnityEngine.Object.FindObjectOfType<SceneContext>(true).Container.Resolve<T>();

        /// <summary>Opens the new-user panel, types the name and confirms it.</summary>
        static string AddUser(string name) =>
            Game.Do("click newUserButton", "type userNameInput " + name, "click NewUserPanel/okButton");

        [Fact]
        public void G2_LoginFromUserList_OpensMenuWithPickedUser()
        {
            // With no saved users the default user is added and saved.
            string screen = Game.Start();
            // Game.Start without a folder leaves no saved users at this point, so the main button
            // shows the default user.
            Assert.Contains("mainButtonTxt: \"Player\"", screen);
            Assert.Contains("\"Player\"", UserListFile());

            AddUser("Anna");
            screen = Game.Do("click mainButton");
            // List items are told apart by a #n suffix in list order, and the default user comes
            // first because it was added first.
            Assert.Contains("UserItem(Clone)#1/button/textMesh: \"Player\"", screen);
            Assert.Contains("UserItem(Clone)#2/button/textMesh: \"Anna\"", screen);

            // Picking an item makes it active and saves the list.
            screen = Game.Do("click UserItem(Clone)#1/button");
            Assert.Contains("mainButtonTxt: \"Player\"", screen);
            // The saved index is 0 because Player is the first item in the list.
            Assert.Contains("\"activeUserIndex\": 0", UserListFile());

            screen = Game.Do("click loginButton");
            Assert.Contains("MainMenuPanel/userName: \"Player\"", screen);

            // A removed last user leaves the list empty: Login is off.
            Game.Do("click logoutButton", "click mainButton", "hover UserItem(Clone)#2/button",
                "click UserItem(Clone)#2/actionButton", "click confirmButton",
                "hover UserItem(Clone)/button", "click UserItem(Clone)/actionButton");
            screen = Game.Do("click confirmButton");
            // With no users left, there is no one to log in, and the button is disabled.
            Assert.Contains("LoginPanel/loginButton [button, disabled]", screen);
        }

        [Fact]
        public void G3_NewUser_RefusesEmptyAndExistingNames_AndSavesNewName()
        {
            Game.Start();
            // An empty name is rejected before any duplicate check.
            string screen = Game.Do("click newUserButton", "click NewUserPanel/okButton");
            Assert.Contains("NewUserPanel/infoTxt: \"Please type a name.\"", screen);
            // Player already exists as the default user, so it counts as a taken name.
            screen = Game.Do("type userNameInput Player", "click NewUserPanel/okButton");
            Assert.Contains("NewUserPanel/infoTxt: \"This name is already taken.\"", screen);

            screen = Game.Do("type userNameInput Anna", "click NewUserPanel/okButton");
            Assert.DoesNotContain("NewUserPanel", screen);
            Assert.Contains("mainButtonTxt: \"Anna\"", screen);
            Assert.Contains("\"Anna\"", UserListFile());
            Assert.Contains("textMesh: \"Anna\"", Game.Do("click mainButton"));
        }

        [Fact]
        public void G4_RemoveUser_AsksByName_CancelKeeps_ConfirmRemoves()
        {
            Game.Start();
            AddUser("Anna");
            string screen = Game.Do("click mainButton", "hover UserItem(Clone)#2/button", "click UserItem(Clone)#2/actionButton");
            // The confirmation text names the user about to be removed.
            Assert.Contains("ConfirmPanel/confirmTxt: \"Remove the player Anna?\"", screen);

            screen = Game.Do("click cancelButton");
            // Cancel leaves Anna both on screen and in the saved list.
            Assert.Contains("textMesh: \"Anna\"", screen);
            Assert.Contains("\"Anna\"", UserListFile());

            // mainButton is clicked twice after confirming, and the resulting screen must show
            // Player and no trace of Anna.
            screen = Game.Do("click UserItem(Clone)#2/actionButton", "click confirmButton", "click mainButton", "click mainButton");
            Assert.Contains("textMesh: \"Player\"", screen);
            Assert.DoesNotContain("Anna", screen);
            Assert.DoesNotContain("Anna", UserListFile());
        }

        [Fact]
        public void G5_Language_SwitchesLocalizedTexts()
        {
            Game.Start();
            string screen = Game.Do("click languageButton");
            Assert.Contains("textMesh: \"English\"", screen);
            Assert.Contains("textMesh: \"Español\"", screen);

            screen = Game.Do("click Español/button");
            Assert.Contains("LoginPanel/loginButton", screen);
            Assert.DoesNotContain("LanguagePanel", screen);
            // The chosen language is stored as its code, "es", on the data manager.
            Assert.Equal("es", Scene.settings.dataManager.language);

            screen = Game.Do("click LoginPanel/exitButton");
            // The exit confirmation and its button label are now in Spanish.
            Assert.Contains("confirmTxt: \"¿Quieres salir del juego?\"", screen);
            Assert.Contains("confirmButtonTxt: \"Sí\"", screen);
            screen = Game.Do("click cancelButton", "click newUserButton", "click NewUserPanel/okButton");
            // The cancel shows the exit panel closes cleanly, and the new-user message also
            // follows the new language.
            Assert.Contains("NewUserPanel/infoTxt: \"Escribe un nombre, por favor.\"", screen);
        }

        [Fact]
        public void G6_Exit_AsksThenQuits_FromLoginAndMenu()
        {
            Game.Start();
            Assert.Contains("confirmTxt: \"Do you want to leave the game?\"", Game.Do("click LoginPanel/exitButton"));
            Game.Do("click cancelButton");
            // Cancel must not set the quit flag.
            Assert.False(PlayerLoop.quitRequested);
            Game.Do("click LoginPanel/exitButton", "click confirmButton");
            Assert.True(PlayerLoop.quitRequested);

            Game.Start();
            // A new Game.Start begins with the flag false, so the menu exit is checked on its own.
            Assert.False(PlayerLoop.quitRequested);
            Assert.Contains("confirmTxt: \"Do you want to leave the game?\"", Game.Do("click loginButton", "click MainMenuPanel/exitButton"));
            Game.Do("click confirmButton");
            Assert.True(PlayerLoop.quitRequested);
        }

        [Fact]
        public void G7_Menu_ShowsName_AndButtonsGoWhereTheirNamesSay()
        {
            Game.Start();
            AddUser("Anna");
            string screen = Game.Do("click loginButton");
            Assert.Contains("MainMenuPanel/userName: \"Anna\"", screen);

            Assert.Contains("OptionsPanel/resumeButton", Game.Do("click MainMenuPanel/optionsButton"));
            Assert.Contains("HelpPanel/closeButton", Game.Do("click resumeButton", "click helpButton"));

            // Keeps a reference so the object after logout can be compared to it.
            PlayerData before = Resolve<UserDataManager>().activeUserData;
            screen = Game.Do("click HelpPanel/closeButton", "click logoutButton");
            Assert.Contains("LoginPanel/loginButton", screen);
            Assert.DoesNotContain("ConfirmPanel", screen);
            // Logout replaces the active user's data object rather than keeping the same instance.
            Assert.NotSame(before, Resolve<UserDataManager>().activeUserData);

            screen = Game.Do("click loginButton", "click playButton");
            // Anna is a new user, so Play opens the level selection with the avatar panel first.
            Assert.Equal(SceneStateType.levelSelection, Resolve<SceneStateManager>().CurrentState);
            Assert.Contains("AvatarPanel", screen);
        }

        [Fact]
        public void G8_Options_ChangeSoundAndSavedSettings_ResumeReturnsToMenu()
        {
            Game.Start();
            string folder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            string screen = Game.Do("click loginButton", "click optionsButton");
            // The options panel opened from the menu has no exit button.
            Assert.DoesNotContain("OptionsPanel/exitButton", screen);

            Game.Do("click musicToggle", "click sfxToggle", "slide musicSlider 0.3", "slide sfxSlider 0.5");
            AudioManager audio = UnityEngine.Object.FindObjectOfType<AudioManager>();
            SoundSettings sound = Scene.settings.helpersSettings.soundSettings;
            Assert.False(sound.musicOn);
            Assert.False(sound.effectsOn);
            // Volumes are compared to three decimal places, since float values may not be exact.
            Assert.Equal(0.3f, audio.musicSource.volume, 3);
            Assert.Equal(0.5f, audio.effectSource.volume, 3);
            // With music toggled off, the music source must not be playing.
            Assert.False(audio.musicSource.isPlaying);

            screen = Game.Do("click resumeButton");
            Assert.Contains("MainMenuPanel/playButton", screen);
            // The settings file is written by the time the menu is back after Resume.
            string saved = DataFile(Scene.settings.saveUtility.settingsFileName);
            Assert.Contains("\"music-on\": false", saved);
            Assert.Contains("\"music-volume\": 0.3", saved);

            // The next start reads the saved settings back.
            Game.Start(folder);
            screen = Game.Do("click loginButton", "click optionsButton");
            // The toggle and slider show the saved values rather than defaults.
            Assert.Contains("musicToggle [toggle off]", screen);
            Assert.Contains("sfxSlider [slider 0.5]", screen);
        }

        [Fact]
        public void G9_Help_OpensAndCloses()
        {
            Game.Start();
            Assert.Contains("HelpPanel/closeButton", Game.Do("click loginButton", "click helpButton"));
            string screen = Game.Do("click HelpPanel/closeButton");
            Assert.DoesNotContain("HelpPanel", screen);
            // Closing help returns to the main menu.
            Assert.Contains("MainMenuPanel/playButton", screen);
        }
    }
}
