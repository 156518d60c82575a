using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Task countdown in milliseconds of game time. It advances only while running, not paused and
    /// the game state is in game; when totalTime has passed it stops and raises onTimeUp.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        [Header("Setup")]
        public UnityEvent onTimeUp;

        [Header("Runtime")]
        /// <summary>
        /// Whether tasks use the timer at all; StartTimer does nothing while it is off.
        /// </summary>
        public bool timerOn;
        /// <summary>
        /// Countdown length in milliseconds.
        /// </summary>
        public int totalTime;
        public bool running;
        public bool paused;

        float timePassed;

        TimerSettings settings = new TimerSettings();
        StateManager stateManager;

        [Inject]
        public void Construct(TimerSettings settings, StateManager stateManager)
        {
            this.settings = settings;
            this.stateManager = stateManager;
            timerOn = settings.timerOn;
        }

        void Update()
        {
            if (!running || paused || stateManager == null || !stateManager.InGame())
                return;

            timePassed += Time.deltaTime * 1000f;

            if (timePassed >= totalTime)
            {
                timePassed = totalTime;
                running = false;

                if (settings.debugOn) Debug.Log("Timer up: " + totalTime + " ms");

                onTimeUp?.Invoke();
            }
        }

        /// <summary>
        /// Back to zero time passed, stopped and not paused; totalTime is kept.
        /// </summary>
        public void Reset()
        {
            timePassed = 0f;
            running = false;
            paused = false;
        }

        /// <summary>
        /// Switches the timer on or off for the next start; switching off also stops it.
        /// </summary>
        public void Activate(bool enable)
        {
            timerOn = enable;

            if (!enable)
                running = false;
        }

        /// <summary>
        /// Starts counting from the time already passed. A timer that is off, or has no
        /// positive totalTime, does not start.
        /// </summary>
        public void StartTimer()
        {
            if (!timerOn || totalTime <= 0)
            {
                if (settings.debugOn) Debug.Log("Timer not started, on: " + timerOn + ", total: " + totalTime);
                return;
            }

            paused = false;
            running = true;

            if (settings.debugOn) Debug.Log("Timer started: " + totalTime + " ms");
        }

        public void Pause(bool pause)
        {
            paused = pause;
        }

        public void Stop()
        {
            running = false;
            paused = false;
        }

        /// <summary>
        /// Time counted so far, in whole seconds or in milliseconds.
        /// </summary>
        public int TimePassed(bool inSeconds)
        {
            return inSeconds ? (int)(timePassed / 1000f) : (int)timePassed;
        }

        /// <summary>
        /// Remaining whole seconds, rounded up, so 29.2 s left shows 30 and the display reaches 0
        /// only at time up.
        /// </summary>
        public int ReturnTimer()
        {
            return Mathf.Max(0, Mathf.CeilToInt((totalTime - timePassed) / 1000f));
        }
    }
}
