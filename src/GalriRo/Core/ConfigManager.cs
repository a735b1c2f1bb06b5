/*
 * Holds game settings as one serialized table of Configurable objects keyed by type name, loaded
 * from a resource and read back by type. Callers use Instance.GetData<T>(). The first access, and
 * in the editor every access, builds a new manager by deserializing the config resource. If
 * loading fails, the manager falls back to an empty table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace GalriRo.Core
{
	[Serializable]
	public abstract class Configurable
	{
		protected Configurable()
		{
		}
		/// <summary>
		/// Gives the runtime type's full name, the same string GetData&lt;T&gt; builds from
		/// typeof(T), so an entry is found only if stored under this key; a nested type reads as
		/// "Outer+Inner".
		/// </summary>
		public string GetKey ()
		{
			return GetType().ToString();
		}
	}
	
	[Serializable]
	public class ConfigData
	{
		public Dictionary<string, Configurable> m_ConfigurationDB = new Dictionary<string, Configurable>();
	}
	
	public class ConfigManager
	{
		public const string CONFIGURATION_FILE_PATH = "Project/Resources/Config/Config";
		
		private static ConfigManager m_Instance = null;
		
		public static ConfigManager Instance
		{
			get {
				// In the editor a fresh load runs on every access, so config edits apply without
				// restarting play; a player keeps the first load.
				if(m_Instance == null || UnityEngine.Application.isEditor == true) {
					m_Instance = LoadConfigurationManager();
				}
				return m_Instance;
			}
		}
		
		public ConfigData m_ConfigData = new ConfigData(); // Serializable information
		
		public T GetData<T>() where T : Configurable
		{
			// A missing key or missing table leaves configData null, and the cast then returns
			// null rather than throwing.
			string key = typeof(T).ToString();
			
			Configurable configData = null;
			if(m_ConfigData != null) {
				m_ConfigData.m_ConfigurationDB.TryGetValue(key, out configData);
			}
			return (T)configData;
		}
		
		private static ConfigManager LoadConfigurationManager()
		{
			ConfigManager loader = new ConfigManager();
			
			ConfigData configData = null;
			
			configData = LoadConfigData(CONFIGURATION_FILE_PATH, true);
			
			// A failed load yields null; keeping the empty table makes GetData return null instead
			// of failing.
			loader.m_ConfigData = configData == null ? loader.m_ConfigData : configData; 
			
			return loader;
		}
		
		private static ConfigData LoadConfigData(string configPath, bool resource)
		{
			ConfigData configData = null;
			
			string fullConfigPath = resource ? configPath : SerializerUtility.FullPathFromRelativeDataPath(configPath, false);
			// Appends ".txt", e.g. "Project/Resources/Config/Config.txt".
			fullConfigPath += ConfigFormatterOptions.GetFormatterExtension();
			
			IFormatter formatter = ConfigFormatterOptions.GetFormatter();
			configData = resource ? SerializerUtility.LoadResourceWithFormatter<ConfigData>(fullConfigPath, formatter) :
				SerializerUtility.LoadFileWithFormatter<ConfigData>(fullConfigPath, formatter);
				
			return configData;
		}

	}
}
