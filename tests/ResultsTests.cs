/*
 * Plays the game end to end through Game.Do command strings and checks both the returned screen
 * dump and the user file the game writes. Seed builds a data folder from the new-user template
 * with the first-run steps already done, applies each test's change to the save, and writes a
 * one-user list plus that user's file. Saved rereads the file after the game has acted. Unit
 * shapes a unit's progress before the game starts, and Answer plays a question task by looking
 * each shown question up in the content file, so a test sets the score exactly by choosing how
 * many answers go wrong. The tests cover saving or discarding a task score, completing a unit with
 * a badge and unlocking the next level, the final unit's pass rule, and reset.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Template.Bullying;
using Xunit;

namespace Template.Tests
{
    /// <summary>G20–G23: results, progress and unlocking, the final unit and final results, reset (offline, local saves).</summary>
    public class ResultsTests
    {
        #region Helpers

        /// <summary>
        /// Read once for the whole class from the build output. Answer searches every question in
        /// it, so a question text that appears twice resolves to its first occurrence.
        /// </summary>
        static readonly JObject content = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Texts/Content/content.json")));

        /// <summary>A data folder with the user "Player": the new-user template, changed, as the game saves it.</summary>
        static string Seed(Action<UserSavedData> change)
        {
            // Each call gets a new empty folder and repoints the persistent data path, so no save
            // from an earlier test can leak in.
            string folder = TestEnv.Fresh();
            // Starting from the template a new user gets means only the fields set below and in
            // change differ from a real first save.
            UserSavedData data = JsonConvert.DeserializeObject<UserSavedData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Texts/Data/newUserSaveData.json")));
            // Avatar, intro flag and mentor are preset so that login and play lead straight to the
            // map. G20 relies on this when it asserts that no avatar panel appears on a second
            // run.
            data.userCustomData.avatarId = 1;
            data.userCustomData.showIntro = false;
            data.userCustomData.mentor = "anna";
            // Runs after the presets, so a test can still override them.
            change(data);
            // One user named Player at index 0 is active. Its data goes in a file named after the
            // user, which is also the file Saved reads.
            File.WriteAllText(Path.Combine(folder, "userList.json"), "{\"userNames\":[\"Player\"],\"activeUserIndex\":0}");
            File.WriteAllText(Path.Combine(folder, "Player"), JsonConvert.SerializeObject(data, Formatting.Indented));
            return folder;
        }

        /// <summary>
        /// Deserialized on every call, so each assertion sees what the game last wrote rather than
        /// an earlier copy.
        /// </summary>
        static UserSavedData Saved(string folder) => JsonConvert.DeserializeObject<UserSavedData>(File.ReadAllText(Path.Combine(folder, "Player")));

        /// <summary>
        /// Stars pair with lessons by index. A negative value leaves that lesson "unlock" with 0
        /// stars, and any other value marks it "completed" with that many stars. Lessons past the
        /// given values keep their template state. Example: 10, 0, -1 gives completed 10, completed
        /// 0, unlock 0, so a zero still counts as completed.
        /// </summary>
        static void Unit(UserSavedData data, int unitId, string state, string badge, params float[] stars)
        {
            UnitProgress unit = data.progressData.ReturnNodeById(unitId);
            unit.unitState = state;
            unit.bonusType = badge;
            for (int i = 0; i < stars.Length; i++)
            {
                unit.lessons[i].gameState = stars[i] < 0 ? "unlock" : "completed";
                unit.lessons[i].stars = Math.Max(stars[i], 0);
            }
        }

        /// <summary>
        /// Captures the toggle object whose label is exactly answer, keeping a "#n" suffix when
        /// clones are numbered, and appends "/toggle" to get the click target. Escaping makes
        /// punctuation in the answer match literally. With no match the result is just "/toggle".
        /// </summary>
        static string ToggleFor(string screen, string answer) =>
            Regex.Match(screen, @"(AnswerToggle\(Clone\)(#\d+)?)/toggle/buttonTxt: """ + Regex.Escape(answer) + @"""").Groups[1].Value + "/toggle";

        /// <summary>
        /// The greedy group runs to the last quote on that line, so quotes inside the question text
        /// survive.
        /// </summary>
        static string Question(string screen) => Regex.Match(screen, @"questionTxt: ""(.*)""").Groups[1].Value;

        /// <summary>Plays the true/false or multiple choice task on screen knowing the answers, wrong ones first.</summary>
        static string Answer(int wrong = 0)
        {
            // The wait lets the task appear. The intro panel, when shown, must be confirmed before
            // the first question.
            string screen = Game.Do("wait 1");
            if (screen.Contains("IntroTaskPanel/okButton")) screen = Game.Do("click IntroTaskPanel/okButton", "wait 1");
            // The save panel marks the end of the task, so the loop plays however many questions
            // the task has.
            while (!screen.Contains("SavePanel"))
            {
                // The match is by the exact text on screen. First throws if the content has no
                // such question, failing the test at that step.
                JToken question = content.SelectTokens("$..questions[*]").First(q => (string)q["questionText"] == Question(screen));
                // Multiple choice questions carry an answers array, and the pick is the first
                // answer whose correctness equals wrong <= 0. True/false questions carry one flag,
                // and "True" is chosen when the flag equals wrong <= 0. So while wrong is
                // positive, a false statement gets "True" and a true one gets "False".
                string answer = question["answers"] != null
                    ? (string)question["answers"].First(a => (bool)a["isCorrect"] == wrong <= 0)["answerText"]
                    : ((bool)question["isCorrect"] == wrong <= 0 ? "True" : "False");
                // Counts down per question, so Answer(wrong: 1) answers only the first question
                // wrongly and the rest correctly.
                wrong--;
                // The two-second wait lets the next question or the save panel replace the current
                // one before the loop reads the screen again.
                screen = Game.Do("click " + ToggleFor(screen, answer), "click continueButton", "wait 2");
            }
            return screen;
        }

        static string ToMap() => Game.Do("click loginButton", "wait 2", "click playButton", "wait 3");

        #endregion

        [Fact]
        public void G20_SaveStoresScoreAndListsAnswers_DiscardKeepsFile_SecondRunResumes()
        {
            // The lessons keep the template's values, so the first one is still "unlock"; the
            // discard check later compares against that.
            string folder = Seed(data => Unit(data, 101, "incomplete", ""));
            Game.Start(folder);
            ToMap();
            Game.Do("click unit1/button", "wait 3", "click roomItem1/button", "wait 2");
            // One wrong of three answers gives 20 of 30, that is 10 points for each correct
            // answer.
            string screen = Answer(wrong: 1);
            Assert.Contains("SavePanel/scoreTxt: \"20/30\"", screen);

            // Discard: back to the map, nothing saved.
            screen = Game.Do("click discardButton", "wait 2");
            Assert.Contains("LevelManager/row1/unit1/button [button]", screen);
            // Nothing is written on discard, so the first lesson keeps its template state.
            Assert.Equal("unlock", Saved(folder).progressData.ReturnNodeById(101).lessons[0].gameState);

            // Save: stored in the user's file, then each question with the answer, the mark and the feedback.
            Game.Do("click unit1/button", "wait 3", "click roomItem1/button", "wait 2");
            Answer(wrong: 1);
            screen = Game.Do("click saveButton", "wait 1");
            LessonProgress lesson = Saved(folder).progressData.ReturnNodeById(101).lessons[0];
            // The stored stars equal the task score, 20.
            Assert.Equal(("completed", 20f), (lesson.gameState, lesson.stars));
            Assert.Equal(3, Regex.Matches(screen, @"ResultItem\(Clone\)#\d/questionTxt").Count);
            Assert.Equal(3, Regex.Matches(screen, @"ResultItem\(Clone\)#\d/answerTxt: ""(True|False)""").Count);
            Assert.Equal(3, Regex.Matches(screen, @"ResultItem\(Clone\)#\d/feedbackTxt").Count);
            // One wrong answer gives exactly one wrong mark and two correct ones among the three
            // listed answers.
            Assert.Single(Regex.Matches(screen, @"resultImage \[image mark-wrong\]"));
            Assert.Equal(2, Regex.Matches(screen, @"resultImage \[image mark-correct\]").Count);
            screen = Game.Do("click ResultPanel/okButton", "wait 2");
            // The map's score is the sum of stored stars, here only the 20 just saved.
            Assert.Contains("scoreTxt: \"Score: 20\"", screen);

            // A second run with the same data folder resumes the same progress.
            Game.Start(folder);
            screen = ToMap();
            Assert.Contains("scoreTxt: \"Score: 20\"", screen);
            Assert.DoesNotContain("AvatarPanel", screen);
        }

        [Fact]
        public void G21_LastTaskCompletesUnitWithBadgeAndDialogue_LevelTwoUnlocks()
        {
            // Unit 101 is fully done with 60 stars. Unit 102 has two lessons played and its third
            // in the unlock state, so playing that task completes the unit.
            string folder = Seed(data =>
            {
                Unit(data, 101, "completed", "gold", 30, 20, 10);
                Unit(data, 102, "incomplete", "", 10, 0, -1);
            });
            Game.Start(folder);
            string screen = ToMap();
            // Unit 3 stays disabled while unit 102 is incomplete.
            Assert.Contains("unit3/button [button, disabled]", screen);
            Game.Do("click unit2/button", "wait 3", "click roomItem3/button", "wait 2");
            Answer(wrong: 1);
            Game.Do("click saveButton", "wait 1");
            screen = Game.Do("click ResultPanel/okButton", "wait 2");

            // 10 + 0 + 10 stars of 60 is 33%: the low range's bronze badge; every level 1 unit completed unlocks level 2.
            Assert.Contains("unit2/badgeImage [image badge-bronze]", screen);
            Assert.Contains("unit2/statusImage [image room2-completed]", screen);
            Assert.Contains("unit3/button [button]", screen);
            // The total is every stored star: 30 + 20 + 10 from unit 101 plus 10 + 0 + 10 from
            // unit 102 gives 80.
            Assert.Contains("scoreTxt: \"Score: 80\"", screen);
            UserSavedData saved = Saved(folder);
            Assert.Equal(("completed", "bronze"), (saved.progressData.ReturnNodeById(102).unitState, saved.progressData.ReturnNodeById(102).bonusType));
            // The unlock is written to the file as well as shown on the map.
            Assert.Equal("unlock", saved.progressData.ReturnNodeById(203).unitState);

            // The next visit of the room shows the completed dialogue with the low-score line; OK returns to the map.
            screen = Game.Do("click unit2/button", "wait 6");
            Assert.Contains("\"You finished the schoolyard and earned a bronze badge.\"", screen);
            Assert.Contains("\"You can play the tasks again to learn more and get a better badge.\"", screen);
            screen = Game.Do("click contentParent/okButton", "wait 2");
            Assert.Contains("LevelManager/row1/unit2/button [button]", screen);
        }

        [Fact]
        public void G22_FinalUnitDialoguesTaskAndFinalResults_PassNeedsBothThresholds()
        {
            // Unit 101 totals 10 with bronze, unit 102 totals 40 with silver, and the final unit
            // 203 is open to play.
            string folder = Seed(data =>
            {
                Unit(data, 101, "completed", "bronze", 10, 0, 0);
                Unit(data, 102, "completed", "silver", 10, 20, 10);
                Unit(data, 203, "unlock", "");
            });
            Game.Start(folder);
            ToMap();
            // The final unit opens with two dialogues in a row, each confirmed before the next.
            // The task starts after the second.
            string screen = Game.Do("click unit3/button", "wait 6");
            Assert.Contains("\"This is the Big Hall. Max is waiting for you here.\"", screen);
            screen = Game.Do("click contentParent/okButton", "wait 6");
            Assert.Contains("\"So you are the one who helps everybody? I am Max.\"", screen);
            Game.Do("click contentParent/okButton", "wait 2");
            // All answers are right. The final task's save panel shows the bare score 30, not a
            // score out of a maximum.
            screen = Answer();
            Assert.Contains("SavePanel/scoreTxt: \"30\"", screen);
            Game.Do("click saveButton", "wait 1");
            Game.Do("click ResultPanel/okButton", "wait 2");

            // 10 + 0 + 40 + 5 + 30 = 85 needs the total's 85 and the final task's 20: both met, pass.
            screen = Game.Do("click finalResultsButton", "wait 1");
            Assert.Contains("FinalResultItem(Clone)#1/resultTxt: \"Classroom: 10\"", screen);
            // Bronze adds nothing, while silver on the second item adds 5.
            Assert.Contains("FinalResultItem(Clone)#1/badgeBonusTxt: \"+0\"", screen);
            Assert.Contains("FinalResultItem(Clone)#1/resultImage [image badge-bronze]", screen);
            Assert.Contains("FinalResultItem(Clone)#2/resultTxt: \"Schoolyard: 40\"", screen);
            Assert.Contains("FinalResultItem(Clone)#2/badgeBonusTxt: \"+5\"", screen);
            Assert.Contains("FinalResultItem(Clone)#3/resultTxt: \"The Big Hall: 30\"", screen);
            Assert.Contains("pointsTxt: \"You earned 85 of 170 points!\"", screen);
            Assert.Contains("FinalResultPanel/userAvatar [image avatar-fox]", screen);
            Assert.Contains("FinalResultPanel/resultImage [image result-pass]", screen);
            UserCustomData custom = Saved(folder).userCustomData;
            // By the time the final results are shown, status, result and final score 85 are in
            // the user file.
            Assert.Equal(("completed", "pass", 85), (custom.gameStatus, custom.gameResult, custom.finalScore));

            // Revisiting the unit gives the boss's feedback for the result.
            screen = Game.Do("click FinalResultPanel/closeButton", "click unit3/button", "wait 6");
            Assert.Contains("\"You really know how to stand up to bullying. Maybe I should be kinder too.\"", screen);

            // One point less on the total fails, though the final task passes.
            Game.Start(Seed(data =>
            {
                // 9 instead of 10 makes the total 84, one below the 85 needed.
                Unit(data, 101, "completed", "bronze", 9, 0, 0);
                Unit(data, 102, "completed", "silver", 10, 20, 10);
                // The final task is already completed with 30, so its own item still passes.
                Unit(data, 203, "completed", "", 30);
            }));
            ToMap();
            screen = Game.Do("click finalResultsButton", "wait 1");
            Assert.Contains("FinalResultItem(Clone)#3/resultImage [image result-pass]", screen);
            Assert.Contains("FinalResultPanel/resultImage [image result-fail]", screen);
            screen = Game.Do("click FinalResultPanel/closeButton", "click unit3/button", "wait 6");
            Assert.Contains("\"Ha! You are not ready yet.\"", screen);
        }

        [Fact]
        public void G23_ResetAsksThenGivesFreshProfile_CancelKeepsProgress()
        {
            // Every unit is completed and the game status is set to completed before the game
            // starts.
            string folder = Seed(data =>
            {
                Unit(data, 101, "completed", "gold", 30, 20, 10);
                Unit(data, 102, "completed", "gold", 10, 30, 20);
                Unit(data, 203, "completed", "", 30);
                data.userCustomData.gameStatus = "completed";
            });
            Game.Start(folder);
            ToMap();
            string screen = Game.Do("click finalResultsButton", "wait 1", "click resetButton", "wait 1");
            Assert.Contains("ConfirmPanel/confirmTxt: \"Start again from the beginning? Your progress will be lost.\"", screen);

            // Cancel closes only the question, and the file still holds the completed final unit.
            screen = Game.Do("click cancelButton", "wait 1");
            Assert.DoesNotContain("ConfirmPanel", screen);
            Assert.Equal("completed", Saved(folder).progressData.ReturnNodeById(203).unitState);

            screen = Game.Do("click resetButton", "wait 1", "click confirmButton", "wait 2");
            Assert.Contains("MainMenuPanel/playButton [button]", screen);
            Assert.DoesNotContain("FinalResultPanel", screen);
            string template = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Texts/Data/newUserSaveData.json"));
            // Both sides go through the same deserialize-and-serialize step, so the comparison
            // ignores the template file's layout. It checks that every field, including the preset
            // avatar, intro and mentor, is back to the template's value.
            Assert.Equal(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<UserSavedData>(template)), JsonConvert.SerializeObject(Saved(folder)));
            screen = Game.Do("click playButton", "wait 2");
            // With the avatar back to its template value, the avatar panel comes up again, and its
            // OK stays disabled until an avatar is picked.
            Assert.Contains("AvatarPanel/OKButton [button, disabled]", screen);
        }
    }
}
