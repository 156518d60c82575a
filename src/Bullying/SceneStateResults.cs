/*
 * Runs the results step after a task. On entering it switches the game state, shows the save panel
 * with the task's score and starts the music. Saving online chains two web calls: it posts the
 * user's custom data first and, once that reply arrives, posts the progress data, and only the
 * second reply shows the results panel. Offline it can save locally and shows the results at once.
 * nextActionAfterResponse carries the step between replies, currentCallDescription tells
 * WebCallResult which call answered, and the discard and results OK buttons both leave through
 * ToTaskSelection.
 */
using System;
using UnityEngine;
using Template.Helpers;
using Zenject;
using Newtonsoft.Json;

namespace Template.Bullying
{
    public class SceneStateResults : SceneStateAny
    {
        private Settings settings;
        private PlayManager playManager;
        private TaskManager taskManager;
        private LevelManager levelManager;
        private SavePanel savePanel;
        private ResultPanel resultPanel;
        private MentorManager mentorManager;
        /// <summary>
        /// Holds "none", "SaveProgressData" or "SaveProgressCompleted"; each reply handler checks
        /// it before starting the next step.
        /// </summary>
        private string nextActionAfterResponse = "none";

        [Serializable]
        public class Settings : BaseSettings
        {
            public string musicClipName;

            [Header("Button event keys")]
            public string saveButtonEvent;
            public string discardButtonEvent;
            public string resultsOkButtonEvent;
        }

        [Inject]
        public SceneStateResults(Settings settings, PlayManager playManager, TaskManager taskManager, LevelManager levelManager, SavePanel savePanel, ResultPanel resultPanel, MentorManager mentorManager)
        {
            this.settings = settings;
            this.playManager = playManager;
            this.taskManager = taskManager;
            this.levelManager = levelManager;
            this.savePanel = savePanel;
            this.resultPanel = resultPanel;
            this.mentorManager = mentorManager;
            SetStateType(SceneStateType.results);
        }

        public override void OnStateEnter()
        {
            stateManager.SwitchState(GameState.results);
            ShowSavePanel();
            CheckMusic(settings.musicClipName);
        }

        private void ShowSavePanel()
        {
            // The last argument is true only when the task's category differs from the special
            // category set in LevelManager.
            savePanel.UpdateScore(taskManager.currentTaskScore, taskManager.currentTaskUI.totalScore, taskManager.currentTask.categoryId != levelManager.settings.specialCategoryId);
            savePanel.ShowPanel(true);
        }

        // BASED ON WRITING TO REMOTE HOST
        private void PostUserCustomDataAttempt()
        {
            // The custom data is wrapped in a new root object, which is the shape the POST call
            // sends.
            RootUserCustomData rootUserCustomData = new RootUserCustomData(userDataManager.activeUserData.GetUserCustomData());

            // Set before the call so that WebCallResult can route the reply to the matching
            // handler.
            currentCallDescription = "POST_UserCustomData";
            commManager.PostCall<RootUserCustomData>("POST_UserCustomData", rootUserCustomData, this, userDataManager.ReturnAccessToken());
        }

        public override void WebCallResult(WebCallResult webCallResult)
        {
            string debugTxt;
            // Any bad response stops here, so neither result handler runs and the save chain does
            // not advance.
            if (WebCallHasBadResponse(webCallResult, out serverResponseError, out debugTxt))
            {
                return;
            }

            switch (currentCallDescription)
            {
                case "POST_UserCustomData":
                    RootUserCustomData rootUserCustomData = new RootUserCustomData();
                    // The lambda receives the root object built for this reply and passes its
                    // inner custom data to the handler.
                    CallResult<RootUserCustomData>(rootUserCustomData,
                        (rootUserCustomData, serverResponseError) =>
                        {
                            GetUserCustomDataResult(rootUserCustomData.userCustomData, serverResponseError);
                        }, webCallResult, out debugTxt);
                    break;

                case "POST_ProgressData":
                    RootProgressData rootProgressData = new RootProgressData();
                    CallResult<RootProgressData>(rootProgressData,
                        (rootProgressData, serverResponseError) =>
                        {
                            GetProgressDataResult(rootProgressData.progressData, serverResponseError);
                        }, webCallResult, out debugTxt);
                    break;

                default:
                    Debug.LogWarning("Unknown callback Description: " + currentCallDescription);
                    break;
            }
        }

