/*
 * Runs the main menu state. On entry it hides the connecting and play panels, shows the player
 * name and the menu panel, and plays its music. Button keys lead to level selection or options,
 * open help, fetch the leaderboard from the server, or log out or exit after a confirmation. The
 * leaderboard reply comes back through `WebCallResult`, matched by `currentCallDescription`, and
 * the parsed data fills the leaderboard panel.
 */
using System;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class SceneStateMenu : SceneStateAny
    {
        private Settings settings;
        private PlayManager playManager;
        private LeaderboardPanel leaderboardPanel;
        private MainMenuPanel mainMenuPanel;
        private ConfirmPanel confirmPanel;
        private HelpPanel helpPanel;

        [Inject]
        public SceneStateMenu(Settings settings, PlayManager playManager,
            LeaderboardPanel leaderboardPanel, MainMenuPanel mainMenuPanel,
            ConfirmPanel confirmPanel, HelpPanel helpPanel)
        {
            this.settings = settings;
            this.playManager = playManager;
            this.leaderboardPanel = leaderboardPanel;
            this.mainMenuPanel = mainMenuPanel;
            this.confirmPanel = confirmPanel;
            this.helpPanel = helpPanel;

            SetStateType(SceneStateType.menu);
        }

        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.menu);

            ShowConnectingPanel(false);
            playManager.ShowPlayPanel(false);
            UpdateUsername();
            CheckMusic(settings.musicClipName);
            mainMenuPanel.Show(true);
        }

        /// <summary>
        /// The name has three sources. With the login manager in user-list mode it is the active
        /// local user. With the login manager but no user list it is the username from server
        /// details. Without the login manager it is the configured default name.
        /// `ForceUpdateCanvases` makes Unity lay out the canvas with the new text at once.
        /// </summary>
        public void UpdateUsername()
        {
            string userName;
            if (gameSettings.gameManagerSettings.useLoginManager)
            {
                userName = loginManager.settings.useUserList
                    ? loginManager.ReturnActiveUserName()
                    : userDataManager.activeUserData.userDetails.username;
            }
            else
            {
                userName = gameSettings.gameManagerSettings.defaultUserName;
            }

            mainMenuPanel.UpdatePlayerName(userName);
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// Offline, logout happens without a confirmation dialog.
        /// </summary>
        public void LogoutButtonClicked()
        {
            if (commManager.settings.offlineMode)
            {
                ConfirmLogout();
            }
            else
            {
                confirmPanel.Init(localization.Txt(settings.logoutLocaleKey), localization.Txt(settings.confirmLocaleKey),
                    localization.Txt(settings.cancelLocaleKey), ConfirmLogout);
                confirmPanel.Show(true);
            }
        }

        /// <summary>
        /// User data is cleared before switching, so the login state starts empty. Its logo flag is
        /// already set, so it shows the login panels at once.
        /// </summary>
        private void ConfirmLogout()
        {
            userDataManager.ResetData();
            ChangeSceneState(SceneStateType.login);
        }

        public void PlayButtonClicked()
        {
            ChangeSceneState(SceneStateType.levelSelection);
        }

        public void OptionsButtonClicked()
        {
            ChangeSceneState(SceneStateType.options);
        }

        private void HelpButtonClicked()
        {
            helpPanel.Show(true);
        }

        #region Communication

        /// <summary>
        /// Bad responses stop here. Only the leaderboard description is parsed, and its nested
        /// `leaderboardData` is passed on.
        /// </summary>
        public override void WebCallResult(WebCallResult webCallResult)
        {
            if (WebCallHasBadResponse(webCallResult, out serverResponseError, out var debugError))
            {
                return;
            }

            if (currentCallDescription == "GET_LeaderboardData")
            {
                var rootLeaderboardData = new RootLeaderboardData();
                CallResult<RootLeaderboardData>(rootLeaderboardData,
                    (result, error) => GetLeaderboardDataResult(result.leaderboardData, error), webCallResult, out debugError);
            }
            else
            {
                Debug.LogWarning("Unknown callDescription: " + currentCallDescription);
            }
        }

        /// <summary>
        /// The stored access token is sent with the request.
        /// </summary>
        private void GetLeaderboardDataAttempt()
        {
            currentCallDescription = "GET_LeaderboardData";
            commManager.GetCall(currentCallDescription, this, userDataManager.ReturnAccessToken());
        }

        /// <summary>
        /// The connecting panel is hidden only on success; null data only logs a warning.
        /// </summary>
        public void GetLeaderboardDataResult(LeaderboardData leaderboardData,
            ServerResponseError serverResponseError = null)
        {
            if (leaderboardData != null)
            {
                ShowLeaderBoardPanel(leaderboardData);
                ShowConnectingPanel(false);
            }
            else
            {
                Debug.LogWarning("No LeaderboardData");
            }
        }

        private void ShowLeaderBoardPanel(LeaderboardData leaderboardData)
        {
            leaderboardPanel.CreateItems(leaderboardData);
            leaderboardPanel.ShowPanel(true);
        }

        #endregion
        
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

        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);
            mainMenuPanel.Show(false);
        }

        public override void PlayerEvent(string description, params object[] values)
        {
            if (settings.debugOn)
            {
                Debug.Log(description + " menu event");
            }

            if (description == settings.playButtonEvent)
            {
                PlayButtonClicked();
            }
            else if (description == settings.logoutButtonEvent)
            {
                LogoutButtonClicked();
            }
            else if (description == settings.helpButtonEvent)
            {
                HelpButtonClicked();
            }
            else if (description == settings.optionsButtonEvent)
            {
                OptionsButtonClicked();
            }
            else if (description == settings.exitButtonEvent)
            {
                ExitButtonClicked();
            }
            else if (description == settings.leaderboardButtonEvent)
            {
                // The leaderboard request goes through `ConnectionAttempt`, which runs
                // `GetLeaderboardDataAttempt`.
                ConnectionAttempt(GetLeaderboardDataAttempt);
            }
            else if (description == retryCallButtonEvent)
            {
                RetryCallButtonClicked();
            }
            else if (description == logoutCallButtonEvent)
            {
                // This key opens the menu's own logout flow, with its confirmation when online.
                LogoutButtonClicked();
            }
            else
            {
                Debug.LogWarning("Missing PlatyerEvent: " + description);
            }
        }

        [Serializable]
        public class Settings : BaseSettings
        {
            public string musicClipName;

            [Header("Button event keys")] public string playButtonEvent;

            public string logoutButtonEvent;
            public string helpButtonEvent;
            public string optionsButtonEvent;
            public string exitButtonEvent;
            public string leaderboardButtonEvent;

            [Header("Confirm panel locale keys")] public string exitGameLocaleKey;
            public string logoutLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }
    }
}
