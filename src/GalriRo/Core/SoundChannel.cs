/*
 * Holds a set of registered sounds and pushes the combined volume, mute and pause down to them
 * each frame. A parent group calls Update with its own already combined values; this channel
 * multiplies in its own volume and ORs in its own flags before calling each sound's UpdateVolume.
 */
namespace GalriRo.Core
{
    using System;
    using System.Collections.Generic;

    public class SoundChannel
    {
        public SoundChannel(string name, float volume)
        {
            m_Name = name;
            m_Volume = volume;
        }
        public float Volume { get { return m_Volume; } set { if (value != m_Volume) m_Volume = value; } }
        public bool Mute { get { return m_Mute; } set { if (value != m_Mute) m_Mute = value; } }
        public bool Pause { get { return m_Pause; } set { if (value != m_Pause) m_Pause = value; } }

        /// <summary>
        /// Adding the same sound twice is ignored, so a sound is updated at most once per frame.
        /// </summary>
        public void AddSound(SoundBehavior sound)
        {
            if (!m_Sounds.Contains(sound))
                m_Sounds.Add(sound);
        }

        public void RemoveSound(SoundBehavior sound)
        {
            if (m_Sounds.Contains(sound))
                m_Sounds.Remove(sound);
        }

        public string Name { get { return m_Name; } }

        public void Update(float groupVolume, bool groupMute, bool groupPause)
        {
            bool needsCleanup = false;
            // Destroyed sounds compare equal to null through Unity's overloaded equality; they are
            // skipped here and removed after the loop so the list is not changed while it is
            // indexed.
            for (int i = 0; i < m_Sounds.Count; i++)
            {
                if (m_Sounds[i] == null)
                {
                    needsCleanup = true;
                    continue;
                }

                m_Sounds[i].UpdateVolume(Volume*groupVolume, Mute || groupMute, Pause || groupPause);
            }

            if (needsCleanup)
            {
                m_Sounds.RemoveAll(item=>item == null);
            }
        }

        private string m_Name;
        private float m_Volume;
        private bool m_Mute;
        private bool m_Pause;
        private List<SoundBehavior> m_Sounds = new List<SoundBehavior>();
    }
}
