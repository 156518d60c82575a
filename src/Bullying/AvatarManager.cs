/*
 * Holds the avatar catalogue and tracks the chosen avatar. LoadAvatarOptions installs the options,
 * LoadAvatarImagesLocally attaches a sprite to each avatar, and ReturnAvatarItems and the sprite
 * lookups read from that catalogue. Init records the avatar in use at the start, so AvatarChanged
 * can compare it with the one later passed to UpdateCurrentAvatar. The current user's sprite is
 * found from the avatar id saved in the active user data.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using Template.Helpers;

namespace Template.Bullying
{
	public class AvatarManager
    {
        public AvatarManager.Settings settings = new AvatarManager.Settings();
        public AvatarOptions.Avatar currentAvatar;

        private int startingAvatarId;
        private UserDataManager userDataManager;

        [Inject]
        public void Construct(Settings settings, UserDataManager userDataManager)
        {
            this.settings = settings;
            this.userDataManager = userDataManager;
        }

        public void LoadAvatarOptions(AvatarOptions avatarOptions)
        {
            settings.avatarOptions = avatarOptions;
        }

        public void LoadAvatarImagesLocally(string imagePath)
        {
            if (settings.avatarOptions != null)
            {
                // Nothing is loaded when no options are set; sprites are written onto the avatar
                // objects themselves, so later lookups see them.
                LoadAvatarListLocally(settings.avatarOptions.avatars, imagePath);
            }
        }

        private void LoadAvatarListLocally(List<AvatarOptions.Avatar> avatarList, string imagePath)
        {
            foreach (var avatar in avatarList)
            {
                avatar.sprite = LoadAvatarFileLocally(imagePath, avatar);
            }
        }

        private Sprite LoadAvatarFileLocally(string imagePath, AvatarOptions.Avatar avatar)
        {
            // The ".png" extension is stripped before the name is appended: imagePath "Avatars/"
            // and file name "a1.png" give "Avatars/a1".
            return Tools.LoadResourceSprite(imagePath + avatar.ReturnSpriteFileName().Replace(".png", ""));
        }

        public void Init(AvatarOptions.Avatar avatar)
        {
            startingAvatarId = avatar.id;
        }

        public List<AvatarItem.Settings> ReturnAvatarItems()
        {
            List<AvatarItem.Settings> dataToReturn = new List<AvatarItem.Settings>();
            // Items follow the order of the avatar list, one per avatar.
            foreach (AvatarOptions.Avatar avatar in settings.avatarOptions.avatars)
            {
                dataToReturn.Add(new AvatarItem.Settings(avatar.id, avatar.sprite));
            }
            return dataToReturn;
        }

        public void UpdateCurrentAvatar(AvatarOptions.Avatar avatar)
        {
            if (avatar != null)
            {
                currentAvatar = avatar;
            }
        }

        public Sprite ReturnCurrentAvatarSprite()
        {
            return ReturnAvatarSprite(userDataManager.activeUserData.userSavedData.userCustomData.avatarId);
        }

        public Sprite ReturnAvatarSprite(int avatarId)
        {
            // Returns null when no avatar has the id; otherwise the lookup runs a second time to
            // read the sprite.
            if (settings.avatarOptions.ReturnAvatarById(avatarId) == null)
            {
                return null;
            }
            return settings.avatarOptions.ReturnAvatarById(avatarId).sprite;
        }

        public bool AvatarOptionsEqual(AvatarOptions avatarOptions)
        {
            return Tools.IsEqualWith(settings.avatarOptions, avatarOptions);
        }

        public bool AvatarChanged()
        {
            // Needs UpdateCurrentAvatar to have set an avatar first; passing null to that method
            // keeps the previous one.
            return (currentAvatar.id != startingAvatarId);
        }



        [System.Serializable]
        public class Settings : BaseSettings
		{
            public AvatarOptions avatarOptions = new AvatarOptions();
        }
    }
}
