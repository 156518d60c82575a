using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// The game info data: named entries such as "gameTitle", read from the game info file as a
    /// JSON object of strings.
    /// </summary>
    public class GameInfo
    {
        DataManager dataManager;
        Dictionary<string, string> entries;

        [Inject]
        public void Construct(DataManager dataManager)
        {
            this.dataManager = dataManager;
        }

        /// <summary>
        /// Read on first use.
        /// </summary>
        public void LoadGameInfo()
        {
            entries = dataManager.LoadDataModel<Dictionary<string, string>>(PathFileType.gameInfo);
            if (entries == null)
            {
                Debug.LogWarning("Missing game info: " + dataManager.ReturnFilePath(PathFileType.gameInfo));
                entries = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// A missing entry gives its key back, so a text never ends up empty.
        /// </summary>
        public string ReturnEntry(string key)
        {
            if (entries == null)
            {
                LoadGameInfo();
            }

            if (key != null && entries.TryGetValue(key, out string value) && value != null)
            {
                return value;
            }

            Debug.LogWarning("Missing game info entry: " + key);
            return key;
        }
    }
}
