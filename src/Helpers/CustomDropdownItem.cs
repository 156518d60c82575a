/*
 * Drives one row of a custom dropdown. It shows the row's text and passes clicks back to the
 * owning CustomDropdownList. On mobile platforms the secondary action button stays shown. On other
 * platforms it appears only while the pointer hovers over the row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Template;

namespace Template.Helpers
{
    public class CustomDropdownItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region Variables

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public string description;
            public string text;
            /// <summary>
            /// Arbitrary payload carried with the item; nothing in this class reads it.
            /// </summary>
            public object[] data;

            public Settings()
            {
            }

            /// <summary>
            /// Uses the same string for the label and the description, and CustomDropdownList
            /// reports the description in its action event.
            /// </summary>
            public Settings(string text)
            {
                this.text = text;
                this.description = text;
            }
        }

        public Button button;
        public Button actionButton;
        public TextMeshProUGUI textMesh;

        CustomDropdownList dropdownList;
        #endregion

        #region Base

        void OnEnable()
        {
            // Mobile has no hover, so the action button is shown there whenever the row is
            // enabled. On other platforms it starts hidden until OnPointerEnter.
            ShowActionButton(Tools.IsMobilePlatform(Application.platform));
        }

        /// <summary>
        /// Must run before Selected or Activate. Without it, dropdownList is null and clicks do
        /// nothing.
        /// </summary>
        public void Init(CustomDropdownList dropdownList, Settings settings)
        {
            this.dropdownList = dropdownList;
            this.settings = settings;
            UpdateText(settings.text);
        }

        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            if (!Tools.IsMobilePlatform(Application.platform))
            {
                ShowActionButton(true);
            }
        }

        public void OnPointerExit(PointerEventData pointerEventData)
        {
            if (!Tools.IsMobilePlatform(Application.platform))
            {
                ShowActionButton(false);
            }
        }

        public void ShowActionButton(bool enable)
        {
            actionButton?.gameObject.SetActive(enable);
        }

        public void UpdateText(string txt)
        {
            textMesh?.SetText(txt);
        }

        /// <summary>
        /// Reports a click on the row's main button to the list, which raises its selection event
        /// and toggles the overlay.
        /// </summary>
        public void Selected()
        {
            dropdownList?.ItemClicked(this);
        }

        /// <summary>
        /// Reports a click on the action button to the list, which ignores items it does not hold.
        /// </summary>
        public void Activate()
        {
            dropdownList?.ItemActionClicked(this);
        }
        #endregion
    }
}
