using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Serves the texts of the active language by key. The languages file is a JSON object of
    /// language code to language name, e.g. {"en": "English"}; each locale file, named after its
    /// code in the locale folder, is a JSON object of key to text.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Language code and name pairs, in the order of the languages file.
        /// </summary>
        public List<KeyValuePair<string, string>> languages = new List<KeyValuePair<string, string>>();

        public string activeLocale;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        DataManager dataManager;

        [Inject]
        public void Construct(DataManager dataManager)
        {
            this.dataManager = dataManager;

            LoadLanguages();
            SelectLocale(dataManager.settings.language);
        }

        public void LoadLanguages()
        {
            Dictionary<string, string> loaded = Tools.LoadDataModelFromJsonFile<Dictionary<string, string>>(null, dataManager.ReturnFilePath(PathFileType.languages), dataManager.settings.debugOn, true);

            languages = loaded != null ? loaded.ToList() : new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Switches to the texts of a language; a language with no locale file keeps the current
        /// texts (the load logs the error).
        /// </summary>
        public void SelectLocale(string locale)
        {
            if (Tools.IsNullOrEmpty(locale))
            {
                Debug.LogWarning("Missing locale");
                return;
            }

            Dictionary<string, string> loaded = Tools.LoadDataModelFromJsonFile<Dictionary<string, string>>(null, dataManager.ReturnLocalePath(locale), dataManager.settings.debugOn, true);

            if (loaded == null)
            {
                return;
            }

            texts = loaded;
            activeLocale = locale;

            if (dataManager.settings.debugOn) Debug.Log("Locale selected: " + locale + ", texts: " + texts.Count);
        }

        /// <summary>
        /// Text of a key in the active language; a missing key returns the key itself, so the gap
        /// shows on screen, and logs a warning.
        /// </summary>
        public string Txt(string key)
        {
            if (Tools.IsNullOrEmpty(key))
            {
                Debug.LogWarning("Missing locale key");
                return "";
            }

            string txt;
            if (texts.TryGetValue(key, out txt))
            {
                return txt;
            }

            Debug.LogWarning("Missing locale key: " + key + " (" + activeLocale + ")");
            return key;
        }
    }
}
