using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Template.Bullying
{
    /// <summary>
    /// Shown while a server call runs and when it fails: the message says what went wrong, Retry
    /// repeats the call and Logout gives up. The buttons pass their clicks on as UnityEvents.
    /// </summary>
    public class ConnectingPanel : MonoBehaviour
    {
        public TextMeshProUGUI messageTxt;
        public Button retryButton;
        public Button logoutButton;

        public UnityEvent onRetryButtonClicked;
        public UnityEvent onLogoutButtonClicked;

        /// <summary>
        /// An empty message hides the message text, so a fresh attempt shows no earlier error.
        /// </summary>
        public void Show(bool enable, string message = null)
        {
            UpdateMessageTxt(message);
            gameObject.SetActive(enable);
        }

        public void UpdateMessageTxt(string message)
        {
            if (messageTxt != null)
            {
                messageTxt.gameObject.SetActive(!Tools.IsNullOrEmpty(message));
                messageTxt.text = message ?? "";
            }
        }

        public void RetryButtonClicked()
        {
            onRetryButtonClicked?.Invoke();
        }

        public void LogoutButtonClicked()
        {
            onLogoutButtonClicked?.Invoke();
        }
    }
}
