/*
 * Hands the settings objects edited on this asset to the Zenject container as ready-made
 * instances, so each class that asks for its own Settings type, such as GameManager.Settings,
 * receives the object stored here. Resolution goes by type, so every field is of a distinct type,
 * and a second binding of the same type would make a single injection ambiguous. Nested objects
 * are bound next to their holders, so a class can ask for the part it needs.
 */
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// The settings asset: every Settings object of the scene, bound as an instance. The game manager's
    /// settings are the very object in gameSettings, and the sound and timer settings the ones in
    /// helpersSettings.
    /// </summary>
    public class GameSettingsInstaller : ScriptableObjectInstaller<GameSettingsInstaller>
    {
        /// <summary>
        /// These fields are filled in the asset's inspector; what a class reads at run time is the
        /// object stored here.
        /// </summary>
        public GameSettings gameSettings;
        public HelpersSettings helpersSettings;
        public SceneStateManager.Settings sceneStateManager;
        public SceneStateLogin.Settings sceneStateLogin;
        public SceneStateMenu.Settings sceneStateMenu;
        public SceneStateLevelSelection.Settings sceneStateLevelSelection;
        public SceneStateTaskSelection.Settings sceneStateTaskSelection;
        public SceneStatePlay.Settings sceneStatePlay;
        public SceneStateOptions.Settings sceneStateOptions;
        public SceneStateResults.Settings sceneStateResults;
        public DataManager.Settings dataManager;
        public SaveUtility.Settings saveUtility;
        public GameSavedSettings.Settings gameSavedSettings;
        public CommManager.Settings commManager;
        public LoginManager.Settings loginManager;
        public UserDataManager.Settings userDataManager;
        public ProgressManager.Settings progressManager;
        public AvatarManager.Settings avatarManager;
        public MentorManager.Settings mentorManager;
        public DialogueManager.Settings dialogueManager;
        public LevelManager.Settings levelManager;
        public TaskManager.Settings taskManager;
        public PlayManager.Settings playManager;
        public LoginPanel.Settings loginPanel;
        public LanguagePanel.Settings languagePanel;
        public AvatarPanel.Settings avatarPanel;
        public LeaderboardPanel.Settings leaderboardPanel;
        public DialogueUI.Settings dialogueUI;
        public MentorSelectUI.Settings mentorSelectUI;
        public PlayerGUI.Settings playerGUI;
        public LevelGUI.Settings levelGUI;
        public TaskSelectionPanel.Settings taskSelectionPanel;
        public FinalResultPanel.Settings finalResultPanel;
        public ResultPanel.Settings resultPanel;

        public override void InstallBindings()
        {
            // Because the nested object is bound as well, the new Settings that GameManager's
            // field initializer creates is replaced when Construct runs, so the asset's values win
            // over those defaults, and a run-time change to gameSettings.gameManagerSettings shows
            // through both GameSettings and GameManager.settings.
            Container.BindInstance(gameSettings);
            Container.BindInstance(gameSettings.gameManagerSettings);
            // helpersSettings is bound whole and also split into its SoundSettings and
            // TimerSettings, so a class can inject just one of them and still read the asset's own
            // object.
            Container.BindInstance(helpersSettings);
            Container.BindInstance(helpersSettings.soundSettings);
            Container.BindInstance(helpersSettings.timerSettings);
            // Every remaining field is the nested Settings type of one scene state, manager or
            // panel, so each class that injects that type gets exactly the matching object from
            // this asset.
            Container.BindInstance(sceneStateManager);
            Container.BindInstance(sceneStateLogin);
            Container.BindInstance(sceneStateMenu);
            Container.BindInstance(sceneStateLevelSelection);
            Container.BindInstance(sceneStateTaskSelection);
            Container.BindInstance(sceneStatePlay);
            Container.BindInstance(sceneStateOptions);
            Container.BindInstance(sceneStateResults);
            Container.BindInstance(dataManager);
            Container.BindInstance(saveUtility);
            Container.BindInstance(gameSavedSettings);
            Container.BindInstance(commManager);
            Container.BindInstance(loginManager);
            Container.BindInstance(userDataManager);
            Container.BindInstance(progressManager);
            Container.BindInstance(avatarManager);
            Container.BindInstance(mentorManager);
            Container.BindInstance(dialogueManager);
            Container.BindInstance(levelManager);
            Container.BindInstance(taskManager);
            Container.BindInstance(playManager);
            Container.BindInstance(loginPanel);
            Container.BindInstance(languagePanel);
            Container.BindInstance(avatarPanel);
            Container.BindInstance(leaderboardPanel);
            Container.BindInstance(dialogueUI);
            Container.BindInstance(mentorSelectUI);
            Container.BindInstance(playerGUI);
            Container.BindInstance(levelGUI);
            Container.BindInstance(taskSelectionPanel);
            Container.BindInstance(finalResultPanel);
            Container.BindInstance(resultPanel);
        }
    }
}
