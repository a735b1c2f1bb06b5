/*
 * Runs one level from loading to exit. Start works out the camera distances from the two edge
 * markers. SetupLevel then loads the theme and toolbox UI, the input controller and the timer, and
 * tweens the camera in. After StartUpTime a zero-angle iTween rotation calls StartLevel, which
 * enables droppers, the countdown and the toolbox inventory. Droppers and catchers report back
 * through a reference set here: SetComplete records completion for each liquid, and CheckWin shows
 * the post-game screen once water, fire and oil are all done. Each exit path stops droppers and
 * sounds, destroys the instantiated theme and UI, and goes through the scene's LevelLoader.
 */
using UnityEngine;
using System.Collections;
using System;

public class LevelController : MonoBehaviour {

	/// <summary>
	/// Copied into CurrentScore at setup and used as the upper reference when SetupUITimer clamps
	/// the silver and gold thresholds.
	/// </summary>
	public int ScoreStart;
	public int BronzeScore;
	public int SilverScore;
	public int GoldScore;
	public float CurrentScore = 0.0f;
	public bool isPlaying;
	public bool WaterComplete = false;
	public bool FireComplete = false;
	public bool OilComplete = false;

    public EN_SoundManager SoundManager;

	InputController iController;

    /// <summary>
    /// Seconds used both for the camera tween and for the delay before StartLevel runs.
    /// </summary>
    const float StartUpTime = 5.0f;
	const float CameraZoomFactor = 1.4f; // Should be greater than 1.  The higher it is the more zoomed in the camera is.
	/// <summary>
	/// Also used as the z position of the instantiated theme and as the input controller's camMinZ,
	/// so it must be set before SetupLevel runs.
	/// </summary>
	float CameraStartingDistance;
	float CameraTargetDistance;
		
	public CameraTweenScript cameraTS;
	public Dropper_Controller[] droppers;
	public Catcher_Controller[] catchers;

	public THEME LevelTheme;

	GameObject ToolboxObject;
	GameObject ThemeObject;

	public UI_TimerController timerC;
	public GameObject LoadingObj;

    /// <summary>
    /// The x spread of these markers sets the camera zoom, their midpoint aligns the theme, and the
    /// left marker's z sets camMaxZ.
    /// </summary>
    public Transform TargetCameraLeftEdge;
    public Transform TargetCameraRightEdge;

    public int levelId;
    public int worldId;
    /// <summary>
    /// Read only when the last level of a world returns to the menu through
    /// LoadMainMenuUnlockWorld.
    /// </summary>
    public bool ShouldUnlockNextWorld = false;

	/// <summary>
	/// Count given to each toolbox item type; a value of 0 leaves that item untouched and hidden.
	/// </summary>
	public int INV_DRUM1;
	public int INV_DRUM2;
	public int INV_DRUM3;
	public int INV_GUTTER_LONG;
	public int INV_GUTTER_SHORT;
	public int INV_SPONGE;
	public int INV_WEDGE;
	public int INV_CANNON;


