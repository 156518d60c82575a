using System;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Knows where the game's data sit in Resources (folders by PathFolderType, files by
    /// PathFileType) and the active language, and loads JSON data models from there.
    /// </summary>
    public class DataManager
    {
        public Settings settings = new Settings();

        [Serializable]
        public class Settings : BaseSettings
        {
            [Tooltip("Active language code; the locale file of that language is named after it")]
            public string language = "en";

            [Header("Resources folders, each ending with a separator")]
            public string textsFolder = "Texts/";
            public string imagesFolder = "Images/";
            public string soundsFolder = "Sounds/";
            public string localeFolder = "Texts/Locale/";
            public string contentFolder = "Texts/Content/";
            public string speechFolder = "Sounds/Speech/";

            [Header("Resources files, without extension")]
            [Tooltip("In the texts folder")]
            public string gameInfoFile = "gameInfo";
            [Tooltip("In the locale folder")]
            public string languagesFile = "languages";
            [Tooltip("In the content folder")]
            public string contentFile = "content";
        }

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Resources folder of a type; none gives the Resources root, an empty string.
        /// </summary>
        public string ReturnFolderPath(PathFolderType pathFolderType)
        {
            switch (pathFolderType)
            {
                case PathFolderType.texts: return settings.textsFolder;
                case PathFolderType.images: return settings.imagesFolder;
                case PathFolderType.sounds: return settings.soundsFolder;
                case PathFolderType.locale: return settings.localeFolder;
                case PathFolderType.content: return settings.contentFolder;
                case PathFolderType.speech: return settings.speechFolder;
                default: return "";
            }
        }

        /// <summary>
        /// Resources path of a file type; the locale file is the one of the active language, e.g.
        /// "Texts/Locale/en".
        /// </summary>
        public string ReturnFilePath(PathFileType pathFileType)
        {
            switch (pathFileType)
            {
                case PathFileType.locale: return ReturnLocalePath(settings.language);
                case PathFileType.content: return settings.contentFolder + settings.contentFile;
                case PathFileType.gameInfo: return settings.textsFolder + settings.gameInfoFile;
                case PathFileType.languages: return settings.localeFolder + settings.languagesFile;
                default: return "";
            }
        }

        public string ReturnLocalePath(string language)
        {
            return settings.localeFolder + language;
        }

        /// <summary>
        /// Data model of type T read from the JSON file of a type; default(T) when the file is
        /// missing or does not parse.
        /// </summary>
        public T LoadDataModel<T>(PathFileType pathFileType)
        {
            return Tools.LoadDataModelFromJsonFile(default(T), ReturnFilePath(pathFileType), settings.debugOn, true);
        }
    }
}
