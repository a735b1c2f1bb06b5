using System;
using System.Collections.Generic;

namespace GalriRo.Core
{
	/// <summary>
	/// The user's option values, as the UserOptionsConfigurable entry of the config holds them.
	/// </summary>
	public class UserOptions
	{
		[Serializable]
		public class UserOptionsConfigurable : Configurable
		{
			public Dictionary<string, string> m_Options = new Dictionary<string, string>();
		}
		
		private static UserOptions m_Instance = null;
		public static UserOptions Instance
		{
			get {
				if(m_Instance == null) {
					m_Instance = new UserOptions();
				}
				return m_Instance;
			}
		}
		
		private Dictionary<string, string> m_Options = new Dictionary<string, string>();
		
		private UserOptions()
		{
			UserOptionsConfigurable configurable = ConfigManager.Instance.GetData<UserOptionsConfigurable>();
			if(configurable != null && configurable.m_Options != null) {
				m_Options = configurable.m_Options;
			}
		}
		
		/// <summary>
		/// A key the options do not hold gives defaultValue.
		/// </summary>
		public string GetString(string key, string defaultValue)
		{
			string value = null;
			if(!m_Options.TryGetValue(key, out value)) {
				value = defaultValue;
			}
			return value;
		}
	}
}
