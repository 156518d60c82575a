using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Keeps the local user list (names and the active user) in the user list save file, and the
    /// active user's name, which also names that user's data file.
    /// </summary>
    public class LoginManager
    {
        [Serializable]
        public class Settings : BaseSettings
        {
            /// <summary>
            /// True: offline login picks a name from the saved list. False: login with credentials.
            /// </summary>
            public bool useUserList = true;
        }

        /// <summary>
        /// The user list save file: the names in list order and the index of the active one.
        /// </summary>
        [Serializable]
        public class UserList
        {
            public List<string> userNames = new List<string>();
            public int activeUserIndex = -1;
        }

        public Settings settings = new Settings();

        SaveUtility saveUtility;
        SceneStateManager sceneStateManager;
        string defaultUserName;

        UserList userList = new UserList();
        /// <summary>
        /// Kept apart from the index, because an online user (index -1) is not in the list.
        /// </summary>
        string activeUserName;

        [Inject]
        public void Construct(Settings settings, SaveUtility saveUtility)
        {
            this.settings = settings;
            this.saveUtility = saveUtility;
        }

        /// <summary>
        /// The scene state manager receives the "AddDefaultUser" generic event when the loaded list
        /// is empty.
        /// </summary>
        public void Init(SceneStateManager sceneStateManager, string defaultUserName)
        {
            this.sceneStateManager = sceneStateManager;
            this.defaultUserName = defaultUserName;
        }

        #region User list

        /// <summary>
        /// Loads the saved list and makes its active user current. With no saved users, the scene
        /// is asked to add the default user.
        /// </summary>
        public void LoadUserList()
        {
            UserList loadedList = saveUtility.Load<UserList>(SaveFileType.userList, settings.debugOn, null);
            userList = loadedList ?? new UserList();
            if (userList.userNames == null)
            {
                userList.userNames = new List<string>();
            }

            // Names that are empty cannot name a save file, so they are dropped.
            userList.userNames = userList.userNames.Where(name => !Tools.IsNullOrEmpty(name)).ToList();

            if (!userList.userNames.Any())
            {
                userList.activeUserIndex = -1;
                activeUserName = null;
                if (sceneStateManager != null)
                {
                    sceneStateManager.GenericEvent("AddDefaultUser");
                }
                else
                {
                    AddDefaultUserInList();
                }
                return;
            }

            // A saved index outside the list falls back to the first user.
            if (userList.activeUserIndex < 0 || userList.activeUserIndex >= userList.userNames.Count)
            {
                userList.activeUserIndex = 0;
            }

            SetActiveUser(userList.userNames[userList.activeUserIndex], userList.activeUserIndex);

            if (settings.debugOn)
            {
                Debug.Log("Loaded user list: " + string.Join(", ", userList.userNames) + ", active: " + activeUserName);
            }
        }

        public void SaveCurrentUserList()
        {
            saveUtility.Save(userList, SaveFileType.userList, settings.debugOn, null);
        }

        /// <summary>
        /// Adds the name, makes it the active user and saves the list. A name already in the list
        /// is only made active.
        /// </summary>
        public void AddUserInList(string userName)
        {
            if (Tools.IsNullOrEmpty(userName))
            {
                Debug.LogWarning("Empty user name not added");
                return;
            }

            int index = userList.userNames.IndexOf(userName);
            if (index < 0)
            {
                userList.userNames.Add(userName);
                index = userList.userNames.Count - 1;
            }

            SetActiveUser(userName, index);
            SaveCurrentUserList();

            if (settings.debugOn)
            {
                Debug.Log("Added user: " + userName);
            }
        }

        public void AddDefaultUserInList()
        {
            AddUserInList(defaultUserName);
        }

        /// <summary>
        /// Removes the user at the index and saves the list. The active user moves to the first
        /// one when the active user is removed, or to none when the list is empty.
        /// </summary>
        public bool RemoveUser(int userIndex)
        {
            if (userIndex < 0 || userIndex >= userList.userNames.Count)
            {
                return false;
            }

            string removedName = userList.userNames[userIndex];
            userList.userNames.RemoveAt(userIndex);

            if (!userList.userNames.Any())
            {
                userList.activeUserIndex = -1;
                activeUserName = null;
            }
            else if (userIndex == userList.activeUserIndex)
            {
                SetActiveUser(userList.userNames[0], 0);
            }
            else if (userIndex < userList.activeUserIndex)
            {
                userList.activeUserIndex--;
            }

            SaveCurrentUserList();

            if (settings.debugOn)
            {
                Debug.Log("Removed user: " + removedName);
            }

            return true;
        }

        /// <summary>
        /// Index -1 marks a user that is not in the local list (online login); the list's own
        /// active index is then left as it was. The user's data file is named after the user.
        /// </summary>
        public void SetActiveUser(string userName, int userIndex)
        {
            activeUserName = userName;
            if (userIndex >= 0 && userIndex < userList.userNames.Count)
            {
                userList.activeUserIndex = userIndex;
            }

            saveUtility.SetActiveUserFile(userName);

            if (settings.debugOn)
            {
                Debug.Log("Active user: " + userName + ", index: " + userIndex);
            }
        }

        #endregion

        #region Getters

        /// <summary>
        /// A copy, so callers cannot change the kept list.
        /// </summary>
        public List<string> ReturnUserNames()
        {
            return userList.userNames.ToList();
        }

        public int ReturnActiveUserIndex()
        {
            return userList.activeUserIndex;
        }

        public string ReturnActiveUserName()
        {
            return activeUserName;
        }

        /// <summary>
        /// Null for an index outside the list.
        /// </summary>
        public string ReturnUserNameByIndex(int userIndex)
        {
            if (userIndex < 0 || userIndex >= userList.userNames.Count)
            {
                return null;
            }

            return userList.userNames[userIndex];
        }

        #endregion
    }
}
