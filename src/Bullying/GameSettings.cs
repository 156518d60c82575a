using System;

namespace Template.Bullying
{
    /// <summary>
    /// Game-wide settings; gameManagerSettings is the very object that GameManager is given, so
    /// both read the same login switch and default user name.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        public GameManager.Settings gameManagerSettings = new GameManager.Settings();
    }
}
