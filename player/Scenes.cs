/*
 * Builds in code every scene and prefab the game's scripts load by name, so the game runs without
 * authored assets. Register gives Host one factory delegate per scene name or resource path. Each
 * factory makes new GameObjects every time it runs, adds the game's components, sets the fields
 * their scripts read and uses bare Renderer placeholders where art would be. Fill gives a script's
 * still-unset engine references child objects named after the fields, so callers set the fields
 * they care about first and adjust the generated ones after. The counts agree throughout: seven
 * themes, and seven worlds of fifteen levels in both the menu and the level prefabs.
 */
using System;
using System.Linq;
using System.Reflection;
using GalriRo.Core;
using UnityEngine;

/// <summary>
/// Composes the scenes and prefabs the scripts expect, with the names and components they look up and
/// blank placeholder objects for art.
/// </summary>
public static class Scenes
{
	/// <summary>Theme names in THEME order; world n uses theme n-1.</summary>
	static readonly string[] Themes = { "Everest", "Aurora", "Rio", "Reef", "Canyon", "Volcano", "Falls" };

	/// <summary>UI roots sit behind the level camera, so their colliders never take the level's raycasts.</summary>
	const float UiDepth = -5000f;

	/// <summary>
	/// The unlocked flag is captured by the Landing factory and reaches
	/// LandingController.UnlockedBuild only when that scene is built. The paths registered here
	/// must match the strings other code loads, such as the "Pieces/" paths Toolbox writes into
	/// each drag item and the "Droplet" path Dropper loads.
	/// </summary>
	public static void Register(bool unlocked)
	{
		Host.RegisterScene("Landing", () => Landing(unlocked));
		Host.RegisterScene("MenuScene", MenuScene);
		Host.RegisterScene("GameScene", GameScene);
		Host.RegisterScene("Samples", Samples);
		Host.RegisterPrefab("SoundManager", SoundManagerPrefab);
		// The loading and input prefabs are bare objects carrying only their script.
		Host.RegisterPrefab("LOADING", () => Obj("LOADING", null).AddComponent<LoadingScript>().gameObject);
		Host.RegisterPrefab("LEVEL_InputController", () => Obj("LEVEL_InputController", null).AddComponent<InputController>().gameObject);
		Host.RegisterPrefab("ThemeAssets/UI_IPhone", Toolbox);
		Host.RegisterPrefab("Droplet", Droplet);
		// theme is a foreach variable, so each lambda captures its own copy and Theme_Rio builds a
		// placeholder named Theme_Rio.
		foreach (string theme in Themes) {
			Host.RegisterPrefab("ThemeAssets/Theme_" + theme, () => Placeholder("Theme_" + theme));
		}
		// Each PLAYERASSET_TYPE value gets one piece prefab under its enum name. Toolbox builds
		// one drag item per value pointing at the same path, so adding a value adds both.
		foreach (PLAYERASSET_TYPE type in Enum.GetValues(typeof(PLAYERASSET_TYPE))) {
			Host.RegisterPrefab("Pieces/" + type, () => Piece(type));
		}
		for (int w = 1; w <= 7; w++) {
			for (int l = 1; l <= 15; l++) {
				// The for variables are shared by every iteration, so the lambdas capture these
				// copies instead; capturing w and l directly would make every level build as
				// Level(8, 16), the values they hold once the loops end.
				int world = w, level = l;
				// Seven worlds of fifteen levels make 105 prefabs; Levels/LEVEL_3_7 builds
				// Level(3, 7). The seven must match Themes and the seven level grids MenuScene
				// builds.
				Host.RegisterPrefab("Levels/LEVEL_" + w + "_" + l, () => Level(world, level));
			}
		}
	}

	// ---------------------------------------------------------------- helpers

	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		// Parenting comes first, so x, y and z become the offset from the parent; with no parent
		// they are the world position.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static GameObject Placeholder(string name, Transform parent = null, float x = 0, float y = 0)
	{
		GameObject go = Obj(name, parent, x, y);
		// The bare Renderer stands in for art, and it is what makes the object count as rendered.
		go.AddComponent<Renderer>();
		return go;
	}

	static T Widget<T>(string name, Transform parent, bool enabled) where T : UIWidget
	{
		T widget = Obj(name, parent).AddComponent<T>();
		// A widget created disabled starts hidden.
		widget.enabled = enabled;
		return widget;
	}

