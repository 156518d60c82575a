/*
 * Runs a timed logo splash. Activating the object, directly or through Show(true), makes OnEnable
 * hide the logo and start the LogoSeq coroutine. LogoSeq waits startDelay, then shows the logo
 * with an optional fade-in and zoom, and then runs an optional fade-out and zoom. It then fires
 * the completion events, waits endDelay, loads the next scene if one is named, and deactivates
 * itself through Show(false). The two fade phases share timeCounter and targetZoomScale, and each
 * phase resets them at its own start. Debug logging at each step is gated by mainSettings.debugOn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Template.Helpers
{
    /// <summary>
    /// Logo Scene Sequence Transition
    /// here can be called events on : FadInComplete, FadeOutComplete
    /// </summary>
    public class LogoScene : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned: OnEnable and LogoSeq use it without a null check and toggle its
        /// GameObject, alpha, raycast blocking and scale.
        /// </summary>
        public Image logo;
        /// <summary>
        /// Holds the start and end delays, the target scene and the debugOn flag read throughout
        /// the sequence.
        /// </summary>
        public MainSettings mainSettings = new MainSettings();
        /// <summary>
        /// When useFade is false the logo is asked for full alpha over zero seconds, and the zoom,
        /// the fadeDelay wait and OnFadeInComplete are all skipped.
        /// </summary>
        public FadeSettings fadeInSettings = new FadeSettings();
        /// <summary>
        /// When useFade is false the logo stays visible, but OnFadeOutComplete still fires.
        /// </summary>
        public FadeSettings fadeOutSettings = new FadeSettings();
        /// <summary>
        /// Invoked only after a fade-in phase that has useFade set.
        /// </summary>
        public UnityEvent OnFadeInComplete;
        /// <summary>
        /// Invoked on every run, before endDelay and the scene load.
        /// </summary>
        public UnityEvent OnFadeOutComplete;
        
        /// <summary>
        /// Seconds elapsed in the current fade phase; reset to zero at the start of each phase.
        /// </summary>
        private float timeCounter;
        /// <summary>
        /// Computed once per phase as the logo's scale at that moment times zoomMagnitude.
        /// </summary>
        private Vector2 targetZoomScale;

        [Serializable]
        public class MainSettings : BaseSettings
        {
            public float startDelay;
            public float endDelay;
            /// <summary>
            /// When empty, no scene loads and the object only deactivates.
            /// </summary>
            public string loadScene;
        }

        [Serializable]
        public class FadeSettings
        {
            public bool useFade;
            /// <summary>
            /// Length of both the alpha cross-fade and the frame loop that drives the zoom; the
            /// zoom is cut off when this time runs out, even if the target has not been reached.
            /// </summary>
            public float fadeDuration;
            public float fadeDelay;
            public bool useZoom;
            /// <summary>
            /// Scale units per second passed to MoveTowards; at 0.6 and 60 frames per second each
            /// frame moves the scale 0.01 closer to the target.
            /// </summary>
            public float zoomSpeed;
            /// <summary>
            /// Multiplies the scale at phase start; values above 1 grow the logo and values below 1
            /// shrink it.
            /// </summary>
            public float zoomMagnitude;
            /// <summary>
            /// The zoom stops stepping once the scale is within this distance of the target.
            /// </summary>
            public float zoomScaleThreshold;
        }


        /// <summary>
        /// Show Logo Scene
        /// </summary>
        /// <param name="enable">enable->true/disable->false</param>
        public void Show(bool enable)
        {
            if (mainSettings.debugOn)
                Debug.Log($"LogoScene Show: {enable}, at: {Time.time}");

            // Activating re-runs OnEnable and so the whole sequence; deactivating also stops a
            // running LogoSeq, since Unity halts coroutines on an inactive GameObject.
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// OnEnable when activeted start Logo Sequence
        /// </summary>
        void OnEnable()
        {
            // Hidden first so the logo is not seen during startDelay.
            logo.gameObject.SetActive(false);
            // Started by method name, so renaming LogoSeq would stop the sequence from starting.
            StartCoroutine("LogoSeq");
        }

        /// <summary>
        /// Logo Sequence
        /// - fade in, fade out, call events OnFadeIn/OutComplete, disable scene, call new Scene
        /// </summary>
        private IEnumerator LogoSeq()
        {
            if (mainSettings.debugOn)
                Debug.Log($"LogoScene Sequence started at: {Time.time}");

            yield return new WaitForSeconds(mainSettings.startDelay);

            if (mainSettings.debugOn)
                Debug.Log($"LogoScene Fade In started at: {Time.time}");

            logo.gameObject.SetActive(true);
            // The logo blocks UI raycasts while the sequence runs and stops blocking just before
            // the scene load.
            logo.raycastTarget = true;

            if (!fadeInSettings.useFade)
                logo.CrossFadeAlphaFixed(1f, 0f, true);

            if (fadeInSettings.useFade)
            {
                //** FADE IN **
                timeCounter = 0f;
                logo.CrossFadeAlphaFixed(1f, fadeInSettings.fadeDuration, true);
                
                // Example: scale 1 and zoomMagnitude 1.2 give a target of 1.2.
                if (fadeInSettings.useZoom)
                    targetZoomScale = logo.transform.localScale * fadeInSettings.zoomMagnitude;

                // The activeInHierarchy check ends the loop early if the object or a parent is
                // switched off mid-fade.
                while (gameObject.activeInHierarchy && timeCounter < fadeInSettings.fadeDuration)
                {
                    timeCounter += Time.deltaTime;
                    
                    if (fadeInSettings.useZoom && Vector2.Distance(logo.transform.localScale, targetZoomScale) > fadeInSettings.zoomScaleThreshold)
                        logo.transform.localScale = Vector2.MoveTowards(logo.transform.localScale, targetZoomScale, fadeInSettings.zoomSpeed * Time.deltaTime);

                    yield return null;
                }


                if (mainSettings.debugOn)
                    Debug.Log($"LogoScene Fade In completed at: {Time.time}");

                //sent out event OnFadeInComplete if there is any subscription
                if (OnFadeInComplete != null)
                {
                    if (mainSettings.debugOn)
                        Debug.Log($"LogoScene OnFadeInComplete Event at: {Time.time}");

                    OnFadeInComplete.Invoke();
                }

                // Sits inside the fade-in branch, so fadeDelay is ignored when fade-in is off.
                yield return new WaitForSeconds(fadeInSettings.fadeDelay);
            }


            if (fadeOutSettings.useFade)
            {
                //** FADE OUT **
                if (mainSettings.debugOn)
                    Debug.Log($"LogoScene Fade OUT started at: {Time.time}");

                timeCounter = 0f;
                logo.CrossFadeAlphaFixed(0f, fadeOutSettings.fadeDuration, true);
                
                // The target starts from the scale that the fade-in zoom reached, so the
                // magnitudes multiply: 1.2 followed by 0.5 gives a final target of 0.6 of the
                // original scale.
                if (fadeOutSettings.useZoom)
                    targetZoomScale = logo.transform.localScale * fadeOutSettings.zoomMagnitude;

                while (gameObject.activeInHierarchy && timeCounter < fadeOutSettings.fadeDuration)
                {
                    timeCounter += Time.deltaTime;
                    
                    if (fadeOutSettings.useZoom && Vector2.Distance(logo.transform.localScale, targetZoomScale) > fadeOutSettings.zoomScaleThreshold)
                        logo.transform.localScale = Vector2.MoveTowards(logo.transform.localScale, targetZoomScale, fadeOutSettings.zoomSpeed * Time.deltaTime);

                    yield return null;
                }

                if (mainSettings.debugOn)
                    Debug.Log($"LogoScene Fade OUT completed at: {Time.time}");

                yield return new WaitForSeconds(fadeOutSettings.fadeDelay);
            }

            if (mainSettings.debugOn)
                Debug.Log($"LogoScene Fade OUT Event called at: {Time.time}");

            //sent out event OnFadeOutComplete is there is any subscription
            if (OnFadeOutComplete != null)
            {
                if (mainSettings.debugOn)
                    Debug.Log($"LogoScene OnFadeOutComplete Event at: {Time.time}");

                // Fires even when fadeOutSettings.useFade is false.
                OnFadeOutComplete.Invoke();
            }

            // Gives OnFadeOutComplete listeners this much time before the scene load and
            // deactivation.
            yield return new WaitForSeconds(mainSettings.endDelay);

            logo.raycastTarget = false;

            if (!Tools.IsNullOrEmpty(mainSettings.loadScene))
            {
                if (mainSettings.debugOn)
                    Debug.Log($"LogoScene Load Scene: {mainSettings.loadScene}, at: {Time.time}");

                // Show(false) below still runs, because SceneManager.LoadScene finishes the switch
                // on the next frame.
                LoadNextScene();
            }

            //finally disable Logo scene
            Show(false);
        }

        private void LoadNextScene()
        {
            // CanStreamedLevelBeLoaded is false for a name that is not in the build settings, and
            // that case logs a warning instead of loading.
            if (Application.CanStreamedLevelBeLoaded(mainSettings.loadScene))
                SceneManager.LoadScene(mainSettings.loadScene);
            else
                Debug.LogWarning($"{mainSettings.loadScene} scene not exists in build settings");
        }
    }
}
