/*
 * Define the user's custom save values (scores, game status and result, intro flag, mentor and
 * avatar) and a wrapper that holds them under a userCustomData key for JSON.
 */
using Template.Helpers;
using System;

namespace Template.Bullying
{
    [Serializable]
    public class UserCustomData
    {
        public int score;
        public int finalScore;
        public string gameStatus;
        public string gameResult;
        public bool showIntro;
        public string mentor;
        /// <summary>
        /// When no avatar has been chosen, avatarId defaults to -1.
        /// </summary>
        public int avatarId = -1;

        public UserCustomData() { }

        public UserCustomData(int score, int finalScore, string gameStatus, string gameResult, bool showIntro, string mentor, int avatarId)
        {
            this.score = score;
            this.finalScore = finalScore;
            this.gameStatus = gameStatus;
            this.gameResult = gameResult;
            this.showIntro = showIntro;
            this.mentor = mentor;
            this.avatarId = avatarId;
        }
    }

    [Serializable]
    public class RootUserCustomData
    {
        public UserCustomData userCustomData = new UserCustomData();

        public RootUserCustomData() { }

        public RootUserCustomData(UserCustomData userCustomData)
        {
            // Stores the result of Tools.CloneJson on the argument, not the argument reference
            // itself.
            this.userCustomData = Tools.CloneJson(userCustomData);
        }
    }
}
