/*
 * Drives the main menu. On start it reuses or creates the one SoundManager, plays menu music,
 * shows the world list, and later frees unused memory. Moving between the world list and a world's
 * level panel works by setting fadeIn and fade on each panel's UIPanelFader. CurrentWorld records
 * which panel is open: null means the world list. Orientation events from OrientationMonitor fade
 * the grids out, lay them out for the new orientation after 0.25 s, and fade back in whichever
 * panel was showing. LevelController calls ShowEndOfGame after loading this scene from the last
 * world.
 */
using UnityEngine;
using System.Collections;

public class MenuController : MonoBehaviour
{
	public GameObject CenterPanel_Target;
	
	public GameObject World_Holder;
	public GameObject LevelBackground_Panel;
	public GameObject EndOfGamePanel;

	/// <summary>
	/// Null while the world list is shown; TransformToOrientation uses it to choose which panel to
	/// fade back in.
	/// </summary>
	public GameObject CurrentWorld = null;

    public GameObject LoadingObj;

	public GameObject TopBarObject;

	/// <summary>
	/// All level grids are laid out again on each orientation change, not only the one on screen.
	/// </summary>
	public UIGrid[] LevelGrids; 
	public UIGrid WorldGrid; 

	/// <summary>
	/// Only the x and y of these positions are applied; each grid keeps its own z.
	/// </summary>
	public Vector3 WorldGrid_position_Landscape;
	public Vector3 WorldGrid_position_Portrait;
	public Vector3 WorldGrid_Scale_Landscape;
	public Vector3 WorldGrid_Scale_Portrait;
	public int WorldGrid_MaxLines_Landscape;
	public int WorldGrid_MaxLines_Portrait;


	public Vector3 LevelGrid_position_Landscape;
	public Vector3 LevelGrid_position_Portrait;
	public Vector3 LevelGrid_Scale_Landscape;
	public Vector3 LevelGrid_Scale_Portrait;
	public int LevelGrid_MaxLines_Landscape;
	public int LevelGrid_MaxLines_Portrait;

	/// <summary>
	/// Enabled for one fade by ColliderToggle, which blocks input while panels move.
	/// </summary>
	public Collider FullScreenCollider;

    public UILabel TopLabel;
    public UILabel StarLabel;
    public UISprite StarIcon;
    public UISprite BackLabel;
    public UIButton BackButon;
    public UITexture_TextureController backgroundTextureController;
    public EN_SoundManager SoundManager;

    public ParticleSystem EOG_Particle1;
    public ParticleSystem EOG_Particle2;
    public ParticleSystem EOG_Particle3;
    public ParticleSystem EOG_Particle4;
    // Use this for initialization
    void Start ()
	{
        Application.targetFrameRate = 60;
        Screen.orientation = ScreenOrientation.AutoRotation;

        // The loading overlay passed in from the level is removed after 0.25 s.
        if (LoadingObj != null)
            StartCoroutine(WaitDestroyLoading());
        
        System.GC.Collect();

        //setup our sound manager if we don't have one
        GameObject SoundMan = GameObject.Find("SoundManager");
        if (SoundMan == null)
            SoundMan = (GameObject)Instantiate(Resources.Load("SoundManager"));
        SoundMan.name = "SoundManager";
        SoundManager = SoundMan.GetComponent<EN_SoundManager>();
        SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.MenuAmbientSound, true);
        
        ShowWorlds();

