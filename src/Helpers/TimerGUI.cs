/*
 * Shows a countdown bar, an optional number and a bar color for the injected Timer while the game
 * is in play and the timer runs. Init sets the total length, and each frame the bar fill is the
 * share of that length not yet passed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace Template.Helpers
{
    public class TimerGUI : MonoBehaviour
    {
        public Image timerBar;
        public TextMeshProUGUI timerTitle, timerValue;
        public bool showValueTxt;
        public bool changeBarColor;
        public Color fullColor, emptyColor;

        [HideInInspector]
        public float timerBarValue;

        int totalMilliSecs;
        Timer timer;
        StateManager stateManager;

        [Inject]
        public void Construct(Timer timer, StateManager stateManager)
        {
            this.timer = timer;
            this.stateManager = stateManager;
        }
        public void Init(int totalSecs)
        {
            // Kept in milliseconds to match TimePassed, so Init(30) gives 30000.
            totalMilliSecs = totalSecs * 1000;
            timerBar.fillAmount = 1f;
            timerValue.gameObject.SetActive(showValueTxt);
        }
        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }
        void Update()
        {
            if (timerValue == null || !stateManager.InGame() || !timer.running)  
                return;

            if (timerBar)
            {
                UpdateTimerAmount();
                UpdateTimerTxt();
            }

            if (changeBarColor)
                UpdateColor();
        }

        void UpdateTimerAmount()
        {
            // The fill is remaining time over total: with 30000 ms total and 12000 passed, it is
            // 18000 / 30000 = 0.6.
            timerBarValue = ((float)(totalMilliSecs - timer.TimePassed(false)) / totalMilliSecs);
            timerBar.fillAmount = timerBarValue;
        }
        void UpdateColor()
        {
            // The color moves toward emptyColor as the bar drains: a fill of 0.6 gives t = 0.4.
            timerBar.color = Color.Lerp(fullColor, emptyColor, 1f - timerBarValue);
        }
        void UpdateTimerTxt()
        {
            if (timerValue != null)
                timerValue.text = timer.ReturnTimer().ToString();
        }

        /// <summary>
        /// Parses the displayed text, so the result is the last value UpdateTimerTxt wrote, and
        /// that text must be an integer.
        /// </summary>
        public int ReturnRemainingTime()
        {
            return int.Parse(timerValue.text);
        }
    }
}
