/*
 * Pops up a status icon: Show picks a sprite by index from the settings list, grows the object
 * from zero scale with a tween, then hides it once the tween completes.
 */
using System.Collections.Generic;
using DG.Tweening;
using Template.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class VideoStatusIcon : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Settings settings;

        public void Show(bool enable, int type)
        {
            // Stopping the earlier tween keeps its OnComplete from hiding the icon partway through
            // this new animation.
            transform.DOKill();

            transform.localScale = Vector3.zero;
            SetControlIcon(type);
            gameObject.SetActive(enable);

            transform.DOScale(settings.maxScaleValue, settings.tweenTime).SetEase(settings.ease).OnComplete(Deactivate);
        }

        private void Deactivate()
        {
            gameObject.SetActive(false);
        }

        private void SetControlIcon(int type)
        {
            // type must be a valid index into statusIcons, or the lookup throws.
            icon.sprite = settings.statusIcons[type];
        }

        [System.Serializable]
        public class Settings : BaseSettings
        {
            public float maxScaleValue;
            public float tweenTime;
            public Ease ease;
            public List<Sprite> statusIcons;
        }
    }
}
