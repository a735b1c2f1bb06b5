// Stand-in for the engine's runtime services: Application, Time, Screen, Input, Resources, Debug, SystemInfo, coroutine yields and WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Serves the engine's static services from this machine and from fixed defaults. Time, mouse
	/// and key state come from internal fields and Host. URL and quit requests are recorded on
	/// Host, and WWW sends a real HTTP POST counted in Host's pending requests.
	/// </summary>
	public static class Application
	{
		internal static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

		public static int targetFrameRate = -1;
		/// <summary>
		/// Always false in this stub, unlike Unity, which gives true when running inside the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get { return s_PersistentDataPath; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Only these five languages are recognised; any other culture gives Unknown, where
				// Unity reports many more languages.
				switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
				case "en": return SystemLanguage.English;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "it": return SystemLanguage.Italian;
				case "es": return SystemLanguage.Spanish;
				default: return SystemLanguage.Unknown;
				}
			}
		}

		public static void OpenURL(string url)
		{
			Host.OpenedUrls.Add(url);
			Console.WriteLine("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Host.QuitRequested = true;
			Console.WriteLine("Application.Quit");
		}

		/// <summary>Builds the scene registered under that name into the running one.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			Host.LoadScene(levelName);
			return new AsyncOperation();
		}
	}

	public static class Time
	{
		internal static double s_Time;
		internal static float s_DeltaTime;

		public static float timeScale = 1f;
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float time { get { return (float)s_Time; } }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1024 by 768 in this stub, where Unity reports the real screen or window size.
		/// </summary>
		internal static int s_Width = 1024, s_Height = 768;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static ScreenOrientation orientation = ScreenOrientation.AutoRotation;
		public static int sleepTimeout;
	}

	public static class Input
	{
		internal static Vector3 s_MousePosition;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static bool GetKeyDown(KeyCode key) { return Host.s_KeysDown.Contains(key); }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset(string name, byte[] bytes) { this.name = name; m_Bytes = bytes; }
		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
	}

	public static class Resources
	{
		/// <summary>A prefab registered by the host under the path, else a TextAsset read from "&lt;path&gt;.*" under any Resources folder below the data path.</summary>
		public static Object Load(string path)
		{
			GameObject prefab = Host.LoadPrefab(path);
			if (prefab != null) return prefab;
			foreach (string dir in Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories)) {
				string full = Path.Combine(dir, path);
				string folder = Path.GetDirectoryName(full);
				if (!Directory.Exists(folder)) continue;
				string file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault();
				if (file != null) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			}
			return null;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object found = Load(path);
			return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
		}

		/// <summary>
		/// Unloads nothing and returns an operation that is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	/// <summary>Read from this machine.</summary>
	public static class SystemInfo
	{
		static string Read(string file, string fallback)
		{
			try { return File.Exists(file) ? File.ReadAllText(file).Trim() : fallback; }
			catch (Exception) { return fallback; }
		}

		public static string deviceUniqueIdentifier { get { return Read("/etc/machine-id", Environment.MachineName); } }
		public static string deviceModel { get { return Read("/sys/devices/virtual/dmi/id/product_name", RuntimeInformation.OSArchitecture.ToString()); } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal double m_ResumeAt;
		internal int m_LastFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Stack.Push(routine);
		}
	}

	/// <summary>A real HTTP POST that runs beside the frame loop; a coroutine yielding it resumes once it is done.</summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task m_Request;
		string m_Error, m_Text = string.Empty;

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			System.Threading.Interlocked.Increment(ref Host.s_PendingRequests);
			m_Request = Post(url, postData, headers);
		}

		async Task Post(string url, byte[] postData, Hashtable headers)
		{
			try {
				ByteArrayContent content = new ByteArrayContent(postData);
				content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				foreach (DictionaryEntry h in headers) {
					content.Headers.Remove(h.Key.ToString());
					content.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
				}
				using (HttpResponseMessage response = await s_Client.PostAsync(url, content).ConfigureAwait(false)) {
					m_Text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) {
				m_Error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
			}
			finally {
				System.Threading.Interlocked.Decrement(ref Host.s_PendingRequests);
			}
		}

		public bool isDone { get { return m_Request.IsCompleted; } }
		public string error { get { return isDone ? m_Error : null; } }
		public string text { get { return isDone ? m_Text : string.Empty; } }
		public void Dispose() { }
	}
}
