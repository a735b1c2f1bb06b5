/*
 * Central singleton that owns the sound group table and drives every registered sound each frame.
 * Instance finds or creates a GameObject by name and, if it lacks a manager, adds one whose type
 * and groups come from the SoundGroupConfigurable data. Update walks the groups with the master
 * volume, mute and pause; groups pass values on to channels and channels to
 * SoundBehavior.UpdateVolume. All name lookups miss silently: setters do nothing, getters return
 * 0.
 */
namespace GalriRo.Core
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    public class SoundManager : MonoBehaviour
    {
        #region members

        private static SoundManager m_Instance = null;
        private const string SOUND_MANAGER_NAME = "SoundManager";

        private AudioListener m_AudioListener;

        private bool m_MasterMute;
        private bool m_MasterPause;
        private float m_MasterVolume = 1.0f;
        private Dictionary<string, SoundGroup> m_SoundGroupDB = new Dictionary<string, SoundGroup>();
        /// <summary>
        /// Shared by SoundBehavior.Play for random clip choice.
        /// </summary>
        private System.Random m_Random = new System.Random();

        #endregion

        #region Properties

        public System.Random RandomObj { get { return m_Random; } }

        public static SoundManager Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    // An existing object with this name is reused, but only its SoundManager
                    // component is taken; if it has none, one is added below.
                    GameObject gameObject = GameObject.Find(SOUND_MANAGER_NAME);
                    if (gameObject != null)
                    {
                        m_Instance = gameObject.GetComponent<SoundManager>();
                    }
                    else
                    {
                        gameObject = new GameObject(SOUND_MANAGER_NAME);
                        // Only a newly created object is kept across scene loads; a found object
                        // keeps its own lifetime.
                        DontDestroyOnLoad(gameObject);
                    }

                    // If creation fails, m_Instance stays null and the next access tries again.
                    if (m_Instance == null)
                    {
                        m_Instance = CreateSoundManager(gameObject);
                    }
                }

                return m_Instance;
            }
        }

        public AudioListener Listener
        {
            get { return m_AudioListener; }
        }

        public float MasterVolume { get { return m_MasterVolume; } set { if (m_MasterVolume != value) m_MasterVolume = value; } }
        public bool MasterMute { get { return m_MasterMute; } set { if (m_MasterMute != value) m_MasterMute = value; } }
        public bool MasterPause { get { return m_MasterPause; } set { if (m_MasterPause != value) m_MasterPause = value; } }

        public void SetSoundGroupVolume(string groupName, float volume)
        {
            SoundGroup soundGroup = null;
            if(m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.Volume = volume;
            }
        }

        public float GetSoundGroupVolume(string groupName)
        {
            float volume = 0;
            SoundGroup soundGroup = null;
            if(m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                volume = soundGroup.Volume;
            }

            return volume;
        }
        
        public void SetSoundGroupMute(string groupName, bool mute)
        {
            SoundGroup soundGroup = null;
            if(m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.Mute = mute;
            }
        }

        public void SetSoundGroupPause(string groupName, bool pause)
        {
            SoundGroup soundGroup = null;
            if (m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.Pause = pause;
            }
        }

        public void SetSoundChannelVolume(string groupName, string channel, float volume)
        {
            SoundGroup soundGroup = null;
            if (m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.SetSoundChannelVolume(channel, volume);
            }
        }

        public float GetSoundChannelVolume(string groupName, string channel)
        {
            float volume = 0;
            SoundGroup soundGroup = null;
            if (m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                volume = soundGroup.GetSoundChannelVolume(channel);
            }
            return volume;
        }

        public void SetSoundChannelMute(string groupName, string channel, bool mute)
        {
            SoundGroup soundGroup = null;
            if (m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.SetSoundChannelMute(channel, mute);
            }
        }

        public void SetSoundChannelPause(string groupName, string channel, bool pause)
        {
            SoundGroup soundGroup = null;
            if (m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.SetSoundChannelPause(channel, pause);
            }
        }

        /// <summary>
        /// Override point called after the group table is built, so subclasses see every group and
        /// channel.
        /// </summary>
        protected virtual void OnInitialize() { }

        #endregion

        #region Methods

        public void AddSound(string groupName, string channelName, SoundBehavior sound)
        {
            SoundGroup soundGroup = null;
            if(m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.AddSound(channelName, sound);
            }
        }

        public void RemoveSound(string groupName, string channelName, SoundBehavior sound)
        {
            SoundGroup soundGroup = null;
            if(m_SoundGroupDB.TryGetValue(groupName, out soundGroup))
            {
                soundGroup.RemoveSound(channelName, sound);
            }
        }

        #endregion

        /// <summary>
        /// Pushes master values down each frame; mute and pause changes reach sounds only through
        /// this call.
        /// </summary>
        private void Update()
        {
            foreach (var item in m_SoundGroupDB)
            {
                item.Value.Update(MasterVolume, MasterMute, MasterPause);
            }
        }

        private static SoundManager CreateSoundManager(GameObject obj)
        {
            SoundManager soundManager = null;

            // Without configuration data no manager is added and null is returned.
            SoundGroupConfigurable soundManagerData = ConfigManager.Instance.GetData<SoundGroupConfigurable>();
            if (soundManagerData != null)
            {
                Type type = Type.GetType(soundManagerData.m_TypeName);
                // The as cast yields null if the named type is not a SoundManager, and then no
                // listener is added.
                soundManager = obj.AddComponent(type) as SoundManager;
                if(soundManager != null)
                {
                    soundManager.m_AudioListener = obj.AddComponent<AudioListener>();
                    soundManager.Initialize(soundManagerData);
                }
            }
            
            return soundManager;
        }

        /// <summary>
        /// Builds groups from channel entries: repeated group names merge their channels, and the
        /// group volume comes from the first entry with that name. Example: two entries named
        /// SoundFX with volumes 1.0 and 0.5 give one group at 1.0 holding both sets of channels.
        /// </summary>
        private void Initialize(SoundGroupConfigurable c)
        {
            // Replaces any existing table, dropping earlier registrations.
            m_SoundGroupDB = new Dictionary<string, SoundGroup>();
            foreach(SoundGroupEntry entry in c.GroupEntries)
            {
                foreach (SoundChannelEntry channelEntry in entry.m_ChannelEntries)
                {
                    SoundChannel channel = new SoundChannel(channelEntry.m_Name, channelEntry.m_Volume);
                    if (m_SoundGroupDB.ContainsKey(entry.m_Name))
                    {
                        m_SoundGroupDB[entry.m_Name].AddSoundChannel(channel);
                    }
                    else
                    {
                        SoundGroup group = new SoundGroup(entry.m_Name, entry.m_Volume);
                        group.AddSoundChannel(channel);
                        m_SoundGroupDB.Add(entry.m_Name, group);
                    }
                }
            }

            OnInitialize();
        }
    }
}
