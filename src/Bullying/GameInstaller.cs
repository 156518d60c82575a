/*
 * Registers the scene's objects with the Zenject container, so that classes such as GameManager,
 * ContentManager and GameInfo get their dependencies through their [Inject] Construct methods.
 * Plain classes are created by the container, and MonoBehaviours are looked up among objects
 * already in the scene. UI items are made at run time by factories that clone the prefabs assigned
 * below. The Settings objects those classes take are not bound here; they come from the settings
 * asset installer, which has to be installed into the same or a parent container for those
 * Construct methods to resolve.
 */
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// The scene's installer: binds every manager and scene state as a single, every scene component
    /// from the hierarchy and every factory from its prefab.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        /// <summary>
        /// Each prefab is cloned by the factory bound to it at the end of InstallBindings, so it
        /// must be assigned and must carry the component that factory returns.
        /// </summary>
        [Header("Prefabs")]
        public GameObject avatarItemPrefab;
        public GameObject languageItemPrefab;
        public GameObject dialogueItemPrefab;
        public GameObject mentorSelectItemPrefab;
        public GameObject finalResultItemPrefab;
        public GameObject resultItemPrefab;
        public GameObject leaderboardItemPrefab;
        public GameObject taskTrueFalsePrefab;
        public GameObject taskMultipleChoicePrefab;
        public GameObject taskDecisionTreePrefab;
        public GameObject taskMemoryPrefab;
        public GameObject taskDragPrefab;
        public GameObject dragItemPrefab;
        public GameObject dropZoneItemPrefab;
        public GameObject dragPointPrefab;

        public override void InstallBindings()
        {
            #region Managers and scene states

            // BindInterfacesAndSelfTo also registers every interface the class implements against
            // the same single instance, which is how Zenject reaches interface hooks such as
            // IInitializable or ITickable; the classes below are bound by their own type only, so
            // asking for one of their interfaces does not resolve.
            Container.BindInterfacesAndSelfTo<SceneStateManager>().AsSingle();
            // Each scene state is one shared instance for the scene, so every class that injects,
            // say, SceneStatePlay gets the same object and sees the state kept in its fields;
            // AsSingle creates it on first resolve.
            Container.Bind<SceneStateInit>().AsSingle();
            Container.Bind<SceneStateLogin>().AsSingle();
            Container.Bind<SceneStateMenu>().AsSingle();
            Container.Bind<SceneStateLevelSelection>().AsSingle();
            Container.Bind<SceneStateTaskSelection>().AsSingle();
            Container.Bind<SceneStatePlay>().AsSingle();
            Container.Bind<SceneStateOptions>().AsSingle();
            Container.Bind<SceneStateResults>().AsSingle();

            // After creating these plain classes the container calls their [Inject] methods, as
            // when GameManager.Construct receives GameManager.Settings, or ContentManager and
            // GameInfo receive this single DataManager.
            Container.Bind<StateManager>().AsSingle();
            Container.Bind<MenuManager>().AsSingle();
            Container.Bind<DataManager>().AsSingle();
            Container.Bind<Localization>().AsSingle();
            Container.Bind<SaveUtility>().AsSingle();
            Container.Bind<GameSavedSettings>().AsSingle();
            Container.Bind<GameManager>().AsSingle();
            Container.Bind<GameInfo>().AsSingle();
            Container.Bind<AvatarManager>().AsSingle();
            Container.Bind<LoginManager>().AsSingle();
            Container.Bind<UserDataManager>().AsSingle();
            Container.Bind<ProgressManager>().AsSingle();
            Container.Bind<ContentManager>().AsSingle();
            Container.Bind<DialogueManager>().AsSingle();
            Container.Bind<MentorManager>().AsSingle();

            #endregion

            #region Scene components

            // These are found among existing scene objects rather than created, so each component
            // has to sit on an object in the scene; ConnectingPanel, for example, is the one panel
            // in the hierarchy that every injecting class shares.
            Container.Bind<AudioManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<GameEvents>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CommManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Timer>().FromComponentInHierarchy().AsSingle();
            Container.Bind<AnimHelper>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LogoScene>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ConnectingPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ConfirmPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LoginPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LoginOnlinePanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<NewUserPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LanguagePanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<AvatarPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MainMenuPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<HelpPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LeaderboardPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<OptionsPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LevelManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LevelSelectionPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<TaskSelectionPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PlayerGUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<DialogueUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MentorSelectUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<FinalResultPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PlayManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<TaskManager>().FromComponentInHierarchy().AsSingle();
            Container.Bind<LevelGUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Template.Helpers.TimerGUI>().FromComponentInHierarchy().AsSingle();
            Container.Bind<IntroTaskPanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<SavePanel>().FromComponentInHierarchy().AsSingle();
            Container.Bind<ResultPanel>().FromComponentInHierarchy().AsSingle();

            #endregion

            #region Factories

            // Each Create call instantiates a new copy of the prefab and injects into its
            // component; DropZoneItem.Factory.Create, for example, returns a fresh DropZoneItem
            // that still needs Init with its TaskDragUI and is destroyed again through Remove.
            Container.BindFactory<AvatarItem, AvatarItem.Factory>().FromComponentInNewPrefab(avatarItemPrefab);
            Container.BindFactory<LanguageItem, LanguageItem.Factory>().FromComponentInNewPrefab(languageItemPrefab);
            Container.BindFactory<DialogueItem, DialogueItem.Factory>().FromComponentInNewPrefab(dialogueItemPrefab);
            Container.BindFactory<MentorSelectItem, MentorSelectItem.Factory>().FromComponentInNewPrefab(mentorSelectItemPrefab);
            Container.BindFactory<FinalResultItem, FinalResultItem.Factory>().FromComponentInNewPrefab(finalResultItemPrefab);
            Container.BindFactory<ResultItem, ResultItem.Factory>().FromComponentInNewPrefab(resultItemPrefab);
            Container.BindFactory<LeaderboardItem, LeaderboardItem.Factory>().FromComponentInNewPrefab(leaderboardItemPrefab);
            Container.BindFactory<TaskTrueFalseUI, TaskTrueFalseUI.Factory>().FromComponentInNewPrefab(taskTrueFalsePrefab);
            Container.BindFactory<TaskMultipleChoiceUI, TaskMultipleChoiceUI.Factory>().FromComponentInNewPrefab(taskMultipleChoicePrefab);
            Container.BindFactory<TaskDecisionTreeUI, TaskDecisionTreeUI.Factory>().FromComponentInNewPrefab(taskDecisionTreePrefab);
            Container.BindFactory<TaskMemoryUI, TaskMemoryUI.Factory>().FromComponentInNewPrefab(taskMemoryPrefab);
            Container.BindFactory<TaskDragUI, TaskDragUI.Factory>().FromComponentInNewPrefab(taskDragPrefab);
            Container.BindFactory<DragItem, DragItem.Factory>().FromComponentInNewPrefab(dragItemPrefab);
            Container.BindFactory<DropZoneItem, DropZoneItem.Factory>().FromComponentInNewPrefab(dropZoneItemPrefab);
            Container.BindFactory<DragPoint, DragPoint.Factory>().FromComponentInNewPrefab(dragPointPrefab);

            #endregion
        }
    }
}
