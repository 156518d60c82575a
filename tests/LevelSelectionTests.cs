using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Template.Bullying;
using UnityEngine;
using Xunit;

namespace Template.Tests
{
    /// <summary>G10 first visit of level selection, G11 the level map, G12 task selection (offline).</summary>
    public class LevelSelectionTests
    {
        static string Folder => Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

        /// <summary>The default user's saved data file (named after the user).</summary>
        static string SaveFile => Path.Combine(Folder, "Player");

        /// <summary>A new user's first visit, as quick as a player can go: avatar 2, skip the intro, mentor nick.</summary>
        static string FirstVisit()
        {
            Game.Start();
            Game.Do("click loginButton", "click playButton", "click AvatarItem(Clone)#2/toggle", "click OKButton", "wait 1", "click skipButton", "click nick/toggle");
            return Game.Do("click MentorSelectUI/okButton", "wait 2");
        }

        [Fact]
        public void FirstVisit_AvatarIntroMentorThenMap_ReturningUserGoesStraightToMap()
        {
            Game.Start();
            string screen = Game.Do("click loginButton", "click playButton");
            Assert.Contains("AvatarPanel/OKButton [button, disabled]", screen);
            screen = Game.Do("click AvatarItem(Clone)#2/toggle");
            Assert.Contains("AvatarPanel/OKButton [button]", screen);

            // The intro dialogue grows item by item over game time; Skip shows until the last item.
            screen = Game.Do("click OKButton", "wait 1");
            Assert.Contains("\"avatarId\": 2", File.ReadAllText(SaveFile));
            Assert.DoesNotContain("AvatarPanel", screen);
            Assert.Contains("Welcome to our school!", screen);
            Assert.DoesNotContain("A mentor will guide you.", screen);
            Assert.Contains("DialogueUI/skipButton [button]", screen);
            screen = Game.Do("wait 5");
            Assert.Contains("A mentor will guide you.", screen);
            Assert.Contains("[image avatar-owl]", screen);
            Assert.DoesNotContain("skipButton", screen);
            // A set name that is not configured does nothing.
            UnityEngine.Object.FindObjectOfType<DialogueUI>().CreateDialogue("no-such-set");
            Assert.Equal(screen, Game.Do("wait 1"));

            // OK leads to the mentor selection: one item per mentor set, OK only after a pick.
            screen = Game.Do("click DialogueUI/contentParent/okButton");
            Assert.Contains("mentorItemParent/anna/mentorImage [image mentor-anna-full]", screen);
            Assert.Contains("mentorItemParent/nick/mentorImage [image mentor-nick-full]", screen);
            Assert.DoesNotContain("MentorSelectUI/okButton", screen);
            screen = Game.Do("click nick/toggle");
            Assert.Contains("mentorDialogue/dialogueTxt: \"Hey, I am Nick. Let's do this together!\"", screen);
            screen = Game.Do("click MentorSelectUI/okButton", "wait 2");
            Assert.Contains("LevelSelectionPanel/LevelManager/row1/unit1", screen);
            string saved = File.ReadAllText(SaveFile);
            Assert.Contains("\"mentor\": \"nick\"", saved);
            Assert.Contains("\"showIntro\": false", saved);

            // A returning user goes straight to the map.
            Game.Start(Folder);
            screen = Game.Do("click loginButton", "click playButton");
            Assert.Contains("PlayerGUI/mentorNameTxt: \"Nick\"", screen);
            Assert.DoesNotContain("AvatarPanel", screen);
            Assert.DoesNotContain("DialogueUI", screen);
            Assert.DoesNotContain("MentorSelectUI", screen);

            // Skip also ends the intro: a second new user picks a mentor right after skipping.
            screen = FirstVisit();
            Assert.Contains("PlayerGUI/playerImage [image avatar-owl]", screen);
        }

