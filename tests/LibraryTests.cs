/*
 * Exercises the shared libraries: config lookup, profile save and load, localization, formatter
 * serialization, sound group volume and pause, channel-filtered logging, timestamped JSON, input,
 * bootstrapping, and metrics posted to a loopback Listener. Most tests begin with Engine.Reset,
 * which returns a working directory and starts from fresh state, and read log output through
 * Engine.Capture. Host.Step advances simulated time so components update. Metrics tests call
 * EN_Metrics.Init before tracking, and the Flush helper points Metrics.APIUrl at the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ClientSDK.Utils;
using GalriRo.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of the libraries in the tree, through their own code.</summary>
public class LibraryTests
{
	/// <summary>
	/// A Configurable subtype with no entry in the shipped configuration, so GetData returns null
	/// for it; the binary formatter also fails to save a graph holding it.
	/// </summary>
	class Unlisted : Configurable { }

	[Serializable]
	public class Sample
	{
		/// <summary>
		/// Private with only a getter, so the round trips show the formatters restore non-public
		/// fields.
		/// </summary>
		private int m_Secret;
		/// <summary>
		/// Typed as the base Configurable, so the JSON must carry a __type tag to restore the
		/// concrete subclass.
		/// </summary>
		public Configurable Entry;
		public Sample() { }
		public Sample(int secret) { m_Secret = secret; }
		public int Secret { get { return m_Secret; } }
	}

	[Fact]
	public void ConfigManagerReadsTheShippedConfig()
	{
		// Reset first, so ConfigManager.Instance reads the shipped configuration rather than state
		// from an earlier test.
		Engine.Reset();
		ConfigManager config = ConfigManager.Instance;
		Assert.Equal(60, config.GetData<BootStrapperConfig>().FrameRate);
		Assert.Equal(new[] { "en-US", "fr-FR" }, config.GetData<LocalizationManager.LocalizationConfigurable>().m_Languages);
		Assert.Equal("GalriRo.Core.SoundManager", config.GetData<SoundGroupConfigurable>().m_TypeName);
		Assert.Null(config.GetData<Unlisted>());
	}

	[Fact]
	public void ProfileIsCreatedSavedAndReadBackOnTheNextStart()
	{
		string dir = Engine.Reset();
		// The first start finds no save file, so Init logs the base profile creation and writes
		// the file into the reset directory; only the first level of the first world starts
		// unlocked.
		Assert.Contains("Creating Base", Engine.Capture(() => Game.Instance.Init()));
		Assert.True(File.Exists(Path.Combine(dir, "Enigmo_SaveData.txt")));
		Assert.True(Game.Instance.Worlds[0].levels[0].unlocked);
		Assert.False(Game.Instance.Worlds[1].unlocked);
		Game.Instance.Worlds[0].levels[0].completedStars = 2;
		Game.Instance.SaveGame();

		// Restart keeps the directory, so the second Init reads the saved file, skips the base
		// profile and restores the two stars saved by SaveGame.
		Engine.Restart();
		Assert.DoesNotContain("Creating Base", Engine.Capture(() => Game.Instance.Init()));
		Assert.Equal(2, Game.Instance.Worlds[0].levels[0].completedStars);
		Assert.Equal(45, Game.Instance.Worlds[6].totalStars);

		// LoadGame goes back to what was saved.
		Game.Instance.Worlds[0].levels[0].completedStars = 3;
		Game.Instance.LoadGame();
		Assert.Equal(2, Game.Instance.Worlds[0].levels[0].completedStars);
	}

	[Fact]
	public void LocalizedStringsFollowTheConfiguredLanguageOrTheDefault()
	{
		Engine.Reset();
		// The options already hold fr-FR for "lang", while a missing key such as "volume" returns
		// the fallback passed in.
		Assert.Equal("fr-FR", UserOptions.Instance.GetString("lang", "en-US"));
		Assert.Equal("en-US", UserOptions.Instance.GetString("volume", LocalizationManager.Instance.DefaultLanguage));
		LocalizationBehavior localization = new GameObject("Localization").AddComponent<LocalizationBehavior>();
		localization.m_LocalizationFile = (TextAsset)Resources.Load("Localization/Samples");
		// The formatter is named by its type string; GetLocalizedString uses the current language,
		// while Context can be asked for any language.
		localization.m_Formatter = "GalriRo.JsonFx.JSONFormatter";
		Assert.Equal("Bonjour", localization.GetLocalizedString("greeting"));
		Assert.Equal("Hello", localization.Context.GetLocalizedContent("greeting", LocalizationManager.Instance.DefaultLanguage));
		Assert.Equal("", localization.GetLocalizedString("unknown"));
	}

	[Fact]
	public void SerializerUtilityRoundTripsThroughTheConfiguredFormatters()
	{
		string dir = Engine.Reset();
		// Formatters are found by type name or through the configured extension map (.txt to JSON,
		// .bin to BinaryFormatter); an unknown name gives null.
		IFormatter json = SerializerUtility.GetFormatterByName("GalriRo.JsonFx.JSONFormatter");
		SerializationConfigurable config = ConfigManager.Instance.GetData<SerializationConfigurable>();
		Assert.IsType<GalriRo.JsonFx.JSONFormatter>(json);
		Assert.IsType<GalriRo.JsonFx.JSONFormatter>(config.GetFormatterForExtension(".txt"));
		IFormatter binary = config.GetFormatterForExtension(".bin");
		Assert.IsType<BinaryFormatter>(binary);
		Assert.Null(SerializerUtility.GetFormatterByName("Unknown.Formatter"));

		Sample data = new Sample(7) { Entry = new BootStrapperConfig { FrameRate = 12 } };
		string text = SerializerUtility.SaveStringWithFormatter(data, json);
		// The JSON holds the type name, with + for the nested class, and the private field, which
		// lets the load restore both the Sample and the BootStrapperConfig in Entry.
		Assert.Contains("\"__type\": \"LibraryTests+Sample, tests\"", text);
		Assert.Contains("\"m_Secret\": 7", text);
		Sample back = SerializerUtility.LoadStringWithFormatter<Sample>(text, json);
		Assert.Equal(7, back.Secret);
		Assert.Equal(12, Assert.IsType<BootStrapperConfig>(back.Entry).FrameRate);

		string file = Path.Combine(dir, "sample.bin");
		SerializerUtility.SaveFileWithFormatter(file, data, binary);
		Assert.Equal(7, SerializerUtility.LoadFileWithFormatter<Sample>(file, binary).Secret);
		Assert.Contains("Failed to deserialize", Engine.Capture(() => SerializerUtility.LoadFileWithFormatter<Sample>(file + ".missing", binary)));

		// A graph that cannot be serialized leaves the saved file as it was and gives no string.
		Sample unserializable = new Sample(8) { Entry = new Unlisted() };
		string log = Engine.Capture(() => {
			SerializerUtility.SaveFileWithFormatter(file, unserializable, binary);
			Assert.Null(SerializerUtility.SaveStringWithFormatter(unserializable, binary));
		});
		// The failed binary save leaves the earlier file readable with 7, so a failing write does
		// not destroy what was saved.
		Assert.Contains("Failed to serialize object to a file", log);
		Assert.Equal(7, SerializerUtility.LoadFileWithFormatter<Sample>(file, binary).Secret);
	}

	[Fact]
	public void SoundManagerFromConfigScalesAndMutesASoundBehavior()
	{
		Engine.Reset();
		GameObject button = new GameObject("Button");
		// The object stays inactive while group and channel are set, so its activation sees them
		// in place.
		button.SetActive(false);
		SoundBehavior sound = button.AddComponent<SoundBehavior>();
		sound.m_Group = "SoundFX";
		sound.m_Channel = "UI";
		button.SetActive(true);
		GalriRo.Core.SoundManager.Instance.MasterVolume = 0.5f;
		// One step applies the new master volume; the expected level is the 0.5 master times the
		// further factors 0.8 and 0.5.
		Host.Step(0.02f);
		Assert.Equal(0.5f * 0.8f * 0.5f, button.audio.volume, 4);
		Assert.False(button.audio.mute);
		GalriRo.Core.SoundManager.Instance.SetSoundGroupMute("SoundFX", true);
		Host.Step(0.02f);
		Assert.True(button.audio.mute);

		// Pausing the group halts a playing source where it is; clearing the pause resumes it from there.
		sound.m_OneShot = false;
		sound.m_Clips = new[] { new AudioClip("Loop", 10) };
		sound.Play();
		Host.Step(1);
		// After one second of play the pause takes effect on the next step, leaving time past 0.5
		// with isPlaying false; unpausing resumes from that time, not from zero.
		GalriRo.Core.SoundManager.Instance.SetSoundGroupPause("SoundFX", true);
		Host.Step(1);
		Assert.False(button.audio.isPlaying);
		float pausedAt = button.audio.time;
		Assert.True(pausedAt > 0.5f);
		GalriRo.Core.SoundManager.Instance.SetSoundGroupPause("SoundFX", false);
		Host.Step(0.5f);
		Assert.True(button.audio.isPlaying);
		Assert.True(button.audio.time > pausedAt);

		// A fade-out set before any clip is chosen starts once Play picks the first clip.
		GameObject music = new GameObject("Music");
		music.SetActive(false);
		SoundBehavior song = music.AddComponent<SoundBehavior>();
		song.m_Group = "SoundFX";
		song.m_Channel = "UI";
		song.m_OneShot = false;
		song.m_PlayOnStart = true;
		song.m_FadeOutTime = 2;
		song.m_Clips = new[] { new AudioClip("Song", 10) };
		string log = Engine.Capture(() => {
			music.SetActive(true);
			// 90 steps of 0.1 s reach 9 s into the 10 s clip, inside the 2 s fade-out, so the
			// volume has dropped into the asserted range without any logged exception.
			for (int i = 0; i < 90; i++) Host.Step(0.1f);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.InRange(music.audio.volume, 0.4f, 0.7f); // a second before the end of the clip
	}

	[Fact]
	public void LoggerWritesOnlyTheConfiguredChannels()
	{
		string log = Engine.Capture(() => {
			// DEBUG is not a configured channel, so only the warning and error lines are written,
			// each with a severity prefix and the bracketed channel.
			GalriRo.Core.Logger.Log(LogChannels.DEBUG, "hidden");
			GalriRo.Core.Logger.LogWarn(LogChannels.WARN, "shown");
			GalriRo.Core.Logger.LogError(LogChannels.ERROR, "failed");
		});
		Assert.DoesNotContain("hidden", log);
		Assert.Contains("Warning: [WARN]shown", log);
		Assert.Contains("Error: [ERROR]failed", log);
	}

	[Fact]
	public void JsonAndUnixTimestampRoundTrip()
	{
		// The stamp is written under "serverts" as whole seconds since the Unix epoch and reads
		// back to the same DateTime.
		UnixTimestamp stamp = new UnixTimestamp(new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		string json = Json.GetJsonString(new Metrics.TrackResponse { Success = true, ServerTimestamp = stamp, Payload = new Metrics.Payload { Accepted = true } });
		Assert.Contains("\"serverts\":1609459200", json);
		Metrics.TrackResponse back = Json.GetObjectFromJson<Metrics.TrackResponse>(json);
		Assert.True(back.Success && back.Payload.Accepted);
		Assert.Equal(stamp.DateTime, back.ServerTimestamp.DateTime);
	}

	[Fact]
	public void EscapeThroughInputManagerQuits()
	{
		Engine.Reset();
		InputManager manager = InputManager.Instance;
		Host.Step(0.1f);
		Assert.False(Host.QuitRequested);
		// InputManager sees the Escape press on the next step and asks the host to quit; the
		// earlier step shows nothing else triggers it.
		Host.PressKey(KeyCode.Escape);
		Engine.Capture(() => Host.Step(0.1f));
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void BootStrapperSetsTheFrameRateFromConfigAndStartsInput()
	{
		Engine.Reset();
		new GameObject("Boot").AddComponent<EN_BootStrapper>();
		Assert.Equal(60, Application.targetFrameRate);
		Assert.NotNull(GameObject.Find("InputManager").GetComponent<InputManager>());
	}
}

/// <summary>Metrics: tracking, and Flush posting to a listener on loopback.</summary>
public class MetricsTests
{
	/// <summary>
	/// Reply the listener sends back; the log echoes it verbatim.
	/// </summary>
	const string Accepted = "{\"success\": true, \"serverts\": 1700000000, \"payload\": {\"accepted\": true}}";

	/// <summary>
	/// Drives the Flush coroutine through Engine.Run while capturing the log, checks the listener
	/// holds exactly expectedBodies posts in total, and returns the first body parsed, or null when
	/// none are expected.
	/// </summary>
	static JObject Flush(Listener server, out string log, int expectedBodies = 1)
	{
		Metrics.APIUrl = server.Url;
		log = Engine.Capture(() => Engine.Run(Metrics.Flush(), 10));
		Assert.Equal(expectedBodies, server.Bodies.Count);
		return expectedBodies == 0 ? null : JObject.Parse(server.Bodies[0]);
	}

	[Fact]
	public void TrackCopiesStampsAndDropsWhenDisabledAndFlushSendsOneGroupedBatch()
	{
		Engine.Reset();
		EN_Metrics.Init();
		using (Listener server = new Listener(Accepted)) {
			// Track's own stamp replaces the caller's "timestamp", and the later change of score
			// to 2 does not reach the sent event.
			Dictionary<string, object> props = new Dictionary<string, object> { { "score", 1 }, { "timestamp", "mine" } };
			// A local time is stamped in UTC.
			string zone = Environment.GetEnvironmentVariable("TZ");
			// At UTC+9 the local 12:04:05 is sent as 03:04:05Z; clearing the cached zone data
			// makes each TZ change take effect.
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			TimeZoneInfo.ClearCachedData();
			try { Metrics.Track("a", props, new DateTime(2020, 1, 2, 12, 4, 5, DateTimeKind.Local), true); }
			finally { Environment.SetEnvironmentVariable("TZ", zone); TimeZoneInfo.ClearCachedData(); }
			props["score"] = 2;
			Metrics.Track("b", null, new DateTime(2020, 1, 2, 3, 4, 5), true);
			Metrics.Track("a", null, new DateTime(2020, 1, 2, 3, 4, 5), true);
			Metrics.Enabled = false;
			Metrics.Track("dropped", null, DateTime.Now, true);
			Metrics.Enabled = true;

			string log;
			JObject batch = Flush(server, out log);
			Assert.Equal(13, (int)batch["appid"]);
			JObject events = (JObject)batch["events"];
			// One post groups events by name in first-seen order, so both "a" events share one
			// array ahead of "b".
			Assert.Equal(new[] { "a", "b" }, events.Properties().Select(p => p.Name));
			Assert.Equal(2, ((JArray)events["a"]).Count);
			Assert.Equal(1, (int)events["a"][0]["score"]);
			Assert.Equal("2020-01-02 03:04:05Z", (string)events["a"][0]["timestamp"]);
			Assert.Contains("Metrics Response: " + Accepted, log);
		}
	}

	[Fact]
	public void AFailingAnswerIsRetriedAndTheBatchDroppedAfterTheLastTry()
	{
		Engine.Reset();
		EN_Metrics.Init();
		using (Listener server = new Listener("{\"success\": false, \"serverts\": 1700000000}")) {
			Metrics.Track("a", null, DateTime.Now, true);
			string log;
			Flush(server, out log, 3);
			// A failing answer is logged and retried until three posts are made; the second Flush
			// sends nothing more, so the dropped batch is not resent.
			Assert.Equal(3, log.Split("Metrics write not succeeded").Length - 1);
			Flush(server, out log, 3);
		}
	}

	[Fact]
	public void APlayerSessionDeliversItsEventsToTheBackend()
	{
		using (Listener server = new Listener(Accepted)) {
			string output = Player.Run(GameTests.ToLevel11 + "wait 8", null, server.Url);
			string batches = string.Join("\n", server.Bodies);
			foreach (string name in new[] { "13_initial_install", "13_session_started", "13_started_level", "13_ended_level" }) {
				Assert.Contains("\"" + name + "\"", batches);
			}
			Assert.Contains("Metrics Response: " + Accepted, output);
			Assert.DoesNotContain("Metrics error", output);
		}
	}

	[Fact]
	public void GameEventsCarryTheDeviceDataAndTheirOwnFields()
	{
		Engine.Reset();
		EN_Metrics.Init();
		using (Listener server = new Listener(Accepted)) {
			// EndLevel adds device fields to its own; the int fields read back in argument order
			// and time_left as 4.5.
			Engine.Capture(() => EN_Metrics.EndLevel(1, 2, 3, 4.5f, 6));
			string log;
			JToken ended = Flush(server, out log)["events"]["13_ended_level"][0];
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)ended["account_id"]);
			Assert.Equal("Desktop", (string)ended["device_type"]);
			Assert.Equal(SystemInfo.operatingSystem, (string)ended["operating_system"]);
			Assert.Equal(new[] { 1, 2, 3, 6 }, new[] { "world_id", "level_id", "scored_stars", "tools_left" }.Select(k => (int)ended[k]));
			Assert.Equal(4.5, (double)ended["time_left"]);
		}
	}
}
