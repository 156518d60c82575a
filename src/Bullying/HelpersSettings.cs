using System;
using Template.Helpers;

namespace Template.Bullying
{
    /// <summary>
    /// The toolkit settings that the scene states share: sound and timer.
    /// </summary>
    [Serializable]
    public class HelpersSettings
    {
        public SoundSettings soundSettings = new SoundSettings();
        public TimerSettings timerSettings = new TimerSettings();
    }
}