        [Fact]
        public void LevelMap_ShowsUnitsAndHeader_LockedUnitStaysShut_BackGoesToMenu()
        {
            string screen = FirstVisit();
            Assert.Contains("PlayerGUI/playerNameTxt: \"Player\"", screen);
            Assert.Contains("PlayerGUI/mentorNameTxt: \"Nick\"", screen);
            Assert.Contains("PlayerGUI/scoreTxt: \"Score: 0\"", screen);
            Assert.Contains("PlayerGUI/playerImage [image avatar-owl]", screen);
            Assert.Contains("PlayerGUI/mentorImage [image mentor-nick]", screen);
            Assert.Contains("unit1/unitTxt: \"Classroom\"", screen);
            Assert.Contains("unit1/statusImage [image room1]", screen);
            Assert.Contains("unit2/unitTxt: \"Schoolyard\"", screen);
            Assert.Contains("unit3/unitTxt: \"The Big Hall\"", screen);
            Assert.Contains("unit3/statusImage [image final-locked]", screen);
            Assert.Contains("unit3/button [button, disabled]", screen);
            Assert.DoesNotContain("badgeImage", screen);
            Assert.DoesNotContain("finalResultsButton", screen);

            // A locked unit doesn't open.
            Assert.NotNull(TextScreen.Execute("click unit3/button"));
            PlayerLoop.Frame();
            Assert.Equal(screen, Game.Screen());

            Assert.Contains("MainMenuPanel/playButton", Game.Do("click LevelSelectionPanel/backButton"));

            // With every unit completed the saved states and badges show, and the final results button.
            string saved = File.ReadAllText(SaveFile);
            saved = Regex.Replace(saved, "\"unitState\": \"\\w+\"", "\"unitState\": \"completed\"");
            saved = saved.Replace("\"bonusType\": \"\"", "\"bonusType\": \"gold\"");
            File.WriteAllText(SaveFile, saved);
            Game.Start(Folder);
            screen = Game.Do("click loginButton", "click playButton");
            Assert.Contains("unit1/statusImage [image room1-completed]", screen);
            Assert.Contains("unit1/badgeImage [image badge-gold]", screen);
            Assert.Contains("unit3/statusImage [image final-completed]", screen);
            Assert.Contains("unit3/button [button]", screen);
            Assert.Contains("LevelSelectionPanel/finalResultsButton [button]", screen);
        }

        [Fact]
        public void TaskSelection_OpensRoomWithSavedStates_IntroOnce_BackRefreshesMap()
        {
            FirstVisit();
            // Task 1 of unit 101 saved as completed.
            string saved = File.ReadAllText(SaveFile);
            File.WriteAllText(SaveFile, new Regex("\"gameState\": \"unlock\"").Replace(saved, "\"gameState\": \"completed\"", 1));
            Game.Start(Folder);
            Game.Do("click loginButton", "click playButton");

            string screen = Game.Do("click unit1/button", "wait 3");
            Assert.Contains("TaskSelectionPanel/titleTxt: \"Classroom\"", screen);
            Assert.Contains("TaskSelectionPanel/backgroundImage [image room1-background]", screen);
            Assert.Contains("roomItem1/itemImage [image task-1-item]", screen);
            Assert.Contains("roomItem3/itemImage [image task-3-item]", screen);
            Assert.Contains("roomItem1/completedMark [image mark-completed]", screen);
            Assert.DoesNotContain("roomItem2/completedMark", screen);
            // The unit intro: the unit intro set with the key of unit 101 and mentor nick.
            Assert.Contains("dialogueTxt: \"Welcome to the classroom! Mean words can hurt a lot.", screen);
            Assert.Contains("DialogueItem(Clone)/avatarImage [image mentor-nick]", screen);
            Assert.Contains("\"unitState\": \"incomplete\"", File.ReadAllText(SaveFile));

            screen = Game.Do("click DialogueUI/contentParent/okButton", "click TaskSelectionPanel/backButton");
            Assert.Contains("LevelSelectionPanel/LevelManager/row1/unit1/button [button]", screen);
            Assert.DoesNotContain("TaskSelectionPanel", screen);
            LevelManager levelManager = UnityEngine.Object.FindObjectOfType<LevelManager>();
            Assert.Equal("incomplete", levelManager.units.First(unit => unit.settings.unitId == 101).settings.status);

            // The second visit plays no intro.
            screen = Game.Do("click unit1/button", "wait 3");
            Assert.Contains("TaskSelectionPanel/titleTxt: \"Classroom\"", screen);
            Assert.DoesNotContain("DialogueUI", screen);
        }
    }
}
