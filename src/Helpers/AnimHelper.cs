using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Template.Helpers
{
    /// <summary>
    /// Runs small UI animations for objects that should not own the coroutine themselves, and
    /// reports their end to a reporter GameObject via SendMessage.
    /// </summary>
    public class AnimHelper : MonoBehaviour
    {
        public Settings settings = new Settings();

        [System.Serializable]
        public class Settings : BaseSettings
        {
        }

        StateManager stateManager;

        [Inject]
        public void Construct(StateManager stateManager)
        {
            this.stateManager = stateManager;
        }

        /// <summary>
        /// After startDelay, swaps the image between its own sprite and secondSprite flashTimes
        /// times, flashInterval seconds apart, counting only while the game state is one of
        /// activeGameStates (any state when the list is null or empty). The image gets its own
        /// sprite back, then after endDelay reporterFunc is sent to reporter.
        /// </summary>
        public void FlashSecondSprite(Image image, Sprite secondSprite, float startDelay, int flashTimes, float flashInterval, float endDelay,
            List<GameState> activeGameStates, GameObject reporter, string reporterFunc)
        {
            StartCoroutine(FlashSecondSpriteSeq(image, secondSprite, startDelay, flashTimes, flashInterval, endDelay, activeGameStates, reporter, reporterFunc));
        }

        IEnumerator FlashSecondSpriteSeq(Image image, Sprite secondSprite, float startDelay, int flashTimes, float flashInterval, float endDelay,
            List<GameState> activeGameStates, GameObject reporter, string reporterFunc)
        {
            if (settings.debugOn) Debug.Log("FlashSecondSprite: " + (image != null ? image.name : "null") + ", times: " + flashTimes);

            yield return new WaitForSeconds(startDelay);

            Sprite firstSprite = image != null ? image.sprite : null;

            // Each flash swaps the sprite and holds it for one interval, e.g. six flashes 0.2 s
            // apart take 1.2 s.
            for (int flash = 0; flash < flashTimes && image != null; flash++)
            {
                image.sprite = image.sprite == secondSprite ? firstSprite : secondSprite;

                float timeCounter = 0f;
                while (timeCounter < flashInterval && image != null)
                {
                    if (IsActiveState(activeGameStates))
                        timeCounter += Time.deltaTime;

                    yield return null;
                }
            }

            if (image != null)
                image.sprite = firstSprite;

            yield return new WaitForSeconds(endDelay);

            if (reporter != null && !Tools.IsNullOrEmpty(reporterFunc))
                reporter.SendMessage(reporterFunc);
        }

        bool IsActiveState(List<GameState> activeGameStates)
        {
            return activeGameStates == null || activeGameStates.Count == 0 || stateManager == null || activeGameStates.Contains(stateManager.gameState);
        }
    }
}
