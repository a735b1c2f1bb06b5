/*
 * Groups named sound channels under one volume, mute and pause setting, and passes the manager's
 * master values through to them. Each frame SoundManager calls Update, which combines master and
 * group values and hands them to every channel. Channel lookups are by name; setters and sound
 * registration for an unknown channel do nothing, and GetSoundChannelVolume returns 0 for one. The
 * serializable entry classes below describe the groups and channels that SoundManager builds from
 * configuration.
 */
namespace GalriRo.Core
{
    using System;
    using System.Collections.Generic;

    public class SoundGroup
    {
        public SoundGroup(string name, float volume)
        {
            m_Name = name;
            m_Volume = volume;
        }

        public float Volume { get { return m_Volume; } set { if (m_Volume != value) m_Volume = value; } }
        public bool Mute { get { return m_Mute; } set { if (m_Mute != value) m_Mute = value; } }
        public bool Pause { get { return m_Pause; } set { if (m_Pause != value) m_Pause = value; } }

        public void SetSoundChannelVolume(string channel, float volume) 
        {
            SoundChannel soundChannel = null;   
            if(m_SoundChannelDB.TryGetValue(channel, out soundChannel))
            {
                soundChannel.Volume = volume;
            }
        }

        /// <summary>
        /// Returns 0 both for an unknown channel and for a channel set to 0, so the two cannot be
        /// told apart here.
        /// </summary>
        public float GetSoundChannelVolume(string channel)
        {
            float volume = 0;
            SoundChannel soundChannel = null;   
            if(m_SoundChannelDB.TryGetValue(channel, out soundChannel))
            {
                volume = soundChannel.Volume;
            }

            return volume;
        }

        public void SetSoundChannelMute(string channel, bool mute) 
        {
            SoundChannel soundChannel = null;   
            if(m_SoundChannelDB.TryGetValue(channel, out soundChannel))
            {
                soundChannel.Mute = mute;
            }
        }

        public void SetSoundChannelPause(string channel, bool pause) 
        {
            SoundChannel soundChannel = null;   
            if(m_SoundChannelDB.TryGetValue(channel, out soundChannel))
            {
                soundChannel.Pause = pause;
            }
        }

        public string Name { get { return m_Name; } }

        /// <summary>
        /// Multiplies group volume into master volume and ORs mute and pause. Example: master 1.0
        /// and group 0.5 pass 0.5 to each channel.
        /// </summary>
        public void Update(float masterVolume, bool masterMute, bool masterPause)
        {
            foreach (var item in m_SoundChannelDB)
            {
                item.Value.Update(Volume*masterVolume, Mute || masterMute, Pause || masterPause);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a channel with the same name is already in this group.
        /// </summary>
        public void AddSoundChannel(SoundChannel channel)
        {
            m_SoundChannelDB.Add(channel.Name, channel);
        }

        public void AddSound(string channelName, SoundBehavior sound)
        {
            SoundChannel channel = null;
            if(m_SoundChannelDB.TryGetValue(channelName, out channel))
            {
                channel.AddSound(sound);
            }
        }

        public void RemoveSound(string channelName, SoundBehavior sound)
        {
            SoundChannel channel = null;
            if(m_SoundChannelDB.TryGetValue(channelName, out channel))
            {
                channel.RemoveSound(sound);
            }
        }

        private string m_Name;
        private bool m_Mute;
        private bool m_Pause;
        private Dictionary<string, SoundChannel> m_SoundChannelDB = new Dictionary<string, SoundChannel>();
        /// <summary>
        /// Defaults to 1.0 so an unset group does not change the volume product.
        /// </summary>
        private float m_Volume = 1.0f;
    }

    [Serializable]
    public class SoundChannelEntry
    {
        public string m_Name = "SoundFX_1";
        public float m_Volume = 1.0f;
    }

    [Serializable]
    public class SoundGroupEntry
    {
        public string m_Name = "SoundFX";
        public float m_Volume = 1.0f;
        /// <summary>
        /// A group entry with no channel entries produces no group in SoundManager.Initialize.
        /// </summary>
        public SoundChannelEntry[] m_ChannelEntries = new SoundChannelEntry[0];
    }

    [Serializable]
    public class SoundGroupConfigurable : Configurable
    {
        [CMGUIHelpers.CustomRenderField("GalriRo.Core.Editors.SoundManagerEditorConfig", "CustomFieldRenderCallback")]
        public string m_TypeName = string.Empty;

        public SoundGroupEntry[] GroupEntries = new SoundGroupEntry[0];
    }
}
