using System;
using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    public class ProgressTextUI : MonoBehaviour
    {
        // progress text label reference
        public TextMeshProUGUI progressTxt;

        // if this component is active or not
        public bool active;

        // coounter to control the subtitle text change
        private float cooldownCounter;

        // repeat counter
        private int repeatCounter;

        // script settings for debugging and control
        [Serializable]
        public class Settings
        {
            // flags to control whether or not to show debug information
            public bool debugOn;

            // initial state for active
            public bool startActive;

            // progress indicator message
            public string repeatTxt;

            // time interval for the progress indicator updates
            public float cooldown;

            // number of how many times it repeats progressTxt
            public int repeats;
        }

        // script settings
        public Settings settings = new Settings();
        /// <summary>
        /// Each enable clears the text and restarts the cycle from the startActive flag.
        /// </summary>
        private void OnEnable()
        {
            progressTxt.text = "";
            active = settings.startActive;

            cooldownCounter = 0;
            repeatCounter = 0;
        }

        private void Update()
        {
            if (gameObject.activeInHierarchy && gameObject.activeSelf && active)
            {
                cooldownCounter += Time.deltaTime;

                // Appends repeatTxt once per cooldown; e.g. "." with repeats 3 shows ".", "..",
                // "...", then clears and shows "." again.
                if (cooldownCounter > settings.cooldown)
                {
                    // Clearing happens before the append, so the text never stays empty for a full
                    // tick.
                    if (++repeatCounter > settings.repeats) {
                        progressTxt.text = "";
                        repeatCounter = 1;
                    }

                    progressTxt.text += settings.repeatTxt;
                    cooldownCounter = 0;
                }
            }
        }
    }
}
