/*
 * Builds the result list for a finished task and shows it beside the current mentor. ShowResults
 * clears rows from any earlier showing, updates the mentor, picks a row layout by the concrete
 * type of the task screen's used data set, forces a canvas update and scrolls to the top, then
 * shows the panel. Rows come from an injected factory and are kept in resultItems, so the next
 * ShowResults or a ClearItems call can destroy them. Each row gets this panel through Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Lists the finished task's questions, one ResultItem each, with the player's answer, a
    /// correct or wrong mark and the feedback, beside the current mentor. OK closes it.
    /// </summary>
    public class ResultPanel : MonoBehaviour
    {
        public Transform resultItemParent;
        public ScrollRect scrollRect;
        public Image mentorImage;
        public TextMeshProUGUI mentorNameTxt;
        public Button okButton;

        public UnityEvent onOkButtonClicked;

        public Settings settings = new Settings();

        [Serializable]
        public class Settings
        {
            public bool debugOn;
            /// <summary>
            /// Needs the "correct" and "wrong" marks that ResultItem reads.
            /// </summary>
            public List<SpriteSet> spriteSets = new List<SpriteSet>();

            public SpriteSet ReturnSpriteSet(string description)
            {
                // Returns null when no set has the description; with duplicate descriptions the
                // first one in the list wins.
                return spriteSets.FirstOrDefault(item => item.description == description);
            }
        }

        /// <summary>
        /// Rows created since the last ClearItems; an entry may already be a destroyed object,
        /// which the null check in ClearItems skips.
        /// </summary>
        List<ResultItem> resultItems = new List<ResultItem>();

        ResultItem.Factory resultItemFactory;
        ContentManager contentManager;
        Localization localization;

        [Inject]
        public void Construct(Settings settings, ResultItem.Factory resultItemFactory, ContentManager contentManager, Localization localization)
        {
            // The injected settings replace any set in the inspector.
            this.settings = settings;
            this.resultItemFactory = resultItemFactory;
            this.contentManager = contentManager;
            this.localization = localization;
        }

        /// <summary>
        /// Builds the rows from the task screen's used data set, which holds the questions as
        /// shown with the player's answers, then shows the panel.
        /// </summary>
        public void ShowResults(TaskGenericUI taskUI, MentorSet mentorSet)
        {
            // Clearing first keeps rows of a previous task from piling up under the parent.
            ClearItems();
            UpdateMentor(mentorSet);

            // A null task UI gives a null data set, which falls to the default case and leaves the
            // list empty, so the decision tree case never reads a null taskUI.
            TaskGenericType usedDataSet = taskUI != null ? taskUI.ReturnUsedDataSet() : null;

            if (settings.debugOn) Debug.Log("Show results of taskId: " + (usedDataSet != null ? usedDataSet.taskId.ToString() : "none"));

            switch (usedDataSet)
            {
                case TrueFalseSet trueFalseSet:
                    foreach (var question in trueFalseSet.questions)
                    {
                        CreateResultItem(question.questionText, question.playerAnswer, question.feedbackText, question.playerAnswerCorrect);
                    }
                    break;
                case MultipleChoiceSet multipleChoiceSet:
                    foreach (var question in multipleChoiceSet.questions)
                    {
                        CreateResultItem(question.questionText, question.playerAnswer, question.feedbackText, question.playerAnswerCorrect, ReturnSprite(question.questionImage));
                    }
                    break;
                case DecisionTreeSet decisionTreeSet:
                    // The tree keeps no path, only the score of the last answer, so one row tells
                    // whether the best ending was reached.
                    CreateResultItem(null, null, decisionTreeSet.feedbackText, taskUI.currentScore >= taskUI.totalScore);
                    break;
                case MemorySet memorySet:
                    // A memory task ends only when every pair matches.
                    foreach (var answer in memorySet.answers)
                    {
                        // Side B's text fills the answer column, and every row is marked correct.
                        CreateResultItem(answer.sideAText, answer.sideBText, answer.feedbackText, true, ReturnSprite(answer.sideBImage));
                    }
                    break;
                case DragSet dragSet:
                    foreach (var answer in dragSet.answers)
                    {
                        CreateResultItem(answer.sideAText, answer.playerAnswer, answer.feedbackText, answer.isCorrect, ReturnSprite(answer.sideBImage));
                    }
                    break;
                default:
                    Debug.LogWarning("No results for the task data set");
                    break;
            }

            // The layout is rebuilt with the new rows before scrolling, so the scroll works on the
            // final content size.
            Canvas.ForceUpdateCanvases();
            if (scrollRect != null)
            {
                scrollRect.ScrollToTop();
            }

            Show(true);
        }

        void UpdateMentor(MentorSet mentorSet)
        {
            if (mentorImage != null)
            {
                // The image is hidden when there is no mentor or the mentor has no dialogue
                // sprite.
                mentorImage.gameObject.SetActive(mentorSet != null && mentorSet.dialogueSprite != null);
                mentorImage.sprite = mentorSet != null ? mentorSet.dialogueSprite : null;
            }

            if (mentorNameTxt != null)
            {
                // Without a mentor or a name key the name is left empty rather than looked up.
                mentorNameTxt.text = mentorSet != null && !Tools.IsNullOrEmpty(mentorSet.nameLocaleKey) ? localization.Txt(mentorSet.nameLocaleKey) : "";
            }
        }

        Sprite ReturnSprite(string spriteName)
        {
            // An empty or null name gives no sprite without asking the content manager.
            return Tools.IsNullOrEmpty(spriteName) ? null : contentManager.ReturnSprite(spriteName);
        }

        public void CreateResultItem(string questionText, string answerText, string feedbackText, bool isCorrect, Sprite questionSprite = null)
        {
            // Each row is parented under resultItemParent, linked to this panel, filled, then
            // tracked so ClearItems can remove it.
            ResultItem resultItem = resultItemFactory.Create();
            resultItem.transform.PositionToParent(resultItemParent, 1f);
            resultItem.Init(this);
            resultItem.UpdateContent(questionText, answerText, feedbackText, isCorrect, questionSprite);

            resultItems.Add(resultItem);
        }

        public void ClearItems()
        {
            foreach (ResultItem resultItem in resultItems)
            {
                if (resultItem != null)
                {
                    Destroy(resultItem.gameObject);
                }
            }

            // The list is emptied at once, although Unity destroys the objects only at the end of
            // the frame.
            resultItems.Clear();
        }

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        #region These are referenced from UI button events

        public void OkButtonClicked()
        {
            // The panel is hidden before the event is raised, so listeners find it already closed.
            Show(false);
            onOkButtonClicked?.Invoke();
        }

        #endregion
    }
}
