using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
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

	public static string Run(string script, string data = null, string metricsUrl = "http://127.0.0.1:9/v2/metrics", params string[] options)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(data ?? NewData());
		foreach (string option in options) start.ArgumentList.Add(option);
		// By default a closed port on this machine, so metrics fail at once instead of looking up the default host.
		start.Environment["METRICS_URL"] = metricsUrl;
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

	/// <summary>The lines printed after the given command, up to the next command.</summary>
	public static string[] Block(string output, string command, int occurrence = 1)
	{
		int from = -1;
		for (int i = 0; i < occurrence; i++) from = output.IndexOf("> " + command + "\n", from + 1, StringComparison.Ordinal);
		Assert.True(from >= 0, "no command " + command);
		return output.Substring(from).Split('\n').Skip(1).TakeWhile(l => !l.StartsWith("> ")).ToArray();
	}

	/// <summary>The line that `show` printed for the named object after the given command.</summary>
	public static string Line(string output, string command, string name, int occurrence = 1)
	{
		string line = Block(output, command, occurrence).FirstOrDefault(l => l.TrimStart().StartsWith(name + " ", StringComparison.Ordinal));
		if (line == null) throw new Xunit.Sdk.XunitException("no line " + name + " after " + command);
		return line;
	}
}
