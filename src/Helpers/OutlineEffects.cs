using System;
using UnityEngine;
using UnityEngine.UI;

// script to fade in/out the outline component, with default component settings and custom
// just add the component and reference an outline, or let the script find one in children

namespace Template.Helpers
{
    /// <summary>
    /// Pulses an Outline's alpha between minAlpha and minAlpha plus maxAlpha while both active and
    /// isOn are set.
    /// </summary>
    public class OutlineEffects : MonoBehaviour
    {
        // outline reference
        public Outline outline;

        // is the outline effect active
        public bool active;

        // is the outline effect updating
        public bool isOn;

        // should the effect restart the alpha to min on enable
        public bool resetAlphaOnEnable;

        [Serializable]
        public class Settings
        {
            // minimum outline alpha
            public float minAlpha;

            // speed of the alpha increase
            public float fadeSpeed = 1;

            // max outline alpha
            public float maxAlpha = 1;
        }

        // counter to fade the alpha
        private float timeCounter;

        // script settings
        public Settings settings;

        /// <summary>
        /// Falls back to the first Outline in children; if none exists, the fade runs with no
        /// visible effect.
        /// </summary>
        public void OnEnable()
        {
            // check for the outline component
            if (outline == null)
            {
                outline = GetComponentInChildren<Outline>();
            }

            isOn = true;

            // reset the alpha to min
            if (resetAlphaOnEnable)
            {
                // Without the reset the pulse continues from where it was when disabled.
                timeCounter = 0;
            }
        }

        // update the fade alpha
        public void Update()
        {
            if (gameObject.activeSelf && active && isOn)
            {
                timeCounter += Time.deltaTime;
                UpdateOutlineAlpha(timeCounter * settings.fadeSpeed);
            }
        }

        // update the alpha value
        private void UpdateOutlineAlpha(float value)
        {
            // PingPong swings the value between 0 and maxAlpha, offset by the clamped minimum;
            // e.g. min 0.2 and max 1 gives 0.2 to 1.2, and colour alpha above 1 has no extra
            // effect.
            var alpha = Mathf.Clamp(settings.minAlpha, 0, 1) + Mathf.PingPong(value, settings.maxAlpha);

            if (outline != null)
            {
                // Only alpha changes; the outline colour is kept.
                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, alpha);
            }
        }

        public void OnDisable()
        {
            isOn = false;
        }
    }
}
