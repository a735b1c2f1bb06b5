/*
 * Writes channel-tagged messages to the Unity console, filtered by the active channels in
 * LoggerConfigurable. The settings are read once, when the class's static fields initialize, and
 * are not reloaded afterward.
 */
using System;

namespace GalriRo.Core
{
	[Serializable]
	public class LoggerConfigurable : Configurable
	{
		public LogChannels[] m_ActiveLogChannels = new LogChannels[0];
		public bool m_DisplayTags = true;
	}

	public class Logger : IDeveloperEditorConfigurable
	{
		/// <summary>
		/// Read from the config; without a LoggerConfigurable entry every channel is active and tags
		/// always show.
		/// </summary>
		static LoggerConfigurable sLogConfigData = ConfigManager.Instance.GetData<LoggerConfigurable>();
		
		private static bool IsLogChannelActive(LogChannels c) 
		{
			bool ret = false;
			if(sLogConfigData != null) {
				foreach(LogChannels lc in sLogConfigData.m_ActiveLogChannels) {
					// With a config present only listed channels pass, so the default empty array
					// silences every channel.
					if(lc == c) {
						ret = true;
						break;
					}
				}
				return ret;
			}
			else return true;
		}
		
		private static string DecorateString(LogChannels c, string l)
		{
			if(sLogConfigData != null) {
				// The tag is the channel name in brackets, placed directly before the text with no
				// space.
				return sLogConfigData.m_DisplayTags ? "[" + c + "]" + l : l;
			}
			else return "[" + c + "]" + l;
		}
		
		/// <summary>
		/// Where DEBUG is undefined the compiler drops calls to these methods, including evaluation
		/// of their arguments.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Log(LogChannels c, string l)
		{
			if(IsLogChannelActive(c)) {
				UnityEngine.Debug.Log(DecorateString(c, l));
			}
		}
		
		[System.Diagnostics.Conditional("DEBUG")]
		public static void LogError(LogChannels c, string l)
		{
			if(IsLogChannelActive(c)) {
				UnityEngine.Debug.LogError(DecorateString(c, l));
			}
		}
		
		[System.Diagnostics.Conditional("DEBUG")]
		public static void LogWarn(LogChannels c, string l)
		{
			if(IsLogChannelActive(c)) {
				UnityEngine.Debug.LogWarning(DecorateString(c, l));
			}
		}
	
		private static Configurable GetConfigurationData()
		{
			return new LoggerConfigurable();	
		}
		
	}
}
