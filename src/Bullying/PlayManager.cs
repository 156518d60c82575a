/*
 * Drives the play panel for one task. CreateSelectedTask looks up the task for the saved lesson
 * id, fills the level GUI, configures the timer and has TaskManager build the task UI before
 * showing the panel. Answer selections, answer feedback and task endings are not handled here but
 * are forwarded as named player events to SceneStateManager. Timer calls wrap the injected Timer,
 * and TimeUp and TaskEnded record flags on the GameManager's game session. Dependencies arrive
 * through Zenject's Construct, so they are null until injection runs.
 */
using Template;
using Template.Helpers;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Template.Bullying;

namespace Template.Bullying
{
    public class PlayManager : MonoBehaviour
    {
        public Settings settings = new Settings();

        public GameObject playPanel;
        public Image interactionBlocker;
        public Transform timerParticleTarget; //target for the sparkle particle in the timer
        [HideInInspector] public Unit currentUnit;
        [HideInInspector] public LessonProgress currentTaskSavedData; //from game progress

        int timerDuration;

        [HideInInspector] public GameManager gameManager;
        TaskManager taskManager;
        SceneStateManager sceneStateManager;
        HelpersSettings helpersSettings;
        Timer timer;
        LevelGUI levelGUI;
        ContentManager contentManager;
        AvatarManager avatarManager;
        FinalResultPanel finalResultPanel;

        [Inject]
        public void Construct(
            Settings settings,
            TaskManager taskManager,
            SceneStateManager sceneStateManager,
            GameManager gameManager,
            HelpersSettings helpersSettings,
            Timer timer,
            LevelGUI levelGUI,
            ContentManager contentManager,
            AvatarManager avatarManager,
            FinalResultPanel finalResultPanel
            )
        {
            this.settings = settings;
            this.taskManager = taskManager;
            this.sceneStateManager = sceneStateManager;
            this.gameManager = gameManager;
            this.helpersSettings = helpersSettings;
            this.timer = timer;
            this.levelGUI = levelGUI;
            this.contentManager = contentManager;
            this.avatarManager = avatarManager;
            this.finalResultPanel = finalResultPanel;
        }

        public void CreateSelectedTask()
        {
            // currentTaskSavedData must be set before this call; the task is looked up by its
            // lessonId.
            TaskGenericType selectedTask = contentManager.ReturnTaskByTaskId(currentTaskSavedData.lessonId);

            if (selectedTask == null)
            {
                Debug.LogWarning("Missing task with lessonId: " + currentTaskSavedData.lessonId);
                // Nothing is shown and the timer is left unchanged when the lookup fails.
                return;
            }

            if (settings.debugOn) Debug.Log("Loaded task:\n" + JsonConvert.SerializeObject(selectedTask, Formatting.Indented));

            levelGUI.UpdatePlayerAvatar(avatarManager.ReturnCurrentAvatarSprite());
            levelGUI.UpdateTexts(selectedTask);
            // The timer is reset and activated here but not started; StartTimer is a separate
            // call.
            SetTimer(selectedTask.timeLimit);
            taskManager.CreateTaskUI(selectedTask);

            ShowPlayPanel(true);
        }

        public void ShowPlayPanel(bool enable)
        {
            playPanel.gameObject.SetActive(enable);
        }

        public void SetInteraction(bool enable)
        {
            // Inverted: the blocker object is active exactly when interaction is disabled.
            interactionBlocker.gameObject.SetActive(!enable);
        }

        //timer
        public void SetTimer(int timerVal)
        {
            timerDuration = timerVal;
            // totalTime receives the value times 1000, so a timeLimit of 30 gives 30000, while
            // InitTimer below gets the unscaled 30.
            timer.totalTime = timerDuration * 1000;

            ResetTimer();
        }

        public void ResetTimer()
        {
            timer.Reset();
            // Whether the timer runs at all follows the timerOn flag from HelpersSettings.
            timer.Activate(helpersSettings.timerSettings.timerOn);
            levelGUI.InitTimer(timerDuration);
        }

        public void StartTimer()
        {
            timer.StartTimer();

            // Starting the timer also clears the game manager's isAnimating flag.
            gameManager.isAnimating = false;
        }

        public void PauseTimer(bool paused)
        {
            timer.Pause(paused);
        }

        public void StopTimer()
        {
            timer.Stop();
        }

        //--//

        public void SelectAnswer(AnswerItem answerItem)
        {
            sceneStateManager.PlayerEvent("SelectAnswer", answerItem);
        }

        public void AnswerFeedbackCompleted(AnswerItem answerItem)
        {
            sceneStateManager.PlayerEvent("AnswerFeedbackCompleted", answerItem);
        }

        public void TaskEnded(UnitStatus unitStatus)
        {
            // newGame is set on the session before the taskEnded event is raised.
            gameManager.gameSession.newGame = true;

            sceneStateManager.PlayerEvent("taskEnded", unitStatus);
        }

        //--//

        public void TimeUp()
        {
            if (settings.debugOn) Debug.Log("Time up");

            gameManager.gameSession.timeUp = true;
            // Running out of time rules out a perfect level.
            gameManager.gameSession.perfectLevel = false;

            taskManager.timeUpPanel.gameObject.SetActive(true);
        }

        public void ReturnToMenu()
        {
            // The current task is cleared before the menu state is entered.
            taskManager.ClearCurrentTask();
            sceneStateManager.ChangeState(SceneStateType.menu);
        }

        //--//

        [System.Serializable]
        public class Settings : BaseSettings
        {
        }
    }
}