        // Collects garbage and unloads unused assets again 1 s after the menu starts.
        StartCoroutine(ScheduledGarbageCollection(1.0f));
    }

    IEnumerator ScheduledGarbageCollection(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    IEnumerator WaitDestroyLoading()
    {
        yield return new WaitForSeconds(0.25f);
        Destroy(LoadingObj);
    }


    /// <summary>
    /// Keeps the full-screen collider on for timeToReset seconds, then turns it off.
    /// </summary>
    public IEnumerator ColliderToggle(float timeToReset)
    {
        FullScreenCollider.enabled = true;
        yield return new WaitForSeconds(timeToReset);
        FullScreenCollider.enabled = false;
    }

    // Update is called once per frame
    void Update () {
	
	}

    /// <summary>
    /// Fades the world list out and fades in the chosen world panel and the level background with
    /// the given texture index. It also shows the back button and the star counter.
    /// </summary>
    public void ShowWorld(GameObject worldToShow, int bgTextureIndex)
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        CurrentWorld = worldToShow;
        BackLabel.enabled = true;
        BackButon.enabled = true;
        StarIcon.enabled = true;
        StarLabel.enabled = true;

        UIPanelFader uiPFW = World_Holder.GetComponent<UIPanelFader>();
        // Blocks input for one fade, 1/FadeRate seconds. Example: a FadeRate of 2 gives 0.5 s.
        StartCoroutine(ColliderToggle(1.0f/uiPFW.FadeRate));
        uiPFW.fadeIn = false;
        uiPFW.fade = true;

        UIPanelFader uiPFL = worldToShow.GetComponent<UIPanelFader>();
        uiPFL.fadeIn = true;
        uiPFL.fade = true;

        backgroundTextureController.SetTexture(bgTextureIndex);

        UIPanelFader uiPF = LevelBackground_Panel.GetComponent<UIPanelFader>();
        uiPF.fadeIn = true;
        uiPF.fade = true;
    }

	/// <summary>
	/// Reverses ShowWorld and expects a world panel to be open; with CurrentWorld null, the
	/// GetComponent call below throws.
	/// </summary>
	public void BackToWorlds()
	{
		TopLabel.text = string.Empty;
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        BackLabel.enabled = false;
        BackButon.enabled = false;
        StarIcon.enabled = false;
        StarLabel.enabled = false;

        UIPanelFader uiPFL = CurrentWorld.GetComponent<UIPanelFader>();
        uiPFL.fadeIn = false;
        uiPFL.fade = true;

        UIPanelFader uiPFW = World_Holder.GetComponent<UIPanelFader>();
        uiPFW.fadeIn = true;
        uiPFW.fade = true;

        UIPanelFader uiPF = LevelBackground_Panel.GetComponent<UIPanelFader>();
        uiPF.fadeIn = false;
        uiPF.fade = true;

        ResetWorldPanelPos();
    }

    /// <summary>
    /// Clearing CurrentWorld makes later orientation changes fade the world list back in.
    /// </summary>
    void ResetWorldPanelPos()
    {
        CurrentWorld = null;
        TopLabel.text = "DESTINATIONS";
    }

    /// <summary>
    /// Adds up completed stars for each world, e.g. levels with 3, 2 and 0 stars give 5. Only
    /// worlds flagged unlocked get UnlockWorld with earned and total stars. Each WorldID must be a
    /// valid index into Game.Instance.Worlds.
    /// </summary>
    void UnlockWorlds()
    {
        WorldSelectController[] WSCs = gameObject.GetComponentsInChildren<WorldSelectController>();
        foreach (WorldSelectController wsc in WSCs)
        {
            int totalstars = 0;
            foreach (LevelObject lo in Game.Instance.Worlds[wsc.WorldID].levels)
            {
                totalstars += lo.completedStars;
            }

            if (Game.Instance.Worlds[wsc.WorldID].unlocked == true)
                wsc.UnlockWorld(totalstars, Game.Instance.Worlds[wsc.WorldID].totalStars);
        }
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable, so a disabled menu does not react to
        // rotation.
        OrientationMonitor.OrientationChanged += HandleOrientationChanged; 
    }

    void OnDisable()
    {
        OrientationMonitor.OrientationChanged -= HandleOrientationChanged;
    }

    void HandleOrientationChanged(ScreenOrientation orientation)
    {
        StartCoroutine(TransformToOrientation(orientation));
    }

    /// <summary>
    /// Fades out the world grid's panel and every level grid's panel, waits 0.25 s while they are
    /// hidden, then applies position, scale and items per line for the orientation.
    /// </summary>
    IEnumerator TransformToOrientation(ScreenOrientation orientation)
    {
        Debug.Log("Going to " + orientation);
        
        UIPanelFader uiPFLW = WorldGrid.transform.parent.GetComponent<UIPanelFader>();
        uiPFLW.fadeIn = false;
        uiPFLW.fade = true;

        for(int t = 0; t < LevelGrids.Length; t++)
        {
            UIPanelFader uiPFL = LevelGrids[t].transform.parent.GetComponent<UIPanelFader>();
            uiPFL.fadeIn = false;
            uiPFL.fade = true;
        }
        
        yield return new WaitForSeconds(0.25f);

        // Both landscape sides use the landscape layout; every other orientation gets the
        // portrait layout.
        if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {
            Vector3 newWorldPos = WorldGrid.transform.localPosition;
            newWorldPos.x = WorldGrid_position_Landscape.x;
            newWorldPos.y = WorldGrid_position_Landscape.y;
            WorldGrid.transform.localPosition = newWorldPos;
            WorldGrid.transform.localScale = WorldGrid_Scale_Landscape;
            WorldGrid.maxPerLine = WorldGrid_MaxLines_Landscape;
            WorldGrid.repositionNow = true;

            for(int t = 0; t < LevelGrids.Length; t++)
            {
                Vector3 newLevelPos = LevelGrids[t].transform.localPosition;
                newLevelPos.x = LevelGrid_position_Landscape.x;
                newLevelPos.y = LevelGrid_position_Landscape.y;
                LevelGrids[t].transform.localPosition = newLevelPos;
                LevelGrids[t].transform.localScale = LevelGrid_Scale_Landscape;
                LevelGrids[t].maxPerLine = LevelGrid_MaxLines_Landscape;
                LevelGrids[t].repositionNow = true;
            }

            // Fades back in only the panel that was visible. In landscape with the world list
            // showing, Reposition is also called directly, alongside repositionNow.
            if(CurrentWorld != null)
            {
                UIGrid levelGrid = CurrentWorld.GetComponentInChildren<UIGrid>();

                UIPanelFader uiPFL = CurrentWorld.GetComponent<UIPanelFader>();
                uiPFL.fadeIn = true;
                uiPFL.fade = true;
            }
            else
            {
                uiPFLW.fadeIn = true;
                uiPFLW.fade = true;
                WorldGrid.Reposition();
            }
        }
        else
        {
            Vector3 newWorldPos = WorldGrid.transform.localPosition;
            newWorldPos.x = WorldGrid_position_Portrait.x;
            newWorldPos.y = WorldGrid_position_Portrait.y;
            WorldGrid.transform.localPosition = newWorldPos;
            WorldGrid.transform.localScale = WorldGrid_Scale_Portrait;
            WorldGrid.maxPerLine = WorldGrid_MaxLines_Portrait;
            WorldGrid.repositionNow = true;

            for (int t = 0; t < LevelGrids.Length; t++)
            {
                Vector3 newLevelPos = LevelGrids[t].transform.localPosition;
                newLevelPos.x = LevelGrid_position_Portrait.x;
                newLevelPos.y = LevelGrid_position_Portrait.y;
                LevelGrids[t].transform.localPosition = newLevelPos;
                LevelGrids[t].transform.localScale = LevelGrid_Scale_Portrait;
                LevelGrids[t].maxPerLine = LevelGrid_MaxLines_Portrait;
                LevelGrids[t].repositionNow = true;
            }

            if (CurrentWorld != null)
            {
                UIGrid levelGrid = CurrentWorld.GetComponentInChildren<UIGrid>();

                UIPanelFader uiPFL = CurrentWorld.GetComponent<UIPanelFader>();
                uiPFL.fadeIn = true;
                uiPFL.fade = true;
            }
            else
            {
                uiPFLW.fadeIn = true;
                uiPFLW.fade = true;
            }
        }

    }

    public void ShowWorlds()
    {        
        // Lock states are refreshed before the list fades in. The orientation coroutine lays out
        // the grids and, since CurrentWorld is null at start, fades the world list in.
        UnlockWorlds();

        UIPanelFader uiPF = this.gameObject.GetComponent<UIPanelFader>();
        uiPF.fadeIn = true;
        uiPF.fade = true;
        StartCoroutine(TransformToOrientation(OrientationMonitor.Current));

        UIPanelFader uiPFT = TopBarObject.GetComponent<UIPanelFader>();
        uiPFT.fadeIn = true;
        uiPFT.fade = true;
    }

    public void ShowEndOfGame()
    {
        StartCoroutine(DelayedShowEndOfGame());
    }

    /// <summary>
    /// Waits 0.5 s, then fades in the end-of-game panel and starts all four particle systems.
    /// </summary>
    IEnumerator DelayedShowEndOfGame()
    {
        yield return new WaitForSeconds(0.5f);

        UIPanelFader uiPFW = EndOfGamePanel.GetComponent<UIPanelFader>();
        uiPFW.fadeIn = true;
        uiPFW.fade = true;

        EOG_Particle1.Play();
        EOG_Particle2.Play();
        EOG_Particle3.Play();
        EOG_Particle4.Play();
    }

    public void HideEndOfGame()
    {
        // Only fades the panel out; the particle systems are left as they are.
        UIPanelFader uiPFW = EndOfGamePanel.GetComponent<UIPanelFader>();
        uiPFW.fadeIn = false;
        uiPFW.fade = true;
    }

    public void GoToGames_Web()
    {
        // Plays the button sound, then opens a fixed store web page through Application.OpenURL.
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }
}
