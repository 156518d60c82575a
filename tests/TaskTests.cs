/*
 * Plays each of the five task types, the timer and the in-task options through Game.Do commands,
 * comparing the screen dump with the content file and the live task settings. Room takes a
 * brand-new player through login, avatar, intro and mentor into a unit's room. Text and Toggle
 * pull a line's text or a toggle's path out of the dump, and Task fetches a task's set from the
 * content loaded through Resources. Expected scores are computed from each task type's point
 * settings, so they follow changes to content or configuration.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Template.Bullying;
using Template.Helpers;
using UnityEngine;
using Xunit;

namespace Template.Tests
{
    /// <summary>G13-G17 the five task types, G18 the timer and time-up, G19 options during a task (offline).</summary>
    public class TaskTests
    {
        /// <summary>A new player past login, avatar, intro and mentor, into a unit's room with its intro dialogue closed.</summary>
        static string Room(int unit)
        {
            // No folder is passed, so the player is new and must go through avatar, intro and
            // mentor.
            Game.Start();
            // Picks the first avatar, skips the intro and chooses a mentor before the map loads.
            Game.Do("click loginButton", "click playButton", "click AvatarItem(Clone)#1/toggle", "click AvatarPanel/OKButton", "wait 1",
                "click skipButton", "click anna/toggle", "click MentorSelectUI/okButton", "wait 2");
            // The six-second wait lets the room's intro dialogue appear so its OK can close it.
            return Game.Do("click unit" + unit + "/button", "wait 6", "click contentParent/okButton", "wait 1");
        }

        /// <summary>The text shown at the one line whose path ends with tail.</summary>
        static string Text(string screen, string tail) => Regex.Match(screen, "/" + Regex.Escape(tail) + ": \"(.*)\"").Groups[1].Value;

        /// <summary>The path of the answer toggle labelled with text.</summary>
        static string Toggle(string screen, string text) => Regex.Match(screen, "(\\S+)/buttonTxt: \"" + Regex.Escape(text) + "\"").Groups[1].Value;

        /// <summary>
        /// The content is parsed on each call. First throws if no set in the array has the id.
        /// </summary>
        static JToken Task(string sets, int taskId) =>
            JObject.Parse(Resources.Load<TextAsset>("Texts/Content/content").text)[sets].First(set => (int)set["taskId"] == taskId);

        /// <summary>
        /// Read from the running scene, so the points match what the game uses.
        /// </summary>
        static TaskManager.Settings TaskSettings => Template.Host.Scene.settings.taskManager;

        [Fact]
        public void TrueFalse_IntroStartsTimer_EachStatementOnce_ScoredPerCorrectAnswer_ThenResults()
        {
            Room(1);
            string screen = Game.Do("click roomItem1/button", "wait 2");
            Assert.Contains("IntroTaskPanel/introTxt: \"Read each sentence. Is it true or false?\"", screen);
            Assert.Equal("Player", Text(screen, "LevelGUI/playerNameTxt"));
            Assert.Equal("Words that hurt", Text(screen, "LevelGUI/categoryTxt"));
            Assert.Equal("Level 1", Text(screen, "LevelGUI/levelTxt"));
            // The timer does not run while the task's intro panel is open.
            Assert.False(Object.FindObjectOfType<Timer>().running);

            screen = Game.Do("click IntroTaskPanel/okButton", "wait 1");
            // One second after the intro closes, the clock shows 59. Ten seconds in, the timer
            // test sees 50.
            Assert.Equal("59", Text(screen, "TimerGUI/timerValue"));
            var truth = Task("trueFalseSets", 1)["questions"].ToDictionary(q => (string)q["questionText"], q => (bool)q["isCorrect"]);
            var shown = new List<string>();
            // Every statement is answered "True", so only true statements score. Expected is
            // points times the number of true ones, and the maximum is points times the number of
            // statements.
            int points = TaskSettings.taskTrueFalseUISettings.correctPoints, expected = 0, total = truth.Count * points;
            for (int i = 1; i <= truth.Count; i++)
            {
                // The counter shows the position and the total at every step.
                Assert.Equal("Question " + i + " of " + truth.Count, Text(screen, "questionNumber"));
                shown.Add(Text(screen, "questionTxt"));
                if (truth[shown.Last()]) expected += points;
                screen = Game.Do("click " + Toggle(screen, "True"), "click continueButton", "wait 2");
            }
            // Sorting both sides makes the order irrelevant. Equal lists mean each statement was
            // shown exactly once.
            Assert.Equal(truth.Keys.OrderBy(s => s), shown.OrderBy(s => s));
            // The same score appears as "Score: x/y" in the level bar and as "x/y" on the save
            // panel.
            Assert.Equal("Score: " + expected + "/" + total, Text(screen, "LevelGUI/scoreTxt"));
            Assert.Equal(expected + "/" + total, Text(screen, "SavePanel/scoreTxt"));
        }

        [Fact]
        public void MultipleChoice_AllAnswersShown_RightAnswersScored_FeedbackAndEndButton_ThenResults()
        {
            Room(1);
            string screen = Game.Do("click roomItem2/button", "click IntroTaskPanel/okButton");
            // Keyed by question text, so two questions with the same text would throw here.
            var questions = Task("multipleChoiceSets", 2)["questions"].ToDictionary(q => (string)q["questionText"], q => q["answers"]);
            for (int i = 0; i < questions.Count; i++)
            {
                JToken answers = questions[Text(screen, "questionTxt")];
                // Every answer in the content must have a toggle on screen. An empty path would
                // mean it is not shown.
                foreach (JToken answer in answers) Assert.NotEqual("", Toggle(screen, (string)answer["answerText"]));
                // The first question is answered right, the others wrong.
                string pick = (string)answers.First(a => (bool)a["isCorrect"] == (i == 0))["answerText"];
                screen = Game.Do("click " + Toggle(screen, pick), "click continueButton", "wait 2");
            }
            // After the last question a feedback panel appears. The save panel only follows the
            // end button.
            Assert.Equal("Well done! Kind words and asking for help stop bullying.", Text(screen, "feedbackpanel/feedbackTxt"));
            screen = Game.Do("click endTaskButton", "wait 1");
            int points = TaskSettings.taskMultipleChoiceSettings.correctPoints;
            // One right answer gives points out of points times the number of questions.
            Assert.Equal(points + "/" + points * questions.Count, Text(screen, "SavePanel/scoreTxt"));
        }

        [Fact]
        public void DecisionTree_AnswerLeadsToTarget_LastAnswerScores_FeedbackThenEnd()
        {
            Room(1);
            string screen = Game.Do("click roomItem3/button", "click IntroTaskPanel/okButton");
            // Each chosen answer leads to its target question, so the text checks follow the
            // branch taken.
            Assert.StartsWith("At break, a group will not let Sam play", Text(screen, "questionTxt"));
            screen = Game.Do("click " + Toggle(screen, "Ask Sam to play with you"), "click continueButton");
            Assert.StartsWith("Sam plays with you", Text(screen, "questionTxt"));
            screen = Game.Do("click " + Toggle(screen, "Shout mean words back"), "click continueButton");
            Assert.Equal("Mean words can make things worse. An adult can help.", Text(screen, "questionTxt"));
            // The branch ends on a closing text without a save panel. Only the end button finishes
            // the task.
            Assert.DoesNotContain("SavePanel", screen);
            screen = Game.Do("click endTaskButton", "wait 1");
            Assert.Equal("2/10", Text(screen, "SavePanel/scoreTxt"));
        }

        [Fact]
        public void Memory_PairsStayOpen_MismatchCloses_EndsWhenAllPairsMatch()
        {
            Room(2);
            string screen = Game.Do("click roomItem1/button", "click IntroTaskPanel/okButton");
            Assert.Equal("Match each situation with a good action.", Text(screen, "questionTxt"));
            // Cards 2i-1 and 2i hold the two sides of pair i; 1 and 3 don't match.
            screen = Game.Do("click memoryButton1/button", "click memoryButton3/button");
            // A non-matching pair shows both texts for a moment.
            Assert.Equal("Someone is left out", Text(screen, "memoryButton1/button/buttonTxt"));
            // After three seconds the unmatched cards close again. The first is a button once
            // more, and the third is blank.
            screen = Game.Do("wait 3");
            Assert.Contains("memoryButton1/button [button]", screen);
            Assert.Equal("", Text(screen, "memoryButton3/button/buttonTxt"));
            // Cards 1 with 2 and 3 with 4 are matched, with a wait after each pair.
            screen = Game.Do("click memoryButton1/button", "click memoryButton2/button", "wait 3", "click memoryButton3/button", "click memoryButton4/button", "wait 3");
            // A matched card shows its pair image instead of being a button.
            Assert.Contains("memoryButton2/button [image memory-pair-1]", screen);
            Assert.Equal("Save it and tell an adult", Text(screen, "memoryButton4/button/buttonTxt"));
            // No feedback appears while a pair is left.
            Assert.DoesNotContain("feedbackTxt", screen);
            // The third pair completes all six cards and brings up the feedback.
            screen = Game.Do("click memoryButton5/button", "click memoryButton6/button", "wait 4");
            Assert.Equal("Great memory! Now you know good ways to help.", Text(screen, "feedbackTxt"));
            screen = Game.Do("click endTaskButton", "wait 1");
            int points = TaskSettings.taskMemoryUISettings.totalCorrectPoints;
            // A finished memory task scores its total points out of the same total.
            Assert.Equal(points + "/" + points, Text(screen, "SavePanel/scoreTxt"));
        }

        [Fact]
        public void Drag_ItemsOntoZones_MatchesScoredWhenAllPlaced()
        {
            Room(2);
            // A drag names the item and the drop zone by their object names.
            string screen = Game.Do("click roomItem2/button", "click IntroTaskPanel/okButton",
                "drag \"1. Words that hurt\" \"1. Name-calling\"", "drag \"3. Mean messages online\" \"2. Leaving out\"", "wait 2");
            // A dropped item is moved under the zone's drop point.
            Assert.Equal("Words that hurt", Text(screen, "1. Name-calling/dropPoint/1. Words that hurt/txt"));
            // The task does not end until every item is placed.
            Assert.DoesNotContain("SavePanel", screen);
            screen = Game.Do("drag \"2. Not letting someone play\" \"3. Cyberbullying\"", "wait 2");
            int points = TaskSettings.taskDragUISettings.correctPoints;
            // The expected score counts one of the three placements as a match.
            Assert.Equal(points + "/" + points * 3, Text(screen, "SavePanel/scoreTxt"));
        }

        [Fact]
        public void Timer_CountsDownInTask_RunsOutToTimeUpPanel_OkEndsIncompleteToTaskSelection()
        {
            Room(1);
            string screen = Game.Do("click roomItem1/button", "click IntroTaskPanel/okButton", "wait 10");
            Assert.Equal("50", Text(screen, "TimerGUI/timerValue"));
            // At 59 seconds there is no time-up panel yet. Two more seconds pass the limit.
            Assert.DoesNotContain("timeUpPanel", Game.Do("wait 49"));
            screen = Game.Do("wait 2");
            Assert.Contains("TaskManager/timeUpPanel/okButton [button]", screen);
            // OK on the time-up panel returns to task selection, and the play panel is gone.
            screen = Game.Do("click timeUpPanel/okButton");
            Assert.Contains("TaskSelectionPanel/roomItemParent/roomItem1/button [button]", screen);
            Assert.DoesNotContain("playPanel", screen);
            // The task is recorded as incomplete.
            Assert.Equal(UnitStatus.incomplete.ToString(), Object.FindObjectOfType<PlayManager>().currentTaskSavedData.gameState);
        }

        [Fact]
        public void Options_InTask_RefusedDuringIntro_PausesAndResumesSameTask_ExitToTaskOrLevelSelection()
        {
            // A returning player whose final unit (203) is open.
            string folder = TestEnv.Fresh();
            // These are plain text replacements that rely on the template's exact formatting. If
            // the text differs, a replacement silently does nothing.
            string save = Resources.Load<TextAsset>("Texts/Data/newUserSaveData").text.Replace("\"showIntro\": true", "\"showIntro\": false")
                .Replace("\"mentor\": \"\"", "\"mentor\": \"anna\"").Replace("\"avatarId\": -1", "\"avatarId\": 1");
            // Only unit 203 is unlocked, because the pattern needs its unitId followed directly by
            // a locked unitState. The file is named Player, the default user name shown at login.
            File.WriteAllText(Path.Combine(folder, "Player"), Regex.Replace(save, "(\"unitId\": 203,\\s*\"unitState\": )\"locked\"", "$1\"unlock\""));
            Game.Start(folder);
            Game.Do("click loginButton", "click playButton", "wait 2", "click unit1/button", "wait 6", "click contentParent/okButton");

            // Options are refused while the task intro is open.
            string screen = Game.Do("click roomItem1/button", "click playPanel/optionsButton");
            Assert.DoesNotContain("OptionsPanel", screen);
            screen = Game.Do("click IntroTaskPanel/okButton", "wait 1");
            string question = Text(screen, "questionTxt");
            // Five seconds pass while the options panel is open.
            screen = Game.Do("click playPanel/optionsButton", "wait 5");
            Assert.Contains("OptionsPanel/resumeButton [button]", screen);
            // Opening options stops time and music.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(Object.FindObjectOfType<AudioManager>().musicSource.isPlaying);
            screen = Game.Do("click resumeButton");
            Assert.Equal(question, Text(screen, "questionTxt"));
            // The clock still reads 59, so the five paused seconds did not count.
            Assert.Equal("59", Text(screen, "TimerGUI/timerValue"));
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Object.FindObjectOfType<AudioManager>().musicSource.isPlaying);

            // Exit, once confirmed, leaves a normal task for task selection.
            screen = Game.Do("click playPanel/optionsButton", "click OptionsPanel/exitButton", "click confirmButton");
            Assert.Contains("TaskSelectionPanel/backButton [button]", screen);
            Assert.DoesNotContain("playPanel", screen);

            // The special unit: its dialogues lead straight into its task; Exit goes back to the map.
            Game.Do("click TaskSelectionPanel/backButton", "click unit3/button", "wait 10", "click contentParent/okButton", "wait 10");
            screen = Game.Do("click contentParent/okButton", "click IntroTaskPanel/okButton", "click playPanel/optionsButton", "click OptionsPanel/exitButton", "click confirmButton");
            // Exit from the special unit's task goes to level selection, skipping task selection.
            Assert.Contains("LevelSelectionPanel/backButton [button]", screen);
            Assert.DoesNotContain("TaskSelectionPanel", screen);
        }
    }
}
