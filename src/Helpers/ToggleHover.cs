/*
 * Shows a white hover image while the pointer is over this object and clears it on exit or when
 * the object is re-enabled. ClickToggle flips the linked Toggle, and setting isOn also raises the
 * Toggle's value-changed event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Template.Helpers
{
    public class ToggleHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Toggle toggle;
        public Image hoverImage;

        void OnEnable()
        {
            if (hoverImage)
                hoverImage.color = Color.clear;
        }
        public void ClickToggle()
        {
            if (toggle)
                toggle.isOn = !toggle.isOn;
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (hoverImage)
                hoverImage.color = Color.white;
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            if (hoverImage)
                hoverImage.color = Color.clear;
        }
    }
}
