/*
 * Runs a multiple-choice task: each round takes a random question from remainingQuestions, fills a
 * fixed pool of answer toggles with its shuffled answers, and waits for a selection and a continue
 * click. Continue records the answer on the question, adds correctPoints when correct, and reports
 * to TaskManager, which after its delay calls CheckNextQuestion. After totalQuestions rounds the
 * timer stops and the task ends after a delay, optionally through a feedback panel. usedDataSet is
 * a clone whose question list is cleared and then refilled with each question as it is asked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using Zenject;
using Newtonsoft.Json;
using Template.Helpers;

namespace Template.Bullying
{
    public class TaskMultipleChoiceUI : TaskGenericUI
    {
        #region Runtime
        /// <summary>
        /// Pool of toggles rebuilt in Init and reused for every question.
        /// </summary>
        List<AnswerToggle> answerToggles = new List<AnswerToggle>();
        #endregion Runtime

        #region Settings
        [Header("Questions")]
        public GameObject questionPanel;
        public TextMeshProUGUI questionTxt;
        public TextMeshProUGUI questionNumber;
        public Image questionImage;

        [Header("Answers")]
        public Transform answerParent;
        public ToggleGroup toggleGroup;

        /// <summary>
        /// Toggles created per task; a question with more answers shows only this many of the
        /// shuffled list, and unused toggles are hidden.
        /// </summary>
        [SerializeField]
        private int numberOfAnswerToggles;

        [Header("Miscellaneous")]
        public GameObject feedbackpanel;
        public TextMeshProUGUI feedbackTxt;
        public Button endTaskButton;

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public int correctPoints;
            /// <summary>
            /// Used instead of correctPoints when the task's category equals the level's special
            /// category id.
            /// </summary>
            public int finalTaskCorrectPoints;
            public string questionNumberVarLocaleKey;
            public float endTaskDelay;
            public GameObject answerTogglePrefab;
        }
        #endregion Settings

        int totalQuestions;
        MultipleChoiceSet usedDataSet;
        /// <summary>
        /// Built from the source set's list, so answers written on these questions land on the
        /// source data's question objects.
        /// </summary>
        List<MultipleChoiceQuestion> remainingQuestions;
        MultipleChoiceQuestion currentQuestion;
        AnswerToggle selectedAnswer;
        int correctPoints;

        #region References
        ContentManager contentManager;
        Localization localization;
        AudioManager audioManager;

        LevelManager levelManager;

        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager, LevelManager levelManager)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;
            this.levelManager = levelManager;
            // Runs at injection; Init later clears this list and refills it with newly
            // instantiated toggles.
            CheckReferences();
        }
        #endregion References

        #region Manager methods
        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            settings = taskManager.settings.taskMultipleChoiceSettings;

            currentScore = 0;
            // Starts at -1 so the first CreateNextQuestion raises it to 0.
            questionCounter = -1;

            InitAnswerButtons();
        }

        void InitAnswerButtons()
        {
            answerToggles.Clear();

            // create answer toggles, i = toggle index
            for (int i = 0; i < numberOfAnswerToggles; i++)
            {
                // The prefab must carry an AnswerToggle; each instance is parented under
                // answerParent.
                var answerToggle = Instantiate(settings.answerTogglePrefab, answerParent).GetComponent<AnswerToggle>();
                answerToggle.Init(this, toggleGroup);
                answerToggles.Add(answerToggle);
            }
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            var multipleChoiceSet = taskDataSet as MultipleChoiceSet;
            usedDataSet = Tools.CloneJson(multipleChoiceSet);
            // The clone's questions are cleared so it ends up holding only the questions actually
            // asked, in order.
            usedDataSet.questions.Clear();
            remainingQuestions = multipleChoiceSet.questions.ToList();
            totalQuestions = multipleChoiceSet.questions.Count;
            correctPoints = usedDataSet.categoryId != levelManager.settings.specialCategoryId ?
                settings.correctPoints : settings.finalTaskCorrectPoints;
            // For example, five questions at 10 points each give a totalScore of 50.
            totalScore = totalQuestions * correctPoints;
        }

        public override void CreateNextQuestion()
        {
            questionCounter++;

            // The picked question is appended to usedDataSet for the record.
            currentQuestion = remainingQuestions.GetRandomItem();
            usedDataSet.questions.Add(currentQuestion);

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Loaded Question:\n" + JsonConvert.SerializeObject(currentQuestion, Formatting.Indented));
            }

            ResetPanelItems();
            UpdateQuestion();
            UpdateAnswers();
            SetBlocker(false);
        }

        void ResetPanelItems()
        {
            questionPanel.SetActive(true);

            // reset button values
            foreach (var answerToggle in answerToggles)
            {
                if (answerToggle != null)
                {
                    answerToggle.ResetValue();
                    answerToggle.ShowButton(true);
                }
            }

            ShowContinueButton(false);
        }

        void UpdateQuestion()
        {
            // Format arguments are the 1-based counter and the total, e.g. 3 and 5 for the third
            // of five questions.
            questionNumber.text = string.Format(localization.Txt(settings.questionNumberVarLocaleKey), questionCounter + 1, totalQuestions);
            questionTxt.text = currentQuestion.questionText;

            if (!Tools.IsNullOrEmpty(currentQuestion.questionImage))
            {
                questionImage.sprite = contentManager.ReturnSprite(currentQuestion.questionImage);
            }

            // The image is shown only when the question names one; otherwise it is hidden and the
            // previous sprite stays assigned.
            questionImage.gameObject.SetActive(!Tools.IsNullOrEmpty(currentQuestion.questionImage));
        }

        void UpdateAnswers()
        {
            // shuffle and collect
            List<MultipleChoiceAnswer> shuffledAnswers = currentQuestion.answers.ToList();
            shuffledAnswers.Shuffle();

            // populate answer toggles, i = answer index
            for (int i = 0; i < numberOfAnswerToggles; i++)
            {
                if (shuffledAnswers.Count > i)
                {
                    // Re-initialized each question with correctness and text from the shuffled
                    // answer at the same index.
                    answerToggles[i].Init(this);
                    answerToggles[i].UpdateCorrect(shuffledAnswers[i].isCorrect);
                    answerToggles[i].UpdateAnswer(shuffledAnswers[i].answerText);
                    answerToggles[i].ShowButton(true);
                }
                else
                {
                    answerToggles[i].ShowButton(false);
                }
            }

            // Clears any selection left from the previous question.
            toggleGroup.SetAllTogglesOff(true);
        }
        #endregion Manager methods

        #region Show panels
        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }
        #endregion Show panels

        #region Events
        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            selectedAnswer = parameters[0] as AnswerToggle;
            // Correctness comes from the toggle, set earlier from the answer's isCorrect.
            isCorrect = selectedAnswer.isCorrect;
            if (taskManager.settings.debugOn)
            {
                Debug.Log("Clicked answer: " + selectedAnswer.buttonTxt.text);
            }
            // Any selection shows Continue; picking another toggle only replaces selectedAnswer
            // and isCorrect.
            ShowContinueButton(true);
        }

        public override void ContinueButtonClicked()
        {
            // Input is blocked until TaskManager's delayed call brings the next question or ends
            // the task.
            SetBlocker(true);
            ShowContinueButton(false);
            ShowAnswers(false);
            // The answer is recorded as the toggle's displayed text.
            currentQuestion.playerAnswer = selectedAnswer.buttonTxt.text;
            currentQuestion.playerAnswerCorrect = isCorrect;

            if (isCorrect) currentScore += correctPoints;

            taskManager.PlayClickSfx();
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public void ShowAnswers(bool enable)
        {
            foreach (var answerToggle in answerToggles)
            {
                if (answerToggle != null)
                {
                    answerToggle.ShowButton(enable);
                }
            }
        }

        public override void CheckNextQuestion()
        {
            // With 5 questions, after the fifth (counter 4) 4 + 1 is not below 5, so the task
            // ends.
            if (questionCounter + 1 < totalQuestions)
            {
                CreateNextQuestion();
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
            // Reports the score accumulated from correct answers, out of totalScore.
            taskManager.TaskCompleted(currentScore, totalScore);
        }
        #endregion Events

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        public override void ShowResultInButtons(bool isCorrect)
        {
            // Picks the "correct" or "wrong" sprite and sound by the result, then marks the
            // question completed in the base class.
            selectedAnswer.ShowResult(true, taskManager.settings.ReturnSettingSprite(isCorrect ? "correct" : "wrong").sprite);
            audioManager.PlayEffectClip(0f, isCorrect ? "correct" : "wrong", false);
            base.QuestionCompleted();
        }

        #region Check references
        void CheckReferences()
        {
            // Only an empty or null list falls back to the AnswerToggle children of answerParent.
            if (answerToggles == null || answerToggles != null && !answerToggles.Any())
            {
                answerToggles = answerParent.GetComponentsInChildren<AnswerToggle>().ToList();
            }
        }
        #endregion Check references

        #region Helper classes
        /// <summary>
        /// Used by TaskManager to create this UI for MultipleChoiceSet data.
        /// </summary>
        public class Factory : PlaceholderFactory<TaskMultipleChoiceUI> { }
        #endregion Helper classes
    }
}
