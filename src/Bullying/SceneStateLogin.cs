/*
 * Runs the login scene state, choosing between an offline flow and an online flow with the
 * `offlineMode` flag. On entry it loads the saved user list into the offline dropdown, but it
 * shows a panel only after the logo-completed generic event has arrived. The offline flow logs in
 * a user picked from the local list, or gets a dummy token. The online flow can check the client
 * safe version first, then posts the typed credentials for an access token, and can fetch user
 * details before switching to the menu state. Web replies come back through `WebCallResult`, which
 * dispatches on `currentCallDescription`, so each request here sets that field before making its
 * call. Buttons and panels report to this state through `PlayerEvent` keys taken from `Settings`.
 */
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class SceneStateLogin : SceneStateAny
    {
        private Settings settings;
        private NewUserPanel newUserPanel;
        private AvatarPanel avatarPanel;
        private LoginOnlinePanel loginOnlinePanel;
        private LoginPanel loginPanel;
        private LanguagePanel languagePanel;
        private ConfirmPanel confirmPanel;

        /// <summary>
        /// Credentials read from the online panel in `LoginButtonClicked`. `LoginUserAttempt` posts
        /// them, and the result handlers use them to store identification and set the active user
        /// name.
        /// </summary>
        private Identification identification;
        /// <summary>
        /// When true, `LoginUser` goes straight to the menu instead of posting credentials.
        /// `CheckLoginStatus` sets it when stored identification exists, and `ResetLogin` clears
        /// it.
        /// </summary>
        private bool autoLogin;
        /// <summary>
        /// Holds the index that waits for the remove-user confirmation; -1 means none is pending,
        /// and `RemoveUser` refuses any negative value.
        /// </summary>
        private int userForRemoval = -1;
        /// <summary>
        /// Stays false until the logo event arrives. Before that, `OnStateEnter` loads data but
        /// shows no panel; on later entries, such as after a logout from the menu, it shows the
        /// panels at once.
        /// </summary>
        private bool logoCompleted;

        [Inject]
        public SceneStateLogin(Settings settings, NewUserPanel newUserPanel,
            AvatarPanel avatarPanel, CommManager commManager,
            LoginOnlinePanel loginOnlinePanel, LoginPanel loginPanel,
            LanguagePanel languagePanel, ConfirmPanel confirmPanel)
        {
            this.settings = settings;
            this.newUserPanel = newUserPanel;
            this.avatarPanel = avatarPanel;
            this.commManager = commManager;
            this.loginOnlinePanel = loginOnlinePanel;
            this.loginPanel = loginPanel;
            this.languagePanel = languagePanel;
            this.confirmPanel = confirmPanel;

            // Registers the type that `SceneStateManager` uses to find this handler when switching
            // to `SceneStateType.login`.
            SetStateType(SceneStateType.login);
        }

        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.menu);
            CheckMusic(settings.musicClipName);

            languagePanel.Init(localization.languages);

            // The user save template is loaded before the login manager is initialised and before
            // the user list is read. The dropdown is then filled from that list and its active
            // index.
            userDataManager.LoadUserSaveTemplate();
            loginManager.Init(sceneStateManager, gameManager.settings.defaultUserName);
            loginManager.LoadUserList();
            loginPanel.PopulateDropDownList(loginManager.ReturnUserNames(), loginManager.ReturnActiveUserIndex());
            // On the first entry, nothing is shown here and `GenericEvent` starts the panels
            // instead. On later entries, offline mode shows the panel directly, while online mode
            // first clears user data through `ResetLogin`.
            if (logoCompleted)
            {
                if (commManager.settings.offlineMode)
                {
                    StartState();
                }
                else
                {
                    ResetLogin();
                }
            }
        }

        /// <summary>
        /// Stored identification skips the form. Offline it goes straight to the menu. Online it
        /// sets `autoLogin`, so both the version-check path and the direct path end in `AutoLogin`
        /// instead of a token post. Without stored identification, the login is reset and the
        /// panels are shown.
        /// </summary>
        private void CheckLoginStatus()
        {
            if (userDataManager.HasPlayerIdentificationData())
            {
                if (commManager.settings.offlineMode)
                {
                    AutoLogin();
                    return;
                }

                autoLogin = true;
                if (commManager.settings.ReturnSelectedServerSet().checkSafeVersion)
                {
                    ConnectionAttempt(CheckVersionAttempt);
                    return;
                }

                LoginUser();
                return;
            }

            ResetLogin();
        }

        private void AutoLogin()
        {
            ChangeSceneState(SceneStateType.menu);
        }

        /// <summary>
        /// The reply comes back into `WebCallResult` under this description, and that handler then
        /// continues with `LoginUser`.
        /// </summary>
        private void CheckVersionAttempt()
        {
            currentCallDescription = "GET_ClientSafeVersion";
            commManager.GetCall(currentCallDescription, this);
        }

        public override void WebCallResult(WebCallResult webCallResult)
        {
            // When this returns true, nothing below runs. Otherwise `serverResponseError` has been
            // filled by this call and is read in the token case.
            if (WebCallHasBadResponse(webCallResult, out serverResponseError, out var debugError))
            {
                return;
            }

            switch (currentCallDescription)
            {
                // A version check that answers goes on to the login it was waiting for.
                case "GET_ClientSafeVersion":
                    LoginUser();
                    break;
                case "POST_UserAccessToken":

                    var tokenInfo = new TokenInfo();
                    // The token JSON is parsed only when a response error object exists and its
                    // error text is empty. In any other case, the connecting panel is hidden and
                    // `LoginUserResult` gets the unparsed `TokenInfo` together with the error,
                    // which it can show.
                    if (serverResponseError != null && Tools.IsNullOrEmpty(serverResponseError.error))
                    {
                        CallResult<TokenInfo>(tokenInfo,(result, error) => LoginUserResult(result, error), webCallResult, out debugError);
                        return;
                    }

                    ShowConnectingPanel(false);
                    LoginUserResult(tokenInfo, serverResponseError);
                    break;
                case "GET_UserDetails":
                    var rootUserDetails = new RootUserDetails();
                    // Only the nested `userDetails` of the parsed root is handed on to
                    // `GetUserDetailsResult`.
                    CallResult<RootUserDetails>(rootUserDetails,(result, error) => GetUserDetailsResult(result.userDetails, error), webCallResult, out debugError);
                    break;
                default:
                    Debug.LogWarning("Unknown callDescription: " + currentCallDescription);
                    break;
            }
        }

        /// <summary>
        /// With `autoLogin` set, no token is requested; otherwise the credential post is wrapped in
        /// `ConnectionAttempt`.
        /// </summary>
        private void LoginUser()
        {
            if (autoLogin)
            {
                AutoLogin();
                return;
            }

            ConnectionAttempt(LoginUserAttempt);
        }

        /// <summary>
        /// Clears the auto-login flag and the user data, then shows the login panel that matches
        /// the current mode.
        /// </summary>
        private void ResetLogin()
        {
            autoLogin = false;
            userDataManager.ResetUserData(false, false);
            StartState();
        }

        /// <summary>
        /// Without the login manager, the scene goes straight to the menu. Offline it shows the
        /// dropdown panel and refreshes it only in user-list mode. Online it shows the credential
        /// form.
        /// </summary>
        public void StartState()
        {
            if (gameSettings.gameManagerSettings.useLoginManager)
            {
                if (commManager.settings.offlineMode)
                {
                    loginPanel.Show(true);
                    if (loginManager.settings.useUserList)
                    {
                        loginPanel.UpdateDDL(loginManager.ReturnUserNames(), loginManager.ReturnActiveUserIndex());
                    }
                }
                else
                {
                    loginOnlinePanel.Show(true);
                }
            }
            else
            {
                ChangeSceneState(SceneStateType.menu);
            }
        }

        /// <summary>
        /// Avatars are created only when the panel is about to be shown and has none yet, so
        /// showing it again does not duplicate them.
        /// </summary>
        public void ShowAvatarPanel(bool enable)
        {
            if (enable && !avatarPanel.avatarItems.Any())
            {
                avatarPanel.CreateAvatars(avatarManager.ReturnAvatarItems());
            }

            avatarPanel.Show(enable);
        }

        /// <summary>
        /// In user-list mode, the selected local user becomes active and their data is loaded
        /// without any server call; an empty selection only logs a warning. Otherwise the typed
        /// credentials are captured. Offline then asks for a dummy token, whose reply goes through
        /// `WebCallResult` under the token description. Online may run the version check before
        /// `LoginUser`.
        /// </summary>
        public void LoginButtonClicked()
        {
            if (loginManager.settings.useUserList)
            {
                if (!Tools.IsNullOrEmpty(loginManager.ReturnActiveUserName()))
                {
                    loginManager.SetActiveUser(loginManager.ReturnActiveUserName(), loginManager.ReturnActiveUserIndex());
                    userDataManager.LoadActiveUserData();
                    ChangeSceneState(SceneStateType.menu);
                }
                else
                {
                    Debug.LogWarning("Missing selected User");
                }
            }
            else
            {
                // Inputs stay locked while the request runs; the failure path in `LoginUserResult`
                // unlocks them again.
                loginOnlinePanel.ActivateInputFields(false);
                identification = new Identification(loginOnlinePanel.ReturnPlayerName(), loginOnlinePanel.ReturnPlayerPassword());
                if (commManager.settings.offlineMode)
                {
                    currentCallDescription = "POST_UserAccessToken";
                    userDataManager.GetDummyAccessToken(identification, this);
                }
                else
                {
                    if (commManager.settings.ReturnSelectedServerSet().checkSafeVersion)
                    {
                        ConnectionAttempt(CheckVersionAttempt);
                        return;
                    }

                    LoginUser();
                }
            }
        }

        private void NewUserButtonClicked()
        {
            // The panel is given the current user names before it is shown.
            newUserPanel.Init(loginManager.ReturnUserNames());
            newUserPanel.Show(true, true);
        }

        /// <summary>
        /// The language panel replaces whichever login panel belongs to the current mode;
        /// `LanguageSelected` shows that panel again.
        /// </summary>
        private void LanguageButtonClicked()
        {
            languagePanel.Show(true);
            if (commManager.settings.offlineMode)
            {
                loginPanel.Show(false);
            }
            else
            {
                loginOnlinePanel.Show(false);
            }
        }

        /// <summary>
        /// The new name is appended, then the dropdown is rebuilt with the active index.
        /// </summary>
        private void NewUserCompleted()
        {
            loginManager.AddUserInList(newUserPanel.ReturnNewUsername());
            loginPanel.UpdateDDL(loginManager.ReturnUserNames(), loginManager.ReturnActiveUserIndex());
        }

        /// <summary>
        /// An index that yields an empty name is ignored. A valid choice becomes active and the
        /// user list is saved at once.
        /// </summary>
        private void SelectUser(int userIndex)
        {
            var userName = loginManager.ReturnUserNameByIndex(userIndex);
            if (!Tools.IsNullOrEmpty(userName))
            {
                loginManager.SetActiveUser(userName, userIndex);
                loginManager.SaveCurrentUserList();
            }
        }

        /// <summary>
        /// The index is stored in a field because the confirm callback takes no arguments. The
        /// message is the localized template formatted with the user name; for example, template
        /// "Remove {0}?" with user "player1" gives "Remove player1?".
        /// </summary>
        public void UserRemoveConfirmPanel(int userIndex)
        {
            userForRemoval = userIndex;

            confirmPanel.Init(string.Format(localization.Txt(settings.removeUserLocaleKey),
                    loginManager.ReturnUserNameByIndex(userIndex)), localization.Txt(settings.confirmLocaleKey),
                localization.Txt(settings.cancelLocaleKey),
                RemoveUser, CancelUserRemove);
            confirmPanel.Show(true);
        }

        /// <summary>
        /// Runs only when a removal is pending and the login manager reports success; in any other
        /// case it just logs the index.
        /// </summary>
        private void RemoveUser()
        {
            if (userForRemoval >= 0 && loginManager.RemoveUser(userForRemoval))
            {
                if (settings.debugOn)
                {
                    Debug.Log("Removed user with index: " + userForRemoval);
                }

                // The dropdown is rebuilt from the current list; with no users left Login is off.
                loginPanel.UpdateDDL(loginManager.ReturnUserNames(), 0);
            }
            else
            {
                Debug.LogWarning("Failed to Remove user with index: " + userForRemoval);
            }
        }

        private void CancelUserRemove()
        {
            userForRemoval = -1;
        }

        /// <summary>
        /// The chosen locale is applied and also written to the data manager's settings. The login
        /// panel is reopened only when the login manager is in use.
        /// </summary>
        private void LanguageSelected()
        {
            localization.SelectLocale(languagePanel.selectedLanguage.Key);
            dataManager.settings.language = languagePanel.selectedLanguage.Key;
            if (gameSettings.gameManagerSettings.useLoginManager)
            {
                if (commManager.settings.offlineMode)
                {
                    loginPanel.Show(true);
                }
                else
                {
                    loginOnlinePanel.Show(true);
                }
            }
        }

        #region Communication

        /// <summary>
        /// Unlocks the form and lets the panel recompute whether the login button can be pressed.
        /// </summary>
        private void LoginAttemptFailed()
        {
            loginOnlinePanel.ActivateInputFields(true);
            loginOnlinePanel.CheckLoginButtonInteraction();
        }

        /// <summary>
        /// Identification is stored on the active user data before the post, so it is already there
        /// when the token reply arrives.
        /// </summary>
        private void LoginUserAttempt()
        {

            userDataManager.activeUserData.SetIdentification(identification);

            currentCallDescription = "POST_UserAccessToken";
            commManager.PostCall(currentCallDescription, identification, this);
        }

        /// <summary>
        /// Success needs a non-empty `access_token`; the mode then decides between the
        /// dummy-details path and the online path. On failure, any error text is shown and the form
        /// is unlocked for another try.
        /// </summary>
        public void LoginUserResult(TokenInfo tokenInfo, ServerResponseError serverResponseError = null)
        {
            if (tokenInfo != null && !Tools.IsNullOrEmpty(tokenInfo.access_token))
            {
                userDataManager.activeUserData.SetIdentification(identification);
                if (commManager.settings.offlineMode)
                {
                    LoginOffline();
                }
                else
                {
                    LoginOnLine(tokenInfo.access_token);
                }
            }
            else
            {
                ShowServerResponseError(serverResponseError);
                loginOnlinePanel.ActivateInputFields(true);
                loginOnlinePanel.CheckLoginButtonInteraction();
            }
        }

        /// <summary>
        /// The active user is set by name with index -1, since online users are not picked from the
        /// dropdown. The token is stored before the details request because `GetUserDetailsAttempt`
        /// reads it back through `ReturnAccessToken`.
        /// </summary>
        private void LoginOnLine(string accessToken)
        {
            if (!Tools.IsNullOrEmpty(accessToken))
            {
                loginManager.SetActiveUser(identification.username, -1);
                userDataManager.SetAccessToken(accessToken);
                if (settings.onLineCallUserDetails)
                {
                    ConnectionAttempt(GetUserDetailsAttempt);
                }
                else
                {
                    ChangeSceneState(SceneStateType.menu);
                }
            }
            else
            {
                LogoutPlayer();
            }
        }

        /// <summary>
        /// Requests dummy user details with this state as the receiver, then changes to the menu
        /// without waiting on anything in this method.
        /// </summary>
        private void LoginOffline()
        {
            loginManager.SetActiveUser(identification.username, -1);
            userDataManager.GetDummyJsonCall("userDetails", this);
            ChangeSceneState(SceneStateType.menu);
        }

        private void GetUserDetailsAttempt()
        {
            currentCallDescription = "GET_UserDetails";
            commManager.GetCall(currentCallDescription, this, userDataManager.ReturnAccessToken());
        }

        /// <summary>
        /// The details are stored, and `firstName` is also copied onto the active user's details,
        /// but only when it is non-empty. Null details show the error and log the player out.
        /// </summary>
        public void GetUserDetailsResult(UserDetails userDetails, ServerResponseError serverResponseError = null)
        {
            if (userDetails != null)
            {
                userDataManager.SetUserDetails(userDetails);
                if (!Tools.IsNullOrEmpty(userDetails.firstName))
                {
                    userDataManager.activeUserData.userDetails.firstName = userDetails.firstName;
                }

                ChangeSceneState(SceneStateType.menu);
            }
            else
            {
                ShowServerResponseError(serverResponseError);
                LogoutPlayer();
            }
        }

        /// <summary>
        /// Nothing is shown when there is no error object or its text is empty.
        /// </summary>
        private void ShowServerResponseError(ServerResponseError serverResponseError)
        {
            if (serverResponseError != null && !Tools.IsNullOrEmpty(serverResponseError.error))
            {
                loginOnlinePanel.ShowLoginProgress(true);
                loginOnlinePanel.UpdateInfoTxt(serverResponseError.error);
            }
        }

        #endregion

        #region Other

        public void ExitButtonClicked()
        {
            confirmPanel.Init(localization.Txt(settings.exitGameLocaleKey), localization.Txt(settings.confirmLocaleKey),
                localization.Txt(settings.cancelLocaleKey), ConfirmExit);
            confirmPanel.Show(true);
        }

        public void ConfirmExit()
        {
            ExitApp();
        }

        /// <summary>
        /// Hides only the panel that belongs to the current mode.
        /// </summary>
        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);

            if (commManager.settings.offlineMode)
            {
                loginPanel.Show(false);
            }
            else
            {
                loginOnlinePanel.Show(false);
            }
        }

        #endregion

        /// <summary>
        /// The logo-completed key marks the logo as done and starts the panels through
        /// `ResetLogin`. The literal "AddDefaultUser" adds the default user to the list. Any other
        /// key only logs a warning.
        /// </summary>
        public override void GenericEvent(string description, params object[] values)
        {
            if (settings.debugOn)
            {
                DebugEvent(nameof(GenericEvent) + ":", description, values);
            }

            if (description == settings.logoCompleted)
            {
                logoCompleted = true;
                ResetLogin();
            } 
            else if (description.Equals("AddDefaultUser"))
            {
                loginManager.AddDefaultUserInList();
            }
            else
            {
                Debug.LogWarning("Missing GenericEvent: " + description);
            }
        }

        /// <summary>
        /// Compares the description with each configured key in order, and the first match wins.
        /// `selectUser` and `removeUser` expect a boxed `int` in `values[0]`; any other type makes
        /// the cast throw.
        /// </summary>
        public override void PlayerEvent(string description, params object[] values)
        {
            base.PlayerEvent(description, values);
            if (settings.debugOn)
            {
                DebugEvent(nameof(PlayerEvent) + ":", description, values);
            }
            if (description == settings.loginButtonEvent)
            {
                LoginButtonClicked();
            }
            else if (description == settings.newUserButtonEvent)
            {
                NewUserButtonClicked();
            }
            else if (description == settings.languageButtonEvent)
            {
                LanguageButtonClicked();
            }
            else if (description == settings.exitButtonEvent)
            {
                ExitButtonClicked();
            }
            else if (description == settings.addUserCompleted)
            {
                NewUserCompleted();
            }
            else if (description == settings.selectUser)
            {
                SelectUser((int)values[0]);
            }
            else if (description == settings.removeUser)
            {
                UserRemoveConfirmPanel((int)values[0]);
            }
            else if (description == settings.languageSelected)
            {
                LanguageSelected();
            }
            else if (description == retryCallButtonEvent)
            {
                RetryCallButtonClicked();
            }
            else if (description == logoutCallButtonEvent)
            {
                LogoutCallButtonClicked();
            }
            else
            {
                Debug.LogWarning("Missing PlayerEvent: " + description);
            }
        }

        /// <summary>
        /// The string fields are event keys compared with incoming descriptions, or locale keys
        /// passed to `localization.Txt`.
        /// </summary>
        [System.Serializable]
        public class Settings : BaseSettings
        {
            public bool onLineCallUserDetails;
            public string musicClipName;
            public string logoCompleted;

            [Header("Button event keys")] public string loginButtonEvent;
            public string newUserButtonEvent;
            public string languageButtonEvent;
            public string exitButtonEvent;

            [Header("Player event keys")] public string addUserCompleted;
            public string selectUser;
            public string removeUser;
            public string languageSelected;
            public string avatarSelected;

            [Header("Confirm panel locale keys")] public string exitGameLocaleKey;
            public string removeUserLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }
    }
}
