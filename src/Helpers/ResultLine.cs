using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class ResultLine : MonoBehaviour
    {
        // description of the result so i can removed on the list just by checking the descriptions instead or checking to removed them
        public string description;

        // components to update
        public TextMeshProUGUI labelTxt;
        public TextMeshProUGUI valueTxt;

        private List<TextMeshProUGUI> texts;

        // updates the text for the label
        public void UpdateLabel(string txt)
        {
            Tools.UpdateText(labelTxt, txt);
        }

        // updates the text for the value
        public void UpdateValue(string txt)
        {
            Tools.UpdateText(valueTxt, txt);
        }

        // enable or disable the panel, with valye update if needed
        public void Show(bool enable, string value = null, bool fade = true, float alpha = 1, float duration = 0.5f)
        {
            gameObject.SetActive(enable);

            if (value != null)
            {
                UpdateValue(value);
            }

            ShowTexts(enable, fade, alpha, duration);
        }

        // enable or disable the texts, with a fade in if needed
        public void ShowTexts(bool enable, bool fade = true, float alpha = 1, float duration = 0.5f)
        {
            // The list is rebuilt on every call so it follows any changes to the label or value
            // references.
            texts = new List<TextMeshProUGUI> { labelTxt, valueTxt };

            foreach (var text in texts)
            {
                if (text != null)
                {
                    text.gameObject.SetActive(enable);

                    if (fade)
                    {
                        // Sets alpha to 0 at once, then fades up, so every show starts from
                        // invisible.
                        text.CrossFadeAlpha(0, 0, true);
                        text.CrossFadeAlpha(alpha, duration, true);
                    }
                }
            }
        }
    }
}
