using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    // manages the visual pop up spawned when the player collects an element such as coin or item
    public class CollectiblePopUp : MonoBehaviour
    {
        /// <summary>
        /// Created through PopUpManager, which sets the parent, scale and settings before Start
        /// runs.
        /// </summary>
        public class Factory : PlaceholderFactory<CollectiblePopUp>
        {
        }

        [Serializable]
        public class Settings
        {
            // prefix before the pop up value
            public string prefix;

            // suffix after the pop up value
            public string suffix;

            // pop up distance
            public float distanceY = 3;

            // total floating duration
            public float floatDuration = 2;

            // float speed
            public float floatSpeed = 1.5f;

            // fade duration
            public float fadeDuration = 0.5f;
        }

        // panelreferences
        public Image back;
        public Image icon;
        public TextMeshProUGUI textMesh;
        /// <summary>
        /// Replaced by UpdateSettings from the manager before Start reads it.
        /// </summary>
        public Settings settings;

        // control flag
        private bool ready;

        // control flag
        private bool fadeOut;

        // start time to properly move the popup
        private float startTime;

        // point where the popo up should stop
        private Vector2 targetPoint;

        private StateManager stateManager;

        // injection point for dependency injection
        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        // updates the settings
        public void UpdateSettings(Settings settings)
        {
            this.settings = settings;
        }

        // initialize the text values
        public void Init(string txt, Sprite sprite)
        {
            Tools.UpdateSprite(icon, sprite);
            Tools.UpdateText(textMesh, txt);
        }

        // updates the background color
        public void UpdatePanelColor(Color color)
        {
            if (back != null)
            {
                back.color = color;
            }
        }

        /// <summary>
        /// Start runs after the manager has placed the pop-up, so the target is measured from its
        /// final position.
        /// </summary>
        private void Start()
        {
            // The goal is distanceY above the start in world space; e.g. y 2 with distance 3 gives
            // y 5.
            targetPoint = new Vector2(transform.position.x, transform.position.y + settings.distanceY);

            startTime = Time.time;

            ready = true;

            Fade(true, settings.fadeDuration);
        }

        // waits until my speed timer has ran off, otherwise keep going up with the pop up
        private void FixedUpdate()
        {
            if (!ready)
            {
                return;
            }

            // Outside the InGame state the pop-up freezes, but its timers still run, so it may be
            // destroyed right after resuming.
            if (gameObject.activeSelf && stateManager.InGame())
            {
                // move it while it should be moving
                if (Time.time < startTime + settings.floatDuration)
                {
                    KeepMoving();
                    
                    // sets the fading out if needed
                    if (!fadeOut && Time.time > startTime + settings.floatDuration - settings.fadeDuration) {
                        Fade(false, settings.fadeDuration);
                        fadeOut = true;
                    }
                }
                // destroy it when it shouldnt move anymore
                else
                {
                    ready = false;
                    Destroy(gameObject);
                }
            }
        }

        // keep moving the object towards a position
        private void KeepMoving()
        {
            // Uses deltaTime inside FixedUpdate, which there gives the fixed timestep.
            transform.position = Vector2.MoveTowards(transform.position, targetPoint, Time.deltaTime * settings.floatSpeed);
        }

        // crossfades the alpha for all components
        public void Fade(bool fadeIn, float duration)
        {
            if (back != null)
            {
                back.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }

            if (icon != null)
            {
                icon.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }

            if (textMesh != null)
            {
                textMesh.CrossFadeAlphaFixed(fadeIn ? 1 : 0, duration, false);
            }
        }
    }
}
