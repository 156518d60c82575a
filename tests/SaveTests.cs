/*
 * Checks file saving through SaveUtility and settings persistence through GameSavedSettings in an
 * empty temporary data folder. NewSaveUtility builds the utility from a settings object made
 * without its constructor, names one file per save type, and turns encryption on or off. The first
 * two tests cover the save, load, exists and delete round trip and which file each type goes to.
 * The last saves defaults taken from sound settings and reads them back into a second instance.
 */
using System.Collections.Generic;
using System.IO;
using Template.Helpers;
using UnityEngine;
using Xunit;

namespace Template.Tests
{
    /// <summary>T2 GameSavedSettings and T3 SaveUtility.</summary>
    public class SaveTests
    {
        /// <summary>
        /// GetUninitializedObject runs no constructor and no field initializers, so every field the
        /// utility reads must be set here.
        /// </summary>
        static SaveUtility NewSaveUtility(bool encrypted)
        {
            // The settings come from the settings asset, which Unity fills without a constructor.
            var settings = (SaveUtility.Settings)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(SaveUtility.Settings));
            // Distinct names let the tests tell which file each SaveFileType was written to.
            settings.userDataFileName = "user";
            settings.settingsFileName = "settings";
            settings.userListFileName = "users";
            settings.activationFileName = "activation";
            settings.useEncryption = encrypted;
            settings.encryptionPassword = "password";
            settings.encryptionSalt = "salt-value";
            settings.encryptionInitialVector = "0123456789abcdef";
            return new SaveUtility(settings);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SaveUtility_SavesLoadsChecksAndDeletes(bool encrypted)
        {
            string folder = TestEnv.Fresh();
            SaveUtility saveUtility = NewSaveUtility(encrypted);
            var data = new Dictionary<string, int> { { "score", 7 } };

            Assert.True(saveUtility.Save(data, SaveFileType.userList, false));
            string text = File.ReadAllText(Path.Combine(folder, "users"));
            // Encrypted output must not show the key in plain text, and unencrypted output must
            // show it.
            Assert.Equal(encrypted, !text.Contains("score"));
            // The check takes a file name, not a save type.
            Assert.True(saveUtility.UserFileExist("users"));
            Assert.Equal(7, saveUtility.Load<Dictionary<string, int>>(SaveFileType.userList, false)["score"]);

            Assert.True(saveUtility.Delete(SaveFileType.userList));
            Assert.False(saveUtility.UserFileExist("users"));
            // Once the file is gone, Load gives null and a second Delete reports false.
            Assert.Null(saveUtility.Load<Dictionary<string, int>>(SaveFileType.userList, false));
            Assert.False(saveUtility.Delete(SaveFileType.userList));
        }

        [Fact]
        public void SaveUtility_ActiveUserFileIsTheUserName()
        {
            string folder = TestEnv.Fresh();
            SaveUtility saveUtility = NewSaveUtility(false);
            // The user data file takes the active user's name.
            saveUtility.SetActiveUserFile("Anna");
            saveUtility.Save(new List<int> { 1 }, SaveFileType.userData, false);
            Assert.True(File.Exists(Path.Combine(folder, "Anna")));
            // Activation data has a file of its own, apart from the settings.
            saveUtility.Save(new List<int> { 2 }, SaveFileType.activation, false);
            Assert.True(File.Exists(Path.Combine(folder, "activation")));
            Assert.False(File.Exists(Path.Combine(folder, "settings")));
        }

        [Fact]
        public void GameSavedSettings_DefaultsFromSoundSettingsSavedAndLoaded()
        {
            // Only the folder switch is needed here. Both instances reach the folder through their
            // own save utilities.
            TestEnv.Fresh();
            var saved = new GameSavedSettings();
            saved.Construct(new GameSavedSettings.Settings(), NewSaveUtility(false));
            var sound = new SoundSettings { musicOn = false, musicVolume = 0.25f, effectsVolume = 0.5f };
            // Defaults are taken from the sound settings, so music-on is stored as false.
            saved.InitDefaultSettings(sound);
            saved.UpdateSetting("language", "el");
            saved.SaveSettingsToDefaultFile();

            var loaded = new GameSavedSettings();
            loaded.Construct(new GameSavedSettings.Settings(), NewSaveUtility(false));
            loaded.LoadSettingsFromDefaultFile();
            Assert.True(loaded.HasEqualValues(saved.settingsDictionaries));
            Assert.Equal(false, loaded.ReturnSettingBool("music-on"));
            Assert.Equal("el", loaded.ReturnSettingString("language"));

            // Saved values win over new defaults; the sound settings follow the saved values.
            var changed = new SoundSettings { musicVolume = 1f };
            loaded.UpdateDefaultAudioSettings(changed);
            loaded.UpdateSoundSettings(changed);
            Assert.Equal(0.25f, changed.musicVolume);
            // Ambient comes out at the saved music volume, 0.25, not the 0.5 effects volume.
            Assert.Equal(0.25f, changed.ambientVolume);
            Assert.False(changed.musicOn);

            loaded.UpdateSetting("sfx-volume", 0.75f);
            Assert.False(loaded.HasEqualValues(saved.settingsDictionaries));
            // A key that was never set gives -1.
            Assert.Equal(-1, loaded.ReturnSettingInt("missing"));
        }
    }
}
