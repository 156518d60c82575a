/*
 * Startup state: on entry it copies the timer switch, loads or creates the saved game settings,
 * shows the logo scene and moves straight on to the login or menu state depending on
 * useLoginManager.
 */
using UnityEngine;
using Zenject;
using Template.Helpers;
using Template;
using Template.Bullying;

namespace Template.Bullying
{
    public class SceneStateInit : SceneStateAny
    {
        TimerSettings timerSettings;
        Timer timer;
        GameSavedSettings gameSavedSettings;
        LogoScene logoScene;

        [Inject]
        public void Construct(
        TimerSettings timerSettings,
        Timer timer,
        GameSavedSettings gameSavedSettings,
        LogoScene logoScene
        )
        {
            this.timerSettings = timerSettings;
            this.timer = timer;
            this.gameSavedSettings = gameSavedSettings;
            this.logoScene = logoScene;

            // The state type is assigned during injection, so it is set before OnStateEnter logs
            // it.
            SetStateType(SceneStateType.init);
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            //standalone settings
            Debug.Log(Application.productName + " " + Application.version);

            timer.timerOn = timerSettings.timerOn;

            LoadGameSettings();

            logoScene.Show(true);

            ChangeSceneState(gameSettings.gameManagerSettings.useLoginManager ? SceneStateType.login : SceneStateType.menu);
        }

        void LoadGameSettings()
        {
            gameSavedSettings.LoadSettingsFromDefaultFile();

            //initiate default settings if they weren't already loaded
            if (gameSavedSettings.settingsDictionaries == null)
            {
                gameSavedSettings.InitDefaultSettings(helpersSettings.soundSettings);
            }
            else
            {
                //update changes in defaultAudioSettings from sceneObject
                gameSavedSettings.UpdateDefaultAudioSettings(helpersSettings.soundSettings);
                // Existing saved settings are refreshed from the scene's sound settings, then
                // audio volumes are reapplied.
                gameSavedSettings.UpdateSoundSettings(helpersSettings.soundSettings);
                audioManager.UpdateVolumesFromSoundSettings();
            }

            // Saved on both branches, so the file holds the defaults or the refreshed values after
            // every startup.
            gameSavedSettings.SaveSettingsToDefaultFile();
        }

        public override void OnStateExit(SceneStateType newState)
        {
            base.OnStateExit(newState);
        }
    }
}
