/*
 * Abstract base for scene states. It receives the shared managers through Zenject, stores its
 * state type and argument list, and supplies empty Update, FixedUpdate and event hooks for
 * subclasses to override. It also runs the connection cycle: ConnectionAttempt stores the call
 * action, then either pings the server first or invokes the call directly, and PingResult,
 * WebCallHasBadResponse and CallResult inspect results and show the connecting panel on failure.
 * Retrying reuses the stored action until the attempt count passes the server set's limit, at
 * which point the player is logged out and sent to the login state. Music and ambience helpers
 * avoid restarting a clip that is already selected.
 */
using System.Collections.Generic;
using Template.Helpers;
using Zenject;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Video;
using Template.Bullying;
using DG.Tweening;

namespace Template.Bullying
{
    public abstract class SceneStateAny : ISceneState, IReturnCommunication
    {
        protected HelpersSettings helpersSettings;
        protected StateManager stateManager;
        protected MenuManager menuManager;
        protected DataManager dataManager;
        protected AudioManager audioManager;
        protected Localization localization;
        protected SceneStateManager sceneStateManager;
        protected GameEvents gameEvents;
        protected GameManager gameManager;
        protected GameSettings gameSettings;
        protected AvatarManager avatarManager;
        protected LoginManager loginManager;
        protected UserDataManager userDataManager;
        protected ProgressManager progressManager;

        protected bool debugOn;

        /// <summary>
        /// Stays none until a subclass calls SetStateType, as SceneStateInit does in its Construct.
        /// </summary>
        protected SceneStateType sceneStateType = SceneStateType.none;
        protected SceneStateType nextState = SceneStateType.none;

        protected List<object> arguments;

        protected CommManager commManager;
        /// <summary>
        /// Kept between calls so PingResult and RetryCallButtonClicked can run the same request
        /// again.
        /// </summary>
        protected Action currentCallAction; //for connection call cycle
        protected string currentCallDescription; //for connection call cycle

        protected string retryCallButtonEvent = "retryCallButtonEvent";
        protected string logoutCallButtonEvent = "logoutCallButtonEvent";
        protected ServerResponseError serverResponseError;

        protected ConnectingPanel connectingPanel;
        /// <summary>
        /// Starts at 0 and is raised by ReachedMaxAttempts.
        /// </summary>
        protected int callAttempts; //for connection attempts before pointing to login

        [Inject]
        void Construct(
        HelpersSettings helpersSettings,
        StateManager stateManager,
        MenuManager menuManager,
        DataManager dataManager,
        AudioManager audioManager,
        Localization localization,
        SceneStateManager sceneStateManager,
        GameEvents gameEvents,
        GameManager gameManager,
        GameSettings gameSettings,
        AvatarManager avatarManager,
        LoginManager loginManager,
        UserDataManager userDataManager,
        ProgressManager progressManager,
        CommManager commManager,
        ConnectingPanel connectingPanel
        )
        {
            this.helpersSettings = helpersSettings;
            this.stateManager = stateManager;
            this.menuManager = menuManager;
            this.dataManager = dataManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.sceneStateManager = sceneStateManager;
            this.gameEvents = gameEvents;
            this.gameManager = gameManager;
            this.gameSettings = gameSettings;
            this.avatarManager = avatarManager;
            this.loginManager = loginManager;
            this.userDataManager = userDataManager;
            this.progressManager = progressManager;
            this.commManager = commManager;
            this.connectingPanel = connectingPanel;
        }

        public virtual void SetStateType(SceneStateType sceneStateType)
        {
            this.sceneStateType = sceneStateType;
        }

        public virtual SceneStateType ReturnSceneStateType()
        {
            return sceneStateType;
        }

        public virtual void OnStateEnter()
        {
            // Subclasses that override OnStateEnter call this base to keep the enter log, as
            // SceneStateInit does.
            Debug.Log("Enter State: " + this.sceneStateType.ToString());
        }

        public void SetStateArguments(List<object> arguments)
        {
            this.arguments = arguments;
        }

