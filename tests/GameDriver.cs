using System;
using System.IO;
using Template.Host;
using UnityEngine;

namespace Template.Tests
{
    /// <summary>Plays the game as the host example does: the scene from example/Scene.cs, typed commands, the screen.</summary>
    public static class Game
    {
        /// <summary>A fresh player (new data folder unless one is given) past the logo: the first screen.</summary>
        public static string Start(string dataFolder = null, string serverUrl = null)
        {
            string fresh = TestEnv.Fresh();
            if (dataFolder != null) Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataFolder);
            Scene.Build(serverUrl != null, serverUrl);
            return Do("wait 5");
        }

        /// <summary>Runs typed commands as the text screen does (one frame after each) and returns the screen.</summary>
        public static string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                string error = TextScreen.Execute(command);
                if (error != null) throw new InvalidOperationException(command + ": " + error + "\n" + Screen());
                PlayerLoop.Frame();
            }
            return Screen();
        }

        public static string Screen()
        {
            StringWriter writer = new StringWriter();
            TextScreen.Print(writer);
            return writer.ToString();
        }
    }
}
