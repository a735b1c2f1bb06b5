/*
 * Sends game analytics events through the ClientSDK Metrics tracker. Init copies appId and
 * isEnabled into Metrics, so later changes to those fields take effect only when Init runs again.
 * Each event method takes the shared device fields from GetDeviceData, adds its own keys, and
 * calls Metrics.Track with an event name prefixed by 13 and a timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ClientSDK.Utils;

public static class EN_Metrics {
	public static DateTime lastSessionStart;

	public static float timeoutSeconds = 30;

	public static int appId = 13;

	public static bool isEnabled = true;

	public static void Init() {
		Metrics.AppId = appId;
		Metrics.Enabled = isEnabled;
	}

	#region Level Start and End
	public static void StartLevel(int worldId, int levelId, int startingStars) {
		Debug.Log("StartLevel_Called");
		Dictionary<string, object> eventItems = GetDeviceData();
		eventItems.Add("world_id", worldId);
		eventItems.Add("level_id", levelId);
		eventItems.Add("starting_stars", startingStars);

		Metrics.Track("13_started_level", eventItems, DateTime.Now, true);
	}

	public static void EndLevel(int worldId, int levelId, int scoredStars, float timeLeft, int toolsLeft) {
		Debug.Log("EndLevel_Called");
		Dictionary<string, object> eventItems = GetDeviceData();
		eventItems.Add("world_id", worldId);
		eventItems.Add("level_id", levelId);
		eventItems.Add("scored_stars", scoredStars);
		eventItems.Add("time_left", timeLeft);
		eventItems.Add("tools_left", toolsLeft);

		Metrics.Track("13_ended_level", eventItems, DateTime.Now, true);
	}

	public static void ExitedLevel(int worldId, int levelId, bool didExit, bool didContinue) {
		Debug.Log("ExitedLevel_Called");
		Dictionary<string, object> eventItems = GetDeviceData();
		eventItems.Add("world_id", worldId);
		eventItems.Add("level_id", levelId);
		eventItems.Add("did_exit", didExit);
		eventItems.Add("did_continue", didContinue);

		Metrics.Track("13_exited_level", eventItems, DateTime.Now, true);
	}
	#endregion

	#region App Open/Install
	/// <summary>
	/// The caller's dateTime is used both as the "time" field and as the event timestamp, while the
	/// other events are stamped with DateTime.Now.
	/// </summary>
	public static void StartSession(DateTime dateTime) {
		Dictionary<string, object> eventItems = GetDeviceData();
		eventItems.Add("time", dateTime);

		Metrics.Track("13_session_started", eventItems, dateTime, true);
	}

	public static void Installed() {
		Debug.Log("Installed_Called");
		Dictionary<string, object> eventItems = GetDeviceData();

		Metrics.Track("13_initial_install", eventItems, DateTime.Now, true);
	}
	#endregion

	#region HowToPlay
	public static void ViewedHowToPlay() {
		Debug.Log("ViewedHowToPlay_Called");
		Dictionary<string, object> eventItems = GetDeviceData();

		Metrics.Track("13_viewed_htp", eventItems, DateTime.Now, true);
	}
	#endregion

	//--- Convenience Functions ----
	private static Dictionary<string, object> GetDeviceData() {
		// A new dictionary is built on every call, so each event adds keys to its own copy. None
		// of the event keys added by callers match these, which matters because Dictionary.Add
		// throws on a duplicate key.
		Dictionary<string, object> eventItems = new Dictionary<string, object>();
		eventItems.Add("account_id", SystemInfo.deviceUniqueIdentifier);
		eventItems.Add("app_version", "1.1"); 

		// The model string is split at commas. "Name,3" gives device_model "Name" and
		// device_model_version "3". With no comma, only device_model is added, and any piece after
		// the second is dropped.
		string[] model = SystemInfo.deviceModel.Split(',');
		string modelName = model[0];
		eventItems.Add("device_model", modelName); 
		if(model.Length > 1) {
			eventItems.Add("device_model_version", model[1]);
		}
		eventItems.Add("device_type", SystemInfo.deviceType.ToString());
		eventItems.Add("operating_system", SystemInfo.operatingSystem);
		eventItems.Add("language", Application.systemLanguage.ToString()); 
		eventItems.Add("runtime_platform", Application.platform.ToString()); 

		return eventItems;
	}
}
