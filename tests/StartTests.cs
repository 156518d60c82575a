/*
 * Starts the game on a new folder and checks for the login screen with the default user and a
 * written settings file that holds music-on. It then edits that file and restarts on the same
 * folder to show the saved value is read back rather than replaced by defaults.
 */
using System.IO;
using Xunit;

namespace Template.Tests
{
    /// <summary>G1: the start.</summary>
    public class StartTests
    {
        [Fact]
        public void Start_ShowsLoginWithDefaultUserAndKeepsSettingsFile()
        {
            string screen = Game.Start();
            Assert.Contains("LoginPanel/loginButton [button]", screen);
            Assert.Contains("mainButtonTxt: \"Player\"", screen);
            // Game.Start picks the folder itself, so the test reads the path back from the
            // variable.
            string folder = System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            string settingsFile = Path.Combine(folder, Template.Host.Scene.settings.saveUtility.settingsFileName);
            Assert.Contains("music-on", File.ReadAllText(settingsFile));

            // A second start reads the saved settings: a changed value survives.
            File.WriteAllText(settingsFile, File.ReadAllText(settingsFile).Replace("\"music-on\": true", "\"music-on\": false"));
            Game.Start(folder);
            Assert.Contains("\"music-on\": false", File.ReadAllText(settingsFile));
        }
    }
}
