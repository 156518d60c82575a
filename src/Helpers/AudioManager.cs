/*
 * Plays music, ambient, sound effects and UI sounds through four AudioSources, using the clip
 * lists and volumes in an injected SoundSettings. Zenject calls Construct first, which applies the
 * stored volumes; Start then loads the clips in the Resources sounds folder and may start music.
 * Each frame Update pauses or resumes the effect, ambient and music sources to follow the
 * StateManager's paused or in-game state. Music swaps with fades go into a queue that one
 * coroutine, started in OnEnable, works through one at a time; disabling the component stops every
 * coroutine and empties that queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Template.Helpers
{
    public class AudioManager : MonoBehaviour
    {
        [HideInInspector] public SoundSettings soundSettings = new SoundSettings(); // see SoundSettings.cs

        public AudioSource effectSource;    // source for sfx
        public AudioSource musicSource;     // source for music
        public AudioSource ambientSource;   // source for ambient sfx
        public AudioSource uiSource;        // source for UI sfx

        /// <summary>
        /// The queue holds fade coroutines that have been created but not started; SwapQueue starts
        /// each one only after the previous one finishes, so two music swaps never fade at the same
        /// time.
        /// </summary>
        [Header("Fade")]
        private Queue<IEnumerator> fadeQueue = new Queue<IEnumerator>(); // for making fade effect, fade is disable when pausing
        /// <summary>
        /// Filled once in Start, so PlayEffectClipFromResources can only look clips up after Start
        /// has run.
        /// </summary>
        private List<AudioClip> resourceSounds;

        private DataManager dataManager;
        private StateManager stateManager;

        /// <summary>
        /// Volume saved by the latest FadeOutAudio and used as the target by FadeInAudio; it stays
        /// 0 until some fade-out has run.
        /// </summary>
        private float fadeVolume;
        /// <summary>
        /// True while FadeInOut is running; SwapQueue checks it as its loop condition.
        /// </summary>
        private bool isFading;

        [Inject]
        public void Construct(DataManager dataManager, SoundSettings soundSettings, StateManager stateManager)
        {
            this.dataManager = dataManager;
            this.soundSettings = soundSettings;
            this.stateManager = stateManager;
            InitVolumes();
        }

        private void OnEnable()
        {
            // The swap queue is only served while this coroutine runs, so fades queued by
            // SwapMusic wait until the component is enabled.
            StartCoroutine(SwapQueue());
        }
        private void OnDisable()
        {
            isFading = false;
            // Stops any queued or running fade, any delayed one-shot and any FadeSource fade;
            // clearing the queue keeps old swaps from playing on the next enable.
            StopAllCoroutines();
            fadeQueue.Clear();
        }

        private void Start()
        {
            // The null check means the folder is loaded only once, and auto-start music is tied to
            // that first load.
            if (resourceSounds == null)
            {
                resourceSounds = Resources.LoadAll<AudioClip>(dataManager.ReturnFolderPath(PathFolderType.sounds)).ToList(); // for loading dynamically from the sounds folder in Resources
                if (soundSettings.autoStartMusic)
                {
                    PlayMusic(); // stop and play if musicOn
                }
            }
        }

        private void InitVolumes()
        {
            SetVolume(musicSource, soundSettings.musicVolume);
            SetVolume(effectSource, soundSettings.effectsVolume);
            SetVolume(ambientSource, soundSettings.ambientVolume);
            SetVolume(uiSource, soundSettings.uiVolume);
        }

        /// <summary>
        /// The pause state is checked again every frame, so callers never pause or resume these
        /// sources for a game pause themselves; the UI source is never touched, so UI sounds keep
        /// playing on a pause screen.
        /// </summary>
        private void Update()
        {
            if (stateManager == null)
            {
                return;
            }

            if (stateManager.Paused())
            {
                // Sources are only paused or resumed when their setting is on, so turning effects
                // or music off is never undone here.
                if (soundSettings.effectsOn)
                {
                    if (effectSource.isPlaying)
                    {
                        effectSource.Pause();
                    }
                    if (ambientSource.isPlaying)
                    {
                        ambientSource.Pause();
                    }
                }
                if (soundSettings.musicOn)
                {
                    if (musicSource.isPlaying)
                    {
                        musicSource.Pause();
                    }
                }
            }
            else if (stateManager.InGame())
            {
                if (soundSettings.effectsOn)
                {
                    if (!effectSource.isPlaying)
                    {
                        effectSource.UnPause();
                    }
                    if (!ambientSource.isPlaying)
                    {
                        ambientSource.UnPause();
                    }
                }
                if (soundSettings.musicOn)
                {
                    // need to be check because appears null play error message and hide music when paused
                    if (musicSource.clip != null && !musicSource.isPlaying)
                    {
                        musicSource.UnPause();
                    }
                }
            }
        }

        // MUSIC
        public void SelectAndStartMusic(bool randomClip, string clipName = null)
        {
            // Clip choice: random when randomClip is true; otherwise the first entry's clip when
            // clipName is null or empty, or a null clip if that first entry is null; otherwise the
            // clip whose description matches clipName.
            if (soundSettings.musicClips.Any())
            {
                musicSource.clip = randomClip ? soundSettings.ReturnRandomClip(soundSettings.musicClips) : Tools.IsNullOrEmpty(clipName) ? soundSettings.musicClips.First() != null ? soundSettings.musicClips.First().clip : null : soundSettings.ReturnMusicClip(clipName);
                PlayMusic();
                // PlayMusic does nothing while music is off; passing !musicOn pauses the source in
                // that case and resumes it when music is on.
                PauseMusic(!soundSettings.musicOn); // if music disabled on startup
            }
        }

        public void PlayMusic()
        {
            if (musicSource != null && musicSource.enabled && soundSettings.musicOn)
            {
                // Stop plus time 0 restarts the current clip from the beginning, even when it is
                // already playing.
                musicSource.Stop();
                musicSource.time = 0f;
                musicSource.Play();
            }
        }

        /// <summary>
        /// enable true pauses; false resumes, and if the source still isn't playing (for example it
        /// was never started) the clip is started from the beginning.
        /// </summary>
        public void PauseMusic(bool enable)
        {
            if (musicSource == null)
            {
                return;
            }

            if (enable)
            {
                musicSource.Pause();
            }
            else
            {
                musicSource.UnPause();
                if (!musicSource.isPlaying)
                {
                    PlayMusic();
                }
            }
        }

        // AMBIENT
        public void SelectAndStartAmbient(bool randomClip, string clipName = null)
        {
            if (soundSettings.ambientClips.Any())
            {
                ambientSource.clip = randomClip ? soundSettings.ReturnRandomClip(soundSettings.ambientClips) : Tools.IsNullOrEmpty(clipName) ? soundSettings.ambientClips.First() != null ? soundSettings.ambientClips.First().clip : null : soundSettings.ReturnAmbientClip(clipName);
                PlayAmbient();
                // As with music, the source is paused straight away when effects are off, because
                // ambient sound is controlled by the effects setting.
                PauseAmbience(!soundSettings.effectsOn); // if ambient disabled on startup
            }
        }

        public void PlayAmbient()
        {
            // Unlike PlayMusic this does not check a settings flag; SelectAndStartAmbient checks
            // effectsOn right after calling it.
            if (ambientSource != null && ambientSource.enabled)
            {
                ambientSource.Stop();
                ambientSource.time = 0f;
                ambientSource.Play();
            }
        }

        public void PauseAmbience(bool enable)
        {
            // With effects off ambient can be paused but not resumed.
            if ((!soundSettings.effectsOn && !enable) || ambientSource == null)
            {
                return;
            }

            if (enable)
            {
                ambientSource.Pause();
            }
            else
            {
                ambientSource.UnPause();
            }
        }

        // SFX & UI
        public void PlayEffectClipFromResources(float delay, string fileName)
        {
            // Matches on the exact clip asset name. Delays of 0.001 seconds or less count as no
            // delay, e.g. 0.0005 plays at once and 0.5 waits half a second in a coroutine.
            if (effectSource != null && effectSource.enabled && soundSettings.effectsOn) // no need to be invoked from everything
            {
                AudioClip clip = resourceSounds.FirstOrDefault(s => s.name == fileName);
                if (clip != null)
                {
                    if (delay > 0.001f)
                    {
                        StartCoroutine(PlayAudioClipDelayedSeq(delay, clip, effectSource));
                    }
                    else
                    {
                        PlayAudioClip(clip, effectSource);
                    }
                }
                else { Debug.LogWarning("Resource sound " + fileName + " not exists"); }
            }
        }

        // effect SFX
        public void PlayEffectClip(float delay, string description, bool resetVolume = true)
        {
            if (effectSource != null && effectSource.enabled && soundSettings.effectsOn) // no need to be invoked from everything
            {
                // ReturnEffectClip is typed as Info, so the result is cast to reach its clip.
                ClipSet desired = (ClipSet)soundSettings.ReturnEffectClip(description);
                if (desired != null)
                {
                    // resetVolume restores the configured effects volume, undoing any change left
                    // by an earlier fade on this source.
                    if (resetVolume)
                    {
                        SetVolume(effectSource, soundSettings.effectsVolume);
                    }

                    if (delay > 0.001f)
                    {
                        StartCoroutine(PlayAudioClipDelayedSeq(delay, desired.clip, effectSource));
                    }
                    else
                    {
                        PlayAudioClip(desired.clip, effectSource);
                    }
                }
                else { Debug.LogWarning("AudioClip " + description + " missing from SoundSettings"); }
            }
        }

        // UI SFX
        public void PlayDefaultUIClick(float delay = 0f, bool resetVolume = true)
        {
            PlayUIClip(delay, soundSettings.defaultClickSfx, resetVolume);
        }

        public void PlayUIClip(float delay, string description, bool resetVolume = true)
        {
            if (uiSource != null && uiSource.enabled && soundSettings.effectsOn) // no need to be invoked from everything
            {
                // UI clips are looked up in the same effectClips list as effects, but they play on
                // uiSource at uiVolume.
                ClipSet desired = (ClipSet)soundSettings.ReturnEffectClip(description);
                if (desired != null)
                {
                    if (resetVolume)
                    {
                        SetVolume(uiSource, soundSettings.uiVolume);
                    }

                    if (delay > 0.001f)
                    {
                        StartCoroutine(PlayAudioClipDelayedSeq(delay, desired.clip, uiSource));
                    }
                    else
                    {
                        PlayAudioClip(desired.clip, uiSource);
                    }
                }
                else { Debug.LogWarning("AudioClip " + description + " missing from SoundSettings"); }
            }
        }
        /// <summary>
        /// Plays at once with no delay; unlike the description overload it does not check that
        /// uiSource is enabled, and by default it keeps the current volume.
        /// </summary>
        public void PlayUIClip(AudioClip audioClip, bool resetVolume = false)
        {
            if (soundSettings.effectsOn)
            {
                if (resetVolume)
                {
                    SetVolume(uiSource, soundSettings.uiVolume);
                }
                PlayAudioClip(audioClip, uiSource);
            }
        }

        public void PlayEffectImmediately(AudioClip clip, bool resetVolume = false)
        {
            if (effectSource != null && clip != null && effectSource.enabled && soundSettings.effectsOn)
            {
                if (resetVolume)
                {
                    SetVolume(effectSource, soundSettings.effectsVolume);
                }
                PlayAudioClip(clip, effectSource);
            }
        }

        public void PlayEffectDelayed(float delay, AudioClip clip)
        {
            if (effectSource != null && clip != null && effectSource.enabled && soundSettings.effectsOn)
            {
                StartCoroutine(PlayAudioClipDelayedSeq(delay, clip, effectSource));
            }
        }

        /// <summary>
        /// The effectsOn check is made when the delay starts, not when it ends, so a sound queued
        /// before effects are turned off still plays.
        /// </summary>
        private IEnumerator PlayAudioClipDelayedSeq(float delay, AudioClip clip, AudioSource audioSource)
        {
            yield return new WaitForSeconds(delay);
            PlayAudioClip(clip, audioSource);
        }

        private void PlayAudioClip(AudioClip clip, AudioSource audioSource)
        {
            if (audioSource != null && clip != null && audioSource.enabled)
            {
                // PlayOneShot lets several clips overlap on the same source without changing its
                // assigned clip.
                audioSource.PlayOneShot(clip);
            }
        }

        // SWAPPING
        public void SwapMusic(string newClipName, bool useFade = true)
        {
            // Swapping to the clip already assigned does nothing, so repeated requests for the
            // same track do not restart it or queue extra fades.
            if (musicSource.clip == soundSettings.ReturnMusicClip(newClipName))
            {
                return;
            }

            if (useFade)
            {
                // Calling FadeInOut only builds the iterator; it starts running when SwapQueue
                // dequeues it.
                fadeQueue.Enqueue(FadeInOut(newClipName));
            }
            else // without fade
            {
                SelectAndStartMusic(false, newClipName);
            }
        }

        private IEnumerator SwapQueue()
        {
            while (!isFading)
            {
                if (fadeQueue.Count > 0)
                {
                    // Waiting on the nested coroutine keeps the next queued fade from starting
                    // until this one has finished both halves.
                    yield return StartCoroutine(fadeQueue.Dequeue());
                }
                yield return null;
            }
        }
        private IEnumerator FadeInOut(string newClipName)
        {
            isFading = true;
            float time = 0;

            // A swap asked for while paused, or with no clip name, ends at once and leaves the
            // current music unchanged.
            if (stateManager == null || stateManager.Paused() || musicSource == null || Tools.IsNullOrEmpty(newClipName))
            {
                isFading = false;
                yield break;
            }

            // Fade-out always starts from the configured musicVolume. Example: fadeDuration 2 and
            // musicVolume 0.8 give volume 0.4 one second in, and 0 at two seconds.
            while (time < soundSettings.fadeDuration)               // fade out old
            {
                time += Time.deltaTime;
                musicSource.volume = Mathf.Lerp(soundSettings.musicVolume, 0f, time / soundSettings.fadeDuration);
                yield return null;
            }

            time = 0;
            musicSource.clip = soundSettings.ReturnMusicClip(newClipName);
            // PlayMusic only starts the new clip while music is on; the fade-in still runs either
            // way.
            PlayMusic();

            while (time < soundSettings.fadeDuration)               // fade in new
            {
                time += Time.deltaTime;
                musicSource.volume = Mathf.Lerp(0f, soundSettings.musicVolume, time / soundSettings.fadeDuration);
                yield return null;
            }
            isFading = false;
        }

        public void FadeSource(float delay, float step, AudioSource source, Fade fade, AudioControl audioControl)
        {
            if (source == null)
            {
                return;
            }

            // The source's GameObject is switched on first, because an AudioSource on an inactive
            // object cannot play.
            if (!source.gameObject.activeSelf)
            {
                source.gameObject.SetActive(true);
            }
            StartCoroutine(fade == Fade.Out ? FadeOutAudio(delay, step, source, audioControl) : FadeInAudio(delay, step, source, audioControl));
        }
        private IEnumerator FadeOutAudio(float delay, float step, AudioSource source, AudioControl audioControl)
        {
            yield return new WaitForSeconds(delay);
            if (source == null)
            {
                yield break;
            }

            fadeVolume = source.volume;
            while (source.volume > 0)
            {
                // when is paused fade is stopping
                if (stateManager != null && !stateManager.Paused() && source != null)
                {
                    // The lerp aims at -0.1, just below zero, so the volume actually reaches 0 and
                    // the loop ends instead of only nearing zero. Example: step 2 at 0.02 s per
                    // frame gives t = 0.04, so volume 1 drops to 1 + (-0.1 - 1) * 0.04 = 0.956.
                    // While paused the volume is left alone, so the fade pauses too.
                    source.volume = Mathf.Lerp(source.volume, -0.1f, Time.deltaTime * step);
                }
                yield return null;
            }

            // AudioControl values other than Stop and Pause leave the source playing at zero
            // volume.
            if (audioControl == AudioControl.Stop)
            {
                source.Stop();
            }
            else if (audioControl == AudioControl.Pause)
            {
                source.Pause();
            }
        }

        private IEnumerator FadeInAudio(float delay, float step, AudioSource source, AudioControl audioControl)
        {
            yield return new WaitForSeconds(delay);
            if (source == null)
            {
                yield break;
            }

            if (audioControl == AudioControl.Play)
            {
                source.Play();
            }
            else if (audioControl == AudioControl.Unpause)
            {
                source.UnPause();
            }

            // The target is the volume saved by the latest fade-out; aiming 0.1 above it lets the
            // loop reach it and end in finite time.
            while (source.volume < fadeVolume)
            {
                // when is paused fade is stopping
                if (stateManager != null && !stateManager.Paused() && source != null)
                {
                    source.volume = Mathf.Lerp(source.volume, fadeVolume + 0.1f, Time.deltaTime * step);
                }
                yield return null;
            }
        }

        public void SetVolume(AudioSource source, float volume)
        {
            if (source != null)
            {
                source.volume = volume;
            }
        }

        public void UpdateVolumesFromSoundSettings()
        {
            SetVolume(musicSource, soundSettings.musicVolume);
            SetVolume(effectSource, soundSettings.effectsVolume);
            SetVolume(ambientSource, soundSettings.ambientVolume);
            SetVolume(uiSource, soundSettings.uiVolume);
        }

        public bool IsMusicPlaying(string clipName)
        {
            AudioClip clip = soundSettings.ReturnMusicClip(clipName);
            if (clip == null)
            {
                Debug.LogWarning("Missing Music clip: " + clipName);
                return false;
            }
            // Clips are compared by name, so a different asset with the same name also counts as
            // playing.
            return musicSource.isPlaying && clip.name == musicSource.clip.name;
        }

        public bool IsAmbientPlaying(string clipName)
        {
            AudioClip clip = soundSettings.ReturnAmbientClip(clipName);
            if (clip == null)
            {
                Debug.LogWarning("Missing Ambient clip: " + clipName);
                return false;
            }
            return ambientSource.isPlaying && clip.name == ambientSource.clip.name;
        }

        /// <summary>
        /// With no clip, Update's resume check skips the music source.
        /// </summary>
        public void ClearMusicClip()
        {
            musicSource.clip = null;
        }
    }
}
