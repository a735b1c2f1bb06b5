using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace GalriRo.Core
{
	/// <summary>
	/// Base of the data saved through UserPersistence.
	/// </summary>
	[Serializable]
	public abstract class PersistentData
	{
	}
	
	/// <summary>
	/// Names one save slot; the two strings name its file.
	/// </summary>
	public class DataKey
	{
		private string m_Group;
		private string m_Name;
		private bool m_Flag;
		
		public DataKey(string group, string name, bool flag)
		{
			m_Group = group;
			m_Name = name;
			m_Flag = flag;
		}
		
		public string FileName
		{
			get {
				return m_Group + "_" + m_Name + ConfigFormatterOptions.GetFormatterExtension();
			}
		}
	}
	
	/// <summary>
	/// Keeps each key's data in one file under Application.persistentDataPath, written and read with
	/// the config's formatter.
	/// </summary>
	public class UserPersistence
	{
		private static UserPersistence m_Instance = null;
		public static UserPersistence Instance
		{
			get {
				if(m_Instance == null) {
					m_Instance = new UserPersistence();
				}
				return m_Instance;
			}
		}
		
		private string PathFor(DataKey key)
		{
			return SerializerUtility.FullPathFromRelativePersistantDataPath(key.FileName);
		}
		
		/// <summary>
		/// Returns null when nothing was saved under the key.
		/// </summary>
		public T LoadData<T>(DataKey key) where T : PersistentData
		{
			string path = PathFor(key);
			if(!System.IO.File.Exists(path)) {
				return null;
			}
			IFormatter formatter = ConfigFormatterOptions.GetFormatter();
			return SerializerUtility.LoadFileWithFormatter<T>(path, formatter);
		}
		
		public void SaveData(DataKey key, PersistentData data)
		{
			IFormatter formatter = ConfigFormatterOptions.GetFormatter();
			SerializerUtility.SaveFileWithFormatter(PathFor(key), data, formatter);
		}
	}
}
