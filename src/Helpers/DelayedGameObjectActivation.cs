/*
 * Turns on a target object once it has stayed inactive for activationTime seconds, and does this
 * once per enable of this component. The timer runs on scaled Time.deltaTime. It pauses and does
 * not reset while the target is active, so with activationTime 2, one second inactive, a stretch
 * active, then one more second inactive still turns the target on. An activationTime of 0 or less
 * turns it on in the first Update in which it is inactive.
 */
using UnityEngine;

namespace Template.Helpers
{
    public class DelayedGameObjectActivation : MonoBehaviour
    {
        public GameObject target;
        public float activationTime;

        private float timeCounter;
        private bool hasTriggered;

        void OnEnable()
        {
            // Resetting here lets the one-time trigger happen again each time this component is
            // re-enabled.
            hasTriggered = false;
            timeCounter = 0f;
        }

        void Update()
        {
            if (!hasTriggered && target != null)
            {
                if (!target.activeSelf)
                {
                    timeCounter += Time.deltaTime;

                    if (timeCounter >= activationTime)
                    {
                        target.SetActive(true);
                        hasTriggered = true;
                    }
                }
            }
        }
    }
}
