/*
 * Runs the landing screen. Start initializes the Game singleton and finds or creates the sound
 * manager. It then starts menu music, records where the settings panel rests, and starts a metrics
 * session and flush coroutine. Button handlers toggle sound, show or hide the reset dialog, reset
 * progress, and slide the settings panel in or out. StartGame fades the panel, then loads
 * MenuScene additively and destroys SceneHolder.
 */
using UnityEngine;
using System.Collections;

public class LandingController : MonoBehaviour 
{
    public GameObject SettingsPanel;
    public GameObject SettingsPanelTarget;
    public GameObject LoadingObj;
    public GameObject SceneHolder;
    public GameObject Background;
    private Vector3 SettingsInitialLoc;
    public UISprite SettingsOpen;
    public UISprite SettingsClose;
    public UISprite SoundToggleOn;
    public UISprite SoundToggleOff;
    public UISprite LoadingText;
	public UIButton SettingsOpenButton;
	public UIButton SettingsCloseButton;
	public UIButton startButton;
    public UIPanel ResetModal;
    public EN_SoundManager SoundManager;

    public bool UnlockedBuild;
	// Use this for initialization
	void Start () 
	{
        // set orientation
        Screen.orientation = ScreenOrientation.AutoRotation;
        
        // start game
        Game.Instance.Init();
        if (UnlockedBuild)
        {
            Game.Instance.UnlockAll();
        }

        // InputController later sets 30.
        Application.targetFrameRate = 60;
        
        // Running the scene on its own has no SoundManager yet, so it is loaded from Resources.
        GameObject SoundManagerObject = GameObject.Find("SoundManager");
        if (SoundManagerObject == null)
        {
            //testing in standalone
            SoundManagerObject = (GameObject)Instantiate(Resources.Load("SoundManager")); 
        }
        // Instantiate names the copy with a "(Clone)" suffix; InputController finds it by the
        // exact name.
        SoundManagerObject.name = "SoundManager";

        SoundManager = SoundManagerObject.GetComponent<EN_SoundManager>();
        SoundManager.PlaySound(Sound_Type.Type_Music, SoundManager.MenuAmbientSound, true);
        UpdateSoundToggleUI();
        // This position is captured before any slide, so HideSettings returns the panel here.
        SettingsInitialLoc = SettingsPanel.transform.position;

        EN_Metrics.StartSession     (System.DateTime.Now);
        StartCoroutine              (ClientSDK.Utils.Metrics.Flush ());
	}
    public void ToggleSound()
    {
        if (SoundManager.muted)
        {
            SoundManager.Unmute();
        }
        else
        {
            SoundManager.Mute();
        }

        UpdateSoundToggleUI();
    }
    public void UpdateSoundToggleUI()
    {
        // Exactly one of the two sprites shows, matching the muted flag.
        SoundToggleOn.enabled = !SoundManager.muted;
        SoundToggleOff.enabled = SoundManager.muted;
    }
    public void ShowResetModal()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        ResetModal.alpha = 1f;
    }
    public void HideResetModal()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        ResetModal.alpha = 0f;
    }
    public void ResetProgress()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        Game.Instance.SetToDefault();
        HideResetModal();
    }
    public void HideSettings()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        // Each open or close button's component and collider are switched with its sprite, so a
        // hidden button cannot take taps.
        iTween.MoveTo(SettingsPanel, SettingsInitialLoc, 0.5f);
        SettingsOpen.enabled = true;
        SettingsOpenButton.enabled = true;
		SettingsOpenButton.collider.enabled = true;
        SettingsClose.enabled = false;
        SettingsCloseButton.enabled = false;
		SettingsCloseButton.collider.enabled = false;

    }
    public void ShowSettings()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);
        iTween.MoveTo(SettingsPanel, SettingsPanelTarget.transform.position, 0.5f);
        SettingsOpen.enabled = false;
        SettingsOpenButton.enabled = false;
		SettingsOpenButton.collider.enabled = false;
        SettingsClose.enabled = true;
        SettingsCloseButton.enabled = true;
		SettingsCloseButton.collider.enabled = true;
    }
    public void StartGame()
    {
        SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ButtonPress, false);

        // Disabling the collider stops repeat taps from starting another load.
        this.startButton.collider.enabled = false;

        UIPanelFader fader = gameObject.GetComponent<UIPanelFader>();
        fader.fadeIn = false;
        fader.fade = true;
        
        LoadingText.enabled = true;
        // Waits for one full fade: FadeRate is alpha per second, so 1/rate seconds; a rate of 2
        // gives half a second.
        StartCoroutine(LoadMenuScene(1.0f / fader.FadeRate));
    }
    private IEnumerator LoadMenuScene(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Loading additively keeps this scene's objects until the load finishes; only SceneHolder
        // is then destroyed.
        AsyncOperation async = Application.LoadLevelAdditiveAsync("MenuScene");
        yield return async;
        Destroy(SceneHolder);
    }
}
