/*
 * Contract for one scene state: it enters, receives arguments, is updated every frame and physics
 * step, gets generic and player events, and is asked about and told of exit to the next state
 * type.
 */
using System.Collections.Generic;

namespace Template.Bullying
{
    public interface ISceneState
    {
        void OnStateEnter();
        void SetStateArguments(List<object> arguments);
        void Update();
        void FixedUpdate();
        void GenericEvent(string eventDescription, params object[] values);
        void PlayerEvent(string eventDescription, params object[] values);
        void StateExitAttempt(SceneStateType newStateType);
        void OnStateExit(SceneStateType newStateType);
    }
}
