/*
 * Writes current and total values into two text fields and shows or hides the counter. Each method
 * is virtual so subclasses can change it.
 */
using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    public class TextCounter : MonoBehaviour
    {
        [Header("Setup")]
        public TextMeshProUGUI currentTxt;
        public TextMeshProUGUI totalTxt;

        public virtual void UpdateValues(string current, string total)
        {
            // The current value goes through the virtual UpdateCurrentValue. The total is written
            // directly, so an override of UpdateTotalValue does not run here.
            UpdateCurrentValue(current);
            totalTxt?.UpdateText(total);
        }
        public virtual void UpdateCurrentValue(string current)
        {
            currentTxt?.UpdateText(current);
        }
        public virtual void UpdateTotalValue(string total)
        {
            totalTxt?.UpdateText(total);
        }

        public virtual void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }
    }
}
