/*
 * Fills one leaderboard row with a rank and name, a localized score and an optional picture. Its
 * format strings are read from the injected panel's settings, and the nested factory lets the
 * panel create rows through injection.
 */
using TMPro;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying {
    public class LeaderboardItem : MonoBehaviour {
        public TextMeshProUGUI titleTxt;
        public TextMeshProUGUI scoreTxt;
        public Image itemImage;

        //Injects
        LeaderboardPanel leaderboardPanel;
        Localization localization;

        //End of injection
        [Inject]
        public void Construct(LeaderboardPanel leaderboardPanel, Localization localization) {
            this.leaderboardPanel = leaderboardPanel;
            this.localization = localization;
        }

        public void UpdateContent(int order, string title, int score, Sprite sprite) {                  
            UpdateTitleTxt(order, title);
            UpdateScoreTxt(score);
            UpdateImage(sprite);
        }

        public void UpdateTitleTxt(int order, string title) {
            // The pattern receives the order as {0} and the title as {1}; a pattern such as "{0}.
            // {1}" with order 3 gives "3. " followed by the title.
            titleTxt.UpdateText (string.Format(leaderboardPanel.settings.itemUsernameVar, order, title));
        }

        public void UpdateScoreTxt(int score) {
            // The score pattern is first looked up by locale key, then filled with the score as
            // {0}.
            scoreTxt.UpdateText (string.Format(localization.Txt(leaderboardPanel.settings.itemScoreVarLocale), score));
        }

        public void UpdateImage(Sprite sprite) {            
            if(itemImage!=null) {
                // A null sprite hides the image object instead of showing an empty picture.
                itemImage.gameObject.SetActive(sprite != null);
                itemImage.UpdateSprite (sprite);
            }
        }      

        public class Factory : PlaceholderFactory<LeaderboardItem>  {

        }
    }
}
