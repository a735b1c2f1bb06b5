// Stand-in for the engine's player loop: the host API (scenes, prefabs, frames, input) that only the player and tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static int s_TemplateDepth, s_LoadingDepth, s_Frame;
		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> s_Modules = new List<Component>();
		static readonly List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		internal static int s_PendingRequests;

		/// <summary>What GUILayout and Graphics.Blit drew in the last frame.</summary>
		public static readonly List<string> Drawn = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; internal set; }
		public static int PendingRequests { get { return s_PendingRequests; } }
		public static IList<GameObject> Roots { get { return s_Roots.ToArray(); } }
		public static string PersistentDataPath { set { Application.s_PersistentDataPath = value; } }

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
		public static void RegisterPrefab(string path, Func<GameObject> build) { s_PrefabBuilders[path] = build; }

		/// <summary>Builds the registered scene into the running one; Awake and OnEnable run once all of it exists.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build)) throw new ArgumentException("Scene '" + name + "' is not registered");
			s_LoadingDepth++;
			try { build(); }
			finally { EndLoad(); }
		}

		public static void SetScreen(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
		public static void SetMouse(Vector2 position) { Input.s_MousePosition = position; }
		public static void PressKey(KeyCode key) { s_KeysDown.Add(key); }

		public static void Reset()
		{
			foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
			s_Roots.Clear(); s_Behaviours.Clear(); s_Modules.Clear(); s_Pending.Clear();
			s_DestroyQueue.Clear(); s_Coroutines.Clear(); s_Scenes.Clear(); s_PrefabBuilders.Clear(); s_Prefabs.Clear();
			s_KeysDown.Clear(); Drawn.Clear(); OpenedUrls.Clear();
			s_TemplateDepth = s_LoadingDepth = s_Frame = 0;
			QuitRequested = false;
			Time.s_Time = 0; Time.s_DeltaTime = 0; Time.timeScale = 1;
			Application.targetFrameRate = -1;
			SetScreen(1024, 768);
			SetMouse(Vector2.zero);
		}

		/// <summary>One frame: Start, physics, Update, coroutines, OnGUI, image effects, audio, then destroys.</summary>
		public static void Step(float deltaTime)
		{
			s_Frame++;
			Time.s_DeltaTime = deltaTime * Time.timeScale;
			Time.s_Time += Time.s_DeltaTime;
			Drawn.Clear();
			foreach (MonoBehaviour b in s_Behaviours.ToArray()) {
				if (b.m_Live && !b.m_Started) {
					b.m_Started = true;
					if (Call(b, "Start", new object[0]) is IEnumerator routine) StartCoroutine(b, routine);
				}
			}
			Physics.Simulate(Time.s_DeltaTime);
			// Unlike Unity, no FixedUpdate or LateUpdate is ever called: physics steps once per
			// frame with the frame's delta, and only Update runs between Start and the coroutines.
			foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (b.m_Live && b.m_Started) Call(b, "Update", new object[0]);
			RunCoroutines();
			// OnGUI runs once per frame here, whereas Unity calls it for each GUI event, several
			// times a frame.
			foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (b.m_Live) Call(b, "OnGUI", new object[0]);
			foreach (Camera cam in s_Modules.OfType<Camera>().ToArray()) {
				if (!cam.enabled || !cam.gameObject.activeInHierarchy) continue;
				foreach (Component c in cam.gameObject.m_Components.ToArray()) {
					// Each OnRenderImage call gets two fresh 1x1 render textures, where Unity
					// passes the camera's rendered image and its real destination.
					if (c is MonoBehaviour mb && mb.m_Live) Call(mb, "OnRenderImage", new object[] { new RenderTexture(1, 1, 0), new RenderTexture(1, 1, 0) });
				}
			}
			foreach (AudioSource source in s_Modules.OfType<AudioSource>()) source.Advance(deltaTime);
			while (s_DestroyQueue.Count > 0) {
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			s_KeysDown.Clear();
		}

		internal static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (s_Prefabs.TryGetValue(path, out prefab)) return prefab;
			Func<GameObject> build;
			if (!s_PrefabBuilders.TryGetValue(path, out build)) return null;
			s_TemplateDepth++;
			try { prefab = build(); }
			finally { s_TemplateDepth--; }
			s_Prefabs[path] = prefab;
			return prefab;
		}

		internal static void OnComponentAdded(Component c)
		{
			if (c.m_GameObject.m_IsTemplate) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) { s_Modules.Add(c); return; }
			s_Behaviours.Add(mb);
			if (s_LoadingDepth > 0) s_Pending.Add(mb);
			else Refresh(mb);
		}

		static void EndLoad()
		{
			if (--s_LoadingDepth > 0) return;
			MonoBehaviour[] pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (MonoBehaviour mb in pending) Refresh(mb);
		}

		internal static void Refresh(GameObject go)
		{
			foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Refresh(mb);
		}

		/// <summary>Awake on first activation, then OnEnable/OnDisable as the behaviour goes live or not.</summary>
		internal static void Refresh(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject.m_IsTemplate || s_LoadingDepth > 0) return;
			bool active = mb.m_GameObject.activeInHierarchy;
			if (active && !mb.m_Awoken) {
				mb.m_Awoken = true;
				Call(mb, "Awake", new object[0]);
			}
			bool live = mb.m_Awoken && mb.m_Enabled && mb.m_GameObject.activeInHierarchy && !mb.m_Destroyed;
			if (live != mb.m_Live) {
				mb.m_Live = live;
				Call(mb, live ? "OnEnable" : "OnDisable", new object[0]);
			}
		}

		internal static void Invoke(Component c, string method, object value)
		{
			Call(c, method, value == null ? new object[0] : new object[] { value });
		}

		/// <summary>
		/// Calls a message method, public or private, declared on the type or a base class. A message
		/// with an argument also reaches a method without parameters, as the engine does.
		/// </summary>
		static object Call(Component c, string method, object[] args)
		{
			MethodInfo[] candidates = Methods(c.GetType(), method);
			foreach (MethodInfo m in candidates) {
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				object[] converted = new object[args.Length];
				bool ok = true;
				for (int i = 0; i < ps.Length && ok; i++) ok = TryConvert(args[i], ps[i].ParameterType, out converted[i]);
				if (ok) return Run(c, m, converted);
			}
			foreach (MethodInfo m in candidates) {
				if (m.GetParameters().Length == 0) return Run(c, m, new object[0]);
			}
			return null;
		}

		static object Run(Component c, MethodInfo m, object[] args)
		{
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		static bool TryConvert(object value, Type type, out object result)
		{
			result = value;
			if (value == null) return !type.IsValueType;
			if (type.IsInstanceOfType(value)) return true;
			try {
				if (type.IsEnum) { result = value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value); return true; }
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) { result = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture); return true; }
			}
			catch (Exception) { }
			return false;
		}

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
			}
			return s_Methods[(type, name)] = list.ToArray();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine(owner, routine);
			co.m_LastFrame = s_Frame;
			Advance(co);
			if (!co.m_Done) s_Coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (true) {
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
				if (!more) {
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = yielded;
				if (yielded is WaitForSeconds w) co.m_ResumeAt = Time.s_Time + w.m_Seconds - 1e-6;
				return;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (co.m_Wait is WaitForSeconds) return Time.s_Time >= co.m_ResumeAt;
			if (co.m_Wait is AsyncOperation op) return op.isDone;
			if (co.m_Wait is WWW www) return www.isDone;
			if (co.m_Wait is Coroutine other) return other.m_Done;
			// Any other yield, null or not, resumes on the next frame after Update; Unity holds
			// WaitForEndOfFrame to the end of the same frame and WaitForFixedUpdate to the next
			// physics step.
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_Coroutines.ToArray()) {
				if (co.m_Done || co.m_LastFrame == s_Frame) continue;
				if (Object.IsNull(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
				if (!Ready(co)) continue;
				co.m_LastFrame = s_Frame;
				Advance(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void QueueDestroy(Object o) { s_DestroyQueue.Add(o); }

		static void DestroyNow(Object o)
		{
			if (o.m_Destroyed) return;
			if (o is GameObject go) {
				List<GameObject> tree = new List<GameObject>();
				Gather(go, tree);
				List<Component> comps = tree.SelectMany(g => g.m_Components).ToList();
				foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>()) {
					if (mb.m_Live) { mb.m_Live = false; Call(mb, "OnDisable", new object[0]); }
				}
				foreach (MonoBehaviour mb in comps.OfType<MonoBehaviour>()) if (mb.m_Awoken) Call(mb, "OnDestroy", new object[0]);
				foreach (Component c in comps) Forget(c);
				foreach (GameObject g in tree) g.m_Destroyed = true;
				Transform parent = go.transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.transform);
				else s_Roots.Remove(go);
			}
			else if (o is Component c && !(c is Transform)) {
				if (c is MonoBehaviour mb) {
					if (mb.m_Live) { mb.m_Live = false; Call(mb, "OnDisable", new object[0]); }
					if (mb.m_Awoken) Call(mb, "OnDestroy", new object[0]);
				}
				Forget(c);
				c.m_GameObject.m_Components.Remove(c);
			}
			else o.m_Destroyed = true;
		}

		static void Gather(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.transform.m_Children) Gather(child.gameObject, tree);
		}

		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb) s_Behaviours.Remove(mb);
			else s_Modules.Remove(c);
		}

		/// <summary>
		/// Deep clone of a hierarchy with its components; fields are copied and references to objects
		/// inside the cloned hierarchy point at their copies. Awake runs once the whole clone exists.
		/// </summary>
		internal static GameObject Clone(GameObject source, out Dictionary<Object, Object> map)
		{
			s_LoadingDepth++;
			int templateDepth = s_TemplateDepth;
			s_TemplateDepth = 0;
			try {
				map = new Dictionary<Object, Object>();
				GameObject root = CloneTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray()) {
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
				root.name = source.name + "(Clone)";
				return root;
			}
			finally {
				s_TemplateDepth = templateDepth;
				EndLoad();
			}
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform, st = src.transform;
			t.localPosition = st.localPosition;
			t.localScale = st.localScale;
			t.localEulerAngles = st.localEulerAngles;
			if (parent != null) t.SetParentRaw(parent);
			foreach (Component c in src.m_Components) {
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				OnComponentAdded(copy);
			}
			foreach (Transform child in st.m_Children.ToArray()) CloneTree(child.gameObject, t, map);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				// Every instance field is copied, private and non-serialized ones included;
				// Unity's Instantiate copies only serialized fields and leaves the others at their
				// defaults.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			if (value is Object o) return map.TryGetValue(o, out mapped) ? mapped : value;
			if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
				Array copy = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0])) {
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Arrays and lists of non-Object elements, and any other class instance, come back as
			// the same reference, so the clone shares them with its source; Unity's Instantiate
			// gives the copy its own serialized values.
			return value;
		}

		/// <summary>By name, or by an "a/b" path whose last parts match the object and its parents ("/a/b" from a root).</summary>
		internal static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			bool anchored = parts[0].Length == 0;
			int first = anchored ? 1 : 0;
			foreach (GameObject root in s_Roots.ToArray()) {
				GameObject found = FindIn(root, parts, first, anchored);
				if (found != null) return found;
			}
			return null;
		}

		static GameObject FindIn(GameObject go, string[] parts, int first, bool anchored)
		{
			if (go.m_Destroyed || !go.m_ActiveSelf) return null;
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i >= first && t != null && t.name == parts[i]) { t = t.m_Parent; i--; }
			if (i < first && (!anchored || t == null)) return go;
			foreach (Transform child in go.transform.m_Children.ToArray()) {
				GameObject found = FindIn(child.gameObject, parts, first, anchored);
				if (found != null) return found;
			}
			return null;
		}
	}
}