	// Use this for initialization	
	void Start () 
	{
        // Setup the Camera distance stuff
        CameraTargetDistance = (TargetCameraLeftEdge.position.x - TargetCameraRightEdge.position.x) * CameraZoomFactor;
        // Example: left edge x = 20 and right edge x = -20 give a target of 40 * 1.4 = 56 and a
        // starting distance of 16. If the left edge lies right of the right edge, both values go
        // negative.
        CameraStartingDistance = CameraTargetDistance - 40.0f;

		// Must come after the two distance lines, because LoadTheme and LoadInputController read
		// CameraStartingDistance.
		SetupLevel();

        SoundManager = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();

        // Worlds 0 to 5 each get their own ambient track; any other id, including 6 and above or a
        // negative id, falls to the seventh track.
        switch (worldId)
        {
            case 0:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World1AmbientSound, true);
                break;
            case 1:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World2AmbientSound, true);
                break;
            case 2:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World3AmbientSound, true);
                break;
            case 3:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World4AmbientSound, true);
                break;
            case 4:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World5AmbientSound, true);
                break;
            case 5:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World6AmbientSound, true);
                break;
            default:
                SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.World7AmbientSound, true);
                break;
        }

		//Metric code.
        EN_Metrics.StartLevel(worldId, levelId, Game.Instance.Worlds[worldId].levels[levelId].completedStars);//Metric Code
		StartCoroutine(ClientSDK.Utils.Metrics.Flush());//Metric Code
	}

    /// <summary>
    /// The 0.25 s delay keeps the loading overlay up while the level's first frames are built.
    /// </summary>
    IEnumerator WaitDestroyLoading()
    {
        yield return new WaitForSeconds(0.25f);
        Destroy(LoadingObj);
    }

	void SetupLevel()
	{
        if (LoadingObj != null)
            StartCoroutine(WaitDestroyLoading());

		CurrentScore = ScoreStart;

        // LoadTheme must run before SetupUITimer, because the timer is looked up inside the
        // ToolboxObject that LoadTheme creates.
        GC.Collect();

		LoadTheme();
		LoadInputController(); 
		SetupUITimer();
		// GetComponentsInChildren without arguments skips inactive children, so droppers and
		// catchers on inactive objects are not collected.
		droppers = gameObject.GetComponentsInChildren<Dropper_Controller>();
		catchers = gameObject.GetComponentsInChildren<Catcher_Controller>();
        cameraTS = Camera.main.GetComponent<CameraTweenScript>();
        cameraTS.TargetDistance = CameraTargetDistance;
		cameraTS.Tween(StartUpTime);
        // Rotating by 0 on y changes nothing and acts as a timer. After StartUpTime, iTween sends
        // the StartLevel message to this object, so play begins as the camera tween of the same
        // length ends.
        iTween.RotateBy(gameObject, iTween.Hash("y", 0.0f, "time", StartUpTime, "easetype", "easeOutSine", "oncomplete", "StartLevel"));
		AssignDroppers();
    }

	void StartLevel()
	{
        Resources.UnloadUnusedAssets();

        // The first level of the first world shows the FTUE instead. In that case neither the
        // droppers nor the countdown start here.
        if (worldId == 0 && levelId == 0)
            timerC.ShowFTUE();
        else
        {
            StartDroppers();
            timerC.countdown = true;
        }

        // Catchers receive their back-reference only now, after the startup delay; droppers got
        // theirs in SetupLevel.
        AssignCathers();
		AssignInventory();
	}
	
	void SetupUITimer()
	{
		// Example with ScoreStart 30000: a silver score of 2000 becomes 6000, and a gold score of
		// 28000 becomes 24000. BronzeScore is not clamped.
		SilverScore = Mathf.Clamp(SilverScore, 6000, ScoreStart-6000);
		GoldScore = Mathf.Clamp(GoldScore, 6000, ScoreStart-6000);

		timerC = ToolboxObject.GetComponentInChildren<UI_TimerController>();
		timerC.SetupSpacing(BronzeScore, SilverScore, GoldScore, ScoreStart);
		// Needs this object to have a parent, whose name becomes the displayed level name.
		timerC.LevelName = gameObject.transform.parent.name;
    }
	
	public void StartDroppers()
	{
		for (int i=0; i<droppers.Length; i++)
		{
			// Only droppers marked autoStart are switched on; the others stay off here.
			if(droppers[i].autoStart)
			{
				droppers[i].isEnabled = true;
			}
		}
	}
	
	void AssignToToolbox(EN_DragAndDropItem[] ddIs, PLAYERASSET_TYPE type, int num)
	{
		for (int i = 0; i < ddIs.Length; i++) 
		{
			// A count of 0 skips the item, leaving it hidden. Every item of the matching type gets
			// the same count.
			if(ddIs[i].AssetType == type && num != 0)
			{
                ddIs[i].Show();
				ddIs[i].NumAvailable = num;
				ddIs[i].UpdateState();
			}
		}
	}
	
	
	public void AssignInventory()
	{
		GameObject TBObject = GameObject.Find("Toolbox");
		EN_DragAndDropItem[] DDIs = TBObject.GetComponentsInChildren<EN_DragAndDropItem>();
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Drum1, INV_DRUM1);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Drum2, INV_DRUM2);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Drum3, INV_DRUM3);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Cannon, INV_CANNON);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Gutter_Long, INV_GUTTER_LONG);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Gutter_Short, INV_GUTTER_SHORT);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Sponge, INV_SPONGE);
        AssignToToolbox(DDIs, PLAYERASSET_TYPE.Wedge, INV_WEDGE);	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	public void AssignCathers()
	{
		for (int i=0; i<catchers.Length; i++) 
		{
			catchers[i].lC = this;
		}
	}
	
	public void AssignDroppers()
	{
		for (int i=0; i<droppers.Length; i++) 
		{
			droppers[i].lC = this;
		}
	}

	/// <summary>
	/// Any type other than water or fire sets the oil flag. Passing false clears a flag, so a later
	/// CheckWin fails until it is set again.
	/// </summary>
	public void SetComplete(bool tf, DropperType type)
	{
		if (type == DropperType.TYPE_WATER)
			WaterComplete = tf;
		else if(type == DropperType.TYPE_FIRE)
			FireComplete = tf;
		else
			OilComplete = tf;

		CheckWin();
	}
	
	//////////////////////////////
	void LoadTheme()
	{
		// Stops a second call from instantiating another theme and toolbox.
		if(ToolboxObject != null && ThemeObject != null)
			return;

		// Every branch loads the same UI prefab; the final else covers the volcano theme and any
		// value not listed.
		if(LevelTheme == THEME.THEME_AURORA)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Aurora"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));
		}	
		else if(LevelTheme == THEME.THEME_CANYON)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Canyon"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));			
		}
		else if(LevelTheme == THEME.THEME_EVEREST)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Everest"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));			
		}	
		else if(LevelTheme == THEME.THEME_FALLS)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Falls"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));
		}	
		else if(LevelTheme == THEME.THEME_REEF)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Reef"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));
		}	
		else if(LevelTheme == THEME.THEME_RIO)
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Rio"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));
		}	
		else
		{
			ThemeObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/Theme_Volcano"),new Vector3 (0.0f, 0.0f, CameraStartingDistance), new Quaternion());
			ToolboxObject = (GameObject) Instantiate(Resources.Load("ThemeAssets/UI_IPhone"));
		}	

        // Fix the themes scripting
        Vector3 LevelPos = this.transform.position;
        // (L - R) * 0.5 + R is the midpoint of the two edges. Example: edges at x 20 and -20 give
        // a midpoint of 0; with the theme at x 5, LevelPos.x grows by 5.
        Vector3 themecamdis = (TargetCameraLeftEdge.position - TargetCameraRightEdge.position)*0.5f + TargetCameraRightEdge.position;
        LevelPos.x -= (themecamdis.x - ThemeObject.transform.position.x);
        LevelPos.y -= (themecamdis.y - ThemeObject.transform.position.y);        
        // Only x and y are shifted; z stays unchanged.
        this.transform.position = LevelPos;



        // Gives the timer its back-reference; SetupUITimer later fetches the same component for
        // timerC.
        UI_TimerController tc = ToolboxObject.GetComponentInChildren<UI_TimerController>();
		tc.lC = this;
	}
	
	void LoadInputController()
	{
		GameObject InputController = (GameObject)Instantiate(Resources.Load("LEVEL_InputController"));
		// Parenting under the level means the controller is destroyed along with the level's
		// parent on exit.
		InputController.transform.parent = gameObject.transform;
		iController = InputController.GetComponent<InputController>();
        // Camera z range for input: from the theme's starting distance up to 10 units before the
        // left edge's z.
        iController.camMaxZ = TargetCameraLeftEdge.position.z - 10;
        iController.camMinZ = CameraStartingDistance;

		EN_DragAndDropItem[] DDIs = GameObject.Find("Toolbox").GetComponentsInChildren<EN_DragAndDropItem>();
		for (int i=0; i<DDIs.Length; i++)
		{
			// Every drag-and-drop item under the object named Toolbox gets this input controller.
			DDIs[i].gameInputController = iController;
		}
	}
	
	void CheckWin()
	{
		if(OilComplete && WaterComplete && FireComplete)
		{
			// The countdown stops before the post-game screen appears.
			timerC.countdown = false;
			timerC.ShowPostGameScreen();
		}
	}
	
	public IEnumerator LoadMainMenuUnlockWorld()
	{
		StopDroppers();
		SoundManager.StopAllSounds();

        LevelLoader ll = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
        ll.LoadingObj = (GameObject)Instantiate(Resources.Load("LOADING"));
        ll.LoadingObj.transform.parent = ll.transform;
		
		//This will start scene loading it will then be destroyed when above line is executed
		AsyncOperation async = Application.LoadLevelAdditiveAsync("MenuScene");
		// Waits for the additive load to finish; the level objects still exist alongside the menu
		// until the destroys below.
		yield return async;

		//We should be able to assume that we are in the main menu now
		MenuController mC = GameObject.Find("PANEL_MainMenu").GetComponent<MenuController>();
        // Example: with 4 worlds, finishing world 3 counts as the last world and shows the
        // end-of-game panel.
        if (Game.Instance.Worlds.Count == worldId + 1)
        {
            mC.ShowEndOfGame();
        }
        else
        {
            WorldSelectController[] WSCs = mC.GetComponentsInChildren<WorldSelectController>();
            foreach (WorldSelectController wsc in WSCs)
            {
                // Only the first selector for the next world is changed, and only when
                // ShouldUnlockNextWorld is set.
                if(wsc.WorldID == worldId+1 && ShouldUnlockNextWorld == true)
                {
                    wsc.LockWorld();
                    wsc.UnlockWorldFromLevel();
                    break;
                }
            }
        }

		// Destroying the LevelLoader also removes the loading overlay, which was parented to it
		// above.
		Destroy (ll.gameObject);

		//Destroy the garbage that is in the main scene
		Destroy(ToolboxObject);
        DestroyDupeUI();
		Destroy(ThemeObject);
		// Destroying the parent removes this controller and the rest of the level with it.
		Destroy(gameObject.transform.parent.gameObject);

		//Metrics code
		EN_Metrics.ExitedLevel(worldId, levelId, true, false);
		StartCoroutine(ClientSDK.Utils.Metrics.Flush());
	}

	public IEnumerator LoadMainMenu()
	{
		StopDroppers();
		SoundManager.StopAllSounds();
		// Unlike the unlock path, this one also stops the timer countdown.
		timerC.countdown = false;

        LevelLoader ll = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
        ll.LoadingObj = (GameObject)Instantiate(Resources.Load("LOADING"));
        ll.LoadingObj.transform.parent = ll.transform;

		//This will start scene loading it will then be destroyed when above line is executed
		AsyncOperation async = Application.LoadLevelAdditiveAsync("MenuScene");
		yield return async;

		//Destroy the garbage that is in the main scene
		Destroy (ll.gameObject);
		Destroy(ToolboxObject);
        DestroyDupeUI();
		Destroy(ThemeObject);
		Destroy(gameObject.transform.parent.gameObject);
		
		//Metrics code
		EN_Metrics.ExitedLevel(worldId, levelId, true, false);
		StartCoroutine(ClientSDK.Utils.Metrics.Flush());
	}
	
	public void StopDroppers()
	{
		for (int i=0; i<droppers.Length; i++)
		{
            // Turns off the component itself, which is separate from the isEnabled flag that
            // StartDroppers sets.
            droppers[i].enabled = false;
			Droplet_Controller[] allDroplets = droppers[i].GetComponentsInChildren<Droplet_Controller>();
			foreach (Droplet_Controller droplet in allDroplets)
			{
				// Every droplet still under the dropper is queued.
				droplet.Queue();
			}
		}
	}
	
	public void RestartLevel()
	{
		timerC.countdown = false;
		StopDroppers();
		SoundManager.StopAllSounds();

		//Destroy the garbage that is in the main scene
		Destroy(ToolboxObject);
        DestroyDupeUI();
        Destroy(ThemeObject);

        LevelLoader ll = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
        ll.LoadingObj = (GameObject)Instantiate(Resources.Load("LOADING"));
        // Reloads the level by its stored name. LevelLoader's ids are unchanged, so the new
        // controller gets the same world and level.
        ll.LoadLevel(ll.LevelToLoad);

		// Runs after the new level has been instantiated; the old level goes when Unity processes
		// the destroy.
		Destroy (gameObject.transform.parent.gameObject);
	}
	
	public void LoadNextLevel()
	{
		timerC.countdown = false;
		StopDroppers();
		SoundManager.StopAllSounds();
		Resources.UnloadUnusedAssets();
        
        Destroy(ToolboxObject);
        DestroyDupeUI();
        Destroy(ThemeObject);
		
        LevelLoader ll = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
        // Last level of the world: hands off to the menu coroutine, which does the remaining
        // cleanup and destroys this level.
        if(Game.Instance.Worlds[worldId].levels.Count == levelId + 1)
        {
            StartCoroutine(LoadMainMenuUnlockWorld());
            return;
        }

        // The next level's name is built from LevelLoader's counters, not this controller's ids.
        ll.levelId++;
		ll.LoadingObj = (GameObject)Instantiate(Resources.Load("LOADING"));

		// Ids are 1-based in the name. Example: worldId 0 with levelId raised to 2 gives
		// "LEVEL_1_3".
		string levelname = "LEVEL_" + (ll.worldId + 1).ToString() + "_" + (ll.levelId + 1).ToString();
        ll.LoadLevel(levelname);
		
		EN_Metrics.ExitedLevel(worldId, levelId, false, true);
		StartCoroutine(ClientSDK.Utils.Metrics.Flush());
		
		Destroy (gameObject.transform.parent.gameObject);
	}

    void DestroyDupeUI()
    {
        // Unity names instantiated copies with a "(Clone)" suffix. This removes one active
        // instance of the UI prefab if found.
        GameObject aUI = GameObject.Find("UI_IPhone(Clone)");
        if(aUI != null)
            Destroy(aUI);
    }
}
