/*
 * Tests online play against a game server run as a separate dotnet process, one per test, on a
 * loopback port. Each test checks the game's screen text and also the server's own data, read back
 * through direct HTTP calls. The Server helper picks a free port and waits until the process
 * reports it is listening. It can be stopped and started again on the same port and data file,
 * which lets tests simulate outages. The game logs in through the online panel and is driven with
 * Game.Do, while Server.Call fetches its own bearer token to read custom data and progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Template.Bullying;
using Template.Host;
using Xunit;
using Zenject;

namespace Template.Tests
{
    /// <summary>G24–G27 online play: the host's scene against the game server stand-in, started here on a free loopback port.</summary>
    public class OnlineTests
    {
        #region Helpers

        /// <summary>The built stand-in (copied beside the tests through its project reference), run as a child process.</summary>
        sealed class Server : IDisposable
        {
            /// <summary>
            /// Fixed once in the constructor and reused by every Start, so a restarted server keeps
            /// the same Url.
            /// </summary>
            public readonly int port;
            readonly string[] users;
            /// <summary>
            /// A temp file unique to this instance through a Guid. It is passed to each start, so
            /// server data outlives Stop and Start, and it is deleted on Dispose.
            /// </summary>
            readonly string dataFile = Path.Combine(Path.GetTempPath(), "gameserver-" + Guid.NewGuid().ToString("N") + ".json");
            Process process;

            public Server(params string[] users)
            {
                // Binding to port 0 lets the OS choose a free port. The listener is stopped at
                // once so the server process can bind to that port.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                this.users = users;
                // The constructor starts the server, so a new instance can be used right away.
                Start();
            }

            public string Url => "http://127.0.0.1:" + port;

            public void Start()
            {
                // Standard output is redirected so the readiness line can be read, and
                // UseShellExecute must be false for that.
                ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
                // GameServer.dll is expected in the test assembly's base directory.
                info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
                info.ArgumentList.Add("--port");
                info.ArgumentList.Add(port.ToString());
                // Each user string goes to the server as one --user argument, for example
                // "anna:secret" for user anna with password secret.
                foreach (string user in users)
                {
                    info.ArgumentList.Add("--user");
                    info.ArgumentList.Add(user);
                }
                info.ArgumentList.Add("--data");
                info.ArgumentList.Add(dataFile);
                process = Process.Start(info);
                string line;
                // Blocks until a line containing "listening" arrives. If the output ends first,
                // line is null and the assertion fails.
                while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains("listening")) { }
                Assert.NotNull(line);
            }

            public void Stop()
            {
                // WaitForExit makes sure the process is gone before the test goes on.
                process.Kill();
                process.WaitForExit();
            }

            public void Dispose()
            {
                // A test may already have stopped the server, so Stop runs only if the process is
                // still alive. The data file is deleted either way.
                if (!process.HasExited) Stop();
                File.Delete(dataFile);
            }

            /// <summary>A call as any client makes it, with a token of its own for the user.</summary>
            public JObject Call(string user, string password, HttpMethod method, string address, JObject body = null)
            {
                using (HttpClient client = new HttpClient())
                {
                    // Each call first posts the username and password to /api/token and blocks on
                    // the result. The token is separate from the one the game holds.
                    JObject token = JObject.Parse(client.PostAsync(Url + "/api/token", Json(new JObject { ["username"] = user, ["password"] = password })).Result.Content.ReadAsStringAsync().Result);
                    // Without a body, the request is sent with no content, as the GET calls are.
                    HttpRequestMessage request = new HttpRequestMessage(method, Url + address) { Content = body != null ? Json(body) : null };
                    request.Headers.Add("Authorization", "Bearer " + token["access_token"]);
                    // The response must be a JSON object, or JObject.Parse throws.
                    return JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
                }
            }

            static StringContent Json(JObject data) => new StringContent(data.ToString(), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Types both fields, clicks login, then waits one second of game time for the server to
        /// answer.
        /// </summary>
        static string Login(string user, string password) =>
            Game.Do("type playerNameInput " + user, "type playerPasswordInput " + password, "click loginButton", "wait 1");

        /// <summary>
        /// Unlike the offline tests, this lookup skips inactive objects.
        /// </summary>
        static T Resolve<T>() => UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();

        #endregion

        [Fact]
        public void G24_WrongPasswordShowsServerErrorAndReenablesInputs_RightOneLoadsDetailsAndOpensMenu()
        {
            using (Server server = new Server("anna:secret"))
            {
                Game.Start(serverUrl: server.Url);
                // A server set that asks for the version check logs in once the check answers.
                Resolve<CommManager>().settings.ReturnSelectedServerSet().checkSafeVersion = true;
                string screen = Login("anna", "wrong");
                // A wrong password shows the server's message and keeps the typed name. The
                // password shows as five asterisks for "wrong", and the login button is enabled
                // again.
                Assert.Contains("LoginOnlinePanel/infoTxt: \"Wrong username or password\"", screen);
                Assert.Contains("playerNameInput [input \"anna\"]", screen);
                Assert.Contains("playerPasswordInput [input \"*****\"]", screen);
                Assert.Contains("LoginOnlinePanel/loginButton [button]", screen);
                Assert.DoesNotContain("MainMenuPanel", screen);

                screen = Login("anna", "secret");
                Assert.Contains("MainMenuPanel/userName: \"anna\"", screen);
                Assert.DoesNotContain("ConnectingPanel", screen);
                UserDataManager userData = Resolve<UserDataManager>();
                Assert.Equal("anna", userData.activeUserData.userDetails.firstName);
                // The stored access token must be 32 lowercase hex characters.
                Assert.Matches("^[0-9a-f]{32}$", userData.ReturnAccessToken());
            }
        }

        [Fact]
        public void G25_NewUserCreatedOnServer_AvatarMentorIntroAndResultsPosted_SecondLoginResumes()
        {
            using (Server server = new Server("anna:secret"))
            {
                Game.Start(serverUrl: server.Url);
                Login("anna", "secret");
                // Right after the first login, the server holds no custom data for this user.
                Assert.Null((server.Call("anna", "secret", HttpMethod.Get, "/api/user/customdata")["userCustomData"] as JObject));

                // A new user: custom data from the template, posted before the avatar pick.
                string screen = Game.Do("click playButton", "wait 1");
                Assert.Contains("AvatarPanel/OKButton [button, disabled]", screen);
                // Pressing Play posts custom data from the template, where avatarId is -1 before
                // any pick.
                Assert.Equal(-1, (int)server.Call("anna", "secret", HttpMethod.Get, "/api/user/customdata")["userCustomData"]["avatarId"]);

                screen = Game.Do("click AvatarItem(Clone)#2/toggle", "click OKButton", "wait 1", "click skipButton", "click nick/toggle", "click MentorSelectUI/okButton", "wait 2");
                Assert.Contains("LevelSelectionPanel/PlayerGUI/playerNameTxt: \"anna\"", screen);
                JObject custom = (JObject)server.Call("anna", "secret", HttpMethod.Get, "/api/user/customdata")["userCustomData"];
                // Compares avatar, mentor and intro flag in one tuple.
                Assert.Equal((2, "nick", false), ((int)custom["avatarId"], (string)custom["mentor"], (bool)custom["showIntro"]));
                // A function rather than a value, so each use re-reads the server's progress;
                // units[0] is the first unit.
                Func<JToken> unit1 = () => server.Call("anna", "secret", HttpMethod.Get, "/api/user/progress")["progressData"]["units"][0];
                Assert.Equal("unlock", (string)unit1()["unitState"]);

                // The unit's intro marks the unit incomplete on the server; the task's result follows the Save.
                Game.Do("click unit1/button", "wait 3");
                Assert.Equal("incomplete", (string)unit1()["unitState"]);
                screen = Game.Do("click DialogueUI/contentParent/okButton", "click roomItem1/button", "wait 2", "click IntroTaskPanel/okButton", "wait 1");
                while (!screen.Contains("SavePanel")) screen = Game.Do("click AnswerToggle(Clone)#1/toggle", "click continueButton", "wait 2");
                screen = Game.Do("click saveButton", "wait 1", "click ResultPanel/okButton", "wait 2");
                // An empty group means the score text was not found on screen.
                string score = Regex.Match(screen, "PlayerGUI/scoreTxt: \"Score: (\\d+)\"").Groups[1].Value;
                Assert.NotEqual("", score);
                Assert.Equal("completed", (string)unit1()["lessons"][0]["gameState"]);
                // The server stores stars as a float, so the value is cast to float and then to
                // int before being compared to the score text.
                Assert.Equal(score, ((int)(float)unit1()["lessons"][0]["stars"]).ToString());

                // A second login, on a fresh data folder, resumes the server's progress.
                Game.Start(serverUrl: server.Url);
                Login("anna", "secret");
                screen = Game.Do("click playButton", "wait 2");
                Assert.Contains("PlayerGUI/scoreTxt: \"Score: " + score + "\"", screen);
                Assert.Contains("PlayerGUI/mentorNameTxt: \"Nick\"", screen);
                Assert.Contains("PlayerGUI/playerImage [image avatar-owl]", screen);
                Assert.DoesNotContain("AvatarPanel", screen);
            }
        }

        [Fact]
        public void G26_ServerDownShowsError_RetrySucceedsOnceBack_TooManyRetriesLogOut_TaskSelectionRetries()
        {
            using (Server server = new Server("anna:secret"))
            {
                Game.Start(serverUrl: server.Url);
                server.Stop();
                // The game was started while the server was up. Stopping it just before login
                // makes the login request fail.
                string screen = Login("anna", "secret");
                Assert.Contains("ConnectingPanel/messageTxt: \"ConnectionError<br>", screen);
                Assert.Contains("ConnectingPanel/retryButton [button]", screen);

                server.Start();
                // With the server running again, Retry finishes the login.
                screen = Game.Do("click retryButton", "wait 1");
                Assert.Contains("MainMenuPanel/userName: \"anna\"", screen);
                Assert.DoesNotContain("ConnectingPanel", screen);

                // The server set allows 3 attempts: the fourth retry logs the player out to login.
                server.Stop();
                Game.Do("click playButton", "wait 1");
                // Play fails once with the server down, then three retries fail in turn.
                for (int i = 0; i < 3; i++)
                {
                    screen = Game.Do("click retryButton", "wait 1");
                    Assert.Contains("ConnectingPanel/messageTxt: \"ConnectionError<br>", screen);
                }
                screen = Game.Do("click retryButton", "wait 1");
                Assert.Contains("LoginOnlinePanel/loginButton", screen);
                Assert.DoesNotContain("ConnectingPanel", screen);
                Assert.DoesNotContain("MainMenuPanel", screen);

                // Task selection retries too: the server down at a unit's first visit, back up, Retry opens the room.
                server.Start();
                Login("anna", "secret");
                // A new user's first visit, so the room's first opening is still ahead.
                Game.Do("click playButton", "wait 1", "click AvatarItem(Clone)#2/toggle", "click OKButton", "wait 1", "click skipButton", "click nick/toggle", "click MentorSelectUI/okButton", "wait 2");
                server.Stop();
                screen = Game.Do("click unit1/button", "wait 1");
                Assert.Contains("ConnectingPanel/messageTxt: \"ConnectionError<br>", screen);
                server.Start();
                screen = Game.Do("click retryButton", "wait 3");
                Assert.DoesNotContain("ConnectingPanel", screen);
                Assert.Contains("roomItem1/button", screen);
            }
        }

        [Fact]
        public void G27_MenuOpensLeaderboard_UsersByFinalScore_AtMostMaxItems_WithAvatars()
        {
            using (Server server = new Server("anna:secret", "bob:b", "cleo:c", "dan:d"))
            {
                // Only bob and cleo get a final score and avatar. Anna and dan get no custom data
                // through these calls.
                server.Call("bob", "b", HttpMethod.Post, "/api/user/customdata", new JObject { ["userCustomData"] = new JObject { ["finalScore"] = 80, ["avatarId"] = 3 } });
                server.Call("cleo", "c", HttpMethod.Post, "/api/user/customdata", new JObject { ["userCustomData"] = new JObject { ["finalScore"] = 40, ["avatarId"] = 1 } });
                Game.Start(serverUrl: server.Url);
                // Set after the game starts but before login, so the panel shows at most three
                // entries, and dan is left out.
                Scene.settings.leaderboardPanel.maxItems = 3;
                Login("anna", "secret");
                string screen = Game.Do("click leaderboardButton", "wait 1");
                Assert.Contains("LeaderboardItem(Clone)#1/titleTxt: \"1. bob\"", screen);
                Assert.Contains("LeaderboardItem(Clone)#1/scoreTxt: \"80 points\"", screen);
                Assert.Contains("LeaderboardItem(Clone)#1/itemImage [image avatar-bear]", screen);
                Assert.Contains("LeaderboardItem(Clone)#2/titleTxt: \"2. cleo\"", screen);
                Assert.Contains("LeaderboardItem(Clone)#2/itemImage [image avatar-fox]", screen);
                Assert.Contains("LeaderboardItem(Clone)#3/titleTxt: \"3. anna\"", screen);
                // Anna posted no avatar, so her entry has no image.
                Assert.DoesNotContain("LeaderboardItem(Clone)#3/itemImage", screen);
                Assert.DoesNotContain("dan", screen);

                screen = Game.Do("click LeaderboardPanel/backButton");
                Assert.DoesNotContain("LeaderboardPanel", screen);
                // Back returns to the main menu with the leaderboard button active.
                Assert.Contains("MainMenuPanel/leaderboardButton [button]", screen);
            }
        }
    }
}
