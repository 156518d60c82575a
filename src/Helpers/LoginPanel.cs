/*
 * Login screen view that lists stored user names in a custom dropdown and turns each button press
 * into a UnityEvent, logging it first when settings.debugOn is set. Selecting or removing a user
 * raises an event that carries a configurable event string and the user's index. A pending removal
 * index is stored on the panel for listeners to read. The login button is enabled only while the
 * dropdown holds at least one item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;
using TMPro;

namespace Template.Helpers
{
    public class LoginPanel : MonoBehaviour
    {
        /// <summary>
        /// Adds nothing to BaseSettings; its debugOn flag gates every Debug.Log call in this panel.
        /// </summary>
        [System.Serializable] 
        public class Settings : BaseSettings
        {

        }
        [Header("Setup")]
        public Button loginButton;
        public Button newUserButton;
        public Button languageButton;
        public Button exitButton;
        public CustomDropdownList customDDList;
        public UnityEvent onLoginButtonClicked;
        public UnityEvent onNewUserButtonClicked;
        public UnityEvent onLanguageButtonClicked;
        public UnityEvent onExitButtonClicked;
        /// <summary>
        /// Passed as the first argument of onSelectUser so listeners can tell which event fired;
        /// removeUserEvent plays the same role for onRemoveUserEvent.
        /// </summary>
        public string selectUserEvent;
        public UnityEvent<string, int> onSelectUser;
        public string removeUserEvent;
        public UnityEvent<string, int> onRemoveUserEvent;
        /// <summary>
        /// Kept between calls so UpdateDDL(int) can rebuild the dropdown from the last list given;
        /// it is null until the list overload has run, so that overload must be called first.
        /// </summary>
        private List<string> userNames;
        /// <summary>
        /// -1 means no removal is pending; RemoveUserAttempt sets it and ResetUserRemoveIndex
        /// clears it.
        /// </summary>
        [HideInInspector] public int removeUserIndex = -1;
        [Tooltip("Init from InstallerSettings")]
        public Settings settings;

        /// <summary>
        /// Zenject calls this on injection, replacing whatever settings the inspector held.
        /// </summary>
        [Inject]
        public void Construct (Settings settings)
        {
            this.settings = settings;
        }
        public void Show (bool enable)
        {
            gameObject.SetActive(enable);
        }
        public void UpdateDDL (List<string> userNames, int activeUserIndex)
        {
            this.userNames = userNames;
            UpdateDDL(activeUserIndex);
        }
        /// <summary>
        /// With clear false the new items are appended to those already in the dropdown. Null or
        /// empty names are skipped but the index is passed on unchanged, so for ["a", "", "b"] the
        /// dropdown holds two items and index 1 selects "b".
        /// </summary>
        public void UpdateDDL (int activeUserIndex, bool clear = true)
        {
            if (clear) customDDList.ClearItems();

            List<CustomDropdownItem.Settings> nameList = new List<CustomDropdownItem.Settings>();

            foreach (string username in userNames)
            {
                if (!Tools.IsNullOrEmpty(username))
                {
                    nameList.Add(new CustomDropdownItem.Settings(username));
                }
            }

            customDDList.AddItems(nameList);
            SelectUser(activeUserIndex);

            if (customDDList)
            {
                CheckLoginButtonInteraction();
            }
        }
        /// <summary>
        /// Always clears first, and unlike UpdateDDL it neither stores the list nor refreshes the
        /// login button.
        /// </summary>
        public void PopulateDropDownList (List<string> userNames, int selectedIndex)
        {
            //empty namestrings remove
            List<CustomDropdownItem.Settings> itemSettings = new List<CustomDropdownItem.Settings>();

            foreach (string name in userNames)
            {
                if (!Tools.IsNullOrEmpty(name))
                {
                    itemSettings.Add(new CustomDropdownItem.Settings(name));
                }
            }

            customDDList.ClearItems();
            customDDList.AddItems(itemSettings);
            SelectUser(selectedIndex);
        }

        /// <summary>
        /// Does nothing and raises no event when there is no dropdown; otherwise it selects the
        /// item, then notifies listeners with selectUserEvent and the index.
        /// </summary>
        public void SelectUser (int userIndex)
        {
            if (customDDList != null)
            {
                customDDList.SelectItem(userIndex);
                if (settings.debugOn) Debug.Log("Selected user index: " + userIndex);
                onSelectUser?.Invoke(selectUserEvent, userIndex);
            }
        }
        public void ResetUserRemoveIndex ()
        {
            SetUserRemoveIndex(-1);
        }
        public void SetUserRemoveIndex (int index)
        {
            removeUserIndex = index;
        }
        public void LoginButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Login Button Clicked");
            onLoginButtonClicked?.Invoke();
        }
        public void NewUserButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("NewUser Button Clicked");
            onNewUserButtonClicked?.Invoke();
        }
        public void LanguageButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Language Button Clicked");
            onLanguageButtonClicked?.Invoke();
        }
        /// <summary>
        /// The index is stored before the event fires so listeners can read it from removeUserIndex
        /// while handling the event.
        /// </summary>
        public void RemoveUserAttempt (string username, int userIndex)
        {
            if (settings.debugOn) Debug.Log("Remove Attempt userIndex: " + userIndex);

            SetUserRemoveIndex(userIndex);
            onRemoveUserEvent?.Invoke(removeUserEvent, userIndex);
        }
        public void ExitButtonClicked ()
        {
            if (settings.debugOn) Debug.Log("Exit Button Clicked");
            onExitButtonClicked?.Invoke();
        }
        /// <summary>
        /// An empty or all-blank name list leaves zero items, which disables login.
        /// </summary>
        void CheckLoginButtonInteraction ()
        {
            loginButton.interactable = (customDDList.ReturnItemCount() > 0);
        }
    }
}