	static UIPanelFader Panel(GameObject go, float alpha)
	{
		// Alpha 0 starts the panel fully transparent and 1 fully opaque.
		go.AddComponent<UIPanel>().alpha = alpha;
		return go.AddComponent<UIPanelFader>();
	}

	static Texture[] Textures(string prefix, int count)
	{
		// Each texture is 64 by 64 and named prefix plus index, so Textures("Number_", 10) gives
		// Number_0 to Number_9, and index 3 selects Number_3.
		return Enumerable.Range(0, count).Select(i => (Texture)new Texture2D(64, 64) { name = prefix + i }).ToArray();
	}

	static BoxCollider Box(GameObject go, float w, float h, bool enabled = true)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// Depth is always 1; w and h are local sizes that the object's scale multiplies when
		// bounds are taken.
		box.size = new Vector3(w, h, 1);
		box.enabled = enabled;
		return box;
	}

	/// <summary>
	/// Fills the component's unset public references to engine and plug-in types (and GameObjects) with
	/// new child objects named after the fields; arrays get one element.
	/// </summary>
	static T Fill<T>(T component, params string[] skip) where T : Component
	{
		foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			// For arrays, the element type decides whether the field is filled.
			Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			// engine is true for GameObject and for component types from any assembly other than
			// the one holding LevelController. The game's own script references are therefore
			// never generated and must be wired by the caller.
			bool engine = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(LevelController).Assembly);
			object current = f.GetValue(component);
			// A field is left alone if it is not an engine type, is named in skip, or is already
			// set. An array initialised empty counts as unset and still gets filled.
			if (!engine || skip.Contains(f.Name) || (current != null && !(current is Array a && a.Length == 0))) continue;
			if (f.FieldType.IsArray) {
				// Arrays get exactly one element, made under the field's name.
				Array array = Array.CreateInstance(type, 1);
				array.SetValue(Make(type, f.Name, component.transform), 0);
				f.SetValue(component, array);
			}
			else f.SetValue(component, Make(type, f.Name, component.transform));
		}
		return component;
	}

	/// <summary>
	/// Make creates a child of parent named after the field and returns what the field's type
	/// needs: the object itself, its transform, or a new component. Collider is abstract, so a
	/// BoxCollider stands in for it. A UIButton also gets a BoxCollider beside it, and control then
	/// falls through to add the button itself.
	/// </summary>
	static object Make(Type type, string name, Transform parent)
	{
		GameObject go = Obj(name, parent);
		if (type == typeof(GameObject)) return go;
		if (type == typeof(Transform)) return go.transform;
		if (type == typeof(Collider)) return go.AddComponent<BoxCollider>();
		if (type == typeof(UIButton)) go.AddComponent<BoxCollider>();
		return go.AddComponent(type);
	}

	// ---------------------------------------------------------------- scenes

	static void Landing(bool unlocked)
	{
		// The bootstrapper and the orientation monitor live on their own root objects beside the
		// landing UI.
		Obj("EN_BootStrapper", null).AddComponent<EN_BootStrapper>();
		Obj("OrientationMonitor", null).AddComponent<OrientationMonitor>();

		// The landing UI sits at UiDepth and starts fully visible; SceneHolder is set to that root
		// itself.
		GameObject landing = Obj("Landing", null, 0, 0, UiDepth);
		Panel(landing, 1);
		LandingController lc = landing.AddComponent<LandingController>();
		lc.UnlockedBuild = unlocked;
		lc.SceneHolder = landing;
		// Fill runs after UnlockedBuild and SceneHolder are set, so it keeps them, and before the
		// lines below, which need the objects it creates. SoundManager is left unset; a
		// SoundManager prefab is registered separately.
		Fill(lc, "SoundManager");
		// The settings panel's target sits 300 units below the root, which the tests read back as
		// (0, -300, -5000) once settings are shown.
		lc.SettingsPanelTarget.transform.localPosition = new Vector3(0, -300, 0);
		// The close controls (including the close button's collider), the sound-off icon and the
		// loading text start disabled, and the reset modal starts transparent.
		lc.SettingsClose.enabled = false;
		lc.SettingsCloseButton.enabled = false;
		lc.SettingsCloseButton.collider.enabled = false;
		lc.SoundToggleOff.enabled = false;
		lc.LoadingText.enabled = false;
		lc.ResetModal.alpha = 0;
	}

	static void MenuScene()
	{
		// The menu root sits at UiDepth, and the main panel starts at alpha 0.
		GameObject root = Obj("UI Root (2D)", null, 0, 0, UiDepth);
		GameObject panel = Obj("PANEL_MainMenu", root.transform);
		Panel(panel, 0);
		MenuController mc = panel.AddComponent<MenuController>();

		// Only the world holder starts visible; the top bar, level background and end-of-game
		// panel start transparent.
		mc.World_Holder = Obj("World_Holder", panel.transform);
		Panel(mc.World_Holder, 1);
		mc.WorldGrid = Obj("WorldGrid", mc.World_Holder.transform).AddComponent<UIGrid>();
		mc.TopBarObject = Obj("TopBarObject", panel.transform);
		Panel(mc.TopBarObject, 0);
		mc.LevelBackground_Panel = Obj("LevelBackground_Panel", panel.transform);
		Panel(mc.LevelBackground_Panel, 0);
		mc.EndOfGamePanel = Obj("EndOfGamePanel", panel.transform);
		Panel(mc.EndOfGamePanel, 0);
		GameObject background = Obj("Background", mc.LevelBackground_Panel.transform);
		background.AddComponent<UITexture>();
		mc.backgroundTextureController = background.AddComponent<UITexture_TextureController>();
		// Seven backgrounds, WorldBackground_0 to WorldBackground_6, one per world.
		mc.backgroundTextureController.Textures = Textures("WorldBackground_", 7);
		// A 2000 by 2000 collider covering the screen, disabled at start.
		mc.FullScreenCollider = Box(Obj("FullScreenCollider", panel.transform), 2000, 2000, false);

		// Layout per orientation: landscape fits 4 worlds and 5 levels per line, portrait 2 and 3.
		mc.WorldGrid_position_Landscape = new Vector3(-300, 100, 0);
		mc.WorldGrid_position_Portrait = new Vector3(-100, 300, 0);
		mc.WorldGrid_Scale_Landscape = mc.WorldGrid_Scale_Portrait = Vector3.one;
		mc.WorldGrid_MaxLines_Landscape = 4;
		mc.WorldGrid_MaxLines_Portrait = 2;
		mc.LevelGrid_position_Landscape = new Vector3(-240, 120, 0);
		mc.LevelGrid_position_Portrait = new Vector3(-120, 240, 0);
		mc.LevelGrid_Scale_Landscape = mc.LevelGrid_Scale_Portrait = Vector3.one;
		mc.LevelGrid_MaxLines_Landscape = 5;
		mc.LevelGrid_MaxLines_Portrait = 3;

		// Seven level panels, Levels_1 to Levels_7, each start transparent and hold a 15-tile grid
		// of 120-unit cells; LevelGrids[w] belongs to world w + 1.
		mc.LevelGrids = new UIGrid[7];
		for (int w = 0; w < 7; w++) {
			GameObject levels = Obj("Levels_" + (w + 1), panel.transform);
			Panel(levels, 0);
			UIGrid grid = Obj("Grid", levels.transform).AddComponent<UIGrid>();
			grid.cellWidth = grid.cellHeight = 120;
			mc.LevelGrids[w] = grid;
			for (int l = 0; l < 15; l++) LevelTile(grid.transform, w, l);

			WorldSelectController wsc = Obj("World_" + (w + 1), mc.WorldGrid.transform).AddComponent<WorldSelectController>();
			// WorldID is zero-based while object names are one-based: World_1 has WorldID 0 and
			// the name Everest.
			wsc.WorldID = w;
			wsc.WorldName = Themes[w];
			wsc.LevelSelectPanel = levels;
			wsc.mC = mc;
			// Fill runs after the links above are set, so it only creates the remaining children;
			// the star icon and the star total are then hidden.
			Fill(wsc);
			wsc.StarIcon.enabled = false;
			wsc.TotalStarsText.enabled = false;
		}

		// The controller's Fill runs last, after every world and level object exists. It leaves
		// CurrentWorld, LoadingObj and SoundManager unset.
		Fill(mc, "CurrentWorld", "LoadingObj", "SoundManager");
		mc.BackLabel.enabled = false;
		mc.BackButon.enabled = false;
		mc.StarIcon.enabled = false;
		mc.StarLabel.enabled = false;
	}

	static void LevelTile(Transform grid, int world, int level)
	{
		GameObject tile = Obj("Level_" + (level + 1), grid);
		// The tile's collider starts disabled, so the tile takes no taps until it is enabled.
		Box(tile, 100, 100, false);
		UI_LevelSelect_LevelController tc = tile.AddComponent<UI_LevelSelect_LevelController>();
		// worldId and levelId are zero-based, while the label shows level + 1, so levelId 0 reads
		// "1".
		tc.worldId = world;
		tc.levelId = level;
		// LevelNameLabel stays unset; Fill creates the rest.
		Fill(tc, "LevelNameLabel");
		Widget<UILabel>("Label", tile.transform, false).text = (level + 1).ToString();
		// This must follow Fill, which creates these sprites; all seven start hidden.
		foreach (UISprite s in new[] { tc.UnlockedTexture, tc.Star1, tc.Star2, tc.Star3, tc.Star1_on, tc.Star2_on, tc.Star3_on }) s.enabled = false;
	}

	static void GameScene()
	{
		// The camera is a child of the loader, so leaving a level destroys it with the loader.
		GameObject loader = Obj("LevelLoader", null);
		loader.AddComponent<LevelLoader>();
		// The camera starts 60 units back, at z -60.
		GameObject cam = Obj("Main Camera", loader.transform, 0, 0, -60);
		// The tag is what Camera.main looks for.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<CameraTweenScript>();
	}

	/// <summary>One object for each script that no game scene holds.</summary>
	static void Samples()
	{
		// The localization behaviour reads a TextAsset loaded by path and is given its formatter
		// by type name; the test component reads the key greeting through it.
		GameObject localization = Obj("Localization", null);
		LocalizationBehavior behavior = localization.AddComponent<LocalizationBehavior>();
		behavior.m_LocalizationFile = (TextAsset)Resources.Load("Localization/Samples");
		behavior.m_Formatter = "GalriRo.JsonFx.JSONFormatter";
		LocalizationTest test = localization.AddComponent<LocalizationTest>();
		test.m_Localization = behavior;
		test.m_Key = "greeting";

		Obj("SerializationTest", null).AddComponent<SerializationTest>();

		GameObject button = Obj("SoundButton", null);
		button.AddComponent<AudioSource>();
		SoundBehavior sound = button.AddComponent<SoundBehavior>();
		sound.m_Group = "SoundFX";
		sound.m_Channel = "UI";
		sound.m_Clips = new[] { new AudioClip("Click", 0.3f) };
		// The adapter is linked to the button's SoundBehavior, and the box gives the button a
		// collider.
		button.AddComponent<ButtonSoundAdapter>().m_SoundBehavior = sound;
		Box(button, 100, 40);

		Placeholder("MoveSample").AddComponent<MoveSample>();
		Placeholder("RotateSample").AddComponent<RotateSample>();
		Obj("SampleInfo", null).AddComponent<SampleInfo>();

		GameObject layout = Obj("Layout", null);
		LayoutController lc = layout.AddComponent<LayoutController>();
		UIGrid grid = Obj("LayoutGrid", layout.transform).AddComponent<UIGrid>();
		// Six enabled sprite cells fill the one grid the layout controller holds.
		for (int i = 0; i < 6; i++) Widget<UISprite>("Cell_" + i, grid.transform, true);
		lc.grids = new[] { grid };
		lc.panels = new[] { layout.AddComponent<UIPanel>() };

		GameObject number = Obj("NumberTexture", null);
		number.AddComponent<UITexture>();
		number.AddComponent<UI_NumberTextureController>().Textures = Textures("Number_", 10);
		GameObject texture = Obj("TextureController", null);
		texture.AddComponent<UITexture>();
		texture.AddComponent<UITexture_TextureController>().Textures = Textures("Texture_", 3);

		GameObject rendered = Placeholder("RenderQueue");
		rendered.renderer.sharedMaterial = new Material(new Shader("Sample/Diffuse"));
		rendered.AddComponent<RenderQueueModifier>().renderQueue = 3100;

		GameObject effectCamera = Obj("EffectCamera", null);
		effectCamera.AddComponent<Camera>();
		ColorCorrectionEffect effect = effectCamera.AddComponent<ColorCorrectionEffect>();
		effect.shader = new Shader("Hidden/ColorCorrection");
		// The effect gets its shader by name and a 256 by 4 ramp texture named Ramp.
		effect.textureRamp = new Texture2D(256, 4) { name = "Ramp" };

		Obj("TestLoad", null).AddComponent<TestLoadScript>();
		Obj("MM_Controller", null).AddComponent<MM_Controller>();
		Obj("PauseMenu", null).AddComponent<PauseMenuController>();
	}

	// ---------------------------------------------------------------- prefabs

	static GameObject SoundManagerPrefab()
	{
		GameObject go = Obj("SoundManager", null);
		go.AddComponent<AudioSource>();
		EN_SoundManager sm = go.AddComponent<EN_SoundManager>();
		// Every public AudioClip field gets a clip named after it. Names containing Ambient last
		// 60 s, LevelComplete lasts 2 s and all others 0.5 s.
		foreach (FieldInfo f in typeof(EN_SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip))) {
			f.SetValue(sm, new AudioClip(f.Name, f.Name.Contains("Ambient") ? 60f : f.Name == "LevelComplete" ? 2f : 0.5f));
		}
		// Fill then gives the remaining engine references, such as AudioSource fields, their own
		// child objects.
		Fill(sm);
		// Each child AudioSource that Fill made gets a 1 s clip named after its object; the root's
		// own source is skipped.
		foreach (AudioSource source in go.GetComponentsInChildren<AudioSource>()) {
			if (source.gameObject != go) source.clip = new AudioClip(source.name, 1f);
		}
		return go;
	}

	static GameObject Toolbox()
	{
		// The in-level UI root sits at UiDepth like the menus.
		GameObject root = Obj("UI_IPhone", null, 0, 0, UiDepth);
		UI_TimerController timer = root.AddComponent<UI_TimerController>();
		timer.GrayBG_Object = Obj("GrayBG_Object", root.transform);
		timer.GrayBG_Object.AddComponent<UISprite>().width = 382;

		// Three star sections sit at x -150, -50 and 50. Star 1 has green, yellow and red
		// sections, star 2 green and yellow, and star 3 green only; each also has a dark section,
		// and each Off sprite starts hidden.
		Transform star1 = (timer.Star1_SectionHolder = Obj("Star1_SectionHolder", root.transform, -150)).transform;
		timer.Star1_On = Widget<UISprite>("Star1_On", star1, true);
		timer.Star1_Off = Widget<UISprite>("Star1_Off", star1, false);
		timer.Star1_GreenSection = Widget<UISprite>("Star1_GreenSection", star1, true);
		timer.Star1_YellowSection = Widget<UISprite>("Star1_YellowSection", star1, true);
		timer.Star1_RedSection = Widget<UISprite>("Star1_RedSection", star1, true);
		timer.Star1_DARK_SECTION = Widget<UISprite>("Star1_DARK_SECTION", star1, true);
		Transform star2 = (timer.Star2_SectionHolder = Obj("Star2_SectionHolder", root.transform, -50)).transform;
		timer.Star2_On = Widget<UISprite>("Star2_On", star2, true);
		timer.Star2_Off = Widget<UISprite>("Star2_Off", star2, false);
		timer.Star2_GreenSection = Widget<UISprite>("Star2_GreenSection", star2, true);
		timer.Star2_YellowSection = Widget<UISprite>("Star2_YellowSection", star2, true);
		timer.Star2_DARK_SECTION = Widget<UISprite>("Star2_DARK_SECTION", star2, true);
		Transform star3 = (timer.Star3_SectionHolder = Obj("Star3_SectionHolder", root.transform, 50)).transform;
		timer.Star3_On = Widget<UISprite>("Star3_On", star3, true);
		timer.Star3_Off = Widget<UISprite>("Star3_Off", star3, false);
		timer.Star3_GreenSection = Widget<UISprite>("Star3_GreenSection", star3, true);
		timer.Star3_DARK_SECTION = Widget<UISprite>("Star3_DARK_SECTION", star3, true);
		// The coloured sections are sliced sprites.
		foreach (UISprite section in new[] { timer.Star1_GreenSection, timer.Star1_YellowSection, timer.Star1_RedSection, timer.Star2_GreenSection, timer.Star2_YellowSection, timer.Star3_GreenSection }) {
			section.type = UISprite.Type.Sliced;
		}

		// The post-level and tutorial holders start 1000 units below the root.
		timer.PostLevel_ScreenHolder = Obj("PostLevel_ScreenHolder", root.transform, 0, -1000);
		timer.FTUE_SectionHolder = Obj("FTUE_SectionHolder", root.transform, 0, -1000);
		timer.FullScreenFade = Obj("FullScreenFade", root.transform);
		Box(timer.FullScreenFade, 2000, 2000, false);
		// The fade starts with a disabled full-screen collider and a fully transparent black
		// material.
		timer.FullScreenFade.AddComponent<Renderer>().sharedMaterial = new Material(new Shader("Unlit/Transparent")) { color = new Color(0, 0, 0, 0) };
		// Pause starts shown with a live collider; play starts hidden with its collider off.
		timer.PauseTexture = Widget<UISprite>("PauseTexture", root.transform, true);
		Box(timer.PauseTexture.gameObject, 40, 40);
		timer.PlayTexture = Widget<UISprite>("PlayTexture", root.transform, false);
		Box(timer.PlayTexture.gameObject, 40, 40, false);
		timer.SoundToggleOff = Widget<UISprite>("SoundToggleOff", root.transform, false);
		timer.NewRecord = Widget<UISprite>("NewRecord", timer.PostLevel_ScreenHolder.transform, false);
		timer.DebugLabel = Widget<UILabel>("DebugLabel", root.transform, false);
		// lC is left unset.
		Fill(timer, "lC");

		Transform toolbox = Obj("Toolbox", root.transform, 0, -300).transform;
		// x is increased before it is used, so items sit at 80, 160, 240 and onward, one per
		// PLAYERASSET_TYPE value.
		int x = 0;
		foreach (PLAYERASSET_TYPE type in Enum.GetValues(typeof(PLAYERASSET_TYPE))) {
			GameObject item = Obj(type.ToString(), toolbox, x += 80);
			Box(item, 70, 70, false);
			EN_DragAndDropItem dd = item.AddComponent<EN_DragAndDropItem>();
			dd.AssetType = type;
			dd.Piece = "Pieces/" + type;
			// Each item starts with no stock, its collider off, and its label and image hidden.
			dd.numAvailable = 0;
			dd.numAvailLabel = Widget<UILabel>("Count", item.transform, false);
			dd.itemImage = Widget<UITexture>("Image", item.transform, false);
		}
		return root;
	}

	static GameObject Piece(PLAYERASSET_TYPE type)
	{
		GameObject piece = Placeholder(type.ToString());
		// The piece and its rotator both carry the Player_Asset tag.
		piece.tag = "Player_Asset";
		Box(piece, 2, 0.5f);
		Player_Asset_Controller pac = piece.AddComponent<Player_Asset_Controller>();
		// The rotator and its start point share y 2 above the piece, and the connector sits at y
		// 1. The rotator's small collider and both rotate renderers start disabled.
		pac.Rotator = Obj("PA_ROTATOR", piece.transform, 0, 2);
		pac.Rotator.tag = "Player_Asset";
		pac.RotatorCollider = Box(pac.Rotator, 0.8f, 0.8f, false);
		pac.Connector = Obj("Connector", piece.transform, 0, 1);
		pac.RotatorStartPoint = Obj("RotatorStartPoint", piece.transform, 0, 2);
		pac.RotateRenderer = new[] { pac.Rotator.AddComponent<Renderer>(), pac.Connector.AddComponent<Renderer>() };
		foreach (Renderer r in pac.RotateRenderer) r.enabled = false;
		pac.InteractionParticle = Obj("InteractionParticle", piece.transform).AddComponent<ParticleSystem>();
		// Only sponge pieces get PlayerSpongeScript.
		if (type == PLAYERASSET_TYPE.Sponge) piece.AddComponent<PlayerSpongeScript>();
		return piece;
	}

	static GameObject Droplet()
	{
		GameObject droplet = Placeholder("Droplet");
		droplet.AddComponent<Rigidbody>();
		// The box gives the rigidbody a collider of its own, which the physics step needs before
		// it reports the droplet's overlaps.
		Box(droplet, 0.3f, 0.3f);
		droplet.AddComponent<Droplet_Controller>();
		return droplet;
	}

	/// <summary>
	/// One layout for every level, in lanes that droplets fall straight down: water over a gate over its
	/// catcher; fire over a switch (which starts the sludge dropper) over its catcher; sludge over its
	/// catcher; water over the level's sponge. Later worlds need more water, which drops slowly, so
	/// they lose stars on the timer.
	/// </summary>
	static GameObject Level(int world, int level)
	{
		// The root holds a child named Level that carries the LevelController and every lane
		// object.
		GameObject root = Obj("LEVEL_" + world + "_" + level, null);
		Transform t = Obj("Level", root.transform).transform;
		LevelController lc = t.gameObject.AddComponent<LevelController>();
		// World 1 gets THEME value 0, matching Themes[0].
		lc.LevelTheme = (THEME)(world - 1);
		lc.ScoreStart = 30000;
		lc.BronzeScore = 0;
		lc.SilverScore = 10000;
		lc.GoldScore = 20000;
		// The inventory grows with the world. World 4, for example, gets two drums, a sponge, a
		// long gutter and a wedge, but no cannon, which starts at world 5.
		lc.INV_DRUM1 = 2;
		lc.INV_SPONGE = 1;
		lc.INV_GUTTER_LONG = world >= 2 ? 1 : 0;
		lc.INV_WEDGE = world >= 3 ? 1 : 0;
		lc.INV_CANNON = world >= 5 ? 1 : 0;
		// Camera edges at x -12 and 12 frame the lanes, which run from x -9 to 9.
		lc.TargetCameraLeftEdge = Obj("CameraLeftEdge", t, -12, 4).transform;
		lc.TargetCameraRightEdge = Obj("CameraRightEdge", t, 12, 4).transform;

		// The water lane at x -3 drops every 2.5 s onto a gate at y 4, above a catcher needing 2 +
		// (world - 1) droplets. World 1 needs 2 of them, while world 7 needs 8, about 20 s of
		// drops.
		Dropper(t, "WaterDropper", DropperType.TYPE_WATER, true, -3, 2.5f);
		GameObject gate = Placeholder("Gate", t, -3, 4);
		GateController gc = gate.AddComponent<GateController>();
		gc.GateCollider = Box(gate, 2, 0.5f);
		gc.GateRenderer = gate.renderer;
		gc.GateRenderer2 = Obj("GateFrame", gate.transform).AddComponent<Renderer>();
		gc.KeyParticle = Obj("KeyParticle", gate.transform).AddComponent<ParticleSystem>();
		Catcher(t, "WaterCatcher", DropperType.TYPE_WATER, -3, 2 + (world - 1));

		// The fire lane at x 3 drops every 0.5 s onto a switch at y 4, above a catcher needing 3.
		Dropper(t, "FireDropper", DropperType.TYPE_FIRE, true, 3, 0.5f);
		GameObject sw = Placeholder("Switch", t, 3, 4);
		Box(sw, 2, 0.5f);
		SwitchScript ss = sw.AddComponent<SwitchScript>();
		ss.Lights = Obj("Lights", sw.transform).AddComponent<ParticleSystem>();
		Catcher(t, "FireCatcher", DropperType.TYPE_FIRE, 3, 3);

		// The sludge dropper does not start by itself; the switch holds it as dC.
		ss.dC = Dropper(t, "SludgeDropper", DropperType.TYPE_SLUDGE, false, 9, 0.5f);
		Catcher(t, "SludgeCatcher", DropperType.TYPE_SLUDGE, 9, 3);

		// The sponge lane at x -9 drops water once a second onto the sponge at y 1.
		Dropper(t, "SpongeDropper", DropperType.TYPE_WATER, true, -9, 1f);
		GameObject sponge = Placeholder("Sponge", t, -9, 1);
		Box(sponge, 2, 1);
		sponge.AddComponent<SpongeScript>();
		return root;
	}

	static Dropper_Controller Dropper(Transform level, string name, DropperType type, bool autoStart, float x, float interval)
	{
		// Every dropper sits at y 8, above each gate, switch and catcher.
		Dropper_Controller dc = Obj(name, level, x, 8).AddComponent<Dropper_Controller>();
		dc.type = type;
		dc.autoStart = autoStart;
		dc.DropInterval = interval;
		// "Droplet" is the path Register gives the Droplet factory.
		dc.DropletPrefab = (GameObject)Resources.Load("Droplet");
		return dc;
	}

	static void Catcher(Transform level, string name, DropperType type, float x, int needed)
	{
		// Catchers sit at y 0 under their lane, and their type must match the dropper's.
		GameObject catcher = Placeholder(name, level, x);
		Box(catcher, 2, 1);
		Catcher_Controller cc = catcher.AddComponent<Catcher_Controller>();
		cc.type = type;
		cc.DropletsNeeded = needed;
	}
}