        public void GetUserCustomDataResult(UserCustomData userCustomData, ServerResponseError serverResponseError = null)
        {
            // A null payload keeps the connecting panel shown and returns without changing
            // nextActionAfterResponse, so the chain stops at this step.
            if (userCustomData == null)
            {
                Debug.LogWarning("No UserCustomData");
                ShowConnectingPanel(true);
                return;
            }

            //IMPORTANT: Deep clone the newly received object, because JsonConvert.DeserializeObject just repeat the last object if input is null
            RootUserCustomData rootUserCustomData = new RootUserCustomData(userCustomData);

            if (settings.debugOn)
            {
                Debug.Log("Loaded UserDataJson:\n" + JsonConvert.SerializeObject(rootUserCustomData.userCustomData, Formatting.Indented));
            }
            // The stored custom data is replaced with the freshly wrapped copy, not the object
            // passed in.
            userDataManager.activeUserData.userSavedData.userCustomData = rootUserCustomData.userCustomData;

            ShowConnectingPanel(false);

            if (settings.debugOn)
            {
                Debug.Log("Next Action after Response: " + nextActionAfterResponse);
            }
            // Advances the chain: the flag becomes "SaveProgressCompleted" before the progress
            // post, so that reply knows to show the results.
            if (nextActionAfterResponse == "SaveProgressData")
            {
                nextActionAfterResponse = "SaveProgressCompleted";
                ConnectionAttempt(PostProgressDataAttempt);
            }
        }

        private void PostProgressDataAttempt()
        {
            RootProgressData rootProgressData = new RootProgressData(userDataManager.activeUserData.userSavedData.progressData);
            currentCallDescription = "POST_ProgressData";
            commManager.PostCall<RootProgressData>("POST_ProgressData", rootProgressData, this, userDataManager.ReturnAccessToken());
        }

        public void GetProgressDataResult(ProgressData progressData, ServerResponseError serverResponseError)
        {
            if (progressData == null)
            {
                Debug.LogWarning("No progressData");
                ShowConnectingPanel(true);
                return;
            }

            userDataManager.activeUserData.userSavedData.progressData = progressData;

            // Progress replies without that flag are stored but lead to nothing further.
            if (nextActionAfterResponse == "SaveProgressCompleted")
            {
                ShowConnectingPanel(false);
                ShowResultsPanel();
            }
        }

        private void ShowResultsPanel()
        {
            resultPanel.ShowResults(taskManager.currentTaskUI, mentorManager.ReturnCurrentMentorSet());
        }

        private void ToTaskSelection()
        {
            taskManager.ClearCurrentTask();
            // For the special unit, completed goes to level selection and incomplete returns to
            // task selection; any other unit goes to level selection. Example: a special unit with
            // gameState "completed" gives levelSelection.
            bool isSpecialUnit = (playManager.currentUnit.settings.categoryId == levelManager.settings.specialCategoryId);
            bool isCompleteUnit = (playManager.currentTaskSavedData.gameState == UnitStatus.completed.ToString());
            if (isSpecialUnit)
            {
                // currentUnit is cleared for a special unit whether or not it is complete.
                playManager.currentUnit = null;
            }
            ChangeSceneState(isSpecialUnit ? (isCompleteUnit ? SceneStateType.levelSelection : SceneStateType.taskSelection) : SceneStateType.levelSelection);
        }

        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);
            playManager.ShowPlayPanel(false);
        }

        public override void PlayerEvent(string description, params object[] values)
        {
            base.PlayerEvent(description, values);
            if (settings.debugOn)
            {
                DebugEvent("PlayerEvent:", description, values);
            }

            // The save, discard and OK keys come from settings, and the retry and logout keys come
            // from the base state; any other description only logs a warning.
            if (description == settings.saveButtonEvent)
            {
                SaveButtonClicked();
            }
            else if (description == settings.discardButtonEvent)
            {
                ToTaskSelection();
            }
            else if (description == settings.resultsOkButtonEvent)
            {
                ToTaskSelection();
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

        private void SaveButtonClicked()
        {
            SaveUserProgress();
        }

        private void SaveUserProgress()
        {
            // Offline, the results show at once with no web call, and local saving also needs
            // saveDummyDataOnEditor.
            if (commManager.settings.offlineMode)
            {
                if (commManager.settings.saveDummyDataOnEditor)
                {
                    userDataManager.SaveActiveUserDataLocally();
                }
                ShowResultsPanel();
            }
            else
            {
                // The flag must be set before the first call so that the custom-data reply
                // continues into the progress post.
                nextActionAfterResponse = "SaveProgressData";
                ConnectionAttempt(PostUserCustomDataAttempt);
            }
        }
    }
}
