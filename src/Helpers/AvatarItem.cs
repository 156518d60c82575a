using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// One avatar choice of the AvatarPanel: a toggle in the panel's group showing the avatar's
    /// sprite.
    /// </summary>
    public class AvatarItem : MonoBehaviour
    {
        public Image avatarImage;
        public Toggle toggle;

        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings
        {
            public int id;
            public Sprite sprite;

            public Settings()
            {

            }

            public Settings(int id, Sprite sprite)
            {
                this.id = id;
                this.sprite = sprite;
            }
        }

        AvatarPanel avatarPanel;

        [Inject]
        public void Construct(AvatarPanel avatarPanel)
        {
            this.avatarPanel = avatarPanel;
        }

        public void UpdateAvatarItem(int id, Sprite sprite)
        {
            settings = new Settings(id, sprite);
            Tools.UpdateSprite(avatarImage, sprite);
        }

        /// <summary>
        /// Joins the group with the toggle off, without notifying.
        /// </summary>
        public void UpdateToggleGroup(ToggleGroup group)
        {
            if (toggle == null)
                return;

            if (group != null)
                toggle.group = group;

            toggle.SetIsOnWithoutNotify(false);
        }

        /// <summary>
        /// Hooked to the toggle's change event; only switching on counts as a pick, since the
        /// group also switches the previous pick off.
        /// </summary>
        public void OnValueChanged(bool isOn)
        {
            if (isOn)
                avatarPanel?.AvatarClicked(this);
        }

        /// <summary>
        /// Zenject factory that creates avatar items from the panel's item prefab.
        /// </summary>
        public class Factory : PlaceholderFactory<AvatarItem> { }
    }
}
