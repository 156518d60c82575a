/*
 * Each frame while active is set, copies one Image's fillAmount to another, which makes the target
 * follow the origin's fill. If either image is missing, nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Template.Helpers
{
    public class FollowImageFill : MonoBehaviour
    {
        public Image originImage;
        public Image targetImage;
        public bool active;

        void Update()
        {
            if (active)
            {
                if (originImage != null && targetImage != null)
                {
                    targetImage.fillAmount = originImage.fillAmount;
                }
            }
        }
    }
}
