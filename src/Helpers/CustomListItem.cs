/*
 * Drives one row of a CustomList. It shows the row's text and reports clicks to the list that
 * created it. Init finds the text and button in the children when they are not assigned, then
 * stores the list and the settings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class CustomListItem : MonoBehaviour
    {
        #region Variables

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public string description;
            public string text;

            public Settings()
            {
            }
            /// <summary>
            /// Sets only the text and leaves description null, so SelectItem(string) can match this
            /// row only on null.
            /// </summary>
            public Settings(string text)
            {
                this.text = text;
            }
            public Settings(string description, string text)
            {
                this.description = description;
                this.text = text;
            }
        }

        public Button button;
        public TextMeshProUGUI textMesh;

        CustomList customList;
        #endregion

        #region Base
        public void Init(CustomList customList, Settings settings)
        {
            // References are found first so that textMesh exists before UpdateText runs.
            CheckReferences();
            this.customList = customList;
            this.settings = settings;
            UpdateText(settings.text);
        }

        public void UpdateText(string txt)
        {
            textMesh?.UpdateText(txt);
        }

        /// <summary>
        /// Does nothing until Init has set the list.
        /// </summary>
        public void Selected()
        {
            customList?.ItemClicked(this);
        }
        #endregion

        #region Default

        private void CheckReferences()
        {
            if (textMesh == null)
            {
                textMesh = GetComponentInChildren<TextMeshProUGUI>();
            }
            if (button == null)
            {
                button = GetComponentInChildren<Button>();
            }
        }
        #endregion
    }
}
