using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Template.Bullying
{
    /// <summary>
    /// Shown after a finished task with its score; Save and Discard close it and pass their clicks
    /// on as UnityEvents.
    /// </summary>
    public class SavePanel : MonoBehaviour
    {
        public TextMeshProUGUI scoreTxt;
        public Button saveButton;
        public Button discardButton;

        public UnityEvent onSaveButtonClicked;
        public UnityEvent onDiscardButtonClicked;

        /// <summary>
        /// With showTotal the text reads "score/total", e.g. "30/50"; otherwise only the score.
        /// </summary>
        public void UpdateScore(int score, int totalScore, bool showTotal = true)
        {
            if (scoreTxt != null)
            {
                scoreTxt.text = showTotal ? score + "/" + totalScore : score.ToString();
            }
        }

        public void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        #region These are referenced from UI button events

        public void SaveButtonClicked()
        {
            ShowPanel(false);
            onSaveButtonClicked?.Invoke();
        }

        public void DiscardButtonClicked()
        {
            ShowPanel(false);
            onDiscardButtonClicked?.Invoke();
        }

        #endregion
    }
}
