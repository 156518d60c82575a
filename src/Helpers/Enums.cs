/*
 * Shared enums for the helper components, covering attempt outcomes, audio and media controls,
 * collectibles, layout, paths, rewards, save files and update timing.
 */
namespace Template.Helpers
{
    /// <summary>
    /// Every enum here starts at zero, so the first member is the value of an unassigned field; for
    /// AttemptStatus that is none.
    /// </summary>
    public enum AttemptStatus
    {
        none,
        correct,
        wrong,
        loselifeTimeOut,
        loselifeHitBorder,
        loselifeFallOnWater,
        loselifeHitByEnemy
    }

    /// <summary>
    /// Play, Stop, Pause and Unpause are separate commands, so a caller resumes with Unpause rather
    /// than Play.
    /// </summary>
    public enum AudioControl
    {
        Play,
        Stop,
        Pause,
        Unpause
    }

    public enum CollectibleType
    {
        none,
        Coin,
        Gem,
        Time,
        Answer
    }

    public enum CompleteCondition
    {
        incomplete,
        completed,
        completedPerfect
    }

    /// <summary>
    /// VideoPanel sets pause once playback starts, play after a pause, and replay when a clip
    /// reaches its loop point.
    /// </summary>
    public enum ControlType
    {
        generic,
        play,
        pause,
        stop,
        replay
    }

    public enum Direction
    {
        none,
        up,
        down,
        left,
        right
    }

    public enum ExecuteOrder
    {
        construct,
        initialization,
        awake,
        start,
        enable
    }

    public enum Fade
    {
        Out,
        In
    }

    public enum FlowStep
    {
        None,
        Construct,
        Awake,
        Start,
        OnEnable,
        OnDisable,
        OnDestroy
    }

    public enum FocusType
    {
        none,
        focus,
        correct,
        wrong
    }

    public enum GameState
    {
        init,
        intro,
        menu,
        inGame,
        paused,
        results
    }

    public enum ItemState
    {
        available,
        locked,
        comingSoon,
        completed
    }

    public enum ItemType
    {
        none,
        text,
        image,
        both
    }

    public enum MenuPanelItemType
    {
        text,
        image
    }

    public enum Orientation
    {
        none,
        horizontal,
        vertical,
        both
    }

    /// <summary>
    /// PathFileType and PathFolderType share the locale and content names, but they are separate
    /// types, so their numeric values differ and must not be cast across.
    /// </summary>
    public enum PathFileType
    {
        none,
        locale,
        content,
        gameInfo,
        languages
    }

    public enum PathFolderType
    {
        none,
        texts,
        images,
        sounds,
        locale,
        content,
        speech
    }

    public enum RewardType
    {
        none,
        score,
        coins,
        gems,
        life,
        misc,
        time
    }

    public enum SaveFileType
    {
        userList,
        userData,
        settings,
        activation
    }

    public enum UISelectorType
    {
        integer,
        integerMinMax,
        floatMinMax
    }

    /// <summary>
    /// Picks which per-frame callback performs updates: the normal frame update or the fixed
    /// physics step.
    /// </summary>
    public enum UpdateMethod
    {
        update,
        fixedUpdate
    }

    public enum ZoneType
    {
        None,
        Source,
        Target
    }
}
