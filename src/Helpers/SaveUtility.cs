/*
 * Saves, loads and deletes JSON files under Application.persistentDataPath, one file per
 * SaveFileType, with optional AES encryption of the whole JSON text. The injected Settings are
 * copied into the instance, and the copy maps each file type to a file name. Save, Load and Delete
 * each build the path as the persistent path plus folderSeparator plus that name plus an optional
 * fileSubType suffix. SetActiveUserFile swaps the user data file name, so later user data calls go
 * to that user's file. File IO failures are logged and returned as false or default(T).
 */
using System.IO;
using System;
using UnityEngine;
using Newtonsoft.Json;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Data save utility with de/encrypt option
    /// </summary>
    public class SaveUtility
    {
        [Serializable]
        public class Settings
        {
            public string userDataFileName;
            public string settingsFileName;
            public string userListFileName;
            public string activationFileName;

            /// <summary>
            /// Checked separately on Save and on Load, so a file written with this off is still
            /// passed to AES.Decrypt if it is switched on later.
            /// </summary>
            public bool useEncryption;
            public string encryptionPassword;
            public string encryptionSalt;
            [Tooltip("Needs to be 16 ASCII characters long")]
            public string encryptionInitialVector;    //16

            /// <summary>
            /// Copy constructor, so that SetActiveUserFile edits SaveUtility's own copy and leaves
            /// the injected Settings object unchanged.
            /// </summary>
            public Settings(Settings settings)
            {
                userDataFileName = settings.userDataFileName;
                settingsFileName = settings.settingsFileName;
                userListFileName = settings.userListFileName;
                activationFileName = settings.activationFileName;
                useEncryption = settings.useEncryption;
                encryptionPassword = settings.encryptionPassword;
                encryptionSalt = settings.encryptionSalt;
                encryptionInitialVector = settings.encryptionInitialVector;
            }

            /// <summary>
            /// Any value other than userData, userList or activation resolves to settingsFileName.
            /// </summary>
            public string ReturnFileNameFromType(SaveFileType saveFileType)
            {
                switch (saveFileType)
                {
                    case SaveFileType.userData: return userDataFileName;
                    case SaveFileType.userList: return userListFileName;
                    case SaveFileType.activation: return activationFileName;
                    default: return settingsFileName;
                }
            }
        }


        public Settings settings;

        // folder separator
        public string folderSeparator = "/";

        /// <summary>
        /// Zenject constructor injection; the passed settings are copied, not kept.
        /// </summary>
        [Inject]
        public SaveUtility(Settings settings)
        {
            this.settings = new Settings(settings);
        }

        public void SetActiveUserFile(string userName)
        {
            // Only the user data name changes; later userData Save, Load and Delete calls target a
            // file named after the user, plus any subtype suffix.
            settings.userDataFileName = userName;
        }

        /// <summary>
        /// save object data
        /// </summary>
        public bool Save<T>(T saveData, SaveFileType fileType, bool debugOn = true, string fileSubType = null)
        {
            //path to storage
            string path = Application.persistentDataPath + folderSeparator + settings.ReturnFileNameFromType(fileType) + (!Tools.IsNullOrEmpty(fileSubType) ? fileSubType : "");

            //serialize data
            string json = JsonConvert.SerializeObject(saveData, Formatting.Indented);

            // The log shows the plain JSON before encryption. The subtype is appended with no
            // separator: file name "user" and subtype "_2" give persistentDataPath/user_2.
            if (debugOn)
                Debug.Log("Saving " + path + "\n" + json);

            //encrypt data string
            if (settings.useEncryption)
                json = AES.Encrypt(json, settings.encryptionPassword, settings.encryptionSalt, settings.encryptionInitialVector);

            //save data
            try
            {
                //create save file
                File.CreateText(path).Close();

                //write saved data to file
                File.WriteAllText(path, json);
            }
            catch (Exception e)
            {
                // Any exception from creating or writing the file is logged and returned as false;
                // serialization or encryption errors happen outside the try and reach the caller.
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// load object data
        /// </summary>
        public T Load<T>(SaveFileType fileType, bool debugOn = true, string fileSubType = null)
        {
            string json = "";

            //path to storage
            string path = Application.persistentDataPath + folderSeparator + settings.ReturnFileNameFromType(fileType) + (!Tools.IsNullOrEmpty(fileSubType) ? fileSubType : "");

            if (debugOn)
                Debug.Log("Loading " + path);

            //load data
            if (File.Exists(path))
            {
                // Only IOException is caught here; other read errors, and any error in decryption
                // or deserialization below, reach the caller.
                try
                {
                    json = File.ReadAllText(path);
                }
                catch (IOException e)
                {
                    Debug.LogError(e.Message);
                    return default(T);
                }

                //decrypt loaded data
                if (settings.useEncryption)
                    json = AES.Decrypt(json, settings.encryptionPassword, settings.encryptionSalt, settings.encryptionInitialVector);

                if (debugOn)
                    Debug.Log("Loaded file: \n" + json);

                //setup loaded data
                T loadedData = JsonConvert.DeserializeObject<T>(json);

                // Re-serializes the result so the log shows what the JSON mapped onto T.
                if (debugOn)
                    Debug.Log("Serialized data: \n" + JsonConvert.SerializeObject(loadedData, Formatting.Indented));

                //return loaded data
                return loadedData != null ? loadedData : default(T);
            }
            else
            {
                // Logged whether or not debugOn is set; the caller gets default(T), which is null
                // for reference types.
                Debug.LogWarning(path + " not exists");
                return default(T);
            }
        }

        /// <summary>
        /// delete data file
        /// </summary>
        public bool Delete(SaveFileType fileType, string fileSubType = null, bool debugOn = false)
        {
            //path to storage
            string path = Application.persistentDataPath + folderSeparator + settings.ReturnFileNameFromType(fileType) + (!Tools.IsNullOrEmpty(fileSubType) ? fileSubType : "");

            // A missing file logs a warning and returns false without attempting a delete.
            if (!File.Exists(path))
            {
                Debug.LogWarning("Delete path: " + path + " not exists");
                return false;
            }

            try
            {
                if (debugOn)
                    Debug.Log("Delete file: " + path);

                //delete the file
                File.Delete(path);
            }
            catch (IOException e)
            {
                // Only IOException is caught; other exceptions from File.Delete reach the caller.
                Debug.LogError(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// check if file exists
        /// </summary>
        public bool UserFileExist(string fileName, string fileSubType = null, bool debugOn = false)
        {
            // Takes a raw file name instead of a SaveFileType, so it can check any user's file;
            // the subtype is appended the same way as in Save and Load.
            return File.Exists(Application.persistentDataPath + folderSeparator + fileName + (!Tools.IsNullOrEmpty(fileSubType) ? fileSubType : ""));
        }
    }
}
