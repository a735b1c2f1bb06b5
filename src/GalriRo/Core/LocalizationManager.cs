/*
 * Exposes the language list and default language taken from LocalizationConfigurable in the
 * config. Instance builds a manager and copies both values through RefreshData. In the editor this
 * repeats on every access so config edits apply at once, while a player keeps the first copy.
 */
using System;

namespace GalriRo.Core
{
	public class LocalizationManager : IConfigurable
	{
		[Serializable]
		public class LocalizationConfigurable : Configurable
		{		
			/// <summary>
			/// "en-US" matches the hyphenated form built by LocalizationContext.BuildLanguageID.
			/// </summary>
			public string m_DefaultLanguage = "en-US";
			
			public string[] m_Languages = 
				{
					"en-US"
				};
				
		}
		
		private static LocalizationManager m_Instance = null;
		public static LocalizationManager Instance
		{
			get {
				if(m_Instance == null || UnityEngine.Application.isEditor == true) {
					m_Instance = new LocalizationManager();
					m_Instance.RefreshData();
				}
				return m_Instance;
			}
		}
		
		private string[] m_Languages;
		public string[] Languages
		{
			get {
				return m_Languages;
			}
		}
		
		private string m_DefaultLanguage;
		public string DefaultLanguage
		{
			get {
				return m_DefaultLanguage;
			}
		}
		
		private static Configurable GetConfigurationData()
		{
			return new LocalizationConfigurable();
		}
		
		public void RefreshData()
		{
			// Reload the configuration data
			LocalizationConfigurable configurable = ConfigManager.Instance.GetData<LocalizationConfigurable>();
			
			m_Languages = configurable.m_Languages;
			m_DefaultLanguage = configurable.m_DefaultLanguage;
		}
	}
}
