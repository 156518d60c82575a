/*
 * Drives a VideoPlayer inside a UI panel. It plays a clip or URL, handles the play, pause, stop,
 * replay, mute, close and fullscreen buttons, and lets a click on the panel toggle pause.
 * Fullscreen and windowed modes differ only in the RectTransform sizes, anchors and positions it
 * writes. It restores the windowed values that Init stored. OnEnable subscribes the player's end
 * and prepare callbacks and OnDisable removes them; each callback relays to a UnityEvent. The
 * play, pause and replay control state goes to UIWindow or UIFullscreen, whichever matches
 * IsFullScreen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using System;

namespace Template.Helpers
{
    /// <summary>
    /// A VideoPlayer always exists on this GameObject, so the GetComponent fallback in
    /// CheckReferences can find one.
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    public class VideoPanel : MonoBehaviour, IPointerDownHandler
    {
        // SETUP
        [Header("Setup")]
        public VideoPlayer videoPlayer;

        [Header("UI")]
        public VideoProgressBar progressBar;
        /// <summary>
        /// ShowButtonBar and ActivateMediaControl choose between these two bars. Focus changes and
        /// autohide resets always go to UIFullscreen, even in windowed mode.
        /// </summary>
        public VideoButtonBar UIWindow;
        public VideoButtonBar UIFullscreen;
        public RectTransform videoTexture;
        public RectTransform closeButton;
        /// <summary>
        /// This object is active exactly while fullscreen, because EnterFullScreen sets it last in
        /// both branches.
        /// </summary>
        public GameObject fullscreenCover;
        /// <summary>
        /// OnPointerDown shows it with index 1 when the player is playing after the toggle, and 0
        /// otherwise.
        /// </summary>
        public VideoStatusIcon statusIcon;
        public List<Transform> captionParents;

        [Header("Events")]
        public UnityEvent onVideoEnd;
        public UnityEvent onVideoPrepare;
        public UnityEvent clickSfx;

        private RectTransform panelTransform;
        /// <summary>
        /// These windowed-layout values are filled only by SetDefaultRectDimensions during Init.
        /// They stay null or zero until then, so Init must run before the layout can be restored.
        /// </summary>
        private Dimensions defaultPanelDimensions;
        private Dimensions defaultVideoTextureDimensions;
        /// <summary>
        /// This one is a world position taken from transform.position, while the texture and close
        /// button keep anchored positions.
        /// </summary>
        private Vector2 defaultPanelPosition;
        private Vector2 defaultVideoTexturePosition;
        private Vector2 defaultCloseButtonPosition;

        /// <summary>
        /// Only EnterFullScreen writes this value.
        /// </summary>
        public bool IsFullScreen
        {
            get;
            private set;
        }

        public bool IsPlaying
        {
            get
            {
                // This reads the player each time; no cached state is kept.
                return videoPlayer.isPlaying;
            }
        }

        /// <summary>
        /// Read by Show, PlayClip, ShowButtonBar, OnPointerDown and EnterFullScreen. debugOn comes
        /// from BaseSettings.
        /// </summary>
        public Settings settings;

        [System.Serializable]
        public class Settings : BaseSettings{
            [Header("Fullscreen options")]
            public bool startInFullScreen; // start in full screen mode
            public bool keepAspectRatio; // we can use the height or maintain the aspect ratio.
            public bool useButtonBar; // does the page use the fullscreen buttons row at the bottom?
            public bool pauseOnClick; // video gets paused after clicking on the VideoTexture
            public float autoHideButtonsDelay; // how long until the buttons in fullscreen mode are hidden
        }

        /// <summary>
        /// A snapshot of a RectTransform's sizeDelta and anchors; the default arguments give all
        /// zeros.
        /// </summary>
        public class Dimensions
        {
            public Vector2 Size;
            public Vector2 AnchorMin;
            public Vector2 AnchorMax;

            public Dimensions(Vector2 size = new Vector2(), Vector2 minAnchor = new Vector2(), Vector2 maxAnchor = new Vector2())
            {
                Size = size;
                AnchorMin = minAnchor;
                AnchorMax = maxAnchor;
            }
        }

        /// <summary>
        /// Resolves the player, warns if there still is none, then stores the current layout as the
        /// windowed defaults. Call it while the panel is in its windowed layout.
        /// </summary>
        public void Init()
        {
            CheckReferences();
            if (!videoPlayer)
            {
                Debug.LogWarning("VideoPlayer component missing");
            }

            SetDefaultRectDimensions();
        }

        public void SetSettings(Settings settings)
        {
            this.settings = settings;
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable pairs each subscription with one
            // removal per enable cycle; the player is looked up first when the field is unset.
            CheckReferences();
            AddHandlers();

        }

        private void OnDisable()
        {
            RemoveHandlers();
        }

        /// <summary>
        /// The startInFullScreen layout is applied even when hiding. So with startInFullScreen
        /// false, closing from fullscreen returns to the windowed layout before the panel is
        /// deactivated.
        /// </summary>
        public void Show(bool enable)
        {
            EnterFullScreen(settings.startInFullScreen);
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// clipOrUrl is a VideoClip or a URL string. Any other type throws ArgumentException from
        /// ReturnVideoSource. resetFrame clears the texture so no frame of the previous clip
        /// remains.
        /// </summary>
        public void PlayClip(object clipOrUrl,bool resetFrame=true)
        {
            // The reset runs before the null check, so even a null argument stops and clears the
            // current video.
            if (resetFrame)
            {
                ResetFrame();
            }

            if (clipOrUrl == null)
            {
                Debug.LogWarning("Missing video clip");
                return;
            }

            // Any type other than VideoClip or string throws here instead of reaching the default
            // branch.
            switch (ReturnVideoSource(clipOrUrl))
            {
                case VideoSource.VideoClip:
                    videoPlayer.clip = clipOrUrl as VideoClip;
                    break;
                    
                case VideoSource.Url:
                    videoPlayer.url = clipOrUrl as string;
                    break;

                default:
                    Debug.LogWarning("Invalid video source");
                    break;
            }

            // Show(true) also applies the startInFullScreen layout, but only when the panel was
            // inactive.
            if (!this.gameObject.activeInHierarchy)
            {
                Show(true);
            }

            if (settings.debugOn)
            {
                Debug.Log("videoPlayer.Play()");
            }

            videoPlayer.Play();
            // Once playback starts, the bar for the current mode appears and its control switches
            // to pause.
            ShowButtonBar();
            ActivateMediaControl(ControlType.pause);
        }

        /// <summary>
        /// When useButtonBar is off, nothing happens. Otherwise exactly one of the two bars is
        /// shown, matching the current mode.
        /// </summary>
        public void ShowButtonBar()
        {
            if (!settings.useButtonBar)
            {
                return;
            }

            if (IsFullScreen)
            {
                UIFullscreen.ShowPanel(true,true);
                UIWindow.ShowPanel(false, false);
            }
            else
            {
                UIWindow.ShowPanel(true,true);
                UIFullscreen.ShowPanel(false,false);
            }
        }

        /// <summary>
        /// Forwards the control state only to the bar for the current mode; the other bar keeps
        /// whatever it had.
        /// </summary>
        public void ActivateMediaControl(ControlType controlType)
        {
            if (IsFullScreen)
            {
                UIFullscreen.ActivateMediaControl(controlType);
            }
            else
            {
                UIWindow.ActivateMediaControl(controlType);
            }
        }

        public void OnPlayPressed()
        {
            if (clickSfx != null)
            {
                clickSfx.Invoke();
            }

            // With neither a clip nor a URL set, the press plays its sound and returns before the
            // autohide timer is reset.
            if (!IsClipLoaded())
            {
                Debug.Log("No videoclip loaded");
                return;
            }

            // If the video is already playing, nothing changes except the autohide reset below.
            if (!videoPlayer.isPlaying && IsClipLoaded())
            {
                videoPlayer.Play();
                UIFullscreen.FocusPanel(false);
                ActivateMediaControl(ControlType.pause);
            }

            UIFullscreen.ResetAutohideTimer();
            if (settings.debugOn)
            {
                Debug.Log("Video playing at frame :" + videoPlayer.frame);
            }
        }

        public void OnStopPressed()
        {
            if (clickSfx != null)
            {
                clickSfx.Invoke();
            }

            // Stop and clear only when a video is playing or paused. The control state is left as
            // it was.
            if (HasActiveVideo())
            {
                videoPlayer.Stop();
                ResetFrame();
            }
            UIFullscreen.ResetAutohideTimer();
            if (settings.debugOn)
            {
                Debug.Log("Video stopped at frame :" + videoPlayer.frame);
            }
        }

        public void OnPausedPressed()
        {
            if (clickSfx != null)
            {
                clickSfx.Invoke();
            }

            // A press while stopped or already paused changes nothing except the autohide timer.
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Pause();
                UIFullscreen.FocusPanel(true);
                ActivateMediaControl(ControlType.play);
            }
            UIFullscreen.ResetAutohideTimer();
            if (settings.debugOn)
            {
                Debug.Log("Video paused at frame :" + videoPlayer.frame);
            }
        }

        public void OnReplayPressed()
        {
            // Stop sets the time back to zero and clears isPlaying, so OnPlayPressed takes its
            // play branch and starts from the beginning. The click sound comes from OnPlayPressed.
            videoPlayer.Stop();
            OnPlayPressed();
            UIFullscreen.ResetAutohideTimer();
        }

        public void OnMutePressed()
        {
            if (clickSfx != null)
            {
                clickSfx.Invoke();
            }

            // Only audio track 0 is toggled, so other direct-output tracks keep their mute state.
            var audioMute = videoPlayer.GetDirectAudioMute(0);
            videoPlayer.SetDirectAudioMute(0, !audioMute);
            UIFullscreen.ResetAutohideTimer();
        }

        public void OnFullScreenPressed()
        {
            if (clickSfx != null)
            {
                clickSfx.Invoke();
            }

            // This flips the mode each time. Leaving fullscreen restores the values stored by
            // Init.
            EnterFullScreen(!IsFullScreen);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // With pauseOnClick off, clicks on the panel are ignored completely, including the
            // status icon.
            if (!settings.pauseOnClick)
            {
                return;
            }

            if (IsFullScreen)
            {
                ShowButtonBar();
            }

            // A clip that is neither playing nor paused is not started here, but the icon below is
            // still shown.
            if (videoPlayer.isPlaying)
            {
                OnPausedPressed();
            }
            else if (videoPlayer.isPaused)
            {
                OnPlayPressed();
            }

            // isPlaying is read after the toggle, so the icon index follows the new state.
            statusIcon.Show(true, videoPlayer.isPlaying ? 1 : 0);
        }

        public void OnClosedClicked()
        {
            if(clickSfx!=null)
            {
                clickSfx.Invoke();
            }

            // Closing while stopped does not fire onVideoEnd. The video is not stopped here; the
            // panel is only hidden.
            if (HasActiveVideo())
            {
                if (onVideoEnd != null) 
                {
                    onVideoEnd.Invoke();
                }
            }

            Show(false);
        }

        /// <summary>
        /// Needs the player to render into a targetTexture. It drops the texture contents, stops
        /// playback, then clears with black, so no old frame stays visible.
        /// </summary>
        public void ResetFrame()
        {
            videoPlayer.targetTexture.DiscardContents();
            videoPlayer.targetTexture.Release();
            videoPlayer.Stop();
            GL.Clear(true, true, Color.black);
        }

        /// <summary>
        /// A paused video counts as active.
        /// </summary>
        public bool HasActiveVideo()
        {
            return videoPlayer.isPlaying || videoPlayer.isPaused;
        }

        /// <summary>
        /// The panel position is stored in world space from the transform; the texture and close
        /// button are stored as anchored positions.
        /// </summary>
        private void SetDefaultRectDimensions()
        {
            RectTransform panelRect = GetComponent<RectTransform>();
            defaultPanelDimensions = new Dimensions(panelRect.sizeDelta, panelRect.anchorMin, panelRect.anchorMax);
            defaultVideoTextureDimensions = new Dimensions(videoTexture.sizeDelta, videoTexture.anchorMin, videoTexture.anchorMax);
            defaultPanelPosition = gameObject.transform.position;
            defaultVideoTexturePosition = videoTexture.anchoredPosition;
            defaultCloseButtonPosition = closeButton.anchoredPosition;
        }

        /// <summary>
        /// Fullscreen uses anchors (0,0)-(1,1) with sizeDelta (0,0), so the rect exactly fills its
        /// parent. For example, a 1920x1080 parent gives a 1920x1080 panel.
        /// </summary>
        private void EnterFullScreen(bool enable)
        {
            IsFullScreen = enable;
            RectTransform panelRect = GetComponent<RectTransform>();
            Dimensions fullScreenDimensions = new Dimensions(Vector2.zero, Vector2.zero, Vector2.one);

            if (enable)
            {
                SetRectDimensions(panelRect, fullScreenDimensions);
                if (settings.keepAspectRatio)
                {
                    // With keepAspectRatio, a RawImage extension sizes the texture instead of
                    // stretching it to fill.
                    videoTexture.gameObject.GetComponent<RawImage>().SizeToParent(0f);
                }
                else
                {
                    SetRectDimensions(videoTexture, fullScreenDimensions);
                }

                // Both calls use the default argument, which puts the panel and the texture at
                // world position (0,0,0).
                SetRectPosition(panelRect);
                SetRectPosition(videoTexture);
                // The close button is placed exactly at its anchor point.
                closeButton.anchoredPosition = new Vector2(0f, 0f);
            }
            else
            {
                SetRectDimensions(panelRect, defaultPanelDimensions);
                SetRectDimensions(videoTexture, defaultVideoTextureDimensions);
                SetRectPosition(panelRect, defaultPanelPosition);
                // The texture default was saved as an anchored position, so it is set as one.
                SetRectAnchoredPosition(videoTexture, defaultVideoTexturePosition);
                closeButton.anchoredPosition = defaultCloseButtonPosition;
                // Only the windowed branch shows the bar again. Fullscreen bars come back through
                // a click or the clip end.
                ShowButtonBar();
            }

            fullscreenCover.SetActive(enable);
        }

        private void SetRectDimensions(RectTransform targetTransform, Dimensions dimensions)
        {
            targetTransform.sizeDelta = dimensions.Size;
            targetTransform.anchorMin = dimensions.AnchorMin;
            targetTransform.anchorMax = dimensions.AnchorMax;
        }

        /// <summary>
        /// This writes the world-space position; when no position is given, it uses the zero
        /// vector.
        /// </summary>
        private void SetRectPosition(RectTransform targetTransform, Vector3 position = new Vector3())
        {
            targetTransform.position = position;
        }

        private void SetRectAnchoredPosition(RectTransform targetTransform, Vector3 position = new Vector3())
        {
            // The Vector3 is converted to Vector2, so z is dropped.
            targetTransform.anchoredPosition = position;
        }

        /// <summary>
        /// A callback is subscribed only if its UnityEvent is non-null. RemoveHandlers uses the
        /// same checks, so each subscribe and unsubscribe stay paired as long as those fields don't
        /// change between enable and disable.
        /// </summary>
        private void AddHandlers()
        {
            if (onVideoEnd != null)
            {
                videoPlayer.loopPointReached += VideoEnd;
            }

            if (onVideoPrepare != null)
            {
                videoPlayer.prepareCompleted += VideoReady;
            }
        }

        private void RemoveHandlers()
        {
            if (onVideoEnd != null)
            {
                videoPlayer.loopPointReached -= VideoEnd;
            }

            if (onVideoPrepare != null)
            {
                videoPlayer.prepareCompleted -= VideoReady;
            }
        }

        /// <summary>
        /// At the loop point the control switches to replay, and in fullscreen the bar is shown
        /// again before listeners run.
        /// </summary>
        private void VideoEnd(VideoPlayer source)
        {
            ActivateMediaControl(ControlType.replay);

            if (IsFullScreen)
            {
                ShowButtonBar();
            }

            if (onVideoEnd!=null)
            {
                onVideoEnd.Invoke();
            }
        }

        private void VideoReady(VideoPlayer source)
        {
            if(onVideoPrepare!=null)
            {
                onVideoPrepare.Invoke();
            }
        }

        private bool IsClipLoaded()
        {
            // The source counts as loaded if a clip is assigned or the URL is not null or empty
            // according to Tools.IsNullOrEmpty.
            return (videoPlayer.clip != null || !Tools.IsNullOrEmpty(videoPlayer.url));
        }

        public VideoSource ReturnVideoSource(object clipOrUrl)
        {
            // Type patterns never match null, so null also throws. For example, "intro.mp4" gives
            // Url and a VideoClip gives VideoClip.
            switch (clipOrUrl)
            {
                case string _:
                    return VideoSource.Url;

                case VideoClip _:
                    return VideoSource.VideoClip;

                default:
                    throw new ArgumentException("Invalid VideoSource type");
            }
        }
        
        private void CheckReferences()
        {
            if(!videoPlayer)
            {
                videoPlayer = GetComponent<VideoPlayer>();
            }
        }
    }
}
