/*
 * Wraps an AudioSource so that the shared SoundManager can drive it. In Awake the behaviour
 * records its starting volume, registers under a group and channel, and starts optional fade
 * coroutines. Each frame the manager walks its groups and channels and calls UpdateVolume, which
 * scales this source's own volume by the combined master, group and channel volume and applies
 * mute and pause. The fades write m_Volume rather than only the source, so the ramp is still
 * scaled by the parents on the next UpdateVolume.
 */
namespace GalriRo.Core
{
    using System.Collections;

    using UnityEngine;

    [RequireComponent(typeof (AudioSource))]
    public class SoundBehavior : MonoBehaviour
    {
        /// <summary>
        /// Key into SoundManager's group table, used once in Awake; an unknown name leaves the
        /// sound unregistered and never updated by the manager.
        /// </summary>
        [HideInInspector]
        public string m_Group;
        /// <summary>
        /// Channel name inside m_Group; an unknown name also leaves the sound unregistered.
        /// </summary>
        [HideInInspector]
        public string m_Channel;

        [HideInInspector]
        public bool m_PlayOnStart;
        [HideInInspector]
        public bool m_OneShot = true;
        [HideInInspector]
        public bool m_Randomize;
        [HideInInspector]
        public AudioClip m_CurrentClip;

        /// <summary>
        /// Applied in Awake only when exactly one clip is listed.
        /// </summary>
        [HideInInspector]
        public float m_StartSeekTime;
        [HideInInspector]
        public float m_FadeOutTime;
        [HideInInspector]
        public float m_FadeInTime;
        /// <summary>
        /// Full volume that fades ramp toward or away from, captured from the source in Awake.
        /// </summary>
        [HideInInspector]
        public float m_AssignedVolume;

        /// <summary>
        /// This source's own unscaled volume; UpdateVolume multiplies it by the parent volume every
        /// frame.
        /// </summary>
        private float m_Volume;
        private bool m_Mute;
        private bool m_Pause;
        /// <summary>
        /// Set when a pause interrupts playback, so that only sources that were playing resume on
        /// unpause.
        /// </summary>
        private bool m_ContinuePlayOnUnpause;

        public AudioClip[] m_Clips = new AudioClip[0];

        /// <summary>
        /// Waits until a clip is set and within m_FadeOutTime of its end, then ramps volume
        /// linearly from m_AssignedVolume to zero. Example: length 10, fade 2, assigned 0.8, at
        /// time 9 the volume is 0.4.
        /// </summary>
        private IEnumerator FadeOut()
        {
            // Also waits while no clip is assigned yet, since Play may set the clip after Awake
            // starts this coroutine.
            while (m_CurrentClip == null || audio.time <= m_CurrentClip.length - m_FadeOutTime)
                yield return new WaitForSeconds(0);

            while ((m_CurrentClip.length - audio.time) > 0)
            {
                audio.volume = m_AssignedVolume*(m_CurrentClip.length - audio.time)/m_FadeOutTime;
                m_Volume = audio.volume;
                yield return new WaitForSeconds(0);
            }

            // Holds silence after the clip ends so later UpdateVolume calls keep the source at
            // zero.
            m_Volume = 0;
            audio.volume = 0;
        }

        /// <summary>
        /// Ramps volume linearly from zero to m_AssignedVolume over the first m_FadeInTime seconds
        /// of playback. Example: fade 2, assigned 0.8, at time 0.5 the volume is 0.2. Before
        /// playback starts the time stays 0, so the volume stays 0.
        /// </summary>
        private IEnumerator FadeIn()
        {
            while (audio.time <= m_FadeInTime)
            {
                if (m_FadeInTime > 0)
                {
                    audio.volume = m_AssignedVolume*(audio.time/m_FadeInTime);
                    m_Volume = audio.volume;
                }
                yield return new WaitForSeconds(0);
            }
            // Once past the fade window, full volume is restored.
            m_Volume = m_AssignedVolume;
            audio.volume = m_AssignedVolume;
        }

