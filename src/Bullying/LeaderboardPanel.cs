/*
 * Builds and shows a ranked leaderboard list. CreateItems sorts the given users by final score,
 * highest first, and creates up to maxItems rows through the injected factory. Each row gets its
 * 1-based rank, a name taken from Tools.ReturnMailPart and the user's avatar sprite. Each row also
 * reads the panel's settings for its text formats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Bullying {
    public class LeaderboardPanel : MonoBehaviour {
        public Transform itemParent;
        public ScrollRect scrollRect;
        public ClearChildren clearChildren;

        #region Injects

        TaskManager taskManager;
        AvatarManager avatarManager;
        LeaderboardItem.Factory leaderboardFactory;

        #endregion
        [Serializable]
        public class Settings {
            public bool debugOn;
            public GameObject itemPrefab;
            public string itemUsernameVar;
            public string itemScoreVarLocale;
            public int maxItems;

        }
        public Settings settings = new Settings();

        /// <summary>
        /// Rows created since the last clear; ClearItems empties this list after the ClearChildren
        /// component clears the parent.
        /// </summary>
        List<LeaderboardItem> items = new List<LeaderboardItem>();

        #region Base

        [Inject]
        public void Construct(Settings settings, TaskManager taskManager, AvatarManager avatarManager, LeaderboardItem.Factory leaderboardFactory) {
            this.settings = settings;
            this.taskManager = taskManager;
            this.avatarManager = avatarManager;
            this.leaderboardFactory = leaderboardFactory;
        }       

        public void ClearItems() {
            clearChildren.Clear();
            items.Clear();
        }

        public void CreateItems(LeaderboardData leaderboardData, bool clearItems = true) {
            if(clearItems)ClearItems();
            // OrderByDescending is a stable sort, so users with equal scores keep their input
            // order.
            List<UserLeadData> users = leaderboardData.users.OrderByDescending(item => item.finalScore).ToList();
            // Stops at maxItems or at the user count, whichever is smaller: maxItems 10 with 4
            // users gives ranks 1 to 4, and maxItems 0 creates no rows.
            for(int i=0;i<settings.maxItems;++i) {
                if (i >= users.Count)break;
                CreateItem(users[i], i+1);
            }
            Canvas.ForceUpdateCanvases();
        }

        public void CreateItem(UserLeadData userLeadData, int order) {
            if (userLeadData == null) {
                Debug.LogWarning("Missing userLeadData");
                return;
            }
            LeaderboardItem item = leaderboardFactory.Create();
            item.transform.PositionToParent(itemParent);
            item.UpdateContent(order, Tools.ReturnMailPart(userLeadData.username), userLeadData.finalScore, avatarManager.ReturnAvatarSprite(userLeadData.avatarId));
            items.Add(item);
        }

        #endregion

        #region Buttons Callbacks

        public void ShowPanel() {
            // Resets the scroll to the top before the panel becomes visible.
            scrollRect.ScrollToTop(); 
            ShowPanel(true);         
        }

        public void BackButtonClicked() {
            taskManager.PlayClickSfx();
            ShowPanel(false);
        }

        #endregion

        public void ShowPanel(bool enabled) {
            gameObject.SetActive(enabled);
        }
    }
}
