/*
 * Drives one dialogue entry in a Unity UI: Init fills in the text, the avatar sprite, the facing
 * direction and the speech-bubble sprite. SetDirection mirrors the item horizontally when it
 * switches sides. Zenject creates items through the nested Factory and supplies DialogueUI through
 * Construct.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Template.Helpers;

namespace Template.Bullying
{
    public class DialogueItem : MonoBehaviour
    {
        #region public
        public Transform mainTransform;
        public TextMeshProUGUI dialogueTxt;
        public Image avatarImage;
        public Image speechBubbleImage;
        public Direction direction
        {
            get
            {
                return currentDirection;
            }
            set
            {
                SetDirection(value);
            }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Starts as left, so an item set to left stays as laid out, while the first switch to
        /// right causes one flip.
        /// </summary>
        Direction currentDirection = Direction.left;

        public Settings settings = new Settings();
        #endregion

        #region  injections
        DialogueUI dialogueUI;

        #region inject
        [Inject]
        public void Construct(DialogueUI dialogueUI) 
        {
            this.dialogueUI = dialogueUI;
        }
        #endregion
        #endregion

        #region methods

        #region public
        #region init
        /// <summary>
        /// Each update step skips its work if the matching UI reference is unassigned.
        /// </summary>
        public void Init(string dialogueText, Sprite avatarSprite, Direction direction, Sprite speechBubbleSprite)
        {
            UpdateDialogueTxt(dialogueText);
            UpdateAvatarImage(avatarSprite);
            SetDirection(direction);
            UpdateSpeechBubbleImage(speechBubbleSprite);
        }
        #endregion

        /// <summary>
        /// Flips only on a left/right change, so setting right twice flips once, and any other
        /// Direction value is ignored without updating currentDirection. The text transform is
        /// flipped along with the main transform.
        /// </summary>
        public void SetDirection(Direction newDirection)
        {
            if(newDirection == Direction.left && currentDirection == Direction.right || 
            newDirection == Direction.right && currentDirection == Direction.left)
            {
                Tools.FlipTransform(mainTransform, Orientation.horizontal);
                Tools.FlipTransform(dialogueTxt.transform, Orientation.horizontal);
                currentDirection = newDirection;
            }
        }

        public void UpdateDialogueTxt(string dialogueText)
        {
            if(dialogueTxt != null)
            {
                dialogueTxt.text = dialogueText;
            }
        }

        public void UpdateAvatarImage(Sprite sprite)
        {
            if(avatarImage != null)
            {
                // A null sprite hides the image object instead of leaving an empty image visible,
                // but it is still passed on to Tools.UpdateSprite.
                avatarImage.gameObject.SetActive(sprite != null);
                Tools.UpdateSprite(avatarImage, sprite);
            }
        }

        public void UpdateSpeechBubbleImage(Sprite sprite)
        {
            if(speechBubbleImage != null)
            {
                speechBubbleImage.gameObject.SetActive(sprite != null);
                Tools.UpdateSprite(speechBubbleImage, sprite);
            }
        }

        public void Show(bool enable)
        {
            this.gameObject.SetActive(enable);
        }

        public void Remove()
        {
            // Destroys the whole GameObject, whereas Show(false) only deactivates it so it can be
            // shown again.
            Destroy(this.gameObject);
        }
        #endregion
        #endregion

        #region factory
        /// <summary>
        /// Zenject binding for creating DialogueItem instances with their dependencies injected.
        /// </summary>
        public class Factory : PlaceholderFactory<DialogueItem>
        {

        }
        #endregion

        [System.Serializable]
        public class Settings
        {

        }
    }

}