        public List<object> GetStateArguments()
        {
            return arguments;
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void GenericEvent(string description, params object[] values)
        {
        }

        public virtual void PlayerEvent(string description, params object[] values)
        {
        }

        protected void CheckMusic(string clipName)
        {
            if (!Tools.IsNullOrEmpty(clipName))
            {
                if (helpersSettings.soundSettings.musicOn)
                {
                    // A paused source already holding the requested clip is resumed instead of
                    // restarted.
                    if (!audioManager.musicSource.isPlaying && audioManager.musicSource.clip == audioManager.soundSettings.ReturnMusicClip(clipName))
                    {
                        audioManager.PauseMusic(false);
                    }
                    else if (audioManager.musicSource.clip != audioManager.soundSettings.ReturnMusicClip(clipName))
                    {
                        // Only a different clip triggers a fresh start; a source already playing
                        // the requested clip is left alone.
                        audioManager.SelectAndStartMusic(false, clipName);
                    }
                }
            }
        }

        protected void CheckAmbient(string clipName)
        {
            if (!Tools.IsNullOrEmpty(clipName))
            {
                // Ambience is gated by the same musicOn flag as music.
                if (helpersSettings.soundSettings.musicOn)
                {
                    if (!audioManager.ambientSource.isPlaying && audioManager.ambientSource.clip == audioManager.soundSettings.ReturnAmbientClip(clipName))
                    {
                        audioManager.PauseAmbience(false);
                    }
                    else if (audioManager.ambientSource.clip != audioManager.soundSettings.ReturnAmbientClip(clipName))
                    {
                        audioManager.SelectAndStartAmbient(false, clipName);
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses can override this; StateExitAttempt routes through it, so an override changes
        /// both.
        /// </summary>
        public virtual void ChangeSceneState(SceneStateType sceneState)
        {
            sceneStateManager.ChangeState(sceneState);
        }

        //can be used in some scenes to exit without changing state
        public virtual void StateExitAttempt(SceneStateType newState)
        {
            ChangeSceneState(newState);
        }

        //on state exit
        public virtual void OnStateExit(SceneStateType newState)
        {
            Debug.Log("Exit SceneState: " + this.sceneStateType.ToString());
        }

        public void DebugEvent(string prefix, string description, params object[] values)
        {
            // Only the first value is appended, and only when it is non-null: ("Player",
            // "SelectAnswer", item) logs "Player SelectAnswer - " followed by item.ToString().
            Debug.Log(prefix + " " + description + ((values != null && values.Length > 0 && values[0] != null) ? " - " + values[0].ToString() : ""));
        }

        public void ExitApp()
        {
            Debug.Log("Application ending after " + Time.time + " seconds");
            // The active scene is unloaded and unused assets are released before Application.Quit
            // is called.
            SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
            Resources.UnloadUnusedAssets();
            Application.Quit();
        }

        //communications
        public virtual void ConnectionAttempt(Action callAction, string callDescription = null)
        {
            // Hiding and then showing the panel opens it with no message at the start of every
            // attempt, including retries.
            ShowConnectingPanel(false);
            ShowConnectingPanel(true);

            currentCallAction = callAction;
            // The description is only stored; nothing in this class reads it.
            currentCallDescription = callDescription; //for debug

            //if server is set to ping before CommCalls
            if (commManager.settings.ReturnSelectedServerSet().pingBeforeCalls)
            {
                //will make a ping call and if success will continue with call action
                commManager.PingCall(this);
            }
            else
            {
                // Without a ping the request runs immediately; with one, PingCall receives this
                // object and PingResult runs the stored action on success.
                currentCallAction.Invoke();
            }
        }

        //from IReturnCommunications
        public virtual void WebCallResult(WebCallResult webCallResult)
        {
            //needs to be overriden in scenes
        }

        // Check for call responseerrors and if no data default error http codes
        public virtual bool WebCallHasBadResponse(WebCallResult webCallResult, out ServerResponseError serverResponseError, out string debugError)
        {
            // No response means a null result, a connection error or empty data, as decided by
            // HasNoResponse.
            bool noResponse = HasNoResponse(webCallResult);

            serverResponseError = null;
            debugError = null;

            if (noResponse)
            {
                Debug.LogError("WebCallResult noResponse error");
                // With a null result both texts are null, so the panel opens with an empty
                // message.
                ShowConnectingPanel(noResponse, webCallResult?.result.ToString(), webCallResult?.errorMsg);
            }
            else
            {
                // The data is parsed as a ServerResponseError into the out parameter; a parse
                // failure fills debugError and shows the panel with the localized dataError text.
                serverResponseError = Tools.TryJsonConvertDeserialize(serverResponseError, webCallResult.data, out debugError);
                if (debugError != null)
                {
                    Debug.LogError(debugError + "<br>" + webCallResult.data);
                    ShowConnectingPanel(true, webCallResult?.result.ToString(), webCallResult.errorMsg + "<br>" + localization.Txt("dataError"));
                }
            }

            // Only the no-response case returns true; a body that fails to parse still returns
            // false after showing the panel.
            return noResponse;
        }

        //check call for no result, connection error or no data
        public virtual bool HasNoResponse(WebCallResult webCallResult)
        {
            // Other UnityWebRequest results, such as protocol errors, count as a response as long
            // as data is non-empty.
            if (webCallResult == null || webCallResult.result == UnityWebRequest.Result.ConnectionError || Tools.IsNullOrEmpty(webCallResult.data))
            {
                return true;
            }

            return false;
        }

        //check and convert call data to C#
        public virtual void CallResult<T>(T dataType, Action<T, ServerResponseError> action, WebCallResult webCallResult, out string debugError)
        {
            // The dataType argument is replaced by the parsed value; when parsing yields null the
            // action is skipped and the panel reports a data error.
            dataType = Tools.TryJsonConvertDeserialize<T>(dataType, webCallResult.data, out debugError);

            if (dataType != null)
            {
                // Passes the class field serverResponseError, not the out value from
                // WebCallHasBadResponse.
                action.Invoke(dataType, serverResponseError);
            }
            else
            {
                //set failure panel for connectionError
                ShowConnectingPanel(true, webCallResult?.result.ToString(), webCallResult.errorMsg + "<br>" + localization.Txt("dataError"));
            }
        }

        public virtual void PingResult(PingResult pingResult)
        {
            // On a failed ping the panel is shown with no message and the stored action stays in
            // place for a retry.
            if (pingResult.pingSuccess)
            {
                //pingSuccess
                if (currentCallAction != null)
                {
                    currentCallAction.Invoke();
                }
                else
                {
                    Debug.LogWarning("Missing call action");
                }
            }
            else
            {
                //pingError
                ShowConnectingPanel(true);
            }
        }

        public virtual void StringJsonResult(string stringJson)
        {

        }

        public virtual void ShowConnectingPanel(bool enable, string messageTxt = null, string errorTxt = null)
        {
            // The error text is joined with <br>: ("ConnectionError", "timeout") gives
            // "ConnectionError<br>timeout", and a null messageTxt concatenates as empty, giving
            // "<br>timeout".
            connectingPanel.Show(enable, messageTxt + (errorTxt != null ? "<br>" + errorTxt : ""));
        }

        public virtual void RetryCallButtonClicked()
        {
            // Once ReachedMaxAttempts returns true it has already logged the player out, so no new
            // attempt is made.
            if (!ReachedMaxAttempts()) ConnectionAttempt(currentCallAction);
        }

        public virtual void LogoutCallButtonClicked()
        {
            ExitApp();
        }

        public virtual bool ReachedMaxAttempts()
        {
            // Pre-increment: with a limit of 3, the first three retries return false and the
            // fourth logs out and returns true.
            if (++callAttempts > commManager.settings.ReturnSelectedServerSet().callAttempts)
            {
                Debug.LogWarning("Max attempts");
                LogoutPlayer();
                return true;
            }

            return false;
        }

        public virtual void LogoutPlayer()
        {
            if (commManager.settings.debugOn) Debug.Log("Logout Player");

            // User data is reset before the panel is hidden and the login state is requested.
            userDataManager.ResetData();

            ShowConnectingPanel(false);
            sceneStateManager.StateExitAttempt(SceneStateType.login);
        }
    }
}
