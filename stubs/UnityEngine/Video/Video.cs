// Stand-in for UnityEngine.Video: VideoPlayer, VideoClip (a placeholder with a name, length and frame rate) and
// VideoSource. Nothing is decoded: a playing player advances its time with the frames (unscaled time, as a video's
// clock is not the game's time scale), prepares in the frame after Play/Prepare, and raises loopPointReached at the
// clip's end. A URL source has no known length here: it plays until stopped.
using Newtonsoft.Json;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    [JsonConverter(typeof(AssetNameConverter))]
    public class VideoClip : Object
    {
        /// <summary>
        /// length and frameRate are plain fields set by hand in this stub (frame rate 30 unless
        /// set), unlike Unity, where a clip's read-only length and frame rate come from the
        /// imported video.
        /// </summary>
        public double length;
        public double frameRate = 30;

        public ulong frameCount => (ulong)System.Math.Round(length * frameRate);
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        [SerializeField] VideoClip m_Clip;
        [SerializeField] string m_Url;
        [SerializeField] VideoSource m_Source = VideoSource.VideoClip;
        public bool isLooping;
        public RenderTexture targetTexture;
        bool m_Playing;
        bool m_Paused;
        bool m_Preparing;
        bool m_Prepared;
        bool m_AudioMute;
        double m_Time;

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;

        /// <summary>Setting a clip makes the clip the source.</summary>
        public VideoClip clip
        {
            get { return m_Clip; }
            set
            {
                if (m_Clip == value && m_Source == VideoSource.VideoClip) return;
                Stop();
                m_Clip = value;
                m_Source = VideoSource.VideoClip;
            }
        }

        /// <summary>Setting a URL makes the URL the source.</summary>
        public string url
        {
            get { return m_Url; }
            set
            {
                if (m_Url == value && m_Source == VideoSource.Url) return;
                Stop();
                m_Url = value;
                m_Source = VideoSource.Url;
            }
        }

        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Playing && m_Paused;

        bool HasContent => m_Source == VideoSource.VideoClip ? m_Clip != null : !string.IsNullOrEmpty(m_Url);
        public double length => m_Source == VideoSource.VideoClip && m_Clip != null ? m_Clip.length : 0;
        public double frameRate => m_Source == VideoSource.VideoClip && m_Clip != null ? m_Clip.frameRate : 0;
        public ulong frameCount => m_Source == VideoSource.VideoClip && m_Clip != null ? m_Clip.frameCount : 0;

        public double time
        {
            get { return m_Time; }
            set { m_Time = length > 0 ? System.Math.Min(System.Math.Max(0, value), length) : System.Math.Max(0, value); }
        }

        public long frame
        {
            get { return frameRate > 0 ? (long)System.Math.Floor(m_Time * frameRate + 1e-6) : -1; }
            set { if (frameRate > 0) time = value / frameRate; }
        }

        /// <summary>
        /// The track index is ignored: one flag mutes every track in this stub, unlike Unity, which
        /// keeps a mute setting for each audio track.
        /// </summary>
        public bool GetDirectAudioMute(ushort trackIndex) => m_AudioMute;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { m_AudioMute = mute; }

        public void Prepare()
        {
            if (!HasContent || m_Prepared) return;
            m_Preparing = true;
        }

        public void Play()
        {
            if (!isActiveAndEnabled || !HasContent) return;
            if (!m_Playing) m_Time = 0;
            m_Playing = true;
            m_Paused = false;
            Prepare();
        }

        public void Pause()
        {
            if (!HasContent) return;
            if (!m_Playing)
            {
                m_Playing = true;
                Prepare();
            }
            m_Paused = true;
        }

        public void Stop()
        {
            m_Playing = m_Paused = m_Preparing = m_Prepared = false;
            m_Time = 0;
        }

        void OnDisable() => Stop();

        void Update()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (!isPlaying || !m_Prepared) return;
            m_Time += Time.unscaledDeltaTime;
            if (length > 0 && m_Time >= length)
            {
                if (isLooping) m_Time -= length;
                else
                {
                    m_Time = length;
                    m_Playing = false;
                }
                loopPointReached?.Invoke(this);
            }
        }
    }
}
