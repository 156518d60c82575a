using Template.Helpers;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Menu-side helpers shared by the scene states.
    /// </summary>
    public class MenuManager
    {
        AudioManager audioManager;

        [Inject]
        public void Construct(AudioManager audioManager)
        {
            this.audioManager = audioManager;
        }

        /// <summary>
        /// Plays the default UI click from the sound settings.
        /// </summary>
        public void PlayDefaultUIButtonSound()
        {
            audioManager.PlayDefaultUIClick();
        }
    }
}
