/*
 * Runs whole player sessions end to end. Each test passes Player.Run a semicolon-separated script
 * of commands (send a message, wait, show objects, tap, drag, pinch, resize the screen, press a
 * key, load a scene) and checks the printed text. Player.Line picks the line naming an object
 * within a command's output and fails with an xunit exception when there is none; Player.Block
 * returns a command's whole output. Tests that check saved state pass one Player.NewData folder to
 * each run.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The game's jobs, each a player session started at "Landing".</summary>
public class GameTests
{
	/// <summary>
	/// These prefixes only send and wait. ToLevel11 waits 6 s for the level intro before dismissing
	/// the tutorial, and later timings count from there.
	/// </summary>
	internal const string ToMenu = "send Landing StartGame; wait 1; ";
	internal const string ToLevel11 = ToMenu + "send World_1 GoToWorld; wait 1; send Levels_1/Grid/Level_1 LoadLevelAsync; wait 6; send UI_IPhone(Clone) HideFTUE; ";

	[Fact]
	public void BootCreatesTheProfileOnFirstStartAndReadsItOnTheNext()
	{
		// Both runs share one data folder, so the second finds the profile the first saved and
		// loads it instead of creating one.
		string data = Player.NewData();
		string first = Player.Run("wait 1; show SoundManager", data);
		Assert.Contains("Creating Base", first);
		Assert.Contains("Installed_Called", first);
		Assert.True(File.Exists(Path.Combine(data, "Enigmo_SaveData.txt")));
		Assert.Contains("playing MenuAmbientSound loop", Player.Line(first, "show SoundManager", "MusicChannel"));
		// A failing metrics call is logged as an error, and the boot goes on.
		Assert.Contains("Metrics error: Connection refused", first);

		string second = Player.Run("wait 1", data);
		Assert.Contains("Loading Save Data", second);
		Assert.DoesNotContain("Creating Base", second);
		Assert.DoesNotContain("Installed_Called", second);
	}

	[Fact]
	public void LandingTogglesSoundSettingsAndResetThenStartsTheGame()
	{
		// The script mutes and unmutes, opens and closes settings, resets progress, then starts
		// the game and looks again at Landing and World_1.
		string output = Player.Run("send Landing ToggleSound; show SoundManager; show SoundToggleOff; send Landing ToggleSound; show SoundToggleOn; " +
			"send Landing ShowSettings; wait 1; show Landing; send Landing HideSettings; wait 1; show SettingsPanel; " +
			"send Landing ShowResetModal; show ResetModal; send Landing ResetProgress; wait 0.1; " + ToMenu + "show Landing; show World_1");
		Assert.Contains("muted", Player.Line(output, "show SoundManager", "MusicChannel"));
		Assert.Contains("sprite", Player.Line(output, "show SoundToggleOff", "SoundToggleOff"));
		Assert.Contains("sprite", Player.Line(output, "show SoundToggleOn", "SoundToggleOn"));
		// With settings open, the panel sits at its target, 300 below the landing root at UiDepth;
		// once closed, it is back at the root.
		Assert.Contains("(0, -300, -5000)", Player.Line(output, "show Landing", "SettingsPanel"));
		Assert.DoesNotContain("sprite", Player.Line(output, "show Landing", "SettingsOpen"));
		Assert.Contains("collider", Player.Line(output, "show Landing", "SettingsCloseButton"));
		Assert.DoesNotContain("collider", Player.Line(output, "show Landing", "SettingsOpenButton"));
		Assert.Contains("(0, 0, -5000)", Player.Line(output, "show SettingsPanel", "SettingsPanel"));
		Assert.Contains("alpha=1", Player.Line(output, "show ResetModal", "ResetModal"));
		// Creating Base appears twice: at the first boot on a fresh folder and again after
		// ResetProgress.
		Assert.Equal(2, output.Split("Creating Base").Length - 1);
		// After StartGame the landing object is no longer active, so show cannot find it.
		Assert.Contains("show: no active object Landing", output);
		// 0/45 means no stars out of 15 levels worth 3 each.
		Assert.Contains("label \"0/45\"", Player.Line(output, "show World_1", "TotalStarsText"));
	}

	[Fact]
	public void WorldMapShowsWorldsLevelsLayoutsAndTheEndPanel()
	{
		string output = Player.Run(ToMenu + "show World_2; send World_2 GoToWorld; wait 1; show Levels_2; send World_1 GoToWorld; wait 0.2; show Levels_1; wait 0.8; show Levels_1; show StarLabel; " +
			"send PANEL_MainMenu BackToWorlds; wait 1; show World_Holder; screen 600 900; wait 1; show WorldGrid; screen 1024 768; wait 1; show World_5; " +
			"send PANEL_MainMenu HandleOrientationChanged LandscapeRight; wait 1; show World_5; " +
			"send PANEL_MainMenu ShowEndOfGame; wait 1; show EndOfGamePanel; send PANEL_MainMenu HideEndOfGame; wait 1; show PANEL_MainMenu/EndOfGamePanel; send PANEL_MainMenu GoToGames_Web");
		Assert.Contains("sprite", Player.Line(output, "show World_2", "LockedTexture"));
		Assert.Contains("alpha=0", Player.Line(output, "show Levels_2", "Levels_2"));
		Assert.Contains("alpha=0.43", Player.Line(output, "show Levels_1", "Levels_1")); // a fade takes half a second
		Assert.Contains("alpha=1", Player.Line(output, "show Levels_1", "Levels_1", 2));
		Assert.Contains("label \"0/45\"", Player.Line(output, "show StarLabel", "StarLabel"));
		Assert.Contains("alpha=1", Player.Line(output, "show World_Holder", "World_Holder"));
		Assert.Contains("Going to Portrait", output);
		// Portrait uses the menu's portrait layout: 2 worlds per line and the grid at (-100, 300),
		// with the UI's z of -5000.
		Assert.Contains("maxPerLine=2", Player.Line(output, "show WorldGrid", "WorldGrid"));
		Assert.Contains("(100, 300, -5000)", Player.Line(output, "show WorldGrid", "World_2"));
		// With 4 worlds per line in landscape, World_5 starts the second row and shares the grid's
		// x of -300.
		Assert.Contains("(-300, -100, -5000)", Player.Line(output, "show World_5", "World_5"));
		Assert.Contains("(-300, -100, -5000)", Player.Line(output, "show World_5", "World_5", 2)); // either landscape side
		Assert.Contains("alpha=1", Player.Line(output, "show EndOfGamePanel", "EndOfGamePanel"));
		Assert.Contains("alpha=0", Player.Line(output, "show PANEL_MainMenu/EndOfGamePanel", "EndOfGamePanel"));
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/developer?id=Example+Studio", output);
	}

	[Fact]
	public void LevelSelectShowsTilesAndLoadsTheUnlockedLevel()
	{
		string output = Player.Run(ToMenu + "send World_1 GoToWorld; wait 1; show Levels_1/Grid/Level_1; show Levels_1/Grid/Level_2; " +
			"send Levels_1/Grid/Level_2 LoadLevelAsync; wait 1; show LEVEL_1_2(Clone); send Levels_1/Grid/Level_1 LoadLevelAsync; wait 1; show LEVEL_1_1(Clone); show UI Root (2D); show LevelLoader");
		// Level 1 is unlocked, so its tile collider is on. Level 2 is locked: it keeps its
		// collider off, shows a lock, and LoadLevelAsync sent to it loads nothing.
		Assert.Contains("collider", Player.Line(output, "show Levels_1/Grid/Level_1", "Level_1"));
		Assert.Contains("sprite", Player.Line(output, "show Levels_1/Grid/Level_1", "Star1"));
		Assert.Contains("label \"1\"", Player.Line(output, "show Levels_1/Grid/Level_1", "Label"));
		Assert.DoesNotContain("collider", Player.Line(output, "show Levels_1/Grid/Level_2", "Level_2"));
		Assert.Contains("sprite", Player.Line(output, "show Levels_1/Grid/Level_2", "LockedTexture"));
		Assert.Contains("show: no active object LEVEL_1_2(Clone)", output);
		Assert.Contains("LevelController", Player.Line(output, "show LEVEL_1_1(Clone)", "Level"));
		// Loading a level leaves the menu root inactive, with the LevelLoader from GameScene in
		// place.
		Assert.Contains("show: no active object UI Root (2D)", output);
		Assert.Contains("LevelLoader", Player.Line(output, "show LevelLoader", "LevelLoader"));
		Assert.Contains("StartLevel_Called", output);
	}

	[Fact]
	public void LevelStartsWithThemeToolboxTimerCameraAndTutorial()
	{
		string output = Player.Run(ToMenu + "send World_1 GoToWorld; wait 1; send Levels_1/Grid/Level_1 LoadLevelAsync; wait 1; show Theme_Everest(Clone); show LEVEL_InputController(Clone); " +
			"wait 5; show Main Camera; show FTUE_SectionHolder; show FireDropper; send UI_IPhone(Clone) HideFTUE; wait 1; show UI_IPhone(Clone)/Toolbox; show LevelNameLabel; show FireDropper");
		Assert.Contains("renderer", Player.Line(output, "show Theme_Everest(Clone)", "Theme_Everest(Clone)"));
		Assert.Contains("InputController", Player.Line(output, "show LEVEL_InputController(Clone)", "LEVEL_InputController(Clone)"));
		// The level intro brings the camera from GameScene's z of -60 to -33.6.
		Assert.Contains("(0, 0, -33.6)", Player.Line(output, "show Main Camera", "Main Camera"));
		Assert.Contains("(0, 0, -5000)", Player.Line(output, "show FTUE_SectionHolder", "FTUE_SectionHolder"));
		Assert.Contains("ViewedHowToPlay_Called", output);
		Assert.Contains("Dropper_Controller", Player.Line(output, "show FireDropper", "FireDropper"));
		// Before the tutorial is dismissed, the fire dropper holds no droplet, so Player.Line
		// throws; after HideFTUE it holds one.
		Assert.Throws<Xunit.Sdk.XunitException>(() => Player.Line(output, "show FireDropper", "Droplet(Clone)"));
		Assert.Contains("Droplet(Clone)", Player.Line(output, "show FireDropper", "Droplet(Clone)", 2));
		// The count of 2 and the live Sponge collider follow the level's inventory of two drums
		// and one sponge; Drum2 has no stock, so its collider stays off.
		Assert.Contains("label \"2\"", Player.Line(output, "show UI_IPhone(Clone)/Toolbox", "Count"));
		Assert.Contains("collider", Player.Line(output, "show UI_IPhone(Clone)/Toolbox", "Sponge"));
		Assert.DoesNotContain("collider", Player.Line(output, "show UI_IPhone(Clone)/Toolbox", "Drum2"));
		// The level label reads world, then level.
		Assert.Contains("label \"1 - 1\"", Player.Line(output, "show LevelNameLabel", "LevelNameLabel"));
	}

	[Fact]
	public void PiecesSpawnMoveTurnAndReturnAndTheCameraPansAndZooms()
	{
		// Pressing the Drum1 item spawns a piece. Drags then move it, a drag starting below it
		// turns it, and a double tap returns it to the toolbox. A drag on empty space pans the
		// camera, and pinches zoom it.
		string output = Player.Run(ToLevel11 + "tap 512 424; send UI_IPhone(Clone)/Toolbox/Drum1 OnPress true; show UI_IPhone(Clone)/Toolbox/Drum1; show Drum1(Clone); " +
			"drag 512 424 600 424; wait 1; tap 600 424; show Drum1(Clone); drag 600 464 680 424; show Drum1(Clone); " +
			"doubletap 600 424; show UI_IPhone(Clone)/Toolbox/Drum1; show Drum1(Clone); drag 100 100 200 100; show Main Camera; pinch 500; show Main Camera; pinch -9000; show Main Camera");
		// The count drops from 2 to 1 while the drum is out and goes back to 2 once it is
		// returned.
		Assert.Contains("label \"1\"", Player.Line(output, "show UI_IPhone(Clone)/Toolbox/Drum1", "Count"));
		Assert.Contains("(0, 2.02, 0)", Player.Line(output, "show Drum1(Clone)", "Drum1(Clone)"));
		Assert.Contains("(4.45, 2.02, 0)", Player.Line(output, "show Drum1(Clone)", "Drum1(Clone)", 2));
		Assert.Contains("collider, renderer", Player.Line(output, "show Drum1(Clone)", "PA_ROTATOR", 2));
		Assert.Contains("rot(0, 0, -90.29)", Player.Line(output, "show Drum1(Clone)", "Drum1(Clone)", 3));
		Assert.Contains("label \"2\"", Player.Line(output, "show UI_IPhone(Clone)/Toolbox/Drum1", "Count", 2));
		Assert.Contains("show: no active object Drum1(Clone)", output);
		// The pan leaves the camera at x -0.56. Pinching 500 brings it 5 units closer, from z
		// -33.6 to -28.6; pinching -9000 puts it 40 units further back than at the start, at
		// -73.6.
		Assert.Contains("(-0.56, 0, -33.6)", Player.Line(output, "show Main Camera", "Main Camera"));
		Assert.Contains("(-0.56, 0, -28.6)", Player.Line(output, "show Main Camera", "Main Camera", 2));
		Assert.Contains("(-0.56, 0, -73.6)", Player.Line(output, "show Main Camera", "Main Camera", 3));
	}

	[Fact]
	public void DropletsOpenTheGatePressTheSwitchFeedTheSpongeAndFillTheCatchers()
	{
		// Timings count from the end of the tutorial in level 1-1.
		string output = Player.Run(ToLevel11 + "wait 2; show Switch; show SludgeDropper; show SpongeDropper; wait 1.5; show Gate; wait 2; show Gate; wait 3; show UI_IPhone(Clone)/GrayBG_Object");
		Assert.Contains("(3, -0.2, 0)", Player.Line(output, "show Switch", "Switch"));
		// Fire droplets press the switch down and light it, and the sludge dropper the switch
		// holds then starts dropping.
		Assert.Contains("particles playing", Player.Line(output, "show Switch", "Lights"));
		Assert.Contains("Droplet(Clone)", Player.Line(output, "show SludgeDropper", "Droplet(Clone)"));
		// The gate's renderer is off while the gate is open and comes back on later.
		Assert.DoesNotContain("renderer", Player.Line(output, "show Gate", "Gate"));
		Assert.Contains("renderer", Player.Line(output, "show Gate", "Gate", 2));
		Assert.Contains("EndLevel_Called", output);
		// By the end the level has finished and the grey background sits at y -356.
		Assert.Contains("(0, -356, -5000)", Player.Line(output, "show UI_IPhone(Clone)/GrayBG_Object", "GrayBG_Object"));
		// The sponge queues its lane's droplets, so none falls past it (its top is at y -2.5).
		string[] lane = Player.Block(output, "show SpongeDropper").Where(l => l.TrimStart().StartsWith("Droplet")).ToArray();
		Assert.NotEmpty(lane);
		// Splitting "Droplet(Clone) (x, y, z)" on '(' and ',' gives two name parts and then x, so
		// element 3 is y, which must stay above -3.
		Assert.All(lane, l => Assert.True(float.Parse(l.Split('(', ',')[3].Trim(), System.Globalization.CultureInfo.InvariantCulture) > -3f, l));
	}

	[Fact]
	public void LevelEndShowsStarsSavesUnlocksAndLeadsOn()
	{
		string data = Player.NewData();
		// After finishing 1-1 with three stars, the script moves on to 1-2, pauses and unpauses
		// it, restarts it, returns to the map and loads 1-1 again.
		string output = Player.Run(ToLevel11 + "wait 9; show UI_IPhone(Clone)/PostLevel_ScreenHolder; show Star3_Particles; " +
			"send UI_IPhone(Clone) NextLevel; wait 6; send UI_IPhone(Clone) Pause; wait 1; show FireDropper; wait 2; show FireDropper; show PlayTexture; " +
			"send UI_IPhone(Clone) Unpause; wait 1; show FireDropper; send UI_IPhone(Clone) RestartLevel; wait 1; show UI_IPhone(Clone)/LevelNameLabel; " +
			"send UI_IPhone(Clone) LoadMainMenu; wait 2; show; show World_1; send World_1 GoToWorld; wait 1; show Levels_1/Grid/Level_1; show Levels_1/Grid/Level_2; " +
			"send Levels_1/Grid/Level_1 LoadLevelAsync; show; wait 6; show Main Camera", data);
		Assert.Contains("sprite", Player.Line(output, "show UI_IPhone(Clone)/PostLevel_ScreenHolder", "NewRecord"));
		Assert.Contains("particles playing", Player.Line(output, "show Star3_Particles", "Star3_Particles"));
		string save = File.ReadAllText(Path.Combine(data, "Enigmo_SaveData.txt"));
		Assert.Contains("\"completedStars\": 3", save);
		Assert.Equal(3, save.Split("\"unlocked\": true").Length - 1); // world 1 and its levels 1 and 2
		Assert.Contains("EndLevel_Called", output);
		// Two seconds of pause leave the fire dropper and its droplet unchanged; one second after
		// unpausing, the droplet has moved.
		Assert.Equal(Player.Line(output, "show FireDropper", "FireDropper", 1), Player.Line(output, "show FireDropper", "FireDropper", 2));
		Assert.Equal(Player.Line(output, "show FireDropper", "Droplet(Clone)", 1), Player.Line(output, "show FireDropper", "Droplet(Clone)", 2));
		Assert.NotEqual(Player.Line(output, "show FireDropper", "Droplet(Clone)", 2), Player.Line(output, "show FireDropper", "Droplet(Clone)", 3));
		Assert.Contains("sprite", Player.Line(output, "show PlayTexture", "PlayTexture"));
		Assert.Contains("label \"1 - 2\"", Player.Line(output, "show UI_IPhone(Clone)/LevelNameLabel", "LevelNameLabel"));
		// 3/45 is the three stars of level 1-1.
		Assert.Contains("label \"3/45\"", Player.Line(output, "show World_1", "TotalStarsText"));
		Assert.Contains("sprite", Player.Line(output, "show Levels_1/Grid/Level_1", "Star3_on"));
		// Level 2's tile collider is on now that the level is unlocked.
		Assert.Contains("collider", Player.Line(output, "show Levels_1/Grid/Level_2", "Level_2"));
		// Leaving the level takes its camera along; the next level has one, which the intro moves.
		Assert.DoesNotContain(Player.Block(output, "show"), l => l.Contains("Main Camera"));
		Assert.Contains("(0, 0, -60)", Assert.Single(Player.Block(output, "show", 2), l => l.Contains("Main Camera")));
		Assert.Contains("(0, 0, -33.6)", Player.Line(output, "show Main Camera", "Main Camera"));
	}

	[Fact]
	public void TheLastLevelOfAWorldReturnsToTheMapAndUnlocksTheNextWorld()
	{
		// Fifteen rounds of 13 s followed by NextLevel play levels 1-1 to 1-15, and the last
		// NextLevel goes back to the map.
		string levels = string.Concat(Enumerable.Repeat("wait 13; send UI_IPhone(Clone) NextLevel; ", 15));
		string output = Player.Run(ToLevel11 + levels + "wait 2; show World_2; show World_1");
		Assert.Equal(15, output.Split("EndLevel_Called").Length - 1);
		Assert.DoesNotContain("sprite", Player.Line(output, "show World_2", "LockedTexture"));
		Assert.Contains("particles playing", Player.Line(output, "show World_2", "UnlockParticles"));
		// 45/45 is all fifteen levels with three stars each.
		Assert.Contains("label \"45/45\"", Player.Line(output, "show World_1", "TotalStarsText"));
	}

	[Fact]
	public void TheLastWorldEndsWithTheEndPanelAndLaterLevelsLoseStars()
	{
		// The extra arguments are a null data folder, a metrics address and --unlocked, which lets
		// the run open world 7 without playing the earlier worlds.
		string output = Player.Run(ToMenu + "send World_7 GoToWorld; wait 1; send Levels_7/Grid/Level_15 LoadLevelAsync; wait 16; show Star3_SectionHolder; show SoundManager; " +
			"wait 16; send UI_IPhone(Clone) NextLevel; wait 2; show EndOfGamePanel; show World_7", null, "http://127.0.0.1:9/v2/metrics", "--unlocked");
		Assert.Contains("Unlocking All", output);
		// Level 7-15's water catcher needs 8 droplets at one per 2.5 s, so the third star is
		// already off after 16 s.
		Assert.DoesNotContain("sprite", Player.Line(output, "show Star3_SectionHolder", "Star3_On"));
		Assert.Contains("alpha=1", Player.Line(output, "show EndOfGamePanel", "EndOfGamePanel"));
		// 1/45 means the level ended with one star.
		Assert.Contains("label \"1/45\"", Player.Line(output, "show World_7", "TotalStarsText"));
	}

	[Fact]
	public void EscapeQuitsThePlayer()
	{
		// After Escape the player quits and runs no further commands, so show Landing is never
		// echoed.
		string output = Player.Run("wait 1; key Escape; show Landing");
		Assert.Contains("Application.Quit", output);
		Assert.DoesNotContain("> show Landing", output);
	}

	[Fact]
	public void SamplesDoTheirJobs()
	{
		string data = Player.NewData();
		// A first short run lets the serialization sample write its file into the data folder.
		Player.Run("scene Samples; wait 0.1", data);
		Assert.True(File.Exists(Path.Combine(data, "Project/Editor/Config/hello.bin")));
		string output = Player.Run("scene Samples; wait 1; send SoundButton OnClick; show SoundButton; show MoveSample; show RotateSample; show RenderQueue; " +
			"send Layout UpdateOrientation 3; wait 0.1; show LayoutGrid; send NumberTexture SetNum 3; show NumberTexture; send TextureController SetTexture 2; show TextureController; " +
			"send MM_Controller WorldsPressed; send MM_Controller SettingsPressed; send PauseMenu Pause; show; send TestLoad StartupLevel; wait 0.1; show LevelLoader", data);
		Assert.DoesNotContain("Binary Serialization Test Failed", output);
		Assert.Contains("drawn TextArea: Bonjour", output);
		Assert.Contains("drawn Button: http://itween.pixelplacement.com", output);
		// The colour correction effect draws through its shader with the ramp texture bound as
		// _RampTex.
		Assert.Contains("drawn Blit RenderTexture -> RenderTexture with Hidden/ColorCorrection [_RampTex=Ramp]", output);
		Assert.Contains("one-shot Click volume=0.4", Player.Line(output, "show SoundButton", "SoundButton"));
		Assert.DoesNotContain("(0, 0, 0)", Player.Line(output, "show MoveSample", "MoveSample"));
		Assert.Contains("rot(", Player.Line(output, "show RotateSample", "RotateSample"));
		// Reading the renderer's material made an instance of the shared Sample/Diffuse material,
		// and the modifier set that instance's queue to 3100.
		Assert.Contains("Sample/Diffuse (Instance) queue=3100", Player.Line(output, "show RenderQueue", "RenderQueue"));
		Assert.Contains("(800, 0, 0)", Player.Line(output, "show LayoutGrid", "Cell_4"));
		// SetNum 3 and SetTexture 2 pick the textures at those indexes, Number_3 and Texture_2, as
		// Scenes.Textures names them.
		Assert.Contains("texture Number_3", Player.Line(output, "show NumberTexture", "NumberTexture"));
		Assert.Contains("texture Texture_2", Player.Line(output, "show TextureController", "TextureController"));
		Assert.Contains("Worlds Pressed", Player.Block(output, "send MM_Controller WorldsPressed"));
		Assert.Contains("Settings Pressed", Player.Block(output, "send MM_Controller SettingsPressed"));
		Assert.Contains("K", Player.Block(output, "send PauseMenu Pause"));
		Assert.Contains("LevelLoader", Player.Line(output, "show LevelLoader", "LevelLoader"));
	}
}
