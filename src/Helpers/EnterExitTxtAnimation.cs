/*
 * Moves a text object between two scene points with DOTween, taking the duration and easing for
 * each direction from a serializable settings block. It also toggles the object's visibility, sets
 * its text and can jump straight to either point without tweening.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;

namespace Template.Helpers
{
    public class EnterExitTxtAnimation : MonoBehaviour
    {
        [Header("Setup")]
        public Transform enterPoint;

        public Transform exitPoint;

        public TextMeshProUGUI infoTxt;

        public Settings settings;

        public void Show(bool enable)
        {
            gameObject.SetActive(enable);
        }

        public void UpdateTxt(string txt)
        {
            infoTxt.UpdateText(txt);
        }

        public void SetPosition(bool enter)
        {
            // Jumps with no tween. A move started by PlayAnimation is not killed here, so it keeps
            // moving the object afterwards.
            transform.position = enter ? enterPoint.position : exitPoint.position;
        }

        public void PlayAnimation(bool enter)
        {
            // Kills a running move and snaps to the opposite point first, so every call plays the
            // full path over the full duration, even when called mid-tween.
            transform.DOKill();
            transform.position = enter ? exitPoint.position : enterPoint.position;
            // Entering ends at enterPoint with the enter settings, and exiting ends at exitPoint
            // with the exit settings.
            transform.DOMove((enter ? enterPoint.position : exitPoint.position), enter ? settings.enterDuration : settings.exitDuration)
                .SetEase(enter ? settings.enterEase : settings.exitEase);
        }

        [Serializable]
        public class Settings
        {
            public float enterDuration;
            public Ease enterEase;
            public float exitDuration;
            public Ease exitEase;
        }
    }
}
