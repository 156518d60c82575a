/*
 * Holds the eight scene-state handlers and sends engine ticks, exit requests and UI events to the
 * current one. `ChangeState` calls `OnStateExit` on the old handler with the new type, records the
 * previous type, finds the new handler by its `SceneStateType`, passes any arguments, then calls
 * `OnStateEnter`. `Initialize` starts the game in the init state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    public class SceneStateManager : ISceneManager, ITickable, IFixedTickable, IInitializable
    {
        private SceneStateType currentState = SceneStateType.none;
        private SceneStateType prevState = SceneStateType.none;

        private List<SceneStateAny> sceneStates;
        private SceneStateAny currentStateHandler;

        public Settings settings;

        /// <summary>
        /// The setter runs the full exit-and-enter sequence through `ChangeState`.
        /// </summary>
        public SceneStateType CurrentState
        {
            get { return currentState; }
            set { ChangeState(value); }
        }

        /// <summary>
        /// Unlike `CurrentState`, this setter only writes the field and causes no transition.
        /// </summary>
        public SceneStateType PrevState
        {
            get { return prevState; }
            set { prevState = value; }
        }

        [Inject]
        public void Construct(Settings settings, SceneStateInit initScene, SceneStateLogin loginScene,
            SceneStateMenu menuScene, SceneStateLevelSelection levelSelectionScene,
            SceneStateTaskSelection taskSelectionScene, SceneStatePlay playScene, SceneStateOptions optionsScene,
            SceneStateResults resultsScene)
        {
            this.settings = settings;
            // The lookup takes the first handler whose type matches, so list order decides between
            // handlers that share a type.
            this.sceneStates = new List<SceneStateAny>()
            {
                initScene, loginScene, menuScene,
                levelSelectionScene, taskSelectionScene, playScene,
                optionsScene, resultsScene
            };
        }

        public void Initialize()
        {
            // Zenject calls `Initialize` after injection, so the handler list already exists here.
            CurrentState = SceneStateType.init;
        }

        public void Tick()
        {
            // The handler is null until the first state change, so ticks before then do nothing.
            currentStateHandler?.Update();
        }

        public void FixedTick()
        {
            currentStateHandler?.FixedUpdate();
        }

        public void StateExitAttempt(SceneStateType newState)
        {
            currentStateHandler?.StateExitAttempt(newState);
        }

        public void ChangeState(SceneStateType newState, List<object> newStateArguments = null)
        {
            Debug.Log("Change SceneState to: " + newState);

            // Exit runs before the fields change, so the old handler still sees itself as current.
            currentStateHandler?.OnStateExit(newState);

            prevState = currentState;
            currentState = newState;

            currentStateHandler = sceneStates.FirstOrDefault(state => state.ReturnSceneStateType() == newState);
            // Arguments are set before `OnStateEnter`, so the new state can read them while it
            // enters.
            if (newStateArguments != null)
            {
                currentStateHandler.SetStateArguments(newStateArguments);
            }

            currentStateHandler.OnStateEnter();
        }

        public void GenericEvent(string description, params object[] values)
        {
            currentStateHandler?.GenericEvent(description, values);
        }

        public void PlayerEvent(string description, params object[] values)
        {
            currentStateHandler?.PlayerEvent(description, values);
        }

        [Serializable]
        public class Settings
        {
            public bool debugOn;
        }
    }
}
