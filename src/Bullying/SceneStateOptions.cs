/*
 * Runs the options state, which pauses the game. On entry it sets up the options panel with the
 * sound settings, shows the exit button only while a game is under way, and sets
 * `GameState.paused`. Resume saves the settings and returns to the menu if no game has started, or
 * to play otherwise. A confirmed exit saves the settings, resets play flags, clears the current
 * task and goes to level or task selection.
 */
using Zenject;
using UnityEngine;
using Template.Helpers;

namespace Template.Bullying
{
    public class SceneStateOptions : SceneStateAny
    {
        private Settings settings;
        private PlayManager playManager;
        private OptionsPanel optionsPanel;
        private GameSavedSettings gameSavedSettings;
        private LevelManager levelManager;
        private ConfirmPanel confirmPanel;
        private TaskManager taskManager;
        
        /// <summary>
        /// Uses method injection; the state type is registered here so `SceneStateManager` can find
        /// this handler.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, PlayManager playManager,
            OptionsPanel optionsPanel, GameSavedSettings gameSavedSettings, LevelManager levelManager,
            ConfirmPanel confirmPanel, TaskManager taskManager)
        {
            this.settings = settings;
            this.playManager = playManager;
            this.optionsPanel = optionsPanel;
            this.gameSavedSettings = gameSavedSettings;
            this.levelManager = levelManager;
            this.confirmPanel = confirmPanel;
            this.taskManager = taskManager;

            SetStateType(SceneStateType.options);
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();
            optionsPanel.Init(helpersSettings.soundSettings);
            ShowExitButton();
            optionsPanel.Show(true);
            stateManager.SwitchState(GameState.paused);
        }

        public override void PlayerEvent(string description, params object[] values)
        {
            base.PlayerEvent(description, values);
            if (settings.debugOn)
            {
                DebugEvent(nameof(PlayerEvent) + ":", description, values);
            }

            if (description == settings.resumeButtonEvent)
            {
                ResumeButtonClicked();
            }
            else if (description == settings.exitButtonEvent)
            {
                ExitButtonClicked();
            }
            else
            {
                Debug.LogWarning("Missing PlayerEvent: " + description);
            }
        }

        public void ResumeButtonClicked()
        {
            gameSavedSettings.SaveSettingsToDefaultFile();
            // `newGame` stays true until the play state creates a task, so a still-new session has
            // no game to resume and goes back to the menu.
            ChangeSceneState(gameManager.gameSession.newGame ? SceneStateType.menu : SceneStateType.play);
        }

        public void ExitButtonClicked()
        {
            confirmPanel.Init(localization.Txt(settings.titleLocaleKey), localization.Txt(settings.confirmLocaleKey),
                localization.Txt(settings.cancelLocaleKey), ConfirmExit);
            confirmPanel.Show(true);
        }

        private void ConfirmExit()
        {
            gameSavedSettings.SaveSettingsToDefaultFile();
            confirmPanel.Show(false);
            // Clearing `isAnimating` stops the play state's options button from staying blocked in
            // the next game.
            gameManager.isAnimating = false;
            playManager.ShowPlayPanel(false);
            playManager.SetInteraction(true);
            // Needs a current unit. A unit in the special category is dropped and the flow returns
            // to level selection; any other unit is kept for task selection.
            var isSpecialUnit = playManager.currentUnit.settings.categoryId == levelManager.settings.specialCategoryId;
            if (isSpecialUnit)
            {
                playManager.currentUnit = null;
            }

            taskManager.ClearCurrentTask();
            ChangeSceneState(isSpecialUnit ? SceneStateType.levelSelection : SceneStateType.taskSelection);
        }
        
        private void ShowExitButton()
        {
            // The exit button is hidden before a game begins, when there is no task to leave.
            optionsPanel.exitButton.gameObject.SetActive(!gameManager.gameSession.newGame);
        }

        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);
            optionsPanel.Show(false);
        }

        [System.Serializable]
        public class Settings : BaseSettings
        {
            [Header("Button event keys")] public string resumeButtonEvent;
            public string exitButtonEvent;
            
            [Header("Confirm panel locale keys")] public string titleLocaleKey;
            public string confirmLocaleKey;
            public string cancelLocaleKey;
        }
    }
}
