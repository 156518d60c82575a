using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Takes a new user name. An empty name or one already in the list is refused with a message;
    /// an accepted name closes the panel and raises onAddUserCompleted.
    /// </summary>
    public class NewUserPanel : MonoBehaviour
    {
        [Header("Setup")]
        public TMP_InputField userNameInput;
        public TextMeshProUGUI infoTxt;
        public Button okButton;
        public Button cancelButton;

        public UnityEvent onAddUserCompleted;

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            public string emptyNameLocaleKey = "empty-username";
            public string existingNameLocaleKey = "existing-username";
        }

        List<string> existingNames = new List<string>();
        string newUsername;

        Localization localization;

        [Inject]
        public void Construct(Localization localization)
        {
            this.localization = localization;
        }

        /// <summary>
        /// Takes the names already in use, which a new name may not repeat.
        /// </summary>
        public void Init(List<string> existingNames)
        {
            this.existingNames = existingNames != null ? existingNames.ToList() : new List<string>();
            newUsername = null;
        }

        /// <summary>
        /// With clear set, the input and the message start empty.
        /// </summary>
        public void Show(bool enable, bool clear = false)
        {
            if (enable && clear)
            {
                if (userNameInput != null) userNameInput.text = "";
                UpdateInfoTxt("");
            }

            gameObject.SetActive(enable);
        }

        public string ReturnNewUsername()
        {
            return newUsername;
        }

        /// <summary>
        /// Spaces around the name are dropped; names are compared without regard to case, since
        /// a name also names the user's save file.
        /// </summary>
        bool IsValidName(string userName, out string errorLocaleKey)
        {
            errorLocaleKey = null;
            if (Tools.IsNullOrEmpty(userName))
            {
                errorLocaleKey = settings.emptyNameLocaleKey;
                return false;
            }

            if (existingNames.Any(name => string.Equals(name, userName, StringComparison.OrdinalIgnoreCase)))
            {
                errorLocaleKey = settings.existingNameLocaleKey;
                return false;
            }

            return true;
        }

        void UpdateInfoTxt(string txt)
        {
            if (infoTxt != null)
            {
                infoTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(txt));
                infoTxt.text = txt ?? "";
            }
        }

        #region These are referenced from UI button events

        public void OkButtonClicked()
        {
            string userName = userNameInput != null && userNameInput.text != null ? userNameInput.text.Trim() : "";

            if (!IsValidName(userName, out string errorLocaleKey))
            {
                if (settings.debugOn) Debug.Log("New user name refused: " + userName);
                UpdateInfoTxt(localization != null ? localization.Txt(errorLocaleKey) : errorLocaleKey);
                return;
            }

            newUsername = userName;
            existingNames.Add(userName);
            if (settings.debugOn) Debug.Log("New user name: " + newUsername);

            Show(false);
            onAddUserCompleted?.Invoke();
        }

        public void CancelButtonClicked()
        {
            newUsername = null;
            Show(false);
        }

        #endregion
    }
}
