using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Bubble with a short text that floats over a scene element.
    /// </summary>
    public class HoverBubble : MonoBehaviour
    {
        public TextMeshProUGUI bubbleTxt;

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void UpdateTxt(string txt)
        {
            bubbleTxt?.UpdateText(txt);
        }
    }
}
