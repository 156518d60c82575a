/*
 * Fills an about panel from the injected GameInfo. Show writes the game title and the "v"-prefixed
 * application version, plays the click event and toggles the object, while UpdateTxt shows a
 * supplied text with the title removed.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
	public class AboutPanel : MonoBehaviour
    {
        public TextMeshProUGUI gameNameTxt;
        public TextMeshProUGUI gameVersionTxt;
        public TextMeshProUGUI aboutTxt;
        public UnityEvent clickSFX;

        GameInfo gameInfo;

        [Inject]
        public void Construct(GameInfo gameInfo)
        {
            this.gameInfo = gameInfo;
        }

        public void Show(bool enable)
        {
            gameNameTxt?.SetText(gameInfo.ReturnEntry("gameTitle"));
            gameVersionTxt?.SetText("v" + Application.version);
            clickSFX?.Invoke();
            gameObject.SetActive(enable);
        }

        public void UpdateTxt(string txt)
        {
            // Every occurrence of the title is removed, then Trim drops the whitespace left at the
            // ends.
            txt = txt.Replace(gameInfo.ReturnEntry("gameTitle"), "");
            txt = txt.Trim();
            aboutTxt?.SetText(txt);
        }
    }
}
