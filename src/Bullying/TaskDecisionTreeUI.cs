/*
 * Runs a branching question task: each chosen answer names the id of the next question, and the
 * task ends when that id is not positive. InitData works on the result of Tools.CloneJson, sets
 * the first question and the best reachable score. CreateNextQuestion fills the question text and
 * a fixed pool of toggles with shuffled answers. AnswerClicked records the choice and reveals
 * Continue; ContinueButtonClicked either loads the chosen question or stops the timer and ends the
 * task, optionally after a feedback text.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using TMPro;

using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class TaskDecisionTreeUI : TaskGenericUI
    {
        [Header("Questions")]
        public TextMeshProUGUI questionTxt;
        public Button endTaskButton;

        private int nextQuestionId;
        private int totalQuestions;

        private DecisionTreeQuestion currentQuestion;


        [Header("Answers")]
        public Transform answerParent;
        public ToggleGroup toggleGroup;
        /// <summary>
        /// Fixed number of toggles built in InitAnswerButtons; a question with more answers than
        /// this shows only the first ones after shuffling.
        /// </summary>
        [SerializeField] private int numberOfAnswerToggles;
        private List<DecisionTreeToggle> answerToggles = new List<DecisionTreeToggle>();

        private DecisionTreeAnswer selectedAnswer;
        private DecisionTreeSet usedDataSet;

        private ContentManager contentManager;
        private Localization localization;
        private AudioManager audioManager;

        [System.Serializable]
        public class Settings
        {
            [Tooltip("Desicion tree toggle")]
            public GameObject desicionTreeToggle;
        }

        public Settings settings = new Settings();


        #region Construct

        [Inject]
        public void Construct(ContentManager contentManager, Localization localization, AudioManager audioManager)
        {
            this.contentManager = contentManager;
            this.audioManager = audioManager;
            this.localization = localization;

            CheckReferences();
        }

        #endregion


        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            // Replaces the Inspector settings with the TaskManager's, so the toggle prefab comes
            // from there.
            this.settings = taskManager.settings.taskDecisionTreeUISettings;

            InitAnswerButtons();
        }

        private void InitAnswerButtons()
        {
            // Drops any toggles gathered by CheckReferences from the list; from here on only the
            // toggles created below are filled with answers.
            answerToggles.Clear();

            // Create buttons
            for (int i = 0; i < numberOfAnswerToggles; i++)
            {
                DecisionTreeToggle decisionTreeToggle = Instantiate(settings.desicionTreeToggle, answerParent).GetComponent<DecisionTreeToggle>();
                decisionTreeToggle.Init(this, toggleGroup);

                answerToggles.Add(decisionTreeToggle);
            }
        }


        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            DecisionTreeSet decisionTreeSet = taskDataSet as DecisionTreeSet;
            usedDataSet = Tools.CloneJson(decisionTreeSet);

            totalQuestions = decisionTreeSet.questions.Count;
            // Takes the best answer score of each question, then the largest of those. Example:
            // one question with answers scoring 2 and 5 and another with 3 and 1 give 5 and 3, so
            // totalScore is 5, matching that EndTask reports one answer's score.
            totalScore = usedDataSet.questions.Max(item => MoreEnumerable.MaxBy(item.answers, ans => ans.answerScore).answerScore);

            // The first question in the list is the start of the tree.
            nextQuestionId = usedDataSet.questions[0].questionId;
        }

        public override void CreateNextQuestion()
        {
            currentQuestion = ReturnQuestionById(nextQuestionId);

            // An unknown id leaves the previous question on screen and only logs a warning; the
            // blocker is not changed.
            if (currentQuestion != null)
            {
                questionTxt.text = currentQuestion.questionText;

                if (taskManager.settings.debugOn)
                {
                    Debug.Log("Loaded Question:\n" + JsonConvert.SerializeObject(currentQuestion, Formatting.Indented));
                }

                ResetPanelItems();

                UpdateAnswers();

                SetBlocker(false);
            }
            else
            {
                Debug.LogWarning("Question Id not found");
            }
        }

        private void ResetPanelItems()
        {
            foreach (var toggle in answerToggles)
            {
                if (toggle != null)
                {
                    toggle.ResetValue();
                    toggle.ShowButton(true);
                }
            }

            ShowContinueButton(false);
            ShowEndTaskButton(false);
        }

        private void UpdateAnswers()
        {
            // Shuffles a new list so the question's own answer order is left as it is.
            List<DecisionTreeAnswer> shuffledAnswers = currentQuestion.answers.ToList();
            shuffledAnswers.Shuffle();

            for (int i = 0; i < numberOfAnswerToggles; i++)
            {
                // Example: three answers and four toggles fill toggles 0 to 2 and hide toggle 3.
                if (i < shuffledAnswers.Count)
                {
                    answerToggles[i].Init(this);
                    answerToggles[i].InitData(shuffledAnswers[i]);
                    answerToggles[i].UpdateAnswer(shuffledAnswers[i].answerText);
                    answerToggles[i].ShowButton(true);
                }
                else
                {
                    answerToggles[i].ShowButton(false);
                }
            }

            // Clears any toggle left on from the previous question.
            toggleGroup.SetAllTogglesOff(true);
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            DecisionTreeToggle selectedToggle = parameters[0] as DecisionTreeToggle;

            // Each new click overwrites the choice, so only the last selection before Continue
            // counts.
            selectedAnswer = selectedToggle.decisionTreeAnswer;
            nextQuestionId = selectedAnswer.targetQuestionId;

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Select answer with targetQuestionId: " + nextQuestionId);
            }

            ShowContinueButton(true);
        }


        public override void ContinueButtonClicked()
        {
            taskManager.PlayClickSfx();

            ShowContinueButton(false);

            // A positive target id means another question; zero or a negative id marks the end of
            // the branch.
            if (nextQuestionId > 0)
            {
                CreateNextQuestion();
            }
            else
            {
                taskManager.StopTimer();

                // Hiding the answers stops further selections while the feedback or end of task is
                // shown.
                answerParent.gameObject.SetActive(false);

                if (Tools.IsNullOrEmpty(selectedAnswer.feedbackText))
                {
                    EndTask();
                }
                else
                {
                    ShowFeedbackText();
                    ShowEndTaskButton(true);
                }
            }
        }


        public void ShowFeedbackText()
        {
            questionTxt.text = selectedAnswer.feedbackText;
        }


        private void ShowEndTaskButton(bool enable)
        {
            if (endTaskButton != null)
            {
                endTaskButton.gameObject.SetActive(enable);
            }
        }

        public void EndTaskButtonClicked()
        {
            taskManager.PlayClickSfx();

            EndTask();
        }


        private void EndTask()
        {
            if (taskManager.settings.debugOn)
            {
                Debug.Log("Answer score: " + selectedAnswer.answerScore);
            }

            // The score is the final chosen answer's score alone, not a sum along the path.
            currentScore = selectedAnswer.answerScore;

            taskManager.TaskCompleted(currentScore, totalScore);
        }


        private DecisionTreeQuestion ReturnQuestionById(int questionId)
        {
            // Returns null when no question has the id, which CreateNextQuestion handles with a
            // warning.
            return usedDataSet.questions.FirstOrDefault(item => item.questionId == questionId);
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }


        /// <summary>
        /// Runs from Construct and finds a ToggleGroup among the children when none is assigned.
        /// </summary>
        private void CheckReferences()
        {
            if (toggleGroup == null)
            {
                toggleGroup = GetComponentInChildren<ToggleGroup>();
            }

            // Toggles
            answerToggles = answerParent.GetComponentsInChildren<DecisionTreeToggle>().ToList();
        }

        public class Factory : PlaceholderFactory<TaskDecisionTreeUI> { }
    }
}
