/*
 * Enums for the bullying game: pass or fail results, completion status, memory-button states, and
 * unit lock or progress states.
 */
namespace Template.Bullying
{
    public enum GameResult
    {
        pass,
        fail
    }

    public enum GameStatus
    {
        incomplete,
        completed
    }

    public enum MemoryButtonState
    {
        closed,
        open,
        correct,
        wrong
    }

    public enum UnitStatus
    {
        locked,
        unlock,
        incomplete,
        completed
    }
}
