/*
 * Drives one card of a memory-matching task, switching it between closed, correct and wrong states
 * and asking its TaskMemoryUI for each state's sprite. A click is passed to the task UI, which
 * later calls AnswerFeedback. The button then flashes, shows the result, waits, and either keeps
 * the correct sprite or closes again before asking the task UI to check the remaining matches.
 * Init must run before any state change, since every sprite lookup goes through the stored task
 * UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

using Template.Helpers;

namespace Template.Bullying
{
    public class MemoryButton : MonoBehaviour
    {
        public TextMeshProUGUI buttonTxt;
        public Button button;

        public Image resultImage;

        public int matchId;


        private bool correctMatch;

        public MemoryButtonState memoryButtonState;

        private AnswerFeedbackSettings answerFeedbackSettings;

        private TaskMemoryUI taskUI;
        private AnimHelper animHelper;



        /// <summary>
        /// The cast yields null for any UI that is not a TaskMemoryUI, and the next line reads its
        /// settings, so a TaskMemoryUI must be passed.
        /// </summary>
        public void Init(TaskGenericUI taskUI, AnimHelper animHelper)
        {
            this.taskUI = taskUI as TaskMemoryUI;
            this.animHelper = animHelper;

            answerFeedbackSettings = this.taskUI.settings.answerFeedbackSettings;
        }

        public void ResetValue()
        {
            UpdateTxt("");

            UpdateButtonState(MemoryButtonState.closed);
        }

        public void UpdateTxt(string answerTxt)
        {
            if (buttonTxt != null)
            {
                buttonTxt.text = answerTxt;
            }
        }

        public void UpdateMatchId(int matchId)
        {
            this.matchId = matchId;
        }

        public void ShowTxt(bool enable)
        {
            if (buttonTxt != null)
            {
                buttonTxt.gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Closed hides the text and leaves the button clickable; any other state shows the text
        /// and disables clicks. The sprite is looked up with the current matchId, so set it first.
        /// </summary>
        public void UpdateButtonState(MemoryButtonState memoryButtonState)
        {
            this.memoryButtonState = memoryButtonState;

            ShowTxt(!this.memoryButtonState.Equals(MemoryButtonState.closed));

            button.interactable = this.memoryButtonState.Equals(MemoryButtonState.closed);

            UpdateButtonSprite(taskUI.ReturnMemoryButtonSprite(this.memoryButtonState, matchId));
        }

        public void OnButtonClicked()
        {
            taskUI.AnswerClicked(this);
        }

        public void AnswerFeedback(bool correctMatch)
        {
            this.correctMatch = correctMatch;

            // Passes this GameObject and the method name as a string; FlashButtonCompleted below
            // carries that name, so renaming it must be matched here.
            animHelper.FlashSecondSprite(button.image,
                                         taskUI.settings.memoryButtonCheck,
                                         answerFeedbackSettings.startDelay,
                                         answerFeedbackSettings.flashTimes,
                                         answerFeedbackSettings.flashInterval,
                                         answerFeedbackSettings.endDelay,
                                         answerFeedbackSettings.activeGameStates,
                                         gameObject,
                                         "FlashButtonCompleted");

        }

        public void FlashButtonCompleted()
        {
            // StartCoroutine by name looks up ShowMatchResultSeq, so the string must follow any
            // rename.
            StartCoroutine("ShowMatchResultSeq");
        }

        private IEnumerator ShowMatchResultSeq()
        {
            UpdateButtonState(correctMatch ? MemoryButtonState.correct : MemoryButtonState.wrong);

            yield return new WaitForSeconds(taskUI.settings.showMatchDelay);

            // A correct pair keeps the non-interactive correct state and only swaps to its correct
            // sprite; a wrong one goes back to closed, hiding the text and enabling clicks again.
            if (correctMatch)
            {
                UpdateButtonSprite(taskUI.ReturnMemoryButtonCorrectSprite(matchId));
            }
            else
            {
                UpdateButtonState(MemoryButtonState.closed);
            }

            taskUI.CheckRemainingMatches();
        }


        public void ShowButton(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void UpdateButtonSprite(Sprite sprite)
        {
            if (button != null)
            {
                button.image.sprite = sprite;
            }
        }



    }
}
