/*
 * Opens and closes a scroll-style panel by growing or shrinking the fill of one or two Images over
 * several frames. Toggle stores the target state, delay and callback name in the shared settings
 * and fields, then starts the ToggleSeq coroutine. ToggleSeq waits, plays an open or close sound,
 * steps the fill each frame through FillScroll, and finally reports the result through
 * SendMessage. Update can start the same sequence when liveUpdate is set and settings.open
 * disagrees with the panels' current state. ToggleImmediate and SetScrollValue skip the animation
 * and set the fill directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Newtonsoft.Json;
using Zenject;

namespace Template.Helpers
{
    public class ScrollGUI : MonoBehaviour
    {
        /// <summary>
        /// Shared between Toggle and the running ToggleSeq. The coroutine reads open on every
        /// frame, so changing it mid-run reverses the direction of the fill.
        /// </summary>
        public Settings settings = new Settings();
        public Image leftTopPanel, rightBottomPanel;
        public GameObject reporter;

        /// <summary>
        /// A one-shot trigger: Update clears it as soon as it starts a sequence, so it must be set
        /// again for each live change.
        /// </summary>
        public bool liveUpdate;

        private string reporterFunc;
        /// <summary>
        /// Non-null while a sequence runs. Toggle checks it so that no second coroutine starts, and
        /// ToggleSeq resets it when done.
        /// </summary>
        private Coroutine coroutine;
        private StateManager stateManager;
        private AudioManager audioManager;

        [Inject]
        public void Construct(StateManager stateManager, AudioManager audioManager)
        {
            this.stateManager = stateManager;
            this.audioManager = audioManager;
        }

        void Update()
        {
            if (gameObject.activeInHierarchy && liveUpdate)
            {
                // && binds tighter than ||, so this reads as "closed but should be open, or open
                // but should be closed". A panel part way between the two starts nothing.
                if (IsClosed() && settings.open || IsOpen() && !settings.open)
                {
                    liveUpdate = false;
                    Toggle(settings.startDelay, settings.open);
                }
            }
        }
        void OnDisable()
        {
            // Deactivating the object stops the running sequence, so the next Toggle starts a new one.
            if (!gameObject.activeInHierarchy) coroutine = null;
        }
        public void ToggleImmediate(bool enable)
        {
            settings.open = enable;
            SetScrollValue(enable ? 1f : 0f);
        }
        /// <summary>
        /// If a sequence is already running, only the stored target, delay and callback change. The
        /// running coroutine picks up the new target, but its delay has already been spent.
        /// </summary>
        public void Toggle(float delay, bool enable, string reporterFunc = null)
        {
            settings.open = enable;
            settings.startDelay = delay;
            this.reporterFunc = reporterFunc;

            if (coroutine == null)
            {
                // The coroutine is started by name, so the method must keep the name ToggleSeq.
                coroutine = StartCoroutine("ToggleSeq");
            }
            else
            {
                Debug.Log("Scroll coroutine active, prev: " + settings.open + ", next: " + enable);
            }
        }
        IEnumerator ToggleSeq()
        {
            yield return new WaitForSeconds(settings.startDelay);
            // The sound is chosen once, from the target at this moment, so a direction change
            // later in the run plays no second sound.
            if ((settings.open && !Tools.IsNullOrEmpty(settings.sfxOpen))
                || (!settings.open && !Tools.IsNullOrEmpty(settings.sfxClose)))
                audioManager.PlayEffectClip(0f, settings.open ? settings.sfxOpen : settings.sfxClose, true);

            // On frames where the game state is not in activeStates, the loop still yields but
            // leaves the fill unchanged, so the sequence pauses rather than ends.
            while (gameObject.activeSelf && ((settings.open && !IsOpen()) || (!settings.open && !IsClosed())))
            {
                if (settings.activeStates.Contains(stateManager.gameState))
                    FillScroll(settings.open);

                yield return null;
            }

            ReportToggle();
            coroutine = null;
        }

        /// <summary>
        /// Unity clamps Image.fillAmount to 0–1, so overshooting steps stop at the limits that
        /// IsOpen and IsClosed test. With openSpeed 2 and a 0.016 s frame, each step adds 0.032, so
        /// a full open takes about 31 frames.
        /// </summary>
        public void FillScroll(bool enable)
        {
            if (enable)
            {
                if (leftTopPanel != null)
                    leftTopPanel.fillAmount += settings.openSpeed * Time.deltaTime;

                if (rightBottomPanel)
                    rightBottomPanel.fillAmount += settings.openSpeed * Time.deltaTime;
            }
            else
            {
                if (leftTopPanel != null)
                    leftTopPanel.fillAmount -= settings.closeSpeed * Time.deltaTime;

                if (rightBottomPanel)
                    rightBottomPanel.fillAmount -= settings.closeSpeed * Time.deltaTime;
            }

        }
        public void SetScrollValue(float value)
        {
            if (leftTopPanel != null)
                leftTopPanel.fillAmount = value;

            if (rightBottomPanel)
                rightBottomPanel.fillAmount = value;
        }

        /// <summary>
        /// With both Images set, both must be full. With one set, only that one counts. With
        /// neither, IsOpen and IsClosed both return false.
        /// </summary>
        public bool IsOpen()
        {
            if (leftTopPanel != null && rightBottomPanel)
                return leftTopPanel.fillAmount >= 1f && rightBottomPanel.fillAmount >= 1f;
            else if (leftTopPanel != null && rightBottomPanel == null)
                return leftTopPanel.fillAmount >= 1f;
            else if (leftTopPanel == null && rightBottomPanel)
                return rightBottomPanel.fillAmount >= 1f;
            else
                return false;
        }
        public bool IsClosed()
        {
            if (leftTopPanel != null && rightBottomPanel)
                return leftTopPanel.fillAmount <= 0f && rightBottomPanel.fillAmount <= 0f;
            else if (leftTopPanel != null && rightBottomPanel == null)
                return leftTopPanel.fillAmount <= 0f;
            else if (leftTopPanel == null && rightBottomPanel)
                return rightBottomPanel.fillAmount <= 0f;
            else
                return false;
        }

        /// <summary>
        /// Sends the final open state as a bool to the named method on the reporter object.
        /// </summary>
        void ReportToggle()
        {
            if (reporter != null && reporterFunc != null)
                reporter.SendMessage(reporterFunc, IsOpen());
        }

        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// These are the game states in which the fill may move. An empty list keeps the
            /// sequence waiting without ever changing the fill.
            /// </summary>
            public List<GameState> activeStates = new List<GameState>();

            public bool open;
            public float startDelay;
            public float openSpeed, closeSpeed;
            public string sfxOpen, sfxClose;
        }
    }
}
