namespace Template.Helpers
{
    /// <summary>
    /// Task timer switch; with timerOn false tasks are played without a time limit.
    /// </summary>
    [System.Serializable]
    public class TimerSettings : BaseSettings
    {
        public bool timerOn = true;
    }
}
