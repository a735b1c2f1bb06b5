using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using GalriRo.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The in-process engine: a fresh scene and save folder, and the game's singletons forgotten.</summary>
static class Engine
{
	public static string Reset()
	{
		Host.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Host.PersistentDataPath = dir;
		Restart();
		return dir;
	}

	/// <summary>As a new start of the program: the singletons are made again on their next use.</summary>
	public static void Restart()
	{
		foreach (Type t in new[] { typeof(Game), typeof(UserPersistence), typeof(UserOptions), typeof(GalriRo.Core.SoundManager), typeof(InputManager) }) {
			t.GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
	}

	public static string Capture(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(old); }
		return log.ToString();
	}

	/// <summary>Runs a coroutine on a new object for `seconds` of game time, letting requests finish between frames.</summary>
	public static void Run(IEnumerator routine, float seconds)
	{
		new GameObject("Runner").AddComponent<LoadingScript>().StartCoroutine(routine);
		Stopwatch clock = Stopwatch.StartNew();
		for (float t = 0; t < seconds; t += 0.5f) {
			while (Host.PendingRequests > 0 && clock.Elapsed.TotalSeconds < 20) Thread.Sleep(5);
			Host.Step(0.5f);
		}
	}
}

/// <summary>An HTTP listener on loopback that records each body and answers with the given JSON.</summary>
sealed class Listener : IDisposable
{
	readonly HttpListener m_Listener = new HttpListener();
	public readonly List<string> Bodies = new List<string>();
	public readonly string Url;

	public Listener(string answer)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port + "/v2/metrics/";
		m_Listener.Prefixes.Add(Url);
		m_Listener.Start();
		new Thread(() => {
			try {
				while (true) {
					HttpListenerContext context = m_Listener.GetContext();
					lock (Bodies) Bodies.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
					byte[] bytes = Encoding.UTF8.GetBytes(answer);
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (Exception) { }
		}) { IsBackground = true }.Start();
	}

	public void Dispose() { m_Listener.Close(); }
}

/// <summary>A player session: the player program fed the script on stdin, its output returned.</summary>
static class Player
{
	public static string NewData() { return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")); }

	public static string Run(string script, string data = null, params string[] options)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(data ?? NewData());
		foreach (string option in options) start.ArgumentList.Add(option);
		// A closed port on this machine, so metrics fail at once instead of looking up the default host.
		start.Environment["METRICS_URL"] = "http://127.0.0.1:9/v2/metrics";
		using (Process p = Process.Start(start)) {
			p.StandardInput.Write(script.Replace("; ", "\n") + "\n");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			string errors = p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, errors);
			Assert.DoesNotContain("Exception", output);
			return output;
		}
	}

	/// <summary>The lines that `show` printed for an object and its children, after the given command.</summary>
	public static string Line(string output, string after, string name)
	{
		int from = output.IndexOf("> " + after, StringComparison.Ordinal);
		Assert.True(from >= 0, "no command " + after);
		foreach (string line in output.Substring(from).Split('\n')) {
			if (line.TrimStart().StartsWith(name + " ", StringComparison.Ordinal)) return line;
		}
		throw new Xunit.Sdk.XunitException("no line " + name + " after " + after);
	}
}