        public void Play()
        {
            // A random pick is drawn from the manager's shared Random on every call, so repeated
            // plays can vary.
            if (m_Randomize && m_Clips.Length > 0)
            {
                SetClip(m_Clips[SoundManager.Instance.RandomObj.Next(m_Clips.Length)]);
            }
            else
            {
                if (audio.clip == null || m_CurrentClip == null)
                {
                    // Keeps an already chosen clip, else falls back to the first listed clip.
                    if (m_Clips.Length > 0) SetClip(m_CurrentClip != null ? m_CurrentClip : m_Clips[0]);
                }
            }

            // One-shot plays at the source volume, which UpdateVolume sets to m_Volume scaled by
            // master, group and channel.
            if (m_OneShot)
                audio.PlayOneShot(audio.clip);
            else
            {
                audio.Play();
            }
        }

        /// <summary>
        /// Only stores the flag; it takes effect on the next UpdateVolume from the manager's frame
        /// update.
        /// </summary>
        public bool Pause { get { return m_Pause; } set { m_Pause = value; } }

        public void Stop()
        {
            audio.Stop();
        }

        /// <summary>
        /// Own mute flag; it is combined with parent mute in UpdateVolume.
        /// </summary>
        public bool Mute { get { return m_Mute; } set { m_Mute = value; } }

        public float SeekTimeSeconds { get { return audio.time; } set { audio.time = value; } }

        public int SeekTimeSamples { get { return audio.timeSamples; } set { audio.timeSamples = value; } }

        /// <summary>
        /// With a fade-in, the source starts silent and its inspector volume becomes the fade
        /// target; otherwise that volume is used directly.
        /// </summary>
        private void Awake()
        {
            if (m_FadeInTime > 0.0f)
            {
                m_Volume = 0.0f;
                m_AssignedVolume = audio.volume;
                audio.volume = 0.0f;
            }
            else
            {
                m_Volume = audio.volume;
                m_AssignedVolume = m_Volume;
            }
            m_Mute = audio.mute;

            // Accessing Instance can create the SoundManager, so the first sound in a scene may
            // build the whole group table.
            SoundManager.Instance.AddSound(m_Group, m_Channel, this);

            if (m_FadeInTime > 0)
                StartCoroutine(FadeIn());

            if (m_FadeOutTime > 0)
                StartCoroutine(FadeOut());

            if (m_Clips.Length == 1) SeekTimeSeconds = m_StartSeekTime;
        }

        private void Start()
        {
            // Runs after every Awake, so registration and fade setup are done before playback
            // starts.
            if (m_PlayOnStart) Play();
        }

        /// <summary>
        /// volumeAdjustment is the product of channel, group and master volumes. Example: m_Volume
        /// 0.6, channel 0.8, group 0.5, master 1.0 gives 0.24. The source is muted if any parent or
        /// this sound is muted.
        /// </summary>
        public void UpdateVolume(float volumeAdjustment, bool mute, bool pause)
        {
            if (audio != null)
            {
                audio.volume = m_Volume*volumeAdjustment;
                audio.mute = mute ? mute : m_Mute;

                // A pause halts playback where it is and marks the source for resume.
                if (audio.isPlaying == true)
                {
                    if (m_Pause || pause)
                    {
                        m_ContinuePlayOnUnpause = true;
                        audio.Pause();
                    }
                }

                // Once neither this source nor its parents are paused, a source that was playing
                // when the pause came resumes where it stopped.
                if (m_Pause == false && pause == false && m_ContinuePlayOnUnpause == true)
                {
                    m_ContinuePlayOnUnpause = false;
                    audio.Play();
                }
            }
        }

        /// <summary>
        /// Keeps m_CurrentClip and the source clip in step; FadeOut reads the length from
        /// m_CurrentClip.
        /// </summary>
        private void SetClip(AudioClip clip)
        {
            m_CurrentClip = clip;
            audio.clip = m_CurrentClip;
        }
    }
}
