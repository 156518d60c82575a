/*
 * Fills one row of the final results with a result text, an optional badge image and an optional
 * badge bonus text. Each optional part is shown only when it has content.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class FinalResultItem : MonoBehaviour
    {
        public TextMeshProUGUI resultTxt;
        public TextMeshProUGUI badgeBonusTxt;
        public Image resultImage;

        FinalResultPanel finalResultPanel;

        [Inject]
        public void Construct(FinalResultPanel finalResultPanel)
        {
            this.finalResultPanel = finalResultPanel;
        }

        public void UpdateContent(string resultText, string badgeBonusText, Sprite resultSprite)
        {
            resultTxt.UpdateText(resultText); UpdateBadgeImage(resultSprite); UpdateBadgeBonusTxt(badgeBonusText);
        }

        public void UpdateBadgeImage(Sprite badgeSprite)
        {
            // A null sprite hides the badge image, but the null sprite is still passed on so the
            // image does not keep an earlier badge.
            resultImage.gameObject.SetActive(badgeSprite != null); resultImage.UpdateSprite(badgeSprite);
        }

        public void UpdateBadgeBonusTxt(string badgeBonusText)
        {
            // The bonus text object is hidden when the text is null or empty, and the text is
            // still written either way.
            badgeBonusTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(badgeBonusText));
            badgeBonusTxt.UpdateText(badgeBonusText);
        }

        public class Factory : PlaceholderFactory<FinalResultItem> { }
    }
}
