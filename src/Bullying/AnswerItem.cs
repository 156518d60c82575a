/*
 * Handles one answer choice in a UI list: it fades its button image and label in or out,
 * deactivates itself once a fade-out ends, switches clicking on or off, and stores the answer text
 * with whether it is correct. Show(false) schedules DeActivate by name after the fade, and
 * Show(true) cancels that pending call so a quick hide followed by a show leaves the item active.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Template.Helpers;
using Zenject;

namespace Template.Bullying
{
	public class AnswerItem : MonoBehaviour
    {
        public Button answerButton;
        public TextMeshProUGUI answerTxt;

        /// <summary>
        /// Hidden from the Inspector, so only UpdateAnswer assigns it.
        /// </summary>
        [HideInInspector]
        public bool isCorrect;

        AnimHelper animHelper;

        [Inject]
        public void Construct(AnimHelper animHelper)
        {
            this.animHelper = animHelper;
        }

        //IMPORTANT: Called with a delay after Instantiate and since OBJECT already spawned
        void Start()
        {
            CheckReferences();
        }

        public void Show(bool enable, float fadeDuration = 0f)
        {
            if (enable)
            {
                // A hide still fading out must not deactivate the answer shown again.
                CancelInvoke("DeActivate");
                gameObject.SetActive(enable);
                if (answerButton != null)
                {
                    answerButton.image.CrossFadeAlphaFixed(1f, fadeDuration);
                }
                if (answerTxt != null)
                {
                    answerTxt.CrossFadeAlphaFixed(1f, fadeDuration);
                }
            }
            else
            {
                if (answerButton != null)
                {
                    answerButton.image.CrossFadeAlphaFixed(0f, fadeDuration);
                }
                if (answerTxt != null)
                {
                    answerTxt.CrossFadeAlphaFixed(0f, fadeDuration);
                }
                // DeActivate is invoked by its string name, so renaming that method breaks both
                // this call and the CancelInvoke in the show branch.
                Invoke("DeActivate", fadeDuration);
            }
        }

        public void DeActivate()
        {
            gameObject.SetActive(false);
        }

        public void SetInteraction(bool enable)
        {
            if (answerButton != null)
            {
                answerButton.interactable = enable;
            }
        }

        public void UpdateAnswer(string txt, bool isCorrect)
        {
            // Unlike Show and SetInteraction, this does not check answerTxt for null, so the field
            // must already be set in the Inspector or by CheckReferences in Start.
            answerTxt.UpdateText(txt);
            this.isCorrect = isCorrect;
        }

        public override string ToString()
        {
            return answerTxt.text;
        }

        /// <summary>
        /// When the serialized fields are empty, falls back to the first Button and the first
        /// TextMeshProUGUI found on this object or its children.
        /// </summary>
        void CheckReferences()
        {
            if (answerButton == null)
            {
                answerButton = GetComponentInChildren<Button>();
            }
            if (answerTxt == null)
            {
                answerTxt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
