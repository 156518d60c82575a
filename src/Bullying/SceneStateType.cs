/*
 * Identifiers for each scene state, with none as the last member.
 */
namespace Template.Bullying
{
    public enum SceneStateType
    {
        init,
        login,
        menu,
        levelSelection,
        taskSelection,
        play,
        options,
        results,
        collection,
        none
    }
}
