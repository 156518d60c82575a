/*
 * Shows quiz questions on a scroll that opens and closes with an animation. ShowNextQuestion
 * writes the text or hides it, starts the scroll toggle and plays a page sound. ScrollGUI calls
 * back ScrollToggled by name when the animation ends, and only then does the text become visible.
 * ToggleScrollImmediate sets the scroll and the text at once, without waiting for a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;
using Template.Helpers;

namespace Template.Bullying
{
    public class QuestionGUI : MonoBehaviour
    {
        public Settings settings = new Settings();
        [Serializable] public class Settings
        {
            public bool debugOn;
        }

        public TextMeshProUGUI questionTxt;
        public ScrollGUI scrollGUI;
        AudioManager audioManager;

        [Inject]
        public void Construct(Settings settings, AudioManager audioManager)
        {
            this.settings = settings;
            this.audioManager = audioManager;
        }

        /// <summary>
        /// Show Next Question
        /// </summary>
        public void ShowNextQuestion(bool openScroll, string txt = null, int questionNumber = 0)
        {
            // When opening, the text is written but not shown, so it appears only after
            // ScrollToggled reports the scroll open. When closing, the text is hidden at once.
            if(openScroll) UpdateQuestionText(txt, questionNumber); else ShowQuestionText(false);

            ToggleScroll(openScroll);

            // The page sound plays for both opening and closing.
            audioManager.PlayEffectClip(0, "page", true);
        }

        public void ToggleScrollImmediate(bool enable)
        {
            if(scrollGUI != null) scrollGUI.ToggleImmediate(enable);

            ShowQuestionText(enable);            
        }

        public void ToggleScroll(bool enable)
        {
            // The start delay comes from the scroll's own settings. The callback is named by a
            // string that must match ScrollToggled.
            if (scrollGUI != null) scrollGUI.Toggle(scrollGUI.settings.startDelay, enable, "ScrollToggled");
        }

        /// <summary>
        /// Callback ScrollGUI onEnd
        /// </summary>
        /// <param name="isOpen"></param>
        public void ScrollToggled(bool isOpen)
        {
            if(settings.debugOn) Debug.Log("Scroll IsOpen: " + isOpen);

            // Nothing is hidden on close here, because ShowNextQuestion already hid the text
            // before closing started.
            if (isOpen) ShowQuestionText(true);
        }

        public void ShowQuestionText(bool enable) => questionTxt.enabled = enable;

        public void UpdateQuestionText(string txt, int questionNumber)
        {
            if (settings.debugOn) Debug.Log("Question: " + questionNumber + ". " + txt);

            questionTxt.UpdateText(txt);
        }
    }
}
