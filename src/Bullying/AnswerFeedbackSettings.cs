/*
 * Serializable timing and game-state settings for flashing answer feedback; the constructor sets
 * six flashes 0.2 seconds apart and the in-game state only.
 */
using System.Collections.Generic;
using Template.Helpers;

namespace Template.Bullying
{
    [System.Serializable]
    public class AnswerFeedbackSettings
    {
        public float startDelay;
        public int flashTimes;
        public float flashInterval;
        public float endDelay;
        public List<GameState> activeGameStates;

        /// <summary>
        /// startDelay is not set here, so it keeps the float default of zero.
        /// </summary>
        public AnswerFeedbackSettings()
        {
            flashTimes = 6;
            flashInterval = 0.2f;
            endDelay = 0.5f;
            activeGameStates = new List<GameState>() { GameState.inGame };
        }
    }
}
