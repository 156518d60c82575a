/*
 * Presents sound and version controls for a SoundSettings object handed over by Init. Each toggle
 * or slider change is written back into that object, applied through AudioManager and stored with
 * GameSavedSettings. Construct receives the services, and Init must run before Show(true) or any
 * callback, since soundSettings stays null until then. Show refreshes the controls from the
 * settings each time the panel opens, while the close and exit callbacks raise their UnityEvents
 * and then hide it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    // handles the menu for in game things, such as volume, toggles, exiting the level or resuming the game
    public class OptionsPanel : MonoBehaviour
    {
        // resume button reference
        public Button resumeButton;

        public Button exitButton;

        // sound in game toggles references
        public Toggle sfxToggle;
        public Toggle musicToggle;

        // sound settings
        public Slider sfxSlider;
        public Slider musicSlider;

        public TextMeshProUGUI versionTxt;

        public UnityEvent onClosed;

        public UnityEvent onExit;

        public UnityEvent clickSfx;

        protected AudioManager audioManager;

        protected SoundSettings soundSettings;

        protected GameSavedSettings gameSavedSettings;

        [Inject]
        public void Construct(AudioManager audioManager, GameSavedSettings gameSavedSettings)
        {
            this.audioManager = audioManager;
            this.gameSavedSettings = gameSavedSettings;
        }

        public void Init(SoundSettings soundSettings)
        {
            // Sets the version label at once; UpdateUI sets it again on every Show(true).
            UpdateVersionTxt(Application.version);

            this.soundSettings = soundSettings;
        }

        // show the panel on or off
        public void Show(bool enable)
        {
            // The object is activated before UpdateUI, so the controls are refreshed whenever the
            // panel becomes visible; hiding skips the refresh.
            gameObject.SetActive(enable);

            if (enable)
            {
                UpdateUI();
            }
        }

        protected virtual void UpdateUI()
        {
            // The WithoutNotify setters keep this refresh from firing the toggle and slider
            // callbacks, which would flip the settings again, save them and play the click sound.
            // A null control is skipped through ?.
            musicToggle?.SetIsOnWithoutNotify(soundSettings.musicOn);
            sfxToggle?.SetIsOnWithoutNotify(soundSettings.effectsOn);
            musicSlider?.SetValueWithoutNotify(soundSettings.musicVolume);
            sfxSlider?.SetValueWithoutNotify(soundSettings.effectsVolume);

            if (settings.debugOn)
            {
                Debug.Log("Music volume: " + musicSlider?.value + "\n Effects volume:  " + sfxSlider?.value);
            }

            UpdateVersionTxt(Application.version);
        }

        // update the versionText
        public void UpdateVersionTxt(string txt)
        {
            Tools.UpdateText(versionTxt, txt);
        }

        // runs when the sfx toggle is clicked
        public void SfxToggleClicked()
        {
            soundSettings.effectsOn = !soundSettings.effectsOn;

            // On WebGL the toggle states change for the session but are not stored; slider volumes
            // are stored on every platform.
            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                gameSavedSettings.UpdateSetting(gameSavedSettings.settings.sfxOn, soundSettings.effectsOn);
            }

            if (settings.debugOn)
            {
                Debug.Log("Sfx Toggle clicked: " + soundSettings.effectsOn);
            }

            clickSfx?.Invoke();
        }

        // callback on music toggle
        public void MusicToggleClicked()
        {
            // Flips musicOn, then pauses when the new value is false. From true it becomes false
            // and PauseMusic(true) is called; from false it becomes true and PauseMusic(false)
            // resumes the music.
            audioManager.PauseMusic(!(soundSettings.musicOn = !soundSettings.musicOn));

            if (Application.platform != RuntimePlatform.WebGLPlayer)
            {
                gameSavedSettings.UpdateSetting(gameSavedSettings.settings.musicOn, soundSettings.musicOn);
            }

            if (settings.debugOn)
            {
                Debug.Log("Music Toggle clicked: " + soundSettings.musicOn);
            }

            clickSfx?.Invoke();
        }

        // set the music volume from this panel
        public void MusicSliderValueChanged(float value)
        {
            if (settings.debugOn)
            {
                Debug.Log("Set music volume value: " + value);
            }

            // Music and ambient share the one slider, so both volumes take the same value.
            soundSettings.musicVolume = value;
            soundSettings.ambientVolume = value;

            // The sources take their volume from audioManager.soundSettings, and the stored music
            // volume is read from there too.
            audioManager.SetVolume(audioManager.musicSource, audioManager.soundSettings.musicVolume);
            audioManager.SetVolume(audioManager.ambientSource, audioManager.soundSettings.ambientVolume);

            gameSavedSettings.UpdateSetting(gameSavedSettings.settings.musicVolume, audioManager.soundSettings.musicVolume);
        }

        // set the sfx volume from this panel
        public void SfxSliderValueChanged(float value)
        {
            if (settings.debugOn)
            {
                Debug.Log("Set sfx volume value: " + value);
            }

            // The effects and UI volumes share this slider, in the same way as music and ambient.
            soundSettings.effectsVolume = value;
            soundSettings.uiVolume = value;

            audioManager.SetVolume(audioManager.effectSource, audioManager.soundSettings.effectsVolume);
            audioManager.SetVolume(audioManager.uiSource, audioManager.soundSettings.uiVolume);

            gameSavedSettings.UpdateSetting(gameSavedSettings.settings.sfxVolume, audioManager.soundSettings.effectsVolume);
        }

        // callback to close the menu
        public void CloseButtonClicked()
        {
            onClosed?.Invoke();
            Show(false);
        }

        // exit the current level
        public void ExitButtonClicked(bool hidePanel = true)
        {
            // Listeners run while the panel is still active; passing false keeps it open after the
            // event.
            onExit?.Invoke();
            if (hidePanel) Show(false);
        }

        /// <summary>
        /// The debugOn checks in every method read this instance.
        /// </summary>
        public Settings settings = new Settings();

        [Serializable]
        public class Settings : BaseSettings
        {

        }
    }
}
