/*
 * Loads and saves objects through IFormatter instances chosen from SerializationConfigurable in
 * the config, with helpers for paths, Unity resources and folders. Each formatter is named by a
 * type name in a FormatterEntry and created fresh on request. Loading runs from a resource, string
 * or file down to a stream that is deserialized and cast to T; saving runs the other way. Most
 * failures are logged as warnings and become null or default values instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

using UnityEngine;

namespace GalriRo.Core
{	
	[Serializable]
	public class FormatterEntry
	{
		[CMGUIHelpers.CustomRenderField("GalriRo.Core.Editors.SerializationEditorConfig", "CustomFieldRenderCallback")]	
		private string m_Formatter;
		
		private string m_FileExtension = string.Empty;
		public string FileExtension
		{
			get {
				return m_FileExtension;
			}
		}
		
		public string Name
		{
			get {
				return m_Formatter;
			}
		}
		
		/// <summary>
		/// Resolves the stored type name and creates a new instance on every call; returns null if
		/// the name doesn't resolve or the type doesn't implement IFormatter.
		/// </summary>
		public IFormatter GetFormatter()
		{
			IFormatter ret = null;
			Type t = Type.GetType(m_Formatter);
			if(t != null) {
				ret = Activator.CreateInstance(t) as IFormatter;
			}
			return ret;
		}
	}
	
	[Serializable]
	public class SerializationConfigurable : Configurable
	{
		public enum Encoding
		{
			UTF8,
			ASCII
		}
		
		public FormatterEntry[] m_Formatters;
		public Encoding m_TextEncoding;
		
		public System.Text.Encoding GetTextEncoding()
		{
			// UTF8 is the starting value, so any enum value outside the two cases also gives UTF8.
			System.Text.Encoding enc = System.Text.Encoding.UTF8;
			switch(m_TextEncoding) {
			case Encoding.UTF8: {
				enc = System.Text.Encoding.UTF8;
			} break;
			case Encoding.ASCII: {
				enc = System.Text.Encoding.ASCII;
			} break;	
			}
			return enc;
		}
		
		public IFormatter GetFormatter(string name)
		{
			IFormatter formatter = null;
			FormatterEntry e = GetFormatterEntry(name);
			formatter = e != null ? e.GetFormatter() : formatter;
			return formatter;
		}
		
		public FormatterEntry GetFormatterEntry(string name)
		{
			FormatterEntry formatter = null;
			// Linear search for an exact name match; when names repeat the first entry wins, and
			// no match gives null.
			foreach(FormatterEntry fe in m_Formatters) {
				if(fe.Name == name) {
					formatter = fe;
					break;
				}
			}
			return formatter;
		}
		
		public IFormatter GetFormatterForExtension(string ext)
		{
			IFormatter formatter = null;
			FormatterEntry e = GetFormatterEntryForExtension(ext);
			formatter = e != null ? e.GetFormatter() : formatter;
			return formatter;
		}

		public FormatterEntry GetFormatterEntryForExtension(string ext)
		{
			FormatterEntry formatter = null;
			foreach(FormatterEntry fe in m_Formatters) {
				// Extensions are compared with ==, so the match is ordinal and case-sensitive, and
				// the first matching entry wins.
				if(fe.FileExtension == ext) {
					formatter = fe;
					break;
				}
			}
			return formatter;
		}	
		
		public FormatterEntry[] GetFormatterEntries()
		{
			return m_Formatters;
		}
		
		public IFormatter[] GetFormatters()
		{
			List<IFormatter> formatters = new List<IFormatter>();
			
			foreach(FormatterEntry fe in m_Formatters) {
				// Entries whose type name doesn't resolve are skipped, so the result can be
				// shorter than m_Formatters.
				IFormatter f = fe.GetFormatter();
				if(f != null) {
					formatters.Add(f);
				}
			}
			
			return formatters.ToArray();
		}		
	}
	
	public class SerializationConfig : IConfigurable
	{
		/// <summary>
		/// Returns a SerializationConfigurable with default field values.
		/// </summary>
		private static Configurable GetConfigurationData()
		{
			return new SerializationConfigurable();
		}
	}
	
	/// <summary>
	/// Runs a binary round trip on Start. The first run writes the test object under the persistent
	/// data path. Later runs read it back and log an error if it fails to load or differs from the
	/// defaults.
	/// </summary>
	public class SerializationTest : MonoBehaviour
	{

		[Serializable]
		public class Test
		{
			public bool m_MyBool = true;
			public int m_MyInt = 48;
		}
		
		[Serializable]
		public class TestNested
		{
			public Test m_MyNestedTest;
			public float m_MyFloat = 2.50f;
		}
		
		public SerializationTest ()
		{
		}
		
		private string GetFullPathToFileBinary()
		{
			return SerializerUtility.FullPathFromRelativePersistantDataPath("Project/Editor/Config/hello.bin");
		}
		
		private void TestBinary()
		{
			string fullFile = GetFullPathToFileBinary();
			if(!File.Exists(fullFile)) {
				TestNested data = GetTestData();
				
				string testFile = GetFullPathToFileBinary();
				SerializerUtility.SaveFileWithFormatter(testFile, data, new BinaryFormatter());
			}
			else {
				TestNested data = SerializerUtility.LoadFileWithFormatter<TestNested>(fullFile, new BinaryFormatter());
				//Validate
				if(data == null || !Validate(data)) {
					Debug.LogError("Binary Serialization Test Failed");
				}
			}
		}
		
		private TestNested GetTestData()
		{
			Test nestTest = new Test();
			return new TestNested() {
				m_MyNestedTest = nestTest
			};
		}
		
		private bool Validate(TestNested tn)
		{
			bool isOkay = false;
			TestNested data = GetTestData();
			// Compares against freshly built defaults (2.5, true and 48); all three must match.
			if(tn.m_MyFloat == data.m_MyFloat) {
				Test asTest = tn.m_MyNestedTest;
				Test original = data.m_MyNestedTest;
				if(asTest.m_MyBool == original.m_MyBool) {
					if(asTest.m_MyInt == original.m_MyInt) {
						isOkay = true;
					}
				}
			}
			
			return isOkay;
		}
		
		void Start ()
		{
			TestBinary();
		}
	}
	
	public class SerializerUtility : MonoBehaviour
	{
		public static string FullPathFromRelativeDataPath(string relativePath, bool web)
		{
			// Only the first character is checked. One leading '/' is dropped because Path.Combine
			// returns the second path alone when it is rooted. For example, "/Config/a.bin"
			// becomes "Config/a.bin" and resolves under Application.dataPath. An empty path gives
			// the data path itself.
			string _relPath = relativePath == string.Empty ? relativePath : (relativePath[0] == '/' ? relativePath.Remove(0,1) : relativePath);
			return (web && Application.isEditor ? "file://" : string.Empty) + Path.GetFullPath(CombinePath(Application.dataPath, _relPath));
		}
		
		public static string FullPathFromRelativePersistantDataPath(string relativePath)
		{
			string _relPath = relativePath == string.Empty ? relativePath : (relativePath[0] == '/' ? relativePath.Remove(0,1) : relativePath);
			return Path.GetFullPath(CombinePath(Application.persistentDataPath, _relPath));
		}
		
		public static string CombinePath(string first, string second)
		{
			return Path.Combine(first, second);
		}
		
		/// <summary>
		/// Turns a file path into the form Resources.Load expects: quotes are removed, everything
		/// up to and including "Resources/" is dropped, and the text from the last dot on is cut.
		/// For example, "Project/Resources/Config/Config.txt" has "Resources" at index 8, so the
		/// text from index 18 is "Config/Config.txt", which becomes "Config/Config". A path without
		/// "Resources" keeps its folders and loses only the extension.
		/// </summary>
		public static string ResourcesPathFromPath(string path)
		{
			string result = path;
			if(result != null) {
				result = result.Replace("\"", string.Empty);
				int ridx = result.IndexOf("Resources");
				if(ridx >= 0) {
					result = result.Substring(ridx + "Resources/".Length);
				}
				ridx = result.LastIndexOf(".");
				if(ridx >= 0) {
					result = result.Substring(0, ridx);
				}
			}
			return result;
		}
		
		public static IFormatter GetFormatterByName(string formatter)
		{
			IFormatter ret = null;
			
			// Returns null when the config has no SerializationConfigurable or no entry with this
			// name.
			SerializationConfigurable config = ConfigManager.Instance.GetData<SerializationConfigurable>();
			if(config != null) {
				ret = config.GetFormatter(formatter);
			}
		
			return ret;
		}
		
		public static System.Text.Encoding GetDefaultTextEncoding ()
		{
			System.Text.Encoding enc = System.Text.Encoding.UTF8;
			
			SerializationConfigurable config = ConfigManager.Instance.GetData<SerializationConfigurable>();
			if(config != null) {
				enc = config.GetTextEncoding();
			}
			
			return enc;
		}
		
		public static TextAsset LoadTextAssetResource(string resource)
		{
			string rpath = ResourcesPathFromPath(resource);
			// The as-cast yields null when nothing loads or the asset isn't a TextAsset.
			return Resources.Load(rpath) as TextAsset;
		}
		
		public static GameObject LoadPrefabResource(string resource)
		{
			GameObject ret = null;
			try {
				string rpath = ResourcesPathFromPath(resource);
				UnityEngine.Object prefab = Resources.Load(rpath, typeof(GameObject));
				// If nothing loads, Instantiate throws and the catch logs it, so the method
				// returns null.
				ret = GameObject.Instantiate(prefab) as GameObject;
			}
			catch(Exception e) {
				Debug.Log(e.ToString());
			}
			return ret;
			
		}	
		
		public static T LoadResourceWithFormatter<T>(string resource, IFormatter f)
		{
			T result = default(T);
			TextAsset asset = LoadTextAssetResource(resource);
			if(asset != null) {
				// A missing asset returns default(T) without logging.
				result = LoadBytesWithFormatter<T>(asset.bytes, f);
			}
			return result;
		}

		public static T LoadStringWithFormatter<T>(string str, IFormatter f)
		{
			// Encodes with the configured text encoding, the same one SaveStringWithFormatter
			// decodes with.
			byte[] byteData = GetDefaultTextEncoding().GetBytes(str);
			return LoadBytesWithFormatter<T>(byteData, f);
		}

		public static T LoadBytesWithFormatter<T>(byte[] byteArray, IFormatter f)
		{
			// The stream is closed by LoadStreamWithFormatter on success and again by this using
			// block; the second close has no effect.
			using(MemoryStream memoryStream = new MemoryStream(byteArray)) {
				return LoadStreamWithFormatter<T>(memoryStream, f);
			} 
			
		}
		
		public static T LoadFileWithFormatter<T>(string filename, IFormatter f)
		{
			try {
				// A missing or unreadable file throws here; the exception is logged as a warning
				// and default(T) is returned.
				using(FileStream fileStream = File.Open(filename, FileMode.Open, FileAccess.Read)) {
					return LoadStreamWithFormatter<T>(fileStream, f);
				}
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.LoadFileWithFormatter" + typeof(T).ToString() + ">(): Failed to deserialize a file " + filename + " (Reason: " + ex.ToString() + ")");
				return default(T);
			}
		}

		public static T LoadStreamWithFormatter<T>(Stream stream, IFormatter formatter)
		{
			try {
				// A deserialization failure, a null formatter or a result of another type (failed
				// cast) is logged and becomes default(T). The stream is closed only on success, so
				// the caller's disposal covers the failure path.
				T data = (T)formatter.Deserialize(stream);
				stream.Close();
				return data;
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.LoadStreamWithFormatter<" + typeof(T).ToString() + ">(): Failed to deserialize a stream (Reason: " + ex.ToString() + ")");
				return default(T);
			}
		}

		public static string SaveStringWithFormatter(object obj, IFormatter f)
		{
			string str = null;
			try {
				using(MemoryStream ms = new MemoryStream()) {
					SaveStreamWithFormatter(ms, obj, f);
					// Returns null on failure, since the rethrow from SaveStreamWithFormatter
					// lands in this method's catch.
					str = GetDefaultTextEncoding().GetString(ms.ToArray());
				}
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.SaveStringWithFormatter():" + f + " Failed to serialize object to a string " + obj + " (Reason: " + ex.ToString() + ")");
			}
			return str;
		}

		public static void SaveFileWithFormatter(string filename, object obj, IFormatter f)
		{
			try {
				string path = Path.GetDirectoryName(filename);
				// Any missing folders on the way to the file are created first.
				if(!Directory.Exists(path)) {
					Directory.CreateDirectory(path);
				}
				// OpenOrCreate does not truncate, so SaveStreamWithFormatter clears the length
				// before writing to drop leftover bytes.
				using(FileStream fs = File.Open(filename, FileMode.OpenOrCreate, FileAccess.Write)) {
					SaveStreamWithFormatter(fs, obj, f);
				}
			}
			catch(Exception ex) {
				// A failed save logs twice: once in SaveStreamWithFormatter and once here.
				Debug.LogWarning("SerializerUtility.SaveFileWithFormatter():" + f + " Failed to serialize object to a file " + filename + " (Reason: " + ex.ToString() + ")");
			}
		}

		public static void SaveStreamWithFormatter(Stream stream, object obj, IFormatter formatter)
		{
			try {
				// The object is serialized in memory first, so a failure leaves the stream as it was.
				MemoryStream buffer = new MemoryStream();
				formatter.Serialize(buffer, obj);
				byte[] bytes = buffer.ToArray();
				// Truncating prevents a shorter write from leaving the old tail in place.
				stream.SetLength(0);
				stream.Write(bytes, 0, bytes.Length);
				// The passed stream is closed here, so callers can't write to it afterward.
				stream.Close();
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.SaveStreamWithFormatters(): Failed to serialize object to a stream (Reason: " + ex.ToString() + ")");
				// Passed on, so the callers' own failure handling runs: a file keeps its old contents
				// and SaveStringWithFormatter returns null.
				throw;
			}
		}

		public static void RemoveFile(string filename)
		{
			try {
				// A file that doesn't exist is skipped silently; errors such as a locked file are
				// logged, not thrown.
				if(File.Exists(filename)) {
					File.Delete(filename);
				}
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.RemoveFile(): Failed to remove file: " + filename + " (Reason: " + ex.ToString() + ")");
			}
		}

		public static void AddFolder(string foldername)
		{
			try {
				if(!Directory.Exists(foldername)) {
					// CreateDirectory also creates any missing parent folders.
					Directory.CreateDirectory(foldername);
				}
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.AddFolder(): Failed to create folder: " + foldername + " (Reason: " + ex.ToString() + ")");
			}
		}
		
		public static void RemoveFolder(string foldername)
		{
			try {
				if(Directory.Exists(foldername)) {
					// Deletes recursively, removing all files and subfolders.
					Directory.Delete(foldername, true);
				}
			}
			catch(Exception ex) {
				Debug.LogWarning("SerializerUtility.RemoveFolder(): Failed to remove folder: " + foldername + " (Reason: " + ex.ToString() + ")");
			}
		}
	}
}
