/*
 * Runs the play state. On entry it sets `GameState.inGame` and the music. The first entry after a
 * new game clears the `newGame` flag and creates the selected task, while a later entry, such as a
 * return from options, only shows the play panel again. Options are blocked while `isAnimating` is
 * set. A task ending as completed goes to results, and any other ending goes to task selection.
 */
using System;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class SceneStatePlay : SceneStateAny
    {
        private Settings settings;
        private PlayManager playManager;
        
        [Inject]
        public SceneStatePlay(Settings settings, PlayManager playManager)
        {
            this.settings = settings;
            this.playManager = playManager;
            SetStateType(SceneStateType.play);
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            stateManager.SwitchState(GameState.inGame);
            CheckMusic(settings.musicClipName);
            if (gameManager.gameSession.newGame)
            {
                StartNewGame();
            }
            else
            {
                playManager.ShowPlayPanel(true);
            }
        }

        private void StartNewGame()
        {
            if (settings.debugOn)
            {
                Debug.Log("Start New Game");
            }

            // The flag is cleared before the task is created, so a return from options does not
            // create the task again.
            gameManager.gameSession.newGame = false;
            // Blocks the options button until something clears this flag, for example the options
            // state's `ConfirmExit`.
            gameManager.isAnimating = true;
            playManager.CreateSelectedTask();
        }

        public override void PlayerEvent(string description, params object[] values)
        {
            base.PlayerEvent(description,values);
            if (settings.debugOn)
            {
                DebugEvent(nameof(PlayerEvent) + ":", description, values);
            }

            if (description == settings.optionsButtonEvent)
            {
                OptionsButtonClicked();
            }
            else if (description == settings.taskEnded)
            {
                // `values[0]` must be a boxed `UnitStatus`, or the cast throws.
                TaskEnded((UnitStatus)values[0]);
            }
            else if (description.Equals(retryCallButtonEvent))
            {
                RetryCallButtonClicked();
            }
            else if (description.Equals(logoutCallButtonEvent))
            {
                LogoutCallButtonClicked();
            }
            else
            {
                Debug.LogWarning("Missing PlayerEvent: " + description);
            }
        }

        private void OptionsButtonClicked()
        {
            if (gameManager.isAnimating)
            {
                Debug.Log("Wait for the animation to complete to open the Settings panel");
                return;
            }

            ChangeSceneState(SceneStateType.options);
        }

        private void TaskEnded(UnitStatus unitStatus)
        {
            ChangeSceneState(unitStatus == UnitStatus.completed ? SceneStateType.results : SceneStateType.taskSelection);
        }
        
        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);
            // The play panel stays visible when moving to results and is hidden for every other
            // target.
            if (newState != SceneStateType.results)
            {
                playManager.ShowPlayPanel(false);
            }
        }

        [Serializable]
        public class Settings : BaseSettings
        {
            public string musicClipName;
            
            [Header("Button event keys")] public string optionsButtonEvent;
            
            [Header("Player event keys")]
            public string taskEnded;
        }

    }
}
