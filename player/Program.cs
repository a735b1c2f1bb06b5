/*
 * Runs the game headlessly from a script on standard input: it fixes the culture, resets the host,
 * reads the data path and unlock flag from the arguments, builds the first scene and steps one
 * frame. Each later line is echoed and handed to Run, which turns it into simulated input or
 * messages and then advances frames through Frame. Frame steps Host by 1/targetFrameRate seconds
 * and, while requests are pending, also sleeps that long in real time. The show command walks the
 * live hierarchy through the two Describe overloads and prints one summary line per active object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host's part: builds the scenes, loads "Landing" and runs frames of 1/targetFrameRate of simulated
/// time, reading one command a line from stdin, until end of input or Application.Quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		// Both the thread default and the current culture are invariant, so numbers and vectors
		// printed by Describe look the same on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Host.Reset();
		for (int i = 0; i < args.Length; i++) {
			// The value after --data is consumed by ++i; a --data with nothing after it is
			// ignored.
			if (args[i] == "--data" && i + 1 < args.Length) Host.PersistentDataPath = Path.GetFullPath(args[++i]);
		}
		string metricsUrl = Environment.GetEnvironmentVariable("METRICS_URL");
		if (!string.IsNullOrEmpty(metricsUrl)) ClientSDK.Utils.Metrics.APIUrl = metricsUrl;

		Scenes.Register(args.Contains("--unlocked"));
		Host.LoadScene("Landing");
		Frame();

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			// A throwing command, such as one missing an argument, prints the exception and skips
			// its trailing Frame; reading goes on.
			try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
			catch (Exception e) { Console.WriteLine("Exception: " + e); }
		}

		// Requests still on their way (metrics) are given a few seconds to finish.
		Stopwatch clock = Stopwatch.StartNew();
		// Frame sleeps one frame's length while requests are pending, so this loop gives them
		// about five seconds of wall-clock time.
		while (!Host.QuitRequested && Host.PendingRequests > 0 && clock.Elapsed.TotalSeconds < 5) {
			Frame();
		}
		return 0;
	}

	/// <summary>While a request is on its way, frames keep to real time, as on a device.</summary>
	static void Frame()
	{
		float dt = FrameTime;
		Host.Step(dt);
		if (Host.PendingRequests > 0) System.Threading.Thread.Sleep((int)(dt * 1000));
	}

	/// <summary>
	/// A rate of zero or less, as Reset leaves it, gives 30 frames a second: dt = 1/30 ≈ 0.0333 s.
	/// </summary>
	static float FrameTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); } }

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static Vector2 Point(string[] c, int at) { return new Vector2(F(c[at]), F(c[at + 1])); }

	static void Run(string[] c)
	{
		switch (c[0]) {
		case "wait":
			// At 30 fps, "wait 1" steps 30 frames: the 1e-4 slack stops float rounding, which may
			// leave t a hair under 1 after thirty steps, from adding a 31st.
			for (float t = 0, end = F(c[1]); t < end - 1e-4f && !Host.QuitRequested; t += FrameTime) Frame();
			return;
		case "send":
			GameObject target = GameObject.Find(c[1]);
			if (target == null) Console.WriteLine("send: no active object " + c[1]);
			else target.SendMessage(c[2], c.Length > 3 ? Argument(c[3]) : null);
			break;
		case "tap":
			Host.SetMouse(Point(c, 1));
			// The mouse was moved first so handlers reading Input.mousePosition see the tap point;
			// Guard logs a handler's exception, so the trailing Frame still runs.
			Guard(() => FingerGestures.RaiseTap(Point(c, 1)));
			break;
		case "doubletap":
			Host.SetMouse(Point(c, 1));
			Guard(() => FingerGestures.RaiseDoubleTap(Point(c, 1)));
			break;
		case "drag":
			Drag(Point(c, 1), Point(c, 3));
			return;
		case "pinch":
			// Two fingers 200 pixels apart around the screen centre, e.g. (412, 384) and (612,
			// 384) on 1024x768; the command's number is the pinch delta.
			Vector2 p1 = new Vector2(Screen.width / 2f - 100, Screen.height / 2f), p2 = new Vector2(Screen.width / 2f + 100, Screen.height / 2f);
			Guard(() => FingerGestures.RaisePinchBegin(p1, p2));
			Frame();
			Guard(() => FingerGestures.RaisePinchMove(p1, p2, F(c[1])));
			break;
		case "key":
			// Key names match case-insensitively; Host clears pressed keys at the end of every
			// Step, so the press lasts through the trailing Frame only.
			Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), c[1], true));
			break;
		case "screen":
			Host.SetScreen(int.Parse(c[1]), int.Parse(c[2]));
			break;
		case "scene":
			Application.LoadLevelAdditiveAsync(c[1]);
			break;
		case "show":
			Show(c.Length > 1 ? string.Join(" ", c.Skip(1)) : null);
			return;
		default:
			Console.WriteLine("unknown command: " + c[0]);
			return;
		}
		// Commands that break out of the switch get exactly one frame; wait, drag, show and
		// unknown commands return without it.
		Frame();
	}

	static object Argument(string s)
	{
		bool b;
		int i;
		float f;
		// Order matters: "3" becomes an int rather than a float, "True" a bool, "1.5" a float,
		// anything else a string.
		if (bool.TryParse(s, out b)) return b;
		if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		return s;
	}

	static void Guard(Action raise)
	{
		try { raise(); }
		catch (Exception e) { UnityEngine.Debug.LogException(e); }
	}

	/// <summary>A one-finger drag in ten moves, a frame each.</summary>
	static void Drag(Vector2 from, Vector2 to)
	{
		Host.SetMouse(from);
		Guard(() => FingerGestures.RaiseDragBegin(from));
		Frame();
		Vector2 last = from;
		for (int i = 1; i <= 10; i++) {
			// Point i lies i tenths of the way: from (0,0) to (100,50) the moves land on (10,5),
			// (20,10) … (100,50), each with delta (10,5).
			Vector2 p = new Vector2(from.x + (to.x - from.x) * i / 10f, from.y + (to.y - from.y) * i / 10f);
			Host.SetMouse(p);
			Guard(() => FingerGestures.RaiseDragMove(p, p - last));
			last = p;
			Frame();
		}
		Guard(() => FingerGestures.RaiseDragEnd(to));
		Frame();
	}

	// ---------------------------------------------------------------- the screen's stand-in

	static void Show(string name)
	{
		if (name != null) {
			GameObject go = GameObject.Find(name);
			if (go == null) Console.WriteLine("show: no active object " + name);
			else Describe(go, 0);
			return;
		}
		// With no name, every root is described, then the lines drawn during the last frame, since
		// Step clears Drawn when it starts.
		foreach (GameObject root in Host.Roots) Describe(root, 0);
		foreach (string drawn in Host.Drawn) Console.WriteLine("drawn " + drawn);
	}

	static void Describe(GameObject go, int depth)
	{
		if (!go.activeSelf) return;
		List<string> parts = new List<string>();
		foreach (Component c in go.GetComponents<Component>()) {
			string part = Describe(c);
			if (part != null) parts.Add(part);
		}
		Transform t = go.transform;
		string rotation = t.eulerAngles.magnitude > 0.01f ? " rot" + t.eulerAngles : "";
		Console.WriteLine(new string(' ', depth * 2) + go.name + " " + t.position + rotation + (parts.Count > 0 ? "  " + string.Join(", ", parts) : ""));
		foreach (Transform child in t) Describe(child.gameObject, depth + 1);
	}

	static string Describe(Component c)
	{
		// Check order matters: a disabled widget returns null before its label, sprite or texture
		// line is built.
		if (c is UIPanel panel) return "panel alpha=" + panel.alpha.ToString("0.##");
		if (c is UIWidget widget && !widget.enabled) return null;
		if (c is UILabel label) return "label \"" + label.text + "\"" + (label.color.Equals(Color.white) ? "" : " " + label.color);
		if (c is UISprite sprite) return "sprite " + sprite.width + "x" + sprite.height + (sprite.type == UISprite.Type.Simple ? "" : " " + sprite.type);
		if (c is UITexture texture) return "texture " + (texture.mainTexture == null ? "none" : texture.mainTexture.name);
		if (c is UIGrid grid) return "grid maxPerLine=" + grid.maxPerLine;
		if (c is Collider collider) return collider.enabled ? "collider" : null;
		if (c is Renderer r) {
			if (!r.enabled) return null;
			Material m = r.sharedMaterial;
			return "renderer" + (m == null ? "" : " " + m.name + " queue=" + m.renderQueue + (m.color.a < 1 ? " alpha=" + m.color.a.ToString("0.##") : ""));
		}
		if (c is AudioSource a) {
			List<string> sounds = a.oneShotsPlaying.Select(clip => "one-shot " + clip.name).ToList();
			if (a.isPlaying) sounds.Insert(0, "playing " + a.clip.name + (a.loop ? " loop" : ""));
			if (sounds.Count == 0) return null;
			return string.Join(", ", sounds) + (a.mute ? " muted" : "") + (a.volume != 1 ? " volume=" + a.volume.ToString("0.###") : "");
		}
		if (c is ParticleSystem ps) return ps.isPlaying ? "particles playing" : ps.particleCount > 0 ? "emitted " + ps.particleCount : null;
		// Enabled behaviours not matched above print their type name; widgets, buttons and audio
		// listeners print nothing.
		if (c is Behaviour b && !(c is UIWidget) && !(c is UIButton) && !(c is AudioListener)) return b.enabled ? c.GetType().Name : null;
		return null;
	}
}
