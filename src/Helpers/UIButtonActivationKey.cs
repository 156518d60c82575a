/*
 * Lets keyboard keys press a Button once per enable, after a waiting time, by invoking its onClick
 * from Update or FixedUpdate as chosen by updateMethod.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Template.Helpers
{
    public class UIButtonActivationKey : MonoBehaviour
    {
        public bool debugOn;
        public KeyCode[] keyCodes;
        public Button button;
        public bool interactableOnEnable, notInteractableAfterUse;
        public bool hasTriggered;
        public float activationTime;
        public UpdateMethod updateMethod;

        private float timeCounter;

        void OnEnable()
        {
            if (button == null)
                return;

            // The wait and the single-use flag start over on each enable, but only when a button
            // is assigned.
            timeCounter = 0f;
            hasTriggered = false;

            if (interactableOnEnable)
                button.interactable = true;
        }
        void Update()
        {
            if (updateMethod == UpdateMethod.update)
                CheckButtonActivation();
        }
        void FixedUpdate()
        {
            if (updateMethod == UpdateMethod.fixedUpdate)
                CheckButtonActivation();
        }
        void CheckButtonActivation()
        {
            if (button == null)
                return;

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the count stays in
            // seconds either way. With activationTime 0.5, keys are ignored for the first half
            // second.
            timeCounter += Time.deltaTime;
            // check if required time is up
            if (timeCounter < activationTime)
                return;

            // make sure the button is interactive
            if (!button.interactable && !notInteractableAfterUse)
                button.interactable = true;

            // check the keyboard input if button is visible
            if (!hasTriggered && button.gameObject.activeSelf && button.interactable)
            {
                if (Tools.AnyKeyCodeDown(keyCodes, debugOn))
                {
                    button.onClick.Invoke();
                    // Blocks further presses until the next OnEnable.
                    hasTriggered = true;

                    // disable it
                    if (notInteractableAfterUse)
                        button.interactable = false;
                }
            }

        }
    }
}
