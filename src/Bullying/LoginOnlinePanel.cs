using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Template.Bullying
{
    /// <summary>
    /// Credential login: name and password inputs, an info line for progress and server errors,
    /// and buttons that pass their clicks on as UnityEvents.
    /// </summary>
    public class LoginOnlinePanel : MonoBehaviour
    {
        [Header("Setup")]
        public TMP_InputField playerNameInput;
        public TMP_InputField playerPasswordInput;
        public Button loginButton;
        public Button languageButton;
        public Button exitButton;
        /// <summary>
        /// Shows the login progress and the server's answer, e.g. a refused password.
        /// </summary>
        public GameObject loginProgress;
        public TextMeshProUGUI infoTxt;

        public UnityEvent onLoginButtonClicked;
        public UnityEvent onLanguageButtonClicked;
        public UnityEvent onExitButtonClicked;

        /// <summary>
        /// Each show starts with editable inputs, no info line, and Login enabled only once both
        /// inputs hold text.
        /// </summary>
        public void Show(bool enable)
        {
            if (enable)
            {
                ActivateInputFields(true);
                ShowLoginProgress(false);
                CheckLoginButtonInteraction();
            }

            gameObject.SetActive(enable);
        }

        public void ActivateInputFields(bool enable)
        {
            if (playerNameInput != null) playerNameInput.interactable = enable;
            if (playerPasswordInput != null) playerPasswordInput.interactable = enable;
            // While a login runs, the button stays off too, so the post is not sent twice.
            if (loginButton != null) loginButton.interactable = enable;
        }

        /// <summary>
        /// Login is possible only when the inputs are editable and both hold text.
        /// </summary>
        public void CheckLoginButtonInteraction()
        {
            if (loginButton != null)
            {
                loginButton.interactable = (playerNameInput == null || playerNameInput.interactable) &&
                    !Tools.IsNullOrEmpty(ReturnPlayerName()) && !Tools.IsNullOrEmpty(ReturnPlayerPassword());
            }
        }

        public void ShowLoginProgress(bool enable)
        {
            if (loginProgress != null)
            {
                loginProgress.SetActive(enable);
            }

            if (!enable)
            {
                UpdateInfoTxt("");
            }
        }

        public void UpdateInfoTxt(string txt)
        {
            if (infoTxt != null)
            {
                infoTxt.text = txt ?? "";
            }
        }

        /// <summary>
        /// Spaces around the name are not part of it.
        /// </summary>
        public string ReturnPlayerName()
        {
            return playerNameInput != null && playerNameInput.text != null ? playerNameInput.text.Trim() : "";
        }

        public string ReturnPlayerPassword()
        {
            return playerPasswordInput != null && playerPasswordInput.text != null ? playerPasswordInput.text : "";
        }

        #region These are referenced from UI input and button events

        /// <summary>
        /// Wired to both inputs' value changed events.
        /// </summary>
        public void InputFieldValueChanged(string value)
        {
            CheckLoginButtonInteraction();
        }

        public void LoginButtonClicked()
        {
            onLoginButtonClicked?.Invoke();
        }

        public void LanguageButtonClicked()
        {
            onLanguageButtonClicked?.Invoke();
        }

        public void ExitButtonClicked()
        {
            onExitButtonClicked?.Invoke();
        }

        #endregion
    }
}
