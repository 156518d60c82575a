// Stand-in for UnityEngine.AudioSource: state only (clip, volume, playing or paused), no sound output.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        bool m_Playing;
        bool m_Paused;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float time { get; set; }

        /// <summary>Playing and not paused; a disabled source or inactive object does not play.</summary>
        public bool isPlaying => m_Playing && !m_Paused && isActiveAndEnabled;

        /// <summary>The clip of the last PlayOneShot (mixed on top; it does not replace the clip or change isPlaying here).</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            time = 0f;
            m_Playing = m_Clip != null;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            time = 0f;
        }

        // Disabling the source (or its object) stops it, as in Unity.
        void OnDisable()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            lastOneShot = clip;
        }
    }
}
