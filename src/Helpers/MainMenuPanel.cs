/*
 * Main menu view that shows the current player's name in a text field and turns each button press
 * into a UnityEvent, logging the press first when settings.debugOn is set. Show hides or reveals
 * the whole panel by deactivating or activating its GameObject.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Template.Helpers
{
    public class MainMenuPanel : MonoBehaviour
    {
        [System.Serializable]
        public class Settings : BaseSettings
        {

        }
        /// <summary>
        /// Created inline so debugOn can be read even when nothing else assigns settings.
        /// </summary>
        public Settings settings = new Settings();
        public TMP_Text userName;

        // events
        public UnityEvent OnPlayButtonClicked;
        public UnityEvent OnOptionsButtonClicked;
        public UnityEvent onBackButtonClicked;
        public UnityEvent OnExitButtonClicked;

        public void Show (bool enable)
        {
            gameObject.SetActive(enable);
        }
        public void UpdatePlayerName (string name)
        {
            // Skipped when userName is null, leaving the panel without a name.
            userName?.SetText(name, true);
        }
        public void PlayButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Play button clicked");
            OnPlayButtonClicked?.Invoke();
        }
        public void OptionsButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Options button clicked");
            OnOptionsButtonClicked?.Invoke();
        }
        public void BackButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Back button clicked");
            onBackButtonClicked?.Invoke();
        }
        public void ExitButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Exit button clicked");
            OnExitButtonClicked?.Invoke();
        }
    }
}
