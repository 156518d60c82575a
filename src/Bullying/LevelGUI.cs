/*
 * Shows the level header: the player's avatar and name, localized category and level labels, a
 * timer and a score. Text patterns are looked up in the settings' string sets by description, then
 * localized and filled with values from the task or the score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying {
    public class LevelGUI : MonoBehaviour {
        [Serializable]
        public class Settings {
            public bool debugOn;
            public List<StringSet> stringSets = new List<StringSet>();

            /// <summary>
            /// Returns the first set with this description, or null when none matches.
            /// </summary>
            public StringSet ReturnStringSet(string description) {
                    return stringSets.FirstOrDefault(item=>item.description == description);
            }
        }
        public Settings settings = new Settings();
        public Image playerAvatar;
        public TextMeshProUGUI playerNameTxt;
        public TextMeshProUGUI categoryTxt;
        public TextMeshProUGUI levelTxt;
        public TextMeshProUGUI scoreTxt;       
        public Template.Helpers.TimerGUI timerGUI;

        //Injects
        Localization localization;
        LoginManager loginManager;
        LevelManager levelManager;

        [Inject]
        public void Construct(Settings settings, Template.Helpers.TimerGUI timerGUI, Localization localization, LoginManager loginManager, LevelManager levelManager) {
            this.settings = settings;
            // The injected timer replaces the one assigned in the inspector.
            this.timerGUI = timerGUI;
            this.localization = localization;
            this.loginManager = loginManager;
            this.levelManager = levelManager;
        }

        public void UpdatePlayerAvatar(Sprite sprite) {
            if (playerAvatar != null)playerAvatar.UpdateSprite(sprite);
        }

        public void UpdateTexts(TaskGenericType taskGenericType) {
            playerNameTxt.UpdateText(loginManager.ReturnActiveUserName());
            // The "categoryKeyVar" entry is a pattern filled with the category id to form a locale
            // key, which is then translated. The entry must exist, since .value is read directly.
            categoryTxt.UpdateText (localization.Txt(String.Format(settings.ReturnStringSet("categoryKeyVar").value,taskGenericType.categoryId)));
            // The level text uses a fixed "level-" key plus the level id.
            levelTxt.UpdateText(localization.Txt("level-" + taskGenericType.levelId.ToString()));
        }

        public void InitTimer(int totalSecs) {
            timerGUI.Init(totalSecs);
        }

        public void UpdateScore(int currentScore, int totalScore){
            // Here the order is reversed: the "scoreVarLocale" value is translated first, then
            // filled with the current score as {0} and the total as {1}.
            scoreTxt.UpdateText(String.Format(localization.Txt(settings.ReturnStringSet("scoreVarLocale").value), currentScore, totalScore));
        }
    }
}
