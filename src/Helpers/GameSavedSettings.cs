/*
 * Keeps game settings in four typed key/value maps (float, int, bool, string) and moves them
 * between a save file, JSON text and a SoundSettings object. The Settings class supplies the key
 * names and the debug flag, and Construct injects it together with the SaveUtility. The maps must
 * be assigned first, through InitDefaultSettings, LoadSettingsDictionaries,
 * LoadSettingsFromJsonText or LoadSettingsFromDefaultFile, because every lookup and update
 * dereferences settingsDictionaries. A typical flow loads or creates the maps, fills missing audio
 * defaults, pushes the values into SoundSettings, edits them with UpdateSetting, then saves.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class GameSavedSettings
    {
        /// <summary>
        /// Default instance, replaced by the injected one in Construct.
        /// </summary>
        public GameSavedSettings.Settings settings = new GameSavedSettings.Settings();

        SaveUtility saveUtility;

        /// <summary>
        /// Null until one of the load or init methods assigns it.
        /// </summary>
        [HideInInspector]
        public SettingsDictionaries settingsDictionaries;

        [Zenject.Inject]
        public void Construct(Settings settings, SaveUtility saveUtility)
        {
            this.settings = settings;
            this.saveUtility = saveUtility;
        }
        [System.Serializable]
        public class Settings : BaseSettings
        {
            public string musicOn = "music-on";
            public string sfxOn = "sfx-on";
            public string musicVolume = "music-volume";
            public string sfxVolume = "sfx-volume";
        }
        [System.Serializable]
        public class SettingsDictionaries
        {
            public Dictionary<string, float> settingsFloat = new Dictionary<string, float>();
            public Dictionary<string, int> settingsInt = new Dictionary<string, int>();
            public Dictionary<string, bool> settingsBool = new Dictionary<string, bool>();
            public Dictionary<string, string> settingsString = new Dictionary<string, string>();

            public SettingsDictionaries() { }

            public SettingsDictionaries(Dictionary<string, float> settingsFloat, Dictionary<string, int> settingsInt, Dictionary<string, bool> settingsBool, Dictionary<string, string> settingsString)
            {
                this.settingsFloat = settingsFloat;
                this.settingsInt = settingsInt;
                this.settingsBool = settingsBool;
                this.settingsString = settingsString;
            }
        }
        public void InitDefaultSettings(SoundSettings soundSettings)
        {
            // Starting from empty maps leaves every audio key missing, so the next call writes all
            // four defaults.
            LoadSettingsDictionaries(new GameSavedSettings.SettingsDictionaries(new Dictionary<string, float>(),
                new Dictionary<string, int>(), new Dictionary<string, bool>(), new Dictionary<string, string>()));
            UpdateDefaultAudioSettings(soundSettings);
        }
        public void UpdateDefaultAudioSettings(SoundSettings soundSettings)
        {
            if (soundSettings == null)
            {
                Debug.LogWarning("Missing soundSettings");
                return;
            }
            // HasSetting searches all four maps, so a key stored under another type counts as
            // present and is left alone.
            if (!HasSetting(settings.musicOn))
            {
                UpdateSetting(settings.musicOn, soundSettings.musicOn);
            }
            if (!HasSetting(settings.musicVolume))
            {
                UpdateSetting(settings.musicVolume, soundSettings.musicVolume);
            }
            if (!HasSetting(settings.sfxOn))
            {
                UpdateSetting(settings.sfxOn, soundSettings.effectsOn);
            }
            if (!HasSetting(settings.sfxVolume))
            {
                UpdateSetting(settings.sfxVolume, soundSettings.effectsVolume);
            }
        }
        public void UpdateSoundSettings(SoundSettings soundSettings)
        {
            if (soundSettings == null)
            {
                Debug.LogWarning("Missing soundSettings");
                return;
            }
                // Music volume also sets ambient volume, and effects volume also sets UI volume. A
                // missing float key yields -1.
                soundSettings.musicVolume = soundSettings.ambientVolume = ReturnSettingFloat(settings.musicVolume);
                soundSettings.effectsVolume = soundSettings.uiVolume = ReturnSettingFloat(settings.sfxVolume);
                // The bool keys must exist, because the cast from bool? throws when
                // ReturnSettingBool returns null.
                soundSettings.musicOn = (bool)ReturnSettingBool(settings.musicOn);
                soundSettings.effectsOn = (bool)ReturnSettingBool(settings.sfxOn);
        }
        #region Save to/Load from file
        public void SaveSettingsToDefaultFile()
        {
            if(settingsDictionaries == null)
            {
                Debug.LogWarning("Missing settingsDictionaries");
                return;
            }
            if(saveUtility == null)
            {
                Debug.LogWarning("Missing SaveUtility");
                return;
            }
            saveUtility.Save(settingsDictionaries, SaveFileType.settings, settings.debugOn);
        }
        public void LoadSettingsFromDefaultFile()
        {
            if (saveUtility == null)
            {
                Debug.LogWarning("Missing SaveUtility");
                return;
            }
            // Assigns the loaded object directly, skipping the null check and debug log of
            // LoadSettingsDictionaries.
            settingsDictionaries = saveUtility.Load<SettingsDictionaries>(SaveFileType.settings, settings.debugOn);
        }
        #endregion 
        /// <summary>
        /// The given object itself becomes the live maps. A null argument is logged and the current
        /// maps are kept.
        /// </summary>
        public void LoadSettingsDictionaries(SettingsDictionaries settingsDictionaries)
        {
            if (settingsDictionaries == null)
            {
                Debug.LogWarning("Missing settingsDictionaries");
                return;
            }
            this.settingsDictionaries = settingsDictionaries;
            if (settings.debugOn)
            {
                Debug.Log("GameSaveSettings: " + JsonConvert.SerializeObject(settingsDictionaries.settingsFloat, Formatting.Indented) + JsonConvert.SerializeObject(settingsDictionaries.settingsInt, Formatting.Indented) + JsonConvert.SerializeObject(settingsDictionaries.settingsBool, Formatting.Indented) + JsonConvert.SerializeObject(settingsDictionaries.settingsString, Formatting.Indented));
            }
        }
        public int ReturnSettingInt(string key)
        {
            if (settingsDictionaries.settingsInt.ContainsKey(key))
            {
                return settingsDictionaries.settingsInt[key];
            }
            Debug.LogWarning("Game Setting key " + key + " not found in settingsInt");

            // -1 stands for a missing key, so a stored -1 cannot be told apart from an absent one.
            return -1;
        }
        public float ReturnSettingFloat(string key)
        {
            if (settingsDictionaries.settingsFloat.ContainsKey(key))
            {
                return settingsDictionaries.settingsFloat[key];
            }
            Debug.LogWarning("Game Setting key " + key + " not found in settingsFloat");

            return -1f;
        }
        public bool? ReturnSettingBool(string key)
        {
            if (settingsDictionaries.settingsBool.ContainsKey(key))
            {
                return settingsDictionaries.settingsBool[key];
            }
            Debug.LogWarning("Game Setting key " + key + " not found in settingsBool");
            // null stands for a missing key.
            return null;
        }
        public string ReturnSettingString(string key)
        {
            if (settingsDictionaries.settingsString.ContainsKey(key))
            {
                return settingsDictionaries.settingsString[key];
            }
            Debug.LogWarning("Game Setting key " + key + " not found in settingsString");
            return null;
        }
        /// <summary>
        /// Inserts or overwrites. The ContainsKey check avoids the duplicate-key exception that
        /// Dictionary.Add in AddSetting would throw.
        /// </summary>
        public void UpdateSetting(string key, int value)
        {
            if (settingsDictionaries.settingsInt.ContainsKey(key))
            {
                settingsDictionaries.settingsInt[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }
        public void UpdateSetting(string key, float value)
        {
            if (settingsDictionaries.settingsFloat.ContainsKey(key))
            {
                settingsDictionaries.settingsFloat[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }
        public void UpdateSetting(string key, bool value)
        {
            if (settingsDictionaries.settingsBool.ContainsKey(key))
            {
                settingsDictionaries.settingsBool[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }
        public void UpdateSetting(string key, string value)
        {
            if (settingsDictionaries.settingsString.ContainsKey(key))
            {
                settingsDictionaries.settingsString[key] = value;
            }
            else
            {
                AddSetting(key, value);
            }
        }

        #region Add settings
        /// <summary>
        /// Dictionary.Add throws ArgumentException when the key already exists in this map.
        /// UpdateSetting checks first.
        /// </summary>
        public void AddSetting(string key, int value)
        {
            if (settings.debugOn)
            {
                Debug.Log("AddSetting Int Key: " + key + "Value: " + value.ToString());
            }
            settingsDictionaries.settingsInt.Add(key, value);
        }
        public void AddSetting(string key, float value)
        {
            if (settings.debugOn)
            {
                Debug.Log("AddSetting Float Key: " + key + "Value: " + value.ToString());
            }
            settingsDictionaries.settingsFloat.Add(key, value);
        }
        public void AddSetting(string key, bool value)
        {
            if (settings.debugOn)
            {
                Debug.Log("AddSetting Bool Key: " + key + "Value: " + value.ToString());
            }
            settingsDictionaries.settingsBool.Add(key, value);
        }
        public void AddSetting(string key, string value)
        {
            if (settings.debugOn)
            {
                Debug.Log("AddSetting String Key: " + key + "Value: " + value);
            }
            settingsDictionaries.settingsString.Add(key, value);
        }
        #endregion
        #region Load from json text
        public void LoadSettingsFromResources(string filePath)
        {
            // Reads the text resource and passes it to LoadSettingsFromJsonText.
            LoadSettingsFromJsonText(Tools.LoadResourceTextAsset(filePath, settings.debugOn, false));
        }
        public void LoadSettingsFromJsonText(string jsonText)
        {
            // Expects an object whose fields match SettingsDictionaries. A null result is logged
            // and leaves the current maps in place.
            SettingsDictionaries loadedSettings = JsonConvert.DeserializeObject<SettingsDictionaries>(jsonText);
            LoadSettingsDictionaries(loadedSettings);
        }
        #endregion
        /// <summary>
        /// Removes the key from the first map that holds it, checked in the order bool, string,
        /// int, float. A key stored in several maps needs one call per map.
        /// </summary>
        public void RemoveSetting(string key)
        {
            if (HasSetting(key))
            {
                if(settingsDictionaries.settingsBool.ContainsKey(key))
                {
                    settingsDictionaries.settingsBool.Remove(key);
                    return;
                }
                if (settingsDictionaries.settingsString.ContainsKey(key))
                {
                    settingsDictionaries.settingsString.Remove(key);
                    return;
                }
                if (settingsDictionaries.settingsInt.ContainsKey(key))
                {
                    settingsDictionaries.settingsInt.Remove(key);
                    return;
                }
                if (settingsDictionaries.settingsFloat.ContainsKey(key))
                {
                    settingsDictionaries.settingsFloat.Remove(key);
                    return;
                }
            }
        }
        public bool HasSetting(string key)
        {
            return settingsDictionaries.settingsFloat.ContainsKey(key) || settingsDictionaries.settingsInt.ContainsKey(key) || settingsDictionaries.settingsBool.ContainsKey(key) || settingsDictionaries.settingsString.ContainsKey(key);
        }
        /// <summary>
        /// True when every entry in the argument exists here with an equal value. Extra entries
        /// here are ignored, and an empty argument gives true. Each missing key also logs a
        /// warning.
        /// </summary>
        public bool HasEqualValues(SettingsDictionaries settingsDictionaries)
        {
            foreach (var item in settingsDictionaries.settingsBool)
            {
                if (ReturnSettingBool(item.Key) != null)
                {
                    if (ReturnSettingBool(item.Key) != item.Value)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            foreach (var item in settingsDictionaries.settingsFloat)
            {
                float storedValue = ReturnSettingFloat(item.Key);
                // A stored -1 reads as missing, so even a matching -1 returns false. Floats are
                // compared exactly.
                if (storedValue == -1f || storedValue != item.Value)
                {
                    return false;
                }
            }
            foreach (var item in settingsDictionaries.settingsInt)
            {
                int storedValue = ReturnSettingInt(item.Key);
                if (storedValue == -1 || storedValue != item.Value)
                {
                    return false;
                }
            }
            foreach (var item in settingsDictionaries.settingsString)
            {
                string storedValue = ReturnSettingString(item.Key);
                if (storedValue == null || (storedValue != null && storedValue != item.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
