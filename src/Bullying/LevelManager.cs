/*
 * Gathers the level-map units from the rows' children and, in demo builds, disables those not on
 * the demo list. It then initializes each unit and updates it from saved progress. Clicks on units
 * that are not locked are forwarded to the scene state manager. The settings also pick reward
 * ranges from a score, build locale keys for units and categories, and tell whether a unit status
 * has its own sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Template.Helpers;
using UnityEngine;
using Zenject;

namespace Template.Bullying {
    public class LevelManager : MonoBehaviour {
        [Serializable] public class Settings {
            public bool debugOn;
            public string unitBaseRoomKey;
            public string unitBaseCategoryKey;
            public string localeKeySeparator;
            public string specialCategoryPrefix;
            public int specialCategoryId;
            [Tooltip("Units that have multiple level sprites. \nDo not declare states that have same sprite")]
            public LevelSpriteSettings levelSpriteSettings;
            public float pointsPercentageMultiplier;
            public bool useInactiveTextColor;
            public Color activeUnitTextColor;
            public Color inActiveUnitTextColor;

            [Serializable] public class LevelSpriteSettings {
                public List<UnitStatus> standardLevelStates  = new List<UnitStatus>();
                public List<UnitStatus> finalLevelStates  = new List<UnitStatus>();

                /// <summary>
                /// True only when the chosen list is non-empty, the status string parses to a
                /// UnitStatus value, and that value is in the list; a status that does not parse
                /// gives false.
                /// </summary>
                public bool HasMultipleSprites(string status, bool isFinal = false) {
                    UnitStatus item;
                    return GetStatusList(isFinal).Any() && Enum.TryParse(status, out item) && GetStatusList(isFinal).Contains(item);
                }

                List<UnitStatus> GetStatusList(bool isFinal) {
                    return isFinal ? finalLevelStates : standardLevelStates;
                }
            }
            public List<SpriteSet> spriteSets = new List<SpriteSet>();
            public List<RewardRange> rewardRanges = new List<RewardRange>();

            [Serializable] public class RewardRange {
                public string description;
                public int minValue;
                public int maxValue;
                public string rewardName;
                public int rewardValue;
            }
            public SpriteSet ReturnSpriteSet(string description){
                return spriteSets.FirstOrDefault (item => item.description == description);
            }

            public RewardRange ReturnRewardRange(int value) {
                // The score is scaled and rounded before matching: 45 with a multiplier of 2
                // becomes 90.
                value = Mathf.RoundToInt(value  * pointsPercentageMultiplier);
                if(debugOn)Debug.Log("Unit score percentage: "+value+"%");
                // Both bounds are inclusive and the first matching range wins, so overlapping
                // ranges resolve by list order; no match returns null.
                return rewardRanges.FirstOrDefault(item=> item.minValue <= value && item.maxValue >= value);
            }

            public string ReturnUnitLocaleKey(Unit.Settings unitSettings) {
                // The key is the base key, then the separator, then the unit id, with nothing else
                // added.
                return unitBaseRoomKey + localeKeySeparator + unitSettings.unitId;
            }

            public string ReturnCategoryLocaleKey(Unit.Settings unitSettings) {
                return unitBaseCategoryKey + localeKeySeparator + unitSettings.categoryId;
            }

        }
        public Settings settings = new Settings();
        public List<Transform> rows = new List<Transform>();
        public List<Unit> units = new List<Unit>();
       
        public GameObject interactionBlocker;

        //Injects
        LoginManager loginManager;
        SceneStateManager sceneStateManager;
        Localization localization;
        GameManager gameManager;
        //End of Injects


        [Inject]
        public void Construct(Settings settings, LoginManager loginManager, SceneStateManager sceneStateManager, Localization localization, GameManager gameManager) {
            this.settings = settings;
            this.loginManager = loginManager;
            this.sceneStateManager = sceneStateManager;
            this.localization = localization;
            this.gameManager = gameManager;
        }

        public void Init() {
            // CheckDemo must follow this step, since it indexes the gathered list. InitUnits comes
            // after it, so each unit's enable flag is set before its GUI is built.
            units = Tools.ChildListMonoBehaviours<Unit>(rows);
            CheckDemo();
            InitUnits();
        }
        void CheckDemo(){
            if(gameManager.settings.demo) {
                for(int i=0;i<units.Count;++i) {
                    // Demo units are chosen by their position in the units list, not by unit id.
                    if(!gameManager.settings.demoUnits.Contains(i)) {
                        units[i].enable = false;
                    }
                }
            }
        }

        public void InitUnits() {                       
            for (int i = 0; i < units.Count; i++) {                                              
                 units[i].InitGUI();
            }
        }

        public void UpdateUnits(UserSavedData userSavedData) {                   
              for (int i = 0; i < units.Count; i++) {                                                
                 // Only the first progressData.units.Count units are considered, but each one is
                 // matched to its progress by unit id; a unit with no matching entry gets a
                 // warning and is left unchanged.
                 if(i<userSavedData.progressData.units.Count) {                      
                     UnitProgress unitProgress = userSavedData.progressData.ReturnNodeById(units[i].settings.unitId);
                        if(unitProgress!=null) {                                                        
                            units[i].UpdateUnit(unitProgress, true);
                        }
                        else {
                          Debug.LogWarning("Missing unitSavedData");
                        }
                 }                  
             }
        }

        public void UnitClicked(Unit unit) {
            if (settings.debugOn)Debug.Log("unitId: " + unit.settings.unitId + " clicked, Status: " + unit.settings.status);
            // Locked units are ignored; any other status sends the unit itself as the event value.
            if (unit.settings.status != "locked") {              
                sceneStateManager.PlayerEvent("UnitClicked", unit);   
            }
        }

        public void SetInteraction(bool enable) {
            // The blocker is active when interaction is off.
            interactionBlocker.SetActive(!enable);
        }

        public Unit ReturnLastUnit() {
             // Last throws when the list is empty, so Init must have found at least one unit.
             return units.Last();
        }

        public string ReturnUnitName(int unitId) {
            // The id must belong to a unit in the list, since the match result is dereferenced
            // directly.
            return units.FirstOrDefault(item => item.settings.unitId==unitId).unitTxt.text;
        }

    }
}
