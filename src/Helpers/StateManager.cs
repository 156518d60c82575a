using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Pausing sets global Time.timeScale, which stops WaitForSeconds coroutines and scaled tweens
    /// across the game.
    /// </summary>
    public class StateManager
    {
        public float baseTimeScale = 1.0f;
        public GameState gameState;
        public bool debugOn = true;


        [Inject]
        public void Construct()
        {
            // Resets any timescale left over from a previous scene.
            Time.timeScale = baseTimeScale;
        }

        public void SwitchState(GameState gameState)
        {
            this.gameState = gameState;

            if (debugOn)
                Debug.Log("Switch GameState to: " + gameState);

            switch (gameState)
            {
                case GameState.paused:
                    // Every state other than paused restores baseTimeScale, so a changed base
                    // takes effect on the next switch.
                    Time.timeScale = 0f;
                    break;
                default:
                    Time.timeScale = baseTimeScale;
                    break;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is in game.
        /// </summary>
        /// <value><c>true</c> if this instance is in game; otherwise, <c>false</c>.</value>
        public bool InGame()
        {
            return gameState == GameState.inGame;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is paused.
        /// </summary>
        /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
        public bool Paused()
        {
            return gameState == GameState.paused;
        }
    }
}
