/*
 * Keeps the active player's data in memory and moves it between the save file, a JSON template and
 * the game's progress rules. LoadActiveUserData reads the save through SaveUtility; if none
 * exists, ResetUserData builds one from the template file. The Update methods then change fields
 * on activeUserData and write to disk only when save is true. UpdateUserDataLevels records a
 * lesson result, completes a unit once all its lessons are done, and unlocks the next level once
 * every unit in the current level is complete. The dummy methods answer login and data requests
 * from local settings and files through IReturnCommunication callbacks.
 */
using Template.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Bullying
{
    /// <summary>
    /// The Update, score and mentor members read activeUserData.userSavedData directly, so
    /// LoadActiveUserData or ResetUserData must run before they are used.
    /// </summary>
    public class UserDataManager
    {
        /// <summary>
        /// Each dummy entry maps a description to a file under dummyJsonRootPath; dummyToken and
        /// dummyTokenError are the canned replies for a dummy login.
        /// </summary>
        [Serializable]
        public class Settings : BaseSettings
        {
            public string newUserSaveDataTemplatePath;
            public string newUserTestSaveDataTemplatePath;

            public string dummyJsonRootPath;


            public string dummyUsername;
            public string dummyPassword;

            public List<DummyJson> dummyJsons = new List<DummyJson>();

            [Serializable]
            public class DummyJson
            {
                public string description;
                public string fileName;
            }

            public string ReturnDummyJsonpath(string description)
            {
                // Joins the root and the file name with no separator, so dummyJsonRootPath must
                // end with its own separator. The description must exactly match an entry in
                // dummyJsons, because ReturnDummyjson returns the first exact match or null.
                return dummyJsonRootPath + ReturnDummyjson(description).fileName;
            }

            public DummyJson ReturnDummyjson(string description)
            {
                return dummyJsons.FirstOrDefault(json => json.description == description);
            }

            public TokenInfo dummyToken;
            public ServerResponseError dummyTokenError;
        }

        /// <summary>
        /// LoadUserSaveTemplate fills this field, and ResetUserData builds fresh save data from its
        /// userCustomData and progressData.
        /// </summary>
        UserSavedData userSaveTemplate;


        SaveUtility saveUtility;
        LoginManager loginManager;
        ContentManager contentManager;
        DataManager dataManager;
        LevelManager levelManager;
        Localization localization;

        Settings settings;

        /// <summary>
        /// Holds the signed-in player's state; ResetData replaces the whole object with a new
        /// PlayerData instead of clearing its fields.
        /// </summary>
        public PlayerData activeUserData = new PlayerData();

        [Inject]
        public void Construct(SaveUtility saveUtility, LoginManager loginManager, ContentManager contentManager, DataManager dataManager, LevelManager levelManager, Localization localization, Settings settings)
        {
            this.saveUtility = saveUtility;
            this.loginManager = loginManager;
            this.contentManager = contentManager;
            this.dataManager = dataManager;
            this.levelManager = levelManager;
            this.localization = localization;
            this.settings = settings;
        }

        #region Login

        //----------------------------------------------------
        // User data manager
        //----------------------------------------------------

        public void LoadUserSaveTemplate(bool useNewUserTestData = false)
        {
            // The path is the texts folder plus one of two template paths, chosen by
            // useNewUserTestData; the loaded model replaces userSaveTemplate.
            userSaveTemplate = Tools.LoadDataModelFromJsonFile(userSaveTemplate, contentManager.dataManager.ReturnFolderPath(PathFolderType.texts) + (useNewUserTestData ? settings.newUserTestSaveDataTemplatePath : settings.newUserSaveDataTemplatePath), settings.debugOn, true);
        }

        public void ResetData()
        {
            activeUserData = new PlayerData();
        }

        public void GetDummyAccessToken(Identification identification, IReturnCommunication returnCommObj)
        {
            // string.Equals compares ordinally and is case-sensitive, so both values must match
            // the configured dummy credentials exactly.
            bool success = settings.dummyUsername.Equals(identification.username) && settings.dummyPassword.Equals(identification.password);

            // The callback runs before this method returns. On success it gets Success and the
            // serialized dummyToken; otherwise it gets ProtocolError and the serialized
            // dummyTokenError.
            returnCommObj.WebCallResult(new WebCallResult(success ? UnityEngine.Networking.UnityWebRequest.Result.Success : UnityEngine.Networking.UnityWebRequest.Result.ProtocolError, success ? JsonConvert.SerializeObject(settings.dummyToken) : JsonConvert.SerializeObject(settings.dummyTokenError), null));
        }

        public void GetDummyJsonCall(string description, IReturnCommunication returnCommObj)
        {
            // Goes through the manager's ReturnDummyJsonpath, which puts the texts folder in front
            // of the settings path.
            string jsonData = Tools.LoadResourceTextAsset(ReturnDummyJsonpath(description), settings.debugOn, false);

            // Reports Success whatever text was loaded, so the callback has to deal with empty or
            // missing content itself.
            returnCommObj.WebCallResult(new WebCallResult(UnityEngine.Networking.UnityWebRequest.Result.Success, jsonData, null));
        }

        public void SaveDummyUserCustomData()
        {
            // Writes only the custom data, wrapped as RootUserCustomData, to the userCustomData
            // dummy entry. The path comes from settings.ReturnDummyJsonpath without the texts
            // folder prefix.
            Tools.SaveDataModelToJsonFile<RootUserCustomData>(new RootUserCustomData() { userCustomData = activeUserData.userSavedData.userCustomData }, settings.ReturnDummyJsonpath("userCustomData"), true, settings.debugOn);
        }

        public void SaveProgressDataLocally(RootProgressData rootProgressData)
        {
        }
        #endregion

        #region Player Data

        public void LoadActiveUserData(bool useNewUserTestData = false)
        {
            // Loads the userData save file; a null result means there is no save for this user
            // yet.
            activeUserData.userSavedData = saveUtility.Load<UserSavedData>(SaveFileType.userData, settings.debugOn, null);

            if (activeUserData.userSavedData == null)
            {
                // Create new userdata
                if (settings.debugOn)
                    Debug.Log("No UserData file found for user: " + loginManager.ReturnActiveUserName() + ". Creating new save file");

                // Builds fresh data from the template but does not write it to disk, because the
                // save parameter of ResetUserData defaults to false.
                ResetUserData(useNewUserTestData);
            }
        }

        public void ResetUserData(bool useNewUserTestData = false, bool save = false)
        {
            // The template is reloaded on every reset, so the choice between the normal and the
            // test template takes effect each time.
            LoadUserSaveTemplate(useNewUserTestData);
            // Builds new save data from the template's two parts; the UserSavedData constructor
            // passes each part through Tools.CloneJson.
            activeUserData.userSavedData = new UserSavedData(userSaveTemplate.userCustomData, userSaveTemplate.progressData);

            if (save)
                SaveUserSavedDataLocally(activeUserData.userSavedData);
        }


        public void SaveActiveUserDataLocally()
        {
            // With nothing loaded there is nothing to write, so it logs a warning and returns.
            if (activeUserData.userSavedData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }
            SaveUserSavedDataLocally(activeUserData.userSavedData);
        }

        public void SaveUserSavedDataLocally(UserSavedData userSavedData)
        {
            // Sets the file name to the active username on every save, so each save goes to the
            // file of whoever is signed in at that moment. It must run before Save.
            saveUtility.settings.userDataFileName = loginManager.ReturnActiveUserName();
            saveUtility.Save(userSavedData, SaveFileType.userData, settings.debugOn, null);
        }

        public void SetAccessToken(string accessToken)
        {
            // Without identification data the token is dropped without any message.
            if (HasPlayerIdentificationData())
                activeUserData.SetAccessToken(accessToken);
        }

        #endregion

        #region Update variables

        public void UpdateUserAvatar(int avatarId, bool save = false)
        {
            // Only a null activeUserData is guarded here; userSavedData and its userCustomData
            // must already exist.
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSavedData.userCustomData.avatarId = avatarId;

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateShowIntroStatus(bool status, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSavedData.userCustomData.showIntro = status;

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateMentorName(string name, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSavedData.userCustomData.mentor = name;

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateScore(bool save = false)
        {
            // Also returns when progressData.units is null, since the score is summed over the
            // units.
            if (activeUserData == null || activeUserData != null && activeUserData.userSavedData.progressData.units == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            // Recomputes the score from every lesson's stars instead of adding to the old value.
            activeUserData.userSavedData.userCustomData.score = ReturnAllUnitsTasksScoreSum();

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateFinalScore(int finalScore, bool save = false)
        {
            // Uses the same units guard as UpdateScore, even though finalScore is taken as given.
            if (activeUserData == null || activeUserData != null && activeUserData.userSavedData.progressData.units == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            activeUserData.userSavedData.userCustomData.finalScore = finalScore;

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateGameStatus(string gameStatus, bool save = false)
        {
            if (activeUserData == null || activeUserData != null && activeUserData.userSavedData.progressData.units == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            if (settings.debugOn)
                Debug.Log("GameStatus = " + gameStatus);

            activeUserData.userSavedData.userCustomData.gameStatus = gameStatus;

            if (save)
                SaveActiveUserDataLocally();
        }

        public void UpdateGameResult(string result, bool save = false)
        {
            if (activeUserData == null || activeUserData != null && activeUserData.userSavedData.progressData.units == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            if (settings.debugOn)
                Debug.Log("GameResult = " + result);

            activeUserData.userSavedData.userCustomData.gameResult = result;

            if (save)
                SaveActiveUserDataLocally();
        }


        public void UpdateUserDataLevels(int unitId, int taskId, int taskScore, UnitStatus taskStatus, bool save = false)
        {
            if (activeUserData == null)
            {
                Debug.LogWarning("Missing activeUserData");
                return;
            }

            // A missing unit or lesson only logs a warning, but the unit sort and the optional
            // save below still run.
            UnitProgress unit = activeUserData.userSavedData.progressData.ReturnNodeById(unitId);

            if (unit != null)
            {
                LessonProgress lesson = unit.ReturnLessonById(taskId);

                if (lesson != null)
                {
                    // Stores the enum name as text; the completion checks compare against
                    // UnitStatus.completed.ToString().
                    lesson.gameState = taskStatus.ToString();
                    lesson.stars = taskScore;

                    if (settings.debugOn)
                        Debug.Log(JsonConvert.SerializeObject(lesson, Formatting.Indented));

                    if (AllTasksInUnitCompleted(unit.unitId))
                    {
                        // Example: lessons with 3, 2 and 3 stars give unitStars 8, and
                        // ReturnRewardRange(8) supplies the reward name used as the bonus.
                        int unitStars = (int)unit.lessons.Sum(item => item.stars);

                        int unitCategoryId = unit.CategoryId();

                        if (settings.debugOn)
                            Debug.Log("CategoryId: " + unitCategoryId);

                        // Units in the special category get no bonusType, but they are still
                        // marked completed below.
                        if (unitCategoryId != levelManager.settings.specialCategoryId)
                            unit.bonusType = levelManager.settings.ReturnRewardRange(unitStars).rewardName;

                        if (settings.debugOn)
                            Debug.Log(JsonConvert.SerializeObject(unit, Formatting.Indented));

                        UpdateUnitStatus(unit, UnitStatus.completed);
                    }

                    // Runs after every lesson update, even when this unit is not complete. A level
                    // counts as complete only when every unit with that Level() has unitState
                    // completed.
                    if (AllUnitsInLevelCompleted(activeUserData.userSavedData, unit.Level()))
                    {
                        int nextLevel = unit.Level() + 1;

                        // Sets every unit of the next level to unlock, whatever state each unit
                        // had before. On the last level LevelExists is false and nothing changes.
                        if (LevelExists(activeUserData.userSavedData, nextLevel))
                            UpdateAllUnitsStatusInLevel(activeUserData.userSavedData, nextLevel, UnitStatus.unlock);
                    }
                }
                else
                {
                    Debug.LogWarning("TaskId: " + taskId + " not found in save file");
                }
            }
            else
            {
                Debug.LogWarning("UnitId: " + unitId + " not found in save file");
            }
            // Re-sorts units by Level() on every call and replaces the list with the sorted copy.
            // OrderBy is stable, so units on the same level keep their order.
            activeUserData.userSavedData.progressData.units = activeUserData.userSavedData.progressData.units.OrderBy(item => item.Level()).ToList();

            if (save)
                SaveActiveUserDataLocally();
        }

        public bool AllTasksInUnitCompleted(int unitId)
        {
            UnitProgress unit = activeUserData.userSavedData.progressData.ReturnNodeById(unitId);

            // Counts the lessons whose gameState is completed; a unit with no lessons counts as
            // complete, since 0 equals 0.
            return unit.lessons.Where(item => item.gameState == UnitStatus.completed.ToString()).ToList().Count == unit.lessons.Count;
        }


        public bool AllUnitsInLevelCompleted(UserSavedData userSavedData, int level)
        {
            // Example: level 2 with three units, all completed, compares 3 with 3 and returns
            // true. A level with no units also returns true.
            List<UnitProgress> units = userSavedData.progressData.units.Where(item => item.Level() == level).ToList();

            return units.Where(item => item.unitState == UnitStatus.completed.ToString()).ToList().Count == units.Count;
        }

        public bool AllUnitsCompleted(UserSavedData userSavedData)
        {
            // An empty unit list also gives true.
            return userSavedData.progressData.units.Where(item => item.unitState == UnitStatus.completed.ToString()).ToList().Count == userSavedData.progressData.units.Count;
        }


        public void UpdateUnitStatus(UnitProgress unitSavedData, UnitStatus unitStatus)
        {
            if (settings.debugOn)
                Debug.Log("UnitId: " + unitSavedData.unitId + ", status = " + unitStatus);
            unitSavedData.unitState = unitStatus.ToString();
        }

        public void UpdateAllUnitsStatusInLevel(UserSavedData userSavedData, int level, UnitStatus unitStatus)
        {
            foreach (UnitProgress unit in userSavedData.progressData.units.Where(item => item.Level() == level).ToList())
            {
                if (unit != null)
                    UpdateUnitStatus(unit, unitStatus);
            }
        }

        public bool LevelExists(UserSavedData userSavedData, int level)
        {
            // A level exists when at least one unit reports it through Level().
            return userSavedData.progressData.units.FirstOrDefault(item => item.Level() == level) != null;
        }

        #endregion

        #region Player details

        public void SetUserDetails(UserDetails userDetails)
        {
            // The null-conditional call does nothing when activeUserData is null.
            activeUserData?.SetUserDetails(userDetails);
        }

        public void SetUserCustomData(UserCustomData userCustomData)
        {
            activeUserData?.SetUserCustomData(userCustomData);
        }

        #endregion

        #region Getters

        public string ReturnAccessToken()
        {
            return activeUserData.accessToken;
        }

        public int ActiveLevel()
        {
            return 1;
        }

        public bool HasPlayerIdentificationData()
        {
            return activeUserData.identification != null;
        }

        public bool HasUserCustomData()
        {
            return activeUserData.userSavedData.userCustomData != null;
        }

        public bool LastLevelForCompletion()
        {
            // True when exactly one unit is not completed: with 5 units and 4 completed, 4 equals
            // 5 - 1. With no units it compares 0 with -1 and returns false.
            return activeUserData.userSavedData.progressData.units.Where(item => item.unitState == UnitStatus.completed.ToString()).ToList().Count == activeUserData.userSavedData.progressData.units.Count - 1;
        }
        #endregion

        #region Settings
        public string ReturnDummyJsonpath(string description)
        {
            // The texts folder from DataManager, followed by the settings root and the entry's
            // file name.
            return (dataManager.ReturnFolderPath(PathFolderType.texts) + settings.ReturnDummyJsonpath(description));
        }
        #endregion

        #region Score

        public int ReturnAllUnitsTasksScoreSum()
        {
            // Flattens all lessons from all units and sums their stars cast to int; a save with no
            // lessons gives 0.
            return activeUserData.userSavedData.progressData.units.SelectMany(unit => unit.lessons).ToList().Select(task => (int)task.stars).Sum();
        }

        public string ReturnScoreTxt()
        {
            // Shows finalScore only when gameStatus is completed and finalScore is nonzero;
            // otherwise it shows score. Example: completed with finalScore 0 and score 12 shows
            // 12. The number fills the localized score-var format.
            return string.Format(localization.Txt("score-var"), (activeUserData.userSavedData.userCustomData.gameStatus == GameStatus.completed.ToString() && activeUserData.userSavedData.userCustomData.finalScore != 0) ? activeUserData.userSavedData.userCustomData.finalScore.ToString() : activeUserData.userSavedData.userCustomData.score.ToString());
        }

        public int ReturnFinalTaskScore()
        {
            // Takes the first unit in the special category and returns its first lesson's stars,
            // so that unit must exist and have at least one lesson.
            return (int)(activeUserData.userSavedData.progressData.units.FirstOrDefault(item => item.CategoryId() == levelManager.settings.specialCategoryId).lessons[0].stars);
        }

        #endregion

        #region Mentor

        public bool HasMentor()
        {
            return !activeUserData.userSavedData.userCustomData.mentor.IsNullOrEmpty();
        }

        public string ReturnMentorName()
        {
            return activeUserData.userSavedData.userCustomData.mentor;
        }
        #endregion

    }

    #region User details and custom data
    [Serializable]
    public class UserDetails
    {
        public string username;
        public string firstName;
        public string lastName;
        public string tenantId;
        public string id;
        public bool accountNonExpired;
        public bool accountNonLocked;
        public bool credentialsNonExpired;
        public bool enabled;
    }

    [Serializable]
    public class RootUserDetails
    {
        public UserDetails userDetails;

        public RootUserDetails() { }
        public RootUserDetails(UserDetails userDetails)
        {
            this.userDetails = userDetails;
        }
    }

    /// <summary>
    /// Pairs the custom values with level progress; the two-argument constructor stores
    /// Tools.CloneJson results of both arguments.
    /// </summary>
    [Serializable]
    public class UserSavedData
    {
        public UserCustomData userCustomData = new UserCustomData();
        public ProgressData progressData = new ProgressData();

        public UserSavedData() { }

        public UserSavedData(UserCustomData userCustomData, ProgressData progressData)
        {
            this.userCustomData = Tools.CloneJson(userCustomData);
            this.progressData = Tools.CloneJson(progressData);
        }
    }
    #endregion
}
