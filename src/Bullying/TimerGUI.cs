/*
 * Shows a countdown display whose title and value texts are set in the scene, and gets the shared
 * timer and state manager from Zenject through Construct. Init converts seconds to milliseconds
 * and sets whether the value text is visible. Show switches the whole object on or off.
 */
using Template.Helpers;
using UnityEngine;
using TMPro;
using Zenject;

namespace Template.Bullying
{
public class TimerGUI : MonoBehaviour
{
    public TextMeshProUGUI timerTitle;
    public TextMeshProUGUI timerValue;
    public bool showValueTxt;
    private float remainingTime;
    int totalMilliSecs;
    private Template.Helpers.Timer timer;
    private StateManager stateManager;

    [Inject]
    public void Construct(
        Template.Helpers.Timer timer,
        StateManager stateManager
    )
    {
        this.timer = timer;
        this.stateManager = stateManager;
    }
    
    public void Init(int totalSecs)
    {
        // For example, Init(30) stores 30000.
        this.totalMilliSecs = totalSecs * 1000;
        this.timerValue.gameObject.SetActive(this.showValueTxt);
    }

    public void Show(bool enable) {
        this.gameObject.SetActive(enable);
    }

    void Update()
    {
        if (timerValue == null)
            return;

        // Update stops early when the game is not in progress or the timer is not running.
        if (!stateManager.InGame())
            return;

        if (!timer.running)
            return;
    }
}
}
