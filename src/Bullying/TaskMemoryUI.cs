/*
 * Runs a memory matching task: each answer pair fills two buttons with one shared match id, and
 * the player opens buttons two at a time. The first click becomes the open button; the second
 * blocks input, compares match ids and asks both buttons for feedback. CheckRemainingMatches acts
 * on every second call, unblocking input while unmatched buttons remain, or stopping the timer and
 * ending the task after a delay, optionally through a feedback panel. A finished task always
 * scores the fixed totalCorrectPoints, however many wrong attempts came before.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class TaskMemoryUI : TaskGenericUI
    {
        /// <summary>
        /// Number of answer pairs, set in InitData.
        /// </summary>
        private int totalMatchSets;
        /// <summary>
        /// Counts feedback completions for the current pair; reset to zero per pair and per
        /// question.
        /// </summary>
        private int buttonsCompletedShow;
        private MemoryButton selectedButton;
        /// <summary>
        /// First button of a pair in progress, null while no pair is open.
        /// </summary>
        private MemoryButton openButton;
        private MemorySet usedDataSet;

        #region Settings
        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;

        public Transform answerParent;
        public List<MemoryButton> memoryButtons = new List<MemoryButton>();

        public GameObject feedbackpanel;
        public TextMeshProUGUI feedbackTxt;

        public Button endTaskButton;

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public int totalCorrectPoints;
            public string defaultQuestionTxtLocaleKey;
            public bool shuffleItems;

            public float showMatchDelay;
            public float endTaskDelay;

            public Sprite memoryButtonClosed;
            public Sprite memoryButtonOpen;
            public Sprite memoryButtonCheck;
            public Sprite memoryButtonWrong;

            public AnswerFeedbackSettings answerFeedbackSettings = new AnswerFeedbackSettings();
            /// <summary>
            /// Indexed by match id: entry i supplies the correct sprite for pair i.
            /// </summary>
            public List<MemoryButtonSet> memoryButtonCorrectSets = new List<MemoryButtonSet>();
        }
        #endregion Settings

        #region References
        ContentManager contentManager;
        Localization localization;
        AudioManager audioManager;
        AnimHelper animHelper;

        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager, AnimHelper animHelper)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.animHelper = animHelper;
            // Runs at injection, so answerParent must already be assigned when the button list is
            // empty.
            CheckReferences();
        }
        #endregion References

        #region Manager methods
        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            // Replaces the local settings with the shared instance held by TaskManager.
            settings = taskManager.settings.taskMemoryUISettings;
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            var memorySet = taskDataSet as MemorySet;
            // Works on a JSON clone so state changes here stay off the content data.
            usedDataSet = Tools.CloneJson(memorySet);

            // The total is fixed per task, not per pair.
            totalScore = settings.totalCorrectPoints;
            totalMatchSets = usedDataSet.answers.Count;
        }

        public override void CreateNextQuestion()
        {
            // Uses the data set's question text, or the localized default when that is empty.
            questionTxt.text = Tools.OrDefault(usedDataSet.questionText, localization.Txt(settings.defaultQuestionTxtLocaleKey));
            ResetPanelItems();
            UpdateAnswerButtons();
            SetBlocker(false);
        }

        void ResetPanelItems()
        {
            answerParent.gameObject.SetActive(true);
            questionPanel.SetActive(true);

            // reset button values
            foreach (var memoryButton in memoryButtons)
            {
                if (memoryButton != null)
                {
                    // Buttons are re-initialized with this UI and the animation helper on every
                    // question.
                    memoryButton.Init(this, animHelper);
                    memoryButton.ResetValue();
                }
            }

            buttonsCompletedShow = 0;
        }

        void UpdateAnswerButtons()
        {
            // On a mismatch the task is reported completed and no buttons are filled; with 3
            // answers it needs 6 buttons.
            if (usedDataSet.answers.Count * 2 != memoryButtons.Count)
            {
                Debug.LogWarning("Memory answers and buttons mismatch");
                taskManager.TaskCompleted(currentScore, totalScore);
                return;
            }

            // populate memory buttons, i = match set index
            for (int i = 0; i < usedDataSet.answers.Count; i++)
            {
                // Pair i goes to buttons 2i and 2i+1; for i = 1, buttons 2 and 3 both get match id
                // 1, with side A and side B text.
                memoryButtons[i * 2].UpdateMatchId(i);
                memoryButtons[i * 2 + 1].UpdateMatchId(i);

                memoryButtons[i * 2].UpdateTxt(usedDataSet.answers[i].sideAText);
                memoryButtons[i * 2 + 1].UpdateTxt(usedDataSet.answers[i].sideBText);
            }

            // shuffle answer buttons
            if (settings.shuffleItems) Tools.ShuffleSiblings(memoryButtons.Select(item => item.transform).ToList());
        }
        #endregion Manager methods

        #region Events
        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            // Parameter 0 must be a MemoryButton; any other value casts to null.
            selectedButton = parameters[0] as MemoryButton;
            if (taskManager.settings.debugOn)
            {
                Debug.Log("Clicked button with matchId: " + selectedButton.matchId + ", txt: " + selectedButton.buttonTxt.text);
            }
            selectedButton.UpdateButtonState(MemoryButtonState.open);

            if (openButton == null)
            {
                if (taskManager.settings.debugOn) Debug.Log("Set as OpenButton");
                openButton = selectedButton;
            }
            else
            {
                // Input is blocked before feedback starts so no third button opens while the pair
                // is judged.
                SetBlocker(true);
                var isMatch = CheckMatch(openButton, selectedButton);
                if (taskManager.settings.debugOn)
                {
                    Debug.Log("Check OpenButton matchId: " + openButton.matchId
                    + ", and SelectedButton matchId: " + selectedButton.matchId + ", " + isMatch);
                }
                // Both buttons get the same result, and two completions are then counted in
                // CheckRemainingMatches.
                selectedButton.AnswerFeedback(isMatch);
                openButton.AnswerFeedback(isMatch);
            }
        }

        bool CheckMatch(MemoryButton buttonA, MemoryButton buttonB)
        {
            return buttonA.matchId == buttonB.matchId;
        }

        public void CheckRemainingMatches()
        {
            // Pre-increment: the first call makes 1 and returns, the second makes 2 and continues.
            if (++buttonsCompletedShow < 2) return; // wait for two feedbacks

            // check remainin set matches
            openButton = selectedButton = null;

            // Any button not yet correct means pairs remain, so the counter resets and input
            // reopens.
            if (memoryButtons.Where(item => item.memoryButtonState != MemoryButtonState.correct).ToList().Any())
            {
                buttonsCompletedShow = 0;
                SetBlocker(false);
            }
            else
            {
                // end the question here
                taskManager.SetAnimating(true);
                StartCoroutine(EndTaskSeq());
            }
        }

        private System.Collections.IEnumerator EndTaskSeq()
        {
            // The timer stops before the delay so the wait does not count against the player.
            taskManager.StopTimer();
            yield return new WaitForSeconds(settings.endTaskDelay);

            questionPanel.SetActive(false);
            answerParent.gameObject.SetActive(false);

            // optional feedback shown on a separate panel
            if (Tools.IsNullOrEmpty(usedDataSet.feedbackText))
            {
                EndTask();
            }
            else
            {
                ShowFeedbackText(true);
                ShowEndTaskButton(true);
            }
        }

        public void ShowFeedbackText(bool enable)
        {
            if (feedbackpanel != null) feedbackpanel.SetActive(enable);
            if (enable && feedbackTxt != null) feedbackTxt.text = usedDataSet.feedbackText;
        }

        private void ShowEndTaskButton(bool enable)
        {
            if (endTaskButton != null) endTaskButton.gameObject.SetActive(enable);
        }

        #region These are referenced from UI button eventtriggers and clicks
        public void EndTaskButtonClicked()
        {
            taskManager.PlayClickSfx();
            EndTask();
        }
        #endregion

        private void EndTask()
        {
            CalculateScore();
            taskManager.TaskCompleted(currentScore, totalScore);
        }

        void CalculateScore()
        {
            // Ignores currentScore built up earlier and sets the full fixed points.
            currentScore = settings.totalCorrectPoints;
        }
        public Sprite ReturnMemoryButtonSprite(MemoryButtonState memoryButtonState, int matchId)
        {
            // Closed, open and wrong share one sprite each, while correct takes the pair's own
            // sprite.
            return memoryButtonState switch
            {
                MemoryButtonState.wrong => settings.memoryButtonWrong,
                MemoryButtonState.open => settings.memoryButtonOpen,
                MemoryButtonState.closed => settings.memoryButtonClosed,
                MemoryButtonState.correct => ReturnMemoryButtonCorrectSprite(matchId),
                _ => null, // no action
            };
        }

        public Sprite ReturnMemoryButtonCorrectSprite(int index)
        {
            // A match id past the end of the list yields no sprite.
            var buttonSet = index < settings.memoryButtonCorrectSets.Count ? settings.memoryButtonCorrectSets[index] : null;
            return buttonSet == null ? null : buttonSet.correctSprite;
        }
        #endregion Events

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        #region Show panels
        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }
        #endregion Show panels

        #region Check references
        void CheckReferences()
        {
            // Only an empty or null list falls back to the MemoryButton children of answerParent.
            if (memoryButtons == null || memoryButtons != null && !memoryButtons.Any())
            {
                memoryButtons = answerParent.GetComponentsInChildren<MemoryButton>().ToList();
            }
        }
        #endregion Check references

        #region Helper classes
        /// <summary>
        /// Used by TaskManager to create this UI for MemorySet data.
        /// </summary>
        public class Factory : PlaceholderFactory<TaskMemoryUI> { }
        #endregion Helper classes
    }
}
