/*
 * Rotates its own transform around z while the game is in one of the listed states, either
 * continuously or in random bursts separated by random cooldowns. Init can replace the inspector
 * settings and Start draws the first cooldown. FixedUpdate counts time up to that cooldown, then
 * turns once and draws the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
namespace Template.Helpers
{
    public class Rotary : MonoBehaviour
    {
        public Settings settings = new Settings();

        /// <summary>
        /// Seconds to wait before the next burst, drawn again after each burst.
        /// </summary>
        public float nextCooldown;

        private float coolDownCounter;
        [Serializable]
        public class Settings {
            public bool enabled = true;
            public List<GameState> activeGameStates = new List<GameState>();
            public bool continuesRotation;
            public float baseTurnSpeed = 1f;
            [Range(0f, 10f)]
            public float speedMin = 0.1f;
            [Range(0f,20f)]
            public float speedMax = 0.5f;
            [Range(0f, 10f)]
            public float coolDownMin = 1f;
            [Range(0f,100f)]
            public float coolDownMax = 2f;
            public bool randomSide;
            /// <summary>
            /// Float Random.Range includes both bounds.
            /// </summary>
            public float RandomSpeed()
            {
                return UnityEngine.Random.Range(speedMin, speedMax); 
            }
            public float RandomCoolDown()
            {
                return UnityEngine.Random.Range(coolDownMin, coolDownMax);
            }
        }
        private StateManager stateManager;
        public class Factory : PlaceholderFactory<HoverBubble>
        {
        }
        [Zenject.Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }
        public void Init(Rotary.Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Only switches rotation on; passing false leaves enabled as it is.
        /// </summary>
        public void Activate(bool enable)
        {
            if (enable)
            {
                settings.enabled = true;
            }
        }

        void Start()
        {
            nextCooldown = settings.RandomCoolDown();
        }
        void FixedUpdate()
        {
            if (gameObject.activeInHierarchy && settings.enabled && settings.activeGameStates.Contains(stateManager.gameState))
            {
                if (settings.continuesRotation)
                {
                    // Only z turns, by baseTurnSpeed degrees per second.
                    transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * settings.baseTurnSpeed));
                }
                else
                {
                    // Example: with a cooldown of 1 to 2 s, a speed of 0.1 to 0.5 and
                    // baseTurnSpeed 10, a 1 to 5 degree turn happens every 1 to 2 s. The counter
                    // restarts at 0, so any overshoot is dropped.
                    if (coolDownCounter < nextCooldown)
                    {
                        coolDownCounter += Time.deltaTime;
                    }
                    else
                    {
                        coolDownCounter = 0;
                        nextCooldown = settings.RandomCoolDown();
                        // A burst turns z by baseTurnSpeed times a random speed, in degrees.
                        transform.Rotate(new Vector3(0f, 0f, settings.baseTurnSpeed * settings.RandomSpeed() * (settings.randomSide ? (Tools.RandomBool(false) ? 1f : -1f) : 1f)));
                    }
                }
            }
        }
    }
}
