namespace Template.Helpers
{
    /// <summary>
    /// Base of the components' nested Settings classes; debugOn turns on their debug logs.
    /// </summary>
    [System.Serializable]
    public class BaseSettings
    {
        public bool debugOn;
    }
}
