/*
 * Runs a true/false quiz task. Init builds two answer toggles under answerParent. InitData copies
 * the question pool and computes the maximum score, and CreateNextQuestion draws a random
 * remaining question and refreshes the panel. A toggle click stores the selection through
 * AnswerClicked, and ContinueButtonClicked records the answer and score and reports both to the
 * task manager. ShowResultInButtons marks the chosen toggle with the outcome, and
 * CheckNextQuestion either draws another question or ends the task; the asked questions accumulate
 * in usedDataSet for ReturnUsedDataSet.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Template.Bullying;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying
{
    public class TaskTrueFalseUI : TaskGenericUI
    {
        private List<AnswerToggle> answerToggles = new List<AnswerToggle>();
        /// <summary>
        /// UpdateAnswers indexes toggles 0 and 1 directly as true and false, so it relies on at
        /// least two toggles existing.
        /// </summary>
        private int numberOfAnswerToggles=2;

        [Header("Questions")]
        public TextMeshProUGUI questionTxt;
        public TextMeshProUGUI questionNumber;
        private TrueFalseQuestion currentQuestion;
        private List<TrueFalseQuestion> remainingQuestions;
        [Header("Answers")]
        public Transform answerParent;
        public ToggleGroup toggleGroup;
        private AnswerToggle selectedAnswer;
        private int totalQuestions;
        [Header("Miscellaneous")]
        public Settings settings = new Settings();
        private TrueFalseSet usedDataSet;
        Localization localization;
        AudioManager audioManager;

        [Inject]
        public void Construct(Localization localization, AudioManager audioManager)
        {
            this.localization = localization;

            this.audioManager = audioManager;
            // Runs at injection time; since answerToggles starts as an empty list, it is filled
            // from any AnswerToggle children already under answerParent.
            CheckReferences();
        }

        public override void Init(TaskManager taskManager, Transform parentTransform)
        {
            this.taskManager = taskManager;
            settings = taskManager.settings.taskTrueFalseUISettings;
            // Starts at -1 so the first CreateNextQuestion raises it to 0, which is shown to the
            // player as question 1.
            questionCounter = -1;
            InitAnswerButtons();
        }

        private void InitAnswerButtons()
        {
            answerToggles.Clear();
            for (int i = 0; i < numberOfAnswerToggles; i++)
            {
                AnswerToggle answerToggle =
                    Instantiate(settings.answerTogglePrefab, answerParent)
                        .GetComponent<AnswerToggle>();
                answerToggle.Init(this, toggleGroup);
                answerToggles.Add(answerToggle);
            }
        }

        public override void InitData(TaskGenericType taskDataSet, params object[] parameters)
        {
            TrueFalseSet data = taskDataSet as TrueFalseSet;
            // The copy keeps the set's other fields, but its question list is emptied and then
            // refilled by CreateNextQuestion, in the order questions are drawn.
            usedDataSet = data.CloneJson();
            usedDataSet.questions.Clear();
            // ToList gives a separate list, so drawing from remainingQuestions leaves the source
            // set's list untouched.
            remainingQuestions = data.questions.ToList();
            totalQuestions = data.questions.Count;
            // For example, 5 questions at 10 points each give a totalScore of 50.
            totalScore = totalQuestions * settings.correctPoints;
        }

        public override void CreateNextQuestion()
        {
            questionCounter++;
            currentQuestion = remainingQuestions.GetRandomItem(true);
            usedDataSet.questions.Add(currentQuestion);

            if (taskManager.settings.debugOn)
            {
                Debug.Log("Loaded Question:\n" + 
                    JsonConvert.SerializeObject(currentQuestion, Formatting.Indented));
            }

            ResetPanelItems();
            UpdateQuestion();
            UpdateAnswers();
            SetBlocker(false);
        }

        private void ResetPanelItems()
        {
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

        private void UpdateQuestion()
        {
            // The localized format string receives the 1-based number and the total, e.g.
            // arguments 1 and 5 for the first of five questions.
            questionNumber.text =
                string.Format(localization.Txt(settings.questionNumberVarLocaleKey),
                    questionCounter + 1,
                    totalQuestions);
            questionTxt.text = currentQuestion.questionText;
        }

        private void UpdateAnswers()
        {
            answerToggles[0].UpdateAnswer(localization.Txt("true"), null);
            answerToggles[1].UpdateAnswer(localization.Txt("false"), null);
            // Toggle 0 ("true") is correct when the question's isCorrect is true, and toggle 1
            // always gets the opposite, so exactly one of the two is correct.
            answerToggles[0].UpdateCorrect(currentQuestion.isCorrect);
            answerToggles[1].UpdateCorrect(!currentQuestion.isCorrect);
        }

        public override void ShowPanel(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public override void AnswerClicked(params object[] parameters)
        {
            base.AnswerClicked(parameters);

            // Nothing is committed here; the selection only becomes final in
            // ContinueButtonClicked, and the continue button appears only after this sets
            // selectedAnswer.
            selectedAnswer = parameters[0] as AnswerToggle;
            isCorrect = selectedAnswer.isCorrect;
            if (taskManager.settings.debugOn)
                Debug.Log("Clicked answer: " + selectedAnswer.buttonTxt.text);
            ShowContinueButton(true);
        }

        public override void ContinueButtonClicked()
        {
            // Blocking and hiding the toggles first prevents another answer from being chosen
            // while the result is handled.
            SetBlocker(true);
            ShowContinueButton(false);
            ShowAnswers(false);

            // The localized label text of the chosen toggle is what gets stored as the player's
            // answer.
            currentQuestion.playerAnswer = selectedAnswer.buttonTxt.text;
            currentQuestion.playerAnswerCorrect = isCorrect;

            if (isCorrect)
            {
                currentScore += settings.correctPoints;
            }
            taskManager.PlayClickSfx();
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public void ShowAnswers(bool enable)
        {
            foreach (var answerToggle in answerToggles)
            {
                if (answerToggle != null)
                    answerToggle.ShowButton(enable);
            }
        }

        public override void CheckNextQuestion()
        {
            // With 5 questions, after the fifth one questionCounter is 4, so 4 + 1 < 5 fails and
            // the task completes instead.
            if (questionCounter + 1 < totalQuestions)
                CreateNextQuestion();
            else
            {
                taskManager.StopTimer();
                taskManager.TaskCompleted(currentScore, totalScore);
            }
        }

        public override TaskGenericType ReturnUsedDataSet()
        {
            return usedDataSet;
        }

        public override void ShowResultInButtons(bool isCorrect)
        {
            // Acts on the toggle from the latest AnswerClicked; the same "correct" or "wrong" key
            // picks both the sprite and the sound clip.
            selectedAnswer.ShowResult(true,
                taskManager.settings.ReturnSettingSprite(isCorrect ? "correct" : "wrong").sprite);
            audioManager.PlayEffectClip(0f, isCorrect ? "correct" : "wrong", false);
            QuestionCompleted();
        }

        private void CheckReferences()
        {
            if (toggleGroup == null)
                toggleGroup = GetComponentInChildren<ToggleGroup>();

            // The condition amounts to the list being null or empty.
            if (answerToggles == null || answerToggles != null && !answerToggles.Any())
            {
                answerToggles = answerParent.GetComponentsInChildren<AnswerToggle>().ToList();
            }
        }


        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// Points per correct answer; InitData also multiplies it by the question count to get
            /// totalScore.
            /// </summary>
            public int correctPoints;
            public string questionNumberVarLocaleKey;
            public GameObject answerTogglePrefab;
        }

        public new class Factory : PlaceholderFactory<TaskTrueFalseUI>
        {
        }
    }


}//END
