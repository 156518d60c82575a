/*
 * A serializable bundle of reward amounts, a description, misc text and reward types, whose
 * ToString builds a one-line summary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    /// <summary>
    /// Reward SetUp
    /// </summary>
    [System.Serializable]
    public class RewardSet
    {
        public string description;
        public int score;
        public int coins;
        public int gems;
        public int time;
        public string misc;
        public List<RewardType> rewardTypes = new List<RewardType>();

        public override string ToString()
        {
            // Zero amounts and an empty misc are left out, and rewardTypes is never printed;
            // description "Daily" with coins 50 and gems 0 gives "Reward: Daily, coins: 50".
            return "Reward: " + description
                + (score != 0 ? ", score: " + score.ToString() : "")
                + (coins != 0 ? ", coins: " + coins.ToString() : "")
                + (gems != 0 ? ", gems: " + gems.ToString() : "")
                + (time != 0 ? ", time: " + time.ToString() : "")
                + (!Tools.IsNullOrEmpty(misc) ? ", misc: " + misc : "")
                ;
        }
    }
}
