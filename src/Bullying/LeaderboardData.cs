using System;
using System.Collections.Generic;

namespace Template.Bullying
{
    /// <summary>
    /// The server's leaderboard answer: {"leaderboardData":{"users":[...]}}.
    /// </summary>
    [Serializable]
    public class RootLeaderboardData
    {
        public LeaderboardData leaderboardData;
    }

    [Serializable]
    public class LeaderboardData
    {
        public List<UserLeadData> users = new List<UserLeadData>();
    }

    /// <summary>
    /// One user's leaderboard entry; avatarId -1 means no avatar.
    /// </summary>
    [Serializable]
    public class UserLeadData
    {
        public string username;
        public int finalScore;
        public int avatarId = -1;
    }
}
