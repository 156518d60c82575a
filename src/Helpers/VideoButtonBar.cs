using System.Collections.Generic;
using UnityEngine;

namespace Template.Helpers
{
    /// <summary>
    /// Row of media buttons of the VideoPanel, one bar for the window and one for fullscreen.
    /// Of the play, pause and replay buttons only the one the panel asks for is shown; the other
    /// buttons always show. Shown with autoHide, the bar hides itself after autoHideDelay seconds
    /// unless it is focused.
    /// </summary>
    public class VideoButtonBar : MonoBehaviour
    {
        [System.Serializable]
        public class MediaControl
        {
            public ControlType controlType;
            public GameObject button;
        }

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings : BaseSettings
        {
            [Tooltip("Seconds until an auto hiding bar hides, 0 for never")]
            public float autoHideDelay;
        }

        [Header("Setup")]
        public List<MediaControl> mediaControls = new List<MediaControl>();

        [Header("Runtime")]
        public bool autoHide;
        public bool focused;

        private float autoHideCounter;

        void Update()
        {
            if (!autoHide || focused || settings.autoHideDelay <= 0f)
                return;

            // Counts unscaled time, so the bar still hides while the game is paused.
            autoHideCounter += Time.unscaledDeltaTime;

            if (autoHideCounter >= settings.autoHideDelay)
            {
                if (settings.debugOn) Debug.Log(gameObject.name + " auto hidden");

                ShowPanel(false, false);
            }
        }

        public void ShowPanel(bool enable, bool autoHide)
        {
            this.autoHide = autoHide;
            ResetAutohideTimer();
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// Shows the button of controlType among play, pause and replay, and hides the other two.
        /// </summary>
        public void ActivateMediaControl(ControlType controlType)
        {
            foreach (MediaControl mediaControl in mediaControls)
            {
                if (mediaControl.button == null)
                    continue;

                switch (mediaControl.controlType)
                {
                    case ControlType.play:
                    case ControlType.pause:
                    case ControlType.replay:
                        mediaControl.button.SetActive(mediaControl.controlType == controlType);
                        break;
                }
            }
        }

        /// <summary>
        /// A focused bar stays shown, e.g. while the video is paused.
        /// </summary>
        public void FocusPanel(bool enable)
        {
            focused = enable;
            ResetAutohideTimer();
        }

        public void ResetAutohideTimer()
        {
            autoHideCounter = 0f;
        }
    }
}
