/*
 * Checks level rules on levels built from the player's scenes: unlocking and best stars, star loss
 * over time, threshold clamping, win conditions, toolbox counts, drag input and droplet catching.
 * Load resets the engine, loads the game scene and a level through LevelLoader, and steps 0.2 s so
 * the level's Start has run. Its log goes into s_Log, which Wait and Win append to so later
 * asserts can search everything since the load. Each test calls Load first because Load replaces
 * that log.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the level jobs rest on, on levels composed by the player's scenes, in process.</summary>
public class RuleTests
{
	/// <summary>
	/// Log gathered since the last Load; Wait and Win append, only Load replaces it.
	/// </summary>
	static string s_Log;

	/// <summary>A fresh profile and level `world`-`level` loaded as the level select does; `before` runs before its Start.</summary>
	static LevelController Load(int world, int level, Action<LevelController> before = null)
	{
		Engine.Reset();
		Scenes.Register(false);
		// Metrics point at a loopback address, so events tracked during play are not sent to a
		// real backend.
		ClientSDK.Utils.Metrics.APIUrl = "http://127.0.0.1:9/v2/metrics";
		LevelController lc = null;
		s_Log = Engine.Capture(() => {
			Game.Instance.Init();
			Host.LoadScene("GameScene");
			Object.Instantiate(Resources.Load("SoundManager")).name = "SoundManager";
			LevelLoader loader = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
			// LevelLoader takes zero-based ids, so world 7 level 15 becomes 6 and 14.
			loader.worldId = world - 1;
			loader.levelId = level - 1;
			loader.LoadLevel("LEVEL_" + world + "_" + level);
			lc = GameObject.Find("Level").GetComponent<LevelController>();
			// before runs once the level object exists but before the wait that lets its Start
			// run, so values set here are what Start sees.
			if (before != null) before(lc);
			Wait(0.2f);
		});
		return lc;
	}

	static void Wait(float seconds)
	{
		s_Log += Engine.Capture(() => {
			// Steps at 30 per second; the 1e-4 margin keeps float drift from adding a step, so
			// Wait(0.2f) makes exactly 6 steps.
			for (float t = 0; t < seconds - 1e-4f; t += 1f / 30) Host.Step(1f / 30);
		});
	}

	static void Win(LevelController lc)
	{
		// Showing the post-game screen directly takes the win path these tests check for unlocks,
		// stars and the EndLevel log.
		s_Log += Engine.Capture(() => lc.timerC.ShowPostGameScreen());
	}

	[Fact]
	public void WinningUnlocksTheNextLevelOrWorldAndKeepsTheBest()
	{
		LevelController lc = Load(1, 15);
		Win(lc);
		Assert.True(Game.Instance.Worlds[1].unlocked && Game.Instance.Worlds[1].levels[0].unlocked);
		// Winning the last level of world 1 unlocks world 2 and its first level; the last world
		// has no next world to unlock.
		Assert.True(lc.ShouldUnlockNextWorld);
		Assert.Equal(3, Game.Instance.Worlds[0].levels[14].completedStars);

		lc = Load(7, 15);
		Win(lc);
		Assert.False(lc.ShouldUnlockNextWorld);
		Assert.Equal(3, Game.Instance.Worlds[6].levels[14].completedStars);

		lc = Load(1, 1, l => {
			Game.Instance.Worlds[0].levels[0].completedStars = 3;
			Game.Instance.Worlds[0].levels[1].unlocked = true;
			Game.Instance.Worlds[0].levels[1].completedStars = 2;
		});
		// With a best of 3 preset and 10.5 s run on the countdown, the win shows no NewRecord and
		// lowers neither stored count.
		lc.timerC.countdown = true;
		Wait(10.5f);
		Win(lc);
		Assert.False(lc.timerC.NewRecord.enabled);
		Assert.Equal(3, Game.Instance.Worlds[0].levels[0].completedStars);
		Assert.Equal(2, Game.Instance.Worlds[0].levels[1].completedStars);
		Assert.Contains("EndLevel_Called", s_Log);
	}

	[Fact]
	public void StarsAreLostAtTheirThresholds()
	{
		LevelController lc = Load(7, 1);
		UI_TimerController timer = lc.timerC;
		EN_SoundManager sound = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();
		// At 14.4 s star 3 is still on; by 15.1 s it is lost with the StarLost sound, star 2 holds
		// at 23.8 s and is lost by 24.8 s.
		Wait(4.9f + 9.5f);
		Assert.True(timer.countdown && timer.Star3_On.enabled);
		Wait(0.7f);
		Assert.False(timer.Star3_On.enabled);
		Assert.True(timer.Star2_YellowSection.enabled && !timer.Star2_GreenSection.enabled);
		Assert.Contains(sound.audio.oneShotsPlaying, clip => clip == sound.StarLost);
		Wait(8.7f);
		Assert.True(timer.Star2_On.enabled);
		Wait(1);
		Assert.False(timer.Star2_On.enabled);
		Assert.True(timer.Star1_RedSection.enabled && timer.Star1_On.enabled);
		// The last star's red section then drains on.
		int red = timer.Star1_RedSection.width;
		Wait(1);
		Assert.True(timer.countdown && timer.Star1_RedSection.width < red);
	}

	[Fact]
	public void SetupClampsTheSilverAndGoldThresholds()
	{
		LevelController lc = Load(1, 2, l => { l.SilverScore = 40000; l.GoldScore = 1000; });
		// Silver above its range drops to 24000 and gold below it rises to 6000; a lower
		// ScoreStart changes only the silver result, here to 4000.
		Assert.Equal(24000, lc.SilverScore);
		Assert.Equal(6000, lc.GoldScore);

		lc = Load(1, 2, l => { l.ScoreStart = 10000; l.SilverScore = 20000; l.GoldScore = 1000; });
		Assert.Equal(4000, lc.SilverScore);
		Assert.Equal(6000, lc.GoldScore);
	}

	[Fact]
	public void TheLevelIsWonOnlyWhenWaterFireAndSludgeAreComplete()
	{
		LevelController lc = Load(1, 2);
		Wait(5);
		Assert.True(lc.timerC.countdown);
		// Water completed and then cleared does not count, so sludge sets OilComplete but the
		// countdown runs on; the win fires only once all three are complete together.
		lc.SetComplete(true, DropperType.TYPE_WATER);
		lc.SetComplete(true, DropperType.TYPE_FIRE);
		lc.SetComplete(false, DropperType.TYPE_WATER);
		s_Log += Engine.Capture(() => lc.SetComplete(true, DropperType.TYPE_SLUDGE));
		Assert.True(lc.OilComplete && lc.timerC.countdown);
		Assert.DoesNotContain("EndLevel_Called", s_Log);
		s_Log += Engine.Capture(() => lc.SetComplete(true, DropperType.TYPE_WATER));
		Assert.False(lc.timerC.countdown);
		Assert.Contains("EndLevel_Called", s_Log);
	}

	[Fact]
	public void ToolboxCountsFollowSpawnsAndReturns()
	{
		LevelController lc = Load(1, 2);
		Wait(5);
		EN_DragAndDropItem[] items = GameObject.Find("Toolbox").GetComponentsInChildren<EN_DragAndDropItem>();
		EN_DragAndDropItem drum = items.Single(i => i.AssetType == PLAYERASSET_TYPE.Drum1);
		EN_DragAndDropItem hidden = items.Single(i => i.AssetType == PLAYERASSET_TYPE.Drum2);
		Assert.Equal(0, hidden.NumAvailable);
		// Drum2 has none in this level, so its collider and label are off.
		Assert.False(hidden.collider.enabled || hidden.numAvailLabel.enabled);

		// A release spawns nothing; each press spawns one piece while any remain, so three presses
		// from 2 leave 0, two pieces and a red label.
		drum.SendMessage("OnPress", false);
		Assert.Equal(2, drum.NumAvailable);
		drum.SendMessage("OnPress", true);
		drum.SendMessage("OnPress", true);
		drum.SendMessage("OnPress", true);
		Assert.Equal(0, drum.NumAvailable);
		Assert.Equal("0", drum.numAvailLabel.text);
		Assert.Equal(new Color(1, 0, 0, 1), drum.numAvailLabel.color);
		Player_Asset_Controller[] pieces = lc.GetComponentsInChildren<Player_Asset_Controller>();
		Assert.Equal(2, pieces.Length);
		Assert.All(pieces, p => Assert.Same(drum, p.Spawner));

		Wait(0.1f);
		// Returning a piece adds one back to the count and restores the white label.
		pieces[0].ResetToToolbox();
		Assert.Equal(1, drum.NumAvailable);
		Assert.Equal(Color.white, drum.numAvailLabel.color);
	}

	[Fact]
	public void DragsOnAStrayRotatorOrOnAnAssetWithoutAControllerKeepInputWorking()
	{
		Load(1, 2);
		Wait(5);
		EN_DragAndDropItem drum = GameObject.Find("Toolbox").GetComponentsInChildren<EN_DragAndDropItem>().Single(i => i.AssetType == PLAYERASSET_TYPE.Drum1);
		Transform camera = Camera.main.transform;
		// A tapped piece keeps its rotator out while a second piece is spawned and sent back; with
		// nothing selected, a drag from that rotator pans the camera.
		Host.SetMouse(new Vector2(512, 424));
		drum.SendMessage("OnPress", true);
		FingerGestures.RaiseTap(new Vector2(512, 424));
		drum.SendMessage("OnPress", true);
		FingerGestures.RaiseDoubleTap(new Vector2(512, 424));
		Drag(new Vector2(512, 464), new Vector2(600, 464));
		Assert.True(camera.position.x < -0.4f);

		// An asset without the controller is moved by a drag.
		GameObject bare = new GameObject("Bare");
		bare.tag = "Player_Asset";
		bare.AddComponent<BoxCollider>();
		// The bare asset sits under screen point 300,300 at the camera's depth, so the drag
		// starting there picks it up.
		bare.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(300, 300, -camera.position.z));
		Vector3 start = bare.transform.position;
		Drag(new Vector2(300, 300), new Vector2(380, 300));
		Assert.True(bare.transform.position.x > start.x + 3);
	}

	static void Drag(Vector2 from, Vector2 to)
	{
		// The mouse is moved with each gesture so pointer position and gesture agree.
		Host.SetMouse(from);
		FingerGestures.RaiseDragBegin(from);
		Host.SetMouse(to);
		FingerGestures.RaiseDragMove(to, to - from);
		FingerGestures.RaiseDragEnd(to);
	}

	[Fact]
	public void DropletsOfAnotherTypePassACatcher()
	{
		LevelController lc = Load(1, 2);
		Transform dropper = GameObject.Find("WaterDropper").transform;
		Catcher_Controller catcher = GameObject.Find("WaterCatcher").GetComponent<Catcher_Controller>();

		// A fire droplet falls past the water catcher uncaught and still active; a water droplet
		// is counted, deactivated and reset to the dropper's height.
		Droplet_Controller fire = Drop(dropper, DropperType.TYPE_FIRE);
		Wait(2);
		Assert.Equal(0, catcher.DropletsCaught);
		Assert.True(fire.gameObject.activeSelf);
		Assert.True(fire.transform.position.y < catcher.transform.position.y - 1);

		Droplet_Controller water = Drop(dropper, DropperType.TYPE_WATER);
		Wait(2);
		Assert.Equal(1, catcher.DropletsCaught);
		Assert.False(water.gameObject.activeSelf);
		Assert.Equal(dropper.position.y, water.transform.position.y);
	}

	static Droplet_Controller Drop(Transform dropper, DropperType type)
	{
		// Spawns at the dropper and parents the droplet to it; the caller's type takes effect from
		// the next step.
		GameObject droplet = (GameObject)Object.Instantiate(Resources.Load("Droplet"), dropper.position, Quaternion.identity);
		droplet.transform.parent = dropper;
		Droplet_Controller dc = droplet.GetComponent<Droplet_Controller>();
		dc.type = type;
		return dc;
	}
}
