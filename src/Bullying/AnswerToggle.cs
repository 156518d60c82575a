using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Bullying
{
    /// <summary>
    /// One answer of a true/false or multiple choice screen: a toggle in the screen's toggle group
    /// that reports itself to the task screen when it is switched on. isCorrect is set from code.
    /// </summary>
    public class AnswerToggle : MonoBehaviour
    {
        public Toggle toggle;
        public TextMeshProUGUI buttonTxt;
        public Image answerImage;
        /// <summary>
        /// Shows the correct or wrong sprite once the answer is checked.
        /// </summary>
        public Image resultImage;

        [HideInInspector]
        public bool isCorrect;

        protected TaskGenericUI taskUI;

        /// <summary>
        /// Without a group the toggle keeps the group it has.
        /// </summary>
        public void Init(TaskGenericUI taskUI, ToggleGroup toggleGroup = null)
        {
            this.taskUI = taskUI;
            CheckReferences();

            if (toggleGroup != null && toggle != null)
            {
                toggle.group = toggleGroup;
            }
        }

        /// <summary>
        /// Switched off, clickable and with no result shown, ready for the next question.
        /// </summary>
        public void ResetValue()
        {
            if (toggle != null)
            {
                toggle.isOn = false;
                toggle.interactable = true;
            }

            ShowResult(false);
        }

        public void ShowButton(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// A null sprite hides the answer image.
        /// </summary>
        public void UpdateAnswer(string txt, Sprite sprite = null)
        {
            if (buttonTxt != null)
            {
                buttonTxt.text = txt;
            }

            if (answerImage != null)
            {
                answerImage.gameObject.SetActive(sprite != null);
                answerImage.sprite = sprite;
            }
        }

        public void UpdateCorrect(bool isCorrect)
        {
            this.isCorrect = isCorrect;
        }

        public void ShowResult(bool enable, Sprite sprite = null)
        {
            if (resultImage != null)
            {
                resultImage.gameObject.SetActive(enable);
                resultImage.sprite = sprite;
            }
        }

        /// <summary>
        /// Wired to the toggle's value changed event. Only switching on counts as a pick, so the
        /// group turning the other toggles off sends nothing.
        /// </summary>
        public void ToggleValueChanged(bool isOn)
        {
            if (isOn && taskUI != null)
            {
                taskUI.AnswerClicked(this);
            }
        }

        void CheckReferences()
        {
            if (toggle == null)
            {
                toggle = GetComponentInChildren<Toggle>();
            }

            if (buttonTxt == null)
            {
                buttonTxt = GetComponentInChildren<TextMeshProUGUI>();
            }
        }
    }
}
