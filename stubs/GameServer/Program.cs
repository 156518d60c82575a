// Stand-in for the game's server: the calls that the CommManager settings name (commManager.serverSets[].calls in
// src/Resources/GameSettingsInstaller.json), answered in the JSON shapes that the client (src/Bullying) parses.
// It serves on 127.0.0.1 at the port given, one request at a time, until killed:
//     dotnet run --project stubs/GameServer -- --port 5080 --user anna:secret [--user NAME:PASSWORD ...] [--data FILE]
// Its users and passwords come from the command line; a login issues a random access token, which the other calls
// (but ping and the client safe version) need as "Authorization: Bearer <token>". Tokens, custom data and progress
// are kept in memory, and with --data FILE also in that file, so a restarted server still knows them. Every answer
// is a JSON object holding the error object {status, success, error} beside its data; a refused call answers the
// matching HTTP status with only the error object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        const string ClientSafeVersion = "1.0.0";

        /// <summary>
        /// One call the server answers: its description in the client's settings, method and address.
        /// </summary>
        sealed class Call
        {
            public readonly string description;
            public readonly string method;
            public readonly string address;
            public readonly bool needsToken;
            public readonly Func<string, JObject, JObject> answer;

            public Call(string description, string method, string address, bool needsToken, Func<string, JObject, JObject> answer)
            {
                this.description = description;
                this.method = method;
                this.address = address;
                this.needsToken = needsToken;
                this.answer = answer;
            }
        }

        /// <summary>
        /// A refused call: its HTTP status and the error text the client shows.
        /// </summary>
        sealed class ServerError : Exception
        {
            public readonly int status;

            public ServerError(int status, string error) : base(error)
            {
                this.status = status;
            }
        }

        static readonly List<string> userNames = new List<string>();
        static readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        static readonly Dictionary<string, string> tokenUsers = new Dictionary<string, string>();
        static readonly Dictionary<string, JObject> customData = new Dictionary<string, JObject>();
        static readonly Dictionary<string, JObject> progressData = new Dictionary<string, JObject>();
        static string dataFile;

        static readonly Call[] calls =
        {
            new Call("GET_Ping", "GET", "/api/ping", false, (user, body) => new JObject()),
            new Call("GET_ClientSafeVersion", "GET", "/api/version", false, (user, body) => new JObject { ["clientSafeVersion"] = ClientSafeVersion }),
            new Call("POST_UserAccessToken", "POST", "/api/token", false, (user, body) => AccessToken(body)),
            new Call("GET_UserDetails", "GET", "/api/user/details", true, (user, body) => new JObject { ["userDetails"] = UserDetails(user) }),
            new Call("GET_UserCustomData", "GET", "/api/user/customdata", true, (user, body) => Stored(customData, user, "userCustomData")),
            new Call("POST_UserCustomData", "POST", "/api/user/customdata", true, (user, body) => Store(customData, user, body, "userCustomData")),
            new Call("GET_ProgressData", "GET", "/api/user/progress", true, (user, body) => Stored(progressData, user, "progressData")),
            new Call("POST_ProgressData", "POST", "/api/user/progress", true, (user, body) => Store(progressData, user, body, "progressData")),
            new Call("GET_LeaderboardData", "GET", "/api/leaderboard", true, (user, body) => Leaderboard()),
        };

        public static int Main(string[] args)
        {
            int port = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    i++;
                }
                else if (args[i] == "--user" && i + 1 < args.Length && args[i + 1].IndexOf(':') > 0)
                {
                    string user = args[++i];
                    string name = user.Substring(0, user.IndexOf(':'));
                    if (!passwords.ContainsKey(name))
                    {
                        userNames.Add(name);
                    }
                    passwords[name] = user.Substring(user.IndexOf(':') + 1);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataFile = args[++i];
                }
                else
                {
                    return Usage("unexpected argument: " + args[i]);
                }
            }
            if (port < 1 || port > 65535)
            {
                return Usage("--port N is required (1-65535)");
            }

            if (dataFile != null && File.Exists(dataFile))
            {
                JObject saved = JObject.Parse(File.ReadAllText(dataFile));
                JsonConvert.PopulateObject(saved["tokens"].ToString(), tokenUsers);
                JsonConvert.PopulateObject(saved["customData"].ToString(), customData);
                JsonConvert.PopulateObject(saved["progressData"].ToString(), progressData);
            }

            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("GameServer listening on " + prefix);
            Console.Out.Flush();

            while (true)
            {
                Handle(listener.GetContext());
            }
        }

        static int Usage(string problem)
        {
            Console.Error.WriteLine("GameServer: " + problem);
            Console.Error.WriteLine("usage: GameServer --port N [--user NAME:PASSWORD]... [--data FILE]");
            return 2;
        }

        #region Requests

        static void Handle(HttpListenerContext context)
        {
            int status = 200;
            string error = null;
            JObject answer;
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/');
                List<Call> atPath = calls.Where(item => string.Equals(item.address.Trim('/'), path, StringComparison.OrdinalIgnoreCase)).ToList();
                Call call = atPath.FirstOrDefault(item => item.method == context.Request.HttpMethod);
                if (call == null)
                {
                    throw atPath.Any() ? new ServerError(405, "Method not allowed: " + context.Request.HttpMethod + " /" + path)
                        : new ServerError(404, "Unknown call: /" + path);
                }

                string user = call.needsToken ? Authorize(context.Request) : null;
                JObject body = call.method == "POST" ? ReadBody(context.Request) : null;
                answer = call.answer(user, body);
            }
            catch (ServerError e)
            {
                status = e.status;
                error = e.Message;
                answer = new JObject();
            }
            catch (Exception e)
            {
                status = 500;
                error = "Server error: " + e.Message;
                answer = new JObject();
            }

            answer["status"] = status;
            answer["success"] = status == 200;
            answer["error"] = error;

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away; nothing to answer.
            }
        }

        /// <summary>
        /// The user whose token the bearer header carries.
        /// </summary>
        static string Authorize(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                throw new ServerError(401, "Missing access token");
            }
            if (!tokenUsers.TryGetValue(header.Substring(7).Trim(), out string user))
            {
                throw new ServerError(401, "Invalid access token");
            }
            return user;
        }

        static JObject ReadBody(HttpListenerRequest request)
        {
            try
            {
                return JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
            }
            catch (JsonReaderException)
            {
                throw new ServerError(400, "The body is no JSON object");
            }
        }

        #endregion

        #region Answers

        /// <summary>
        /// Body {username, password}; answers {access_token} with a new token, or 401 for a wrong name or password.
        /// </summary>
        static JObject AccessToken(JObject body)
        {
            string name = Text(body, "username");
            string password = Text(body, "password");
            if (name == null || password == null || !passwords.TryGetValue(name, out string expected) || expected != password)
            {
                throw new ServerError(401, "Wrong username or password");
            }

            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokenUsers[token] = name;
            Save();
            return new JObject { ["access_token"] = token };
        }

        static JObject UserDetails(string user)
        {
            return new JObject
            {
                ["username"] = user,
                ["firstName"] = user,
                ["lastName"] = "",
                ["tenantId"] = "",
                ["id"] = (userNames.IndexOf(user) + 1).ToString(),
                ["accountNonExpired"] = true,
                ["accountNonLocked"] = true,
                ["credentialsNonExpired"] = true,
                ["enabled"] = true,
            };
        }

        /// <summary>
        /// {key: the user's stored data}, with null for a user who has none yet, so the client creates it.
        /// </summary>
        static JObject Stored(Dictionary<string, JObject> store, string user, string key)
        {
            return new JObject { [key] = store.TryGetValue(user, out JObject data) ? data.DeepClone() : JValue.CreateNull() };
        }

        /// <summary>
        /// Body {key: data}; keeps the data for the user and answers it back as stored.
        /// </summary>
        static JObject Store(Dictionary<string, JObject> store, string user, JObject body, string key)
        {
            if (!(body[key] is JObject data))
            {
                throw new ServerError(400, "Missing " + key);
            }
            store[user] = (JObject)data.DeepClone();
            Save();
            return Stored(store, user, key);
        }

        /// <summary>
        /// {leaderboardData: {users: [{username, finalScore, avatarId}]}}: every user, highest final score first,
        /// score and avatar from the user's custom data.
        /// </summary>
        static JObject Leaderboard()
        {
            JArray users = new JArray(userNames
                .Select(name => new { name, data = customData.TryGetValue(name, out JObject data) ? data : new JObject() })
                .Select(item => new { item.name, finalScore = Number(item.data, "finalScore", 0), avatarId = Number(item.data, "avatarId", -1) })
                .OrderByDescending(item => item.finalScore).ThenBy(item => item.name, StringComparer.Ordinal)
                .Select(item => new JObject { ["username"] = item.name, ["finalScore"] = item.finalScore, ["avatarId"] = item.avatarId }));
            return new JObject { ["leaderboardData"] = new JObject { ["users"] = users } };
        }

        /// <summary>
        /// With --data, writes the tokens and the stored data to the file after every change.
        /// </summary>
        static void Save()
        {
            if (dataFile != null)
            {
                File.WriteAllText(dataFile, JsonConvert.SerializeObject(new { tokens = tokenUsers, customData, progressData }));
            }
        }

        static string Text(JObject data, string key)
        {
            JToken value = data[key];
            return value != null && value.Type == JTokenType.String ? (string)value : null;
        }

        static int Number(JObject data, string key, int fallback)
        {
            JToken value = data[key];
            return value != null && (value.Type == JTokenType.Integer || value.Type == JTokenType.Float) ? (int)(double)value : fallback;
        }

        #endregion
    }
}
