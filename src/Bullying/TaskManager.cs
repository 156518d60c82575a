/*
 * Creates the UI for one task, chosen by the exact runtime type of its data set, and relays
 * answers and completion to the play, user-data and GUI managers. CreateTaskUI gets a Zenject
 * factory product, parents and initializes it, builds the first question, then either shows the
 * intro panel or starts the timer. Each answer reported through PlayerAnswered waits a configured
 * delay, then asks the UI for its next question unless time is up. Completion and time-up both
 * save the unit status and score, and the incomplete path also clears the current task state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using System;
using Template.Helpers;

namespace Template.Bullying
{
    public class TaskManager : MonoBehaviour
    {
        #region Settings
        [HeaderAttribute("Setup")]
        public Transform taskParent;
        public GameObject timeUpPanel;

        [HeaderAttribute("Runtime")]
        public int currentTaskScore;
        public TaskGenericUI currentTaskUI;
        public TaskGenericType currentTask;

        /// <summary>
        /// Whether the last reported answer was correct; reset to false whenever a task is created
        /// or cleared.
        /// </summary>
        bool currentQuestionResult;

        [Serializable]
        public class Settings
        {
            [Serializable]
            public class TaskEffects
            {
                public float nextQuestionDelay;
            }

            public bool debugOn;
            public bool updateScorePoints;
            public int defaultTotalTaskScore;
            public string clickSfx;

            public TaskEffects taskEffects = new TaskEffects();
            public List<SettingGameObject> questionPrefabs = new List<SettingGameObject>();
            /// <summary>
            /// Returns the first entry whose description matches exactly, so with duplicates the
            /// earliest wins, and null when nothing matches.
            /// </summary>
            public SettingGameObject ReturnTaskPrefab(string description) => questionPrefabs.FirstOrDefault(item => item.description == description);

            public List<SettingSprite> settingSprites = new List<SettingSprite>();
            /// <summary>
            /// Same first-match lookup for sprites; TaskMultipleChoiceUI.ShowResultInButtons reads
            /// .sprite from entries described "correct" and "wrong", so those entries are expected
            /// to exist.
            /// </summary>
            public SettingSprite ReturnSettingSprite(string description) => settingSprites.FirstOrDefault(item => item.description == description);

            /// <summary>
            /// Each task UI's Init replaces its own settings with the matching instance here, so
            /// edits to these objects are shared by every UI of that type.
            /// </summary>
            public TaskTrueFalseUI.Settings taskTrueFalseUISettings = new TaskTrueFalseUI.Settings();
            public TaskMultipleChoiceUI.Settings taskMultipleChoiceSettings = new TaskMultipleChoiceUI.Settings();
            public TaskDecisionTreeUI.Settings taskDecisionTreeUISettings = new TaskDecisionTreeUI.Settings();
            public TaskMemoryUI.Settings taskMemoryUISettings = new TaskMemoryUI.Settings();
            public TaskDragUI.Settings taskDragUISettings = new TaskDragUI.Settings();
        }
        public Settings settings = new Settings();

        [Serializable]
        public class SettingGameObject
        {
            public string description;
            public GameObject gameObject;
        }

        [Serializable]
        public class SettingSprite
        {
            public string description;
            public Sprite sprite;
        }
        #endregion Settings

        #region Manager methods

        #region References
        Localization localization;
        ContentManager contentManager;
        PlayManager playManager;
        GameManager gameManager;
        AudioManager audioManager;
        LevelGUI levelGUI;
        LevelManager levelManager;
        UserDataManager userDataManager;
        IntroTaskPanel introTaskPanel;
        TaskTrueFalseUI.Factory taskTrueFalseUIFactory;
        TaskMultipleChoiceUI.Factory taskMultipleChoiceUIFactory;
        TaskDecisionTreeUI.Factory taskDecisionTreeUIFactory;
        TaskMemoryUI.Factory taskMemoryUIFactory;
        TaskDragUI.Factory taskDragUIFactory;

        /// <summary>
        /// Zenject injection; the injected Settings replaces the inspector-serialized default
        /// assigned above.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, Localization localization, ContentManager contentManager, PlayManager playManager, GameManager gameManager,
            AudioManager audioManager, LevelGUI levelGUI, LevelManager levelManager, UserDataManager userDataManager,
            IntroTaskPanel introTaskPanel, 
            TaskTrueFalseUI.Factory taskTrueFalseUIFactory, TaskMultipleChoiceUI.Factory taskMultipleChoiceUIFactory,
            TaskDecisionTreeUI.Factory taskDecisionTreeUIFactory, TaskMemoryUI.Factory taskMemoryUIFactory, TaskDragUI.Factory taskDragUIFactory)
        {
            this.settings = settings;
            this.localization = localization;
            this.contentManager = contentManager;
            this.playManager = playManager;
            this.gameManager = gameManager;
            this.audioManager = audioManager;
            this.levelGUI = levelGUI;
            this.levelManager = levelManager;
            this.userDataManager = userDataManager;
            this.introTaskPanel = introTaskPanel;
            this.taskTrueFalseUIFactory = taskTrueFalseUIFactory;
            this.taskMultipleChoiceUIFactory = taskMultipleChoiceUIFactory;
            this.taskDecisionTreeUIFactory = taskDecisionTreeUIFactory;
            this.taskMemoryUIFactory = taskMemoryUIFactory;
            this.taskDragUIFactory = taskDragUIFactory;
        }
        #endregion References

        /// <summary>
        /// Resets task state and the timer; the UI is erased but currentTaskUI still holds its
        /// reference afterwards.
        /// </summary>
        public void ClearCurrentTask()
        {
            currentTask = null;
            currentQuestionResult = false;
            currentTaskScore = 0;
            playManager.SetTimer(0);

            if (currentTaskUI != null)
            {
                currentTaskUI.Erase();
            }
        }

        public void CreateTaskUI(TaskGenericType taskGenericType)
        {
            currentQuestionResult = false;
            // The assignment inside the call sets currentTask before the switch, so the InitData
            // and intro checks below see the new task.
            CreateTaskSwitch(currentTask = taskGenericType);
            // Reparenting then forcing scale one and position zero places the UI at the taskParent
            // origin regardless of the prefab's own transform.
            currentTaskUI.transform.SetParent(taskParent);
            currentTaskUI.transform.localScale = Vector3.one;
            currentTaskUI.transform.localPosition = Vector3.zero;
            // Init must come before InitData: the UIs copy their settings from this manager in
            // Init, and InitData reads them, e.g. totalCorrectPoints for the memory task.
            currentTaskUI.Init(this, taskParent);
            currentTaskUI.InitData(currentTask);
            currentTaskUI.CreateNextQuestion();

            // With intro text the timer is not started here; the intro panel is shown instead.
            if(!Tools.IsNullOrEmpty(currentTask.introText))
            {
                ShowIntroTxt(currentTask.introText);
            }
            else
            {
                playManager.StartTimer();
            }
        }

        void CreateTaskSwitch(TaskGenericType taskGenericType)
        {
            // Matches exact types only, so a subclass of these sets hits the default arm, which
            // keeps the previous currentTaskUI, possibly null or an erased one.
            currentTaskUI = taskGenericType.GetType() switch
            {
                Type t when t == typeof(TrueFalseSet) => taskTrueFalseUIFactory.Create(),
                Type t when t == typeof(MultipleChoiceSet) => taskMultipleChoiceUIFactory.Create(),
                Type t when t == typeof(DecisionTreeSet) => taskDecisionTreeUIFactory.Create(),
                Type t when t == typeof(MemorySet) => taskMemoryUIFactory.Create(),
                Type t when t == typeof(DragSet) => taskDragUIFactory.Create(),
                _ => currentTaskUI, // no action
            };
        }

        void ShowIntroTxt(string txt)
        {
            introTaskPanel.UpdateIntroTxt(txt);
            introTaskPanel.ShowPanel(true);
        }

        #region Events
        /// <summary>
        /// Called by a task UI after each answer; isCorrect defaults to false when omitted.
        /// </summary>
        public void PlayerAnswered(int currentScore, int totalScore, bool isCorrect = false)
        {
            currentQuestionResult = isCorrect;

            if (settings.debugOn)
            {
                Debug.Log((isCorrect ? "Correct" : "Wrong") + ", score: " + currentScore + "/" + totalScore);
            }

            if (settings.updateScorePoints) levelGUI.UpdateScore(currentScore, totalScore);

            // Started by name, so it can also be stopped by name; the delay comes from
            // taskEffects.nextQuestionDelay.
            StartCoroutine("NextQuestionSeq");
        }

        private System.Collections.IEnumerator NextQuestionSeq()
        {
            yield return new WaitForSeconds(settings.taskEffects.nextQuestionDelay);

            // Skips the next question if the UI is gone or the session timed out during the delay.
            if (currentTaskUI != null && !gameManager.gameSession.timeUp)
            {
                currentTaskUI.CheckNextQuestion();
            }
        }
        #endregion Events

        #region Task progress
        /// <summary>
        /// earnedScore is stored first so UpdateUnitStatus saves it; the UI is only hidden here,
        /// not erased.
        /// </summary>
        public void TaskCompleted(int earnedScore, int totalScore)
        {
            currentTaskScore = earnedScore;

            if (settings.debugOn)
            {
                Debug.Log("TaskId: " + currentTask.taskId + " completed, earned points: " + currentTaskScore);
            }

            currentTaskUI.ShowPanel(false);
            UpdateUnitStatus(UnitStatus.completed);
            playManager.TaskEnded(UnitStatus.completed);
        }

        // resets the question
        public void TaskIncomplete()
        {
            // Status is saved before ClearCurrentTask because clearing nulls currentTask, which
            // UpdateUnitStatus reads; the saved score is whatever currentTaskScore holds at that
            // moment.
            UpdateUnitStatus(UnitStatus.incomplete);
            playManager.TaskEnded(UnitStatus.incomplete);
            ClearCurrentTask();
        }

        // updates the player points of the current task
        public void UpdateUnitStatus(UnitStatus newStatus)
        {
            // Needs both currentTask and playManager.currentUnit to be set; writes the level
            // entry, then updates the score with false.
            userDataManager.UpdateUserDataLevels(playManager.currentUnit.settings.unitId, currentTask.taskId, currentTaskScore, newStatus);
            userDataManager.UpdateScore(false);
        }

        public void StopTimer()
        {
            playManager.StopTimer();
        }

        public void TimeUpOkButtonClicked()
        {
            // Closing the time-up panel ends the task as incomplete and clears it.
            timeUpPanel.gameObject.SetActive(false);
            TaskIncomplete();
        }

        public void PlayClickSfx()
        {
            // An empty or missing clickSfx plays nothing.
            if (!Tools.IsNullOrEmpty(settings.clickSfx))
            {
                audioManager.PlayEffectClip(0f, settings.clickSfx);
            }
        }

        public void SetAnimating(bool enable)
        {
            // Sets the animating flag on the GameManager reached through playManager, not through
            // the injected gameManager field.
            playManager.gameManager.isAnimating = enable;
        }
        #endregion Task progress

        #endregion Manager methods
    }
}
