/*
 * Base for the task panels: every public method is virtual and most are empty, and the shared
 * state is the TaskManager set by subclass Init, the score pair and the interaction blocker.
 * Subclasses override the steps they need and report through QuestionCompleted or their own calls
 * to the TaskManager.
 */
using UnityEngine;
using UnityEngine.UI;

using Zenject;

namespace Template.Bullying
{
    public class TaskGenericUI : MonoBehaviour, ITaskUI
    {
        public Button continueButton;

        public GameObject interactionBlocker;

        /// <summary>
        /// Set only by subclass Init overrides; the base methods that use it need Init to have run
        /// first.
        /// </summary>
        protected TaskManager taskManager;


        [HideInInspector]
        public int questionCounter;

        [HideInInspector]
        public bool isCorrect;

        [HideInInspector]
        public int currentScore;

        [HideInInspector]
        public int totalScore;


        public virtual void AnswerClicked(params object[] parameters)
        {
            taskManager.PlayClickSfx();
        }

        public virtual void CreateNextQuestion()
        {

        }

        public virtual void Init(TaskManager taskManager, Transform parentTransform)
        {

        }

        public virtual void InitData(TaskGenericType questionData, params object[] parameters)
        {

        }

        public virtual void ShowPanel(bool enable)
        {

        }

        public virtual void ShowResultInButtons(bool isCorrect)
        {

        }

        public virtual void QuestionCompleted()
        {
            SetBlocker(true);
            // Blocks input before reporting, so no further answer can be clicked while the manager
            // handles the result.
            taskManager.PlayerAnswered(currentScore, totalScore, isCorrect);
        }

        public virtual void ShowContinueButton(bool enable)
        {
            if (continueButton != null)
            {
                continueButton.gameObject.SetActive(enable);
            }
        }

        public virtual void ContinueButtonClicked()
        {
            taskManager.PlayClickSfx();

            CreateNextQuestion();
        }

        public virtual void CheckNextQuestion()
        {

        }

        public virtual void Erase()
        {
            Destroy(gameObject);
        }

        public virtual void SetBlocker(bool enable)
        {
            if (interactionBlocker != null)
            {
                interactionBlocker.SetActive(enable);
            }
        }


        public virtual TaskGenericType ReturnUsedDataSet()
        {
            // The default returns a new empty TaskGenericType rather than null.
            return new TaskGenericType();
        }
    }
}
