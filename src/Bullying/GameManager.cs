using System;
using System.Collections.Generic;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// Holds the game-wide switches (intro, mentor selection, demo units, login) and the state of
    /// the current play session.
    /// </summary>
    public class GameManager
    {
        /// <summary>
        /// The same object as GameSettings.gameManagerSettings, so the login switch and the default
        /// user name read the same values everywhere.
        /// </summary>
        public Settings settings = new Settings();
        public GameSession gameSession = new GameSession();

        /// <summary>
        /// True while a task intro or end sequence runs; options stay closed until it is cleared.
        /// </summary>
        public bool isAnimating;

        [Inject]
        public void Construct(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Starts a fresh session before a task is played: a new game, no time-up, perfect until a
        /// fault, no animation running.
        /// </summary>
        public void ResetValues()
        {
            gameSession.Reset();
            isAnimating = false;

            if (settings.debugOn)
            {
                Debug.Log("GameManager values reset");
            }
        }

        [Serializable]
        public class Settings : BaseSettings
        {
            public bool useLoginManager = true;
            public string defaultUserName;
            public bool showIntro = true;
            public bool showMentorSelect = true;

            [Header("Demo")]
            public bool demo;
            /// <summary>
            /// Indexes into the level map's unit list, not unit ids.
            /// </summary>
            public List<int> demoUnits = new List<int>();
        }

        /// <summary>
        /// newGame starts true, so options opened before any task return to the menu.
        /// </summary>
        [Serializable]
        public class GameSession
        {
            public bool newGame = true;
            public bool timeUp;
            public bool perfectLevel = true;

            public void Reset()
            {
                newGame = true;
                timeUp = false;
                perfectLevel = true;
            }
        }
    }
}
