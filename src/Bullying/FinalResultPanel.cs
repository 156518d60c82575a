/*
 * Builds and shows an end-of-game results panel. UpdateResults clears old rows, sums each unit's
 * lesson stars plus an optional badge bonus, and creates one row per unit through the injected
 * factory while adding to userFinalScore. It then decides pass or fail from that total and the
 * final task score, and saves both only when either differs from the stored values. ShowPanel
 * reads userFinalScore and the stored result, so UpdateResults must run before it. The buttons
 * raise onClosed or onReset, and closing hides the panel by deactivating its GameObject.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using Template.Helpers;


namespace Template.Bullying
{
    public class FinalResultPanel : MonoBehaviour
    {
        public TextMeshProUGUI pointsTxt;
        public Transform restultItemParent;
        public ScrollRect scrollRect;
        public ClearChildren clearChildren;
        public Image userAvatar;
        public Image resultImage;

        public UnityEvent onClosed;
        public UnityEvent onReset;

        /// <summary>
        /// ClearUnitResults empties this list together with clearChildren.Clear(), so the list and
        /// the rows under the parent are reset together.
        /// </summary>
        List<FinalResultItem> resultItems = new List<FinalResultItem>(); //list of created result items

        /// <summary>
        /// Reset to zero and rebuilt on every CalculateAndShowUnitResults call; CheckIfPass and
        /// ShowPanel read it afterwards.
        /// </summary>
        [HideInInspector] public int userFinalScore;
        [HideInInspector] public GameResult gameResult;

        public Settings settings = new Settings();
        #region Private dependencies
        Localization localization;
        PlayManager playManager;
        LevelManager levelManager;
        AvatarManager avatarManager;
        UserDataManager userDataManager;
        DialogueUI dialogueUI;
        PlayerGUI playerGUI;
        FinalResultItem.Factory resultItemFactory;
        CommManager commManager;
        #endregion
        /// <summary>
        /// Zenject calls this to supply dependencies; the injected settings replace the inline
        /// default instance.
        /// </summary>
        [Inject]
        public void Construct(Settings settings, Localization localization, PlayManager playManager, LevelManager levelManager, AvatarManager avatarManager, UserDataManager userDataManager, DialogueUI dialogueUI, PlayerGUI playerGUI, FinalResultItem.Factory resultItemFactory, CommManager commManager)
        {
            this.settings = settings;
            this.localization = localization;
            this.playManager = playManager;
            this.levelManager = levelManager;
            this.avatarManager = avatarManager;
            this.userDataManager = userDataManager;
            this.dialogueUI = dialogueUI;
            this.playerGUI = playerGUI;
            this.resultItemFactory = resultItemFactory;
            this.commManager = commManager;
        }

        /// <summary>
        /// Returns true only when the score or result differed from the stored data and was
        /// written; the player GUI score text is refreshed in both branches.
        /// </summary>
        public bool UpdateResults(UserSavedData userSavedData)
        {
            ClearUnitResults();

            CalculateAndShowUnitResults(userSavedData.progressData.units);

            // Check if player passed level
            gameResult = CheckIfPass();
            // Update user data if new values are calculated
            if (userDataManager.activeUserData.userSavedData.userCustomData.finalScore != userFinalScore ||
                userDataManager.activeUserData.userSavedData.userCustomData.gameResult != gameResult.ToString())
            {
                // The second argument is true only when offline mode and saveDummyDataOnEditor are
                // both enabled; the result is stored as the enum name from ToString.
                userDataManager.UpdateFinalScore(userFinalScore, commManager.settings.offlineMode && commManager.settings.saveDummyDataOnEditor);
                userDataManager.UpdateGameResult(gameResult.ToString(), commManager.settings.offlineMode && commManager.settings.saveDummyDataOnEditor);
                playerGUI.UpdateScore(userDataManager.ReturnScoreTxt());
                return true;
            }
            else
            {
                playerGUI.UpdateScore(userDataManager.ReturnScoreTxt());
                return false;
            }
        }

        public void ShowPanel()
        {
            // Returns the list to its start each time the panel opens.
            scrollRect.ScrollToTop();

            UpdateUserAvatarImage(avatarManager.ReturnCurrentAvatarSprite());
            UpdateTitleTxt(userFinalScore);
            // The stored result string is the enum name written by UpdateResults, and it is used
            // as the key into spriteSetList.
            UpdateResultImage(userDataManager.activeUserData.userSavedData.userCustomData.gameResult); 

            Show(true);
        }

        public void ClearUnitResults()
        {
            clearChildren.Clear();
            resultItems.Clear();
        }

        public void UpdateUserAvatarImage(Sprite sprite)
        {
            Tools.UpdateSprite(userAvatar, sprite);
        }

        public void UpdateResultImage(string result)
        {
            Tools.UpdateSprite(resultImage, settings.spriteSetList.ReturnSpriteSet(result).sprite);
        }

        /// <summary>
        /// Example: lessons with 3, 2 and 1 stars give 6; if the unit's badge has a reward set
        /// worth 5 at its level, the total grows by 11. Badge points count toward the total
        /// whatever badgeGivePoints is; that flag only decides whether the "+N" text is passed to
        /// the row.
        /// </summary>
        public void CalculateAndShowUnitResults(List<UnitProgress> units)
        {
            userFinalScore = 0;
            foreach (var unit in units) //for each unit
            {
                var unitFinalScore = 0;
                foreach (var lesson in unit.lessons) //check unit lessons
                {
                    // Each lesson's stars value is cast to int before it is added.
                    unitFinalScore += (int)lesson.stars;
                }

                int badgeValue = 0;
                // Units without a bonusType get no badge points, and ReturnBadgeValue is skipped
                // for them.
                if (!Tools.IsNullOrEmpty(unit.bonusType))
                {
                    badgeValue = ReturnBadgeValue(unit);
                }
                CreateResultItem(
                    PrepareResultItemTxt(unit.unitId, unitFinalScore),
                    settings.badgeGivePoints ? PrepareResultItemBadgeTxt(unit.bonusType, badgeValue) : null, 
                    PrepareResultItemBadgeSprite(unit.bonusType)
                    );
                userFinalScore += unitFinalScore + badgeValue;
            }
            // Forces a canvas update so the newly created rows are laid out within this call.
            Canvas.ForceUpdateCanvases();
        }

        public void CreateResultItem(string resultText, string badgeBonusText, Sprite sprite)
        {
            FinalResultItem resultItem = resultItemFactory.Create();
            resultItem.transform.PositionToParent(restultItemParent, 1f);
            resultItem.UpdateContent(resultText, badgeBonusText, sprite);

            resultItems.Add(resultItem);
        }
        /// <summary>
        /// Both thresholds must be met. Reaching a minimum exactly counts as a pass. Example: a
        /// total of 45 against a minimum of 40 still fails if the final task score is 5 against a
        /// minimum of 8.
        /// </summary>
        public GameResult CheckIfPass()
        {
            if (userFinalScore < settings.totalMinPassPoints ||
                userDataManager.ReturnFinalTaskScore() < settings.finalTestMinPassPoints)
                return GameResult.fail;

            return GameResult.pass;
        }

        string PrepareResultItemTxt(int unitId, int unitFinalScore)
        {
            // resultItemVar is a format string that takes the unit name as {0} and the unit's
            // score as {1}.
            return string.Format(settings.resultItemVar, levelManager.ReturnUnitName(unitId), unitFinalScore);
        }

        string PrepareResultItemBadgeTxt(string badge, int badgePoints)
        {
            // For a badge value of 5 this returns "+5"; it returns null when the unit has no
            // badge.
            if (!Tools.IsNullOrEmpty(badge))
                return "+" + badgePoints.ToString();
            else
                return null;
        }

        Sprite PrepareResultItemBadgeSprite(string badge)
        {
            // Rows for units without a badge show the pass or fail sprite based only on the final
            // task score; units with a badge use the level manager's sprite for that badge name.
            if (Tools.IsNullOrEmpty(badge))
                return settings.spriteSetList.ReturnSpriteSet(userDataManager.ReturnFinalTaskScore() >= settings.finalTestMinPassPoints ? "pass" : "fail").sprite;
            else
                return levelManager.settings.ReturnSpriteSet(badge).sprite;
        }

        public void UpdateTitleTxt(int earnedPoints)
        {
            // The localized format receives the earned points as {0} and totalMaxPoints as {1}.
            pointsTxt.UpdateText(string.Format(localization.Txt(settings.pointsEarnedVarLocale), earnedPoints, settings.totalMaxPoints));
        }

        /// <summary>
        /// Raises onClosed before hiding; it behaves the same as CloseButtonClicked.
        /// </summary>
        public void BackButtonClicked()
        {
            if (onClosed != null)
                onClosed.Invoke();

            Show(false);
        }

        public void CloseButtonClicked()
        {
            if (onClosed != null)
                onClosed.Invoke();

            Show(false);
        }

        /// <summary>
        /// Only raises the event and does not hide the panel or clear its rows.
        /// </summary>
        public void ResetButtonClicked()
        {
            if (onReset != null)
                onReset.Invoke();
        }

        public void Show(bool enabled)
        {
            gameObject.SetActive(enabled);
        }

        //////////////////////
        // Utilities
        //////////////////////
        //return bonus points for unit badge at its level
        int ReturnBadgeValue(UnitProgress unit)
        {
            // A reward set must match both the badge name and the unit's current level; if none
            // matches, the unit earns 0 bonus points.
            var set = settings.ReturnBadgeRewardSet(unit.bonusType, unit.Level());
            return set == null ? 0 : set.value;
        }

        [System.Serializable]
        public class Settings
        {
            public bool debugOn;
            public GameObject resultItemPrefab; //define result item prefab
            public string pointsEarnedVarLocale;
            public string resultItemVar;
            public int totalMaxPoints; 
            public int totalMinPassPoints; 
            public int finalTestMinPassPoints; 
            public string baseBossFinalDialogue;
            public List<BadgeRewardSet> badgeRewardSets = new List<BadgeRewardSet>();
            public bool badgeGivePoints;
            public SpriteSetList spriteSetList = new SpriteSetList();

            public BadgeRewardSet ReturnBadgeRewardSet(string name, int level)
            {
                // Returns the first match, so later duplicates with the same name and level are
                // ignored; returns null when nothing matches.
                return badgeRewardSets.FirstOrDefault(item => item.name == name && item.level == level);
            }
        }

        [System.Serializable]
        public class BadgeRewardSet
        {
            public string name;
            public int level;
            public int value;
        }
    }
}
