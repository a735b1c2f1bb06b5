/*
 * Runs the in-level top bar. A score counts down from StartScore at 1000 points per scaled second
 * and shrinks three star sections in turn, dropping a star each time its section runs out.
 * SetupSpacing must run after Awake, which measures TotalBarSize, and before HideFTUE turns
 * countdown on; until then Update does nothing. Pause and Unpause zero and restore Time.timeScale,
 * which also halts the countdown because it uses Time.deltaTime. ShowPostGameScreen ends the run,
 * stores the star result and unlocks in Game.Instance, saves, then plays the star celebration and
 * sends metrics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ClientSDK.Utils;
using JsonFx.Json;

public class UI_TimerController : MonoBehaviour {
	
	// initializers
	public GameObject Star1_SectionHolder;
	public GameObject Star2_SectionHolder;
	public GameObject Star3_SectionHolder;
	public GameObject PostLevel_ScreenHolder;
	public GameObject FTUE_SectionHolder;
	public GameObject GrayBG_Object;
	public GameObject FullScreenFade;
	public Vector3 FTUE_SectionHolderInitialLoc;
	public LevelController lC;
	
	// bar labels
	public UILabel LevelNameLabel;
	
	// bar references
	public UISprite Star1_On;
	public UISprite Star1_Off;
	public UISprite Star1_GreenSection;
	public UISprite Star1_YellowSection;
	public UISprite Star1_RedSection;
	public UISprite Star1_DARK_SECTION;
	
	public UISprite Star2_On;
	public UISprite Star2_Off;
	public UISprite Star2_GreenSection;
	public UISprite Star2_YellowSection;
	public UISprite Star2_DARK_SECTION;
	
	public UISprite Star3_On;
	public UISprite Star3_Off;
	public UISprite Star3_GreenSection;
	public UISprite Star3_DARK_SECTION;
	
	public UISprite PauseTexture;
	public UISprite PlayTexture;
	public UISprite SoundToggleOn;
	public UISprite SoundToggleOff;
	
	public UISprite NewRecord;
	
	public float TotalBarSize;
	
	public float CountdownAmt;
	public bool countdown;
	
	public float Bronze;
	public float Silver;
	public float Gold;
	public float StartScore;
	
	public float CurrentScore;
	
	/// <summary>
	/// Stars still held: 3 at start, down to 0 once the last section empties. UpdateTopBar branches
	/// on it, and the post-game screen stores it.
	/// </summary>
	private int CurrentStar = 3;
	
	/// <summary>
	/// Widths of the three dark sections as set by SetupSpacing; each shrinking section is clamped
	/// to these as upper bounds.
	/// </summary>
	private int StartingGoldSize;
	private int StartingSilverSize;
	private int StartingBronzeSize;
	
	public ParticleSystem[] Star1_Particles;
	public ParticleSystem[] Star2_Particles;
	public ParticleSystem[] Star3_Particles;
	
	public ParticleSystem Star1_Particles_Panic;
	public ParticleSystem Star2_Particles_Panic;
	public ParticleSystem Star3_Particles_Panic;
	
	public bool TimeDebug;
	public UILabel DebugLabel;
	public float TimeTaken;
	public string LevelName;
	
	private InputController iController;
	
	public UIButton ContinueButton;
	
	// Use this for initialization
	void Awake ()
	{
		// setting initial ftue position
		FTUE_SectionHolderInitialLoc = FTUE_SectionHolder.transform.position;
		
		// Usable bar length in sprite width units; a 400-wide gray background gives 400 - 78 - 4 =
		// 318.
		TotalBarSize = GrayBG_Object.GetComponent<UISprite>().width - 78 - 4; // 4 is LHS margin w/ playall.ttf font
		
		// editing out red calculations / first star in level select
		Star1_RedSection.enabled = false;
		// Only the green sections start visible; UpdateTopBar turns the yellow and red ones on as
		// each star is lost.
		Star1_YellowSection.enabled = false;
		Star2_YellowSection.enabled = false;
		
		if (TimeDebug) 
		{
			DebugLabel.enabled = true;
		}
	}
	
	void Start()
	{
		AssignInputController();
	}
	
	// Update is called once per frame
	void Update () {
		if(countdown)
		{
			if (TimeDebug)
			{
				TimeTaken += Time.deltaTime;
				DebugLabel.text = LevelName + " - " + TimeTaken.ToString();
			}
			// At 60 frames per second each frame removes about 16.7 points; with Time.timeScale at
			// 0 during pause, deltaTime is 0, so the score holds.
			CurrentScore -= Time.deltaTime * 1000.0f;
			UpdateTopBar();
		}
	}
	
	/// <summary>
	/// Shows the how-to-play panel by moving it to world y 0; HideFTUE moves it back to the spot
	/// saved in Awake.
	/// </summary>
	public void ShowFTUE()
	{
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, lC.SoundManager.ButtonPress);
		
		Vector3 newLoc = FTUE_SectionHolder.transform.position;
		newLoc.y = 0;
		FTUE_SectionHolder.transform.position = newLoc;
		
		// metrics
		EN_Metrics.ViewedHowToPlay();
		StartCoroutine(Metrics.Flush());
	}
	
	public void HideFTUE()
	{
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, lC.SoundManager.ButtonPress);
		// Nothing else in this class sets countdown true, so the bar stays still until this runs.
		lC.StartDroppers();
		countdown = true;
		FTUE_SectionHolder.transform.position = FTUE_SectionHolderInitialLoc;
	}
	
	/// <summary>
	/// Looks the input controller up by its exact instantiated name, so that object must exist by
	/// Start. The label shows 1-based ids: worldId 0 and levelId 2 read "1 - 3".
	/// </summary>
	void AssignInputController()
	{
		// assign iController
		iController = GameObject.Find("LEVEL_InputController(Clone)").GetComponent<InputController>();
		LevelNameLabel.text = (lC.worldId + 1) + " - " + (lC.levelId + 1);
		UpdateSoundToggleUI();
	}
	
	/// <summary>
	/// Sizes the three star sections from score gaps. With TotalBarSize 318, scores 10000, 20000
	/// and 30000, and TotalScore 60000, bronze and silver each get 10000/60000*318 = 53, and gold
	/// gets 318 - 53 - 53 = 212. Abs makes the order of the two scores in each gap irrelevant;
	/// TotalScore must be nonzero.
	/// </summary>
	public void SetupSpacing(int BronzeScore, int SilverScore, int GoldScore, int TotalScore)
	{
		Bronze = BronzeScore;
		Silver = SilverScore;
		Gold = GoldScore;
		StartScore = TotalScore;
		
		float BronzeHoriPixelSize = System.Math.Abs(SilverScore - BronzeScore)/ (float)TotalScore * TotalBarSize;
		float SilverHoriPixelSize = System.Math.Abs(GoldScore - SilverScore)/ (float)TotalScore * TotalBarSize;
		
		Star1_DARK_SECTION.width = (int)BronzeHoriPixelSize;
		Star1_GreenSection.width = (int)BronzeHoriPixelSize;
		Star1_YellowSection.width = (int)BronzeHoriPixelSize;
		Star1_RedSection.width = (int)BronzeHoriPixelSize;
		
		Vector3 LocalLocation = Star2_SectionHolder.transform.localPosition;
		// Each holder starts 2 units past the end of the previous section, leaving a gap between
		// sections.
		LocalLocation.x = Star1_SectionHolder.transform.localPosition.x + BronzeHoriPixelSize + 2;
		Star2_SectionHolder.transform.localPosition = LocalLocation;
		
		Star2_DARK_SECTION.width = (int)SilverHoriPixelSize;
		Star2_GreenSection.width = (int)SilverHoriPixelSize;
		Star2_YellowSection.width = (int)SilverHoriPixelSize;
		
		Star3_DARK_SECTION.width = (int)(TotalBarSize - SilverHoriPixelSize - BronzeHoriPixelSize);
		Star3_GreenSection.width = (int)(TotalBarSize - SilverHoriPixelSize - BronzeHoriPixelSize);
		
		LocalLocation = Star3_SectionHolder.transform.localPosition;
		LocalLocation.x = Star2_SectionHolder.transform.localPosition.x + SilverHoriPixelSize + 2;
		Star3_SectionHolder.transform.localPosition = LocalLocation;
		
		StartingGoldSize = Star3_DARK_SECTION.width;
		StartingSilverSize = Star2_DARK_SECTION.width;
		StartingBronzeSize = Star1_DARK_SECTION.width;
		
		// Sum of the truncated widths (53 + 53 + 212 = 318 in the example); UpdateTopBar maps the
		// score onto this length.
		CountdownAmt = StartingGoldSize + StartingSilverSize + StartingBronzeSize;
		
		// Starting full makes the first UpdateTopBar pass give gold its whole width:
		// 60000*318/60000 - 53 - 53 = 212.
		CurrentScore = StartScore;
	}
	
	public void Pause()
	{
		// Toggle textures
		PauseTexture.enabled = false;
		PauseTexture.collider.enabled = false;
		
		PlayTexture.enabled = true;
		PlayTexture.collider.enabled = true;
		
		// audio
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.ButtonPress);
		
		// StopTime runs only when this 0.125 s slide completes, so the bar moves down before time
		// freezes.
		iTween.MoveBy(this.gameObject, iTween.Hash("y", -0.75f, "time", .125f, "oncomplete", "StopTime"));
		iTween.FadeTo(FullScreenFade, 100.0f/255.0f, 0.25f); // full screen fade
		FullScreenFade.collider.enabled = true; // disable all collisions
		// Input controller flag raised while the pause menu is up and cleared again in Unpause.
		iController.disabledbyToolbox = true;
	}
	
	/// <summary>
	/// Reverses Pause: time resumes first, then the bar slides back up the same 0.75 units over
	/// 0.25 s and the fade clears.
	/// </summary>
	public void Unpause()
	{
		// resume time
		ResumeTime();
		
		// audio
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.ButtonPress);
		
		// Toggle textures
		PauseTexture.enabled = true;
		PauseTexture.collider.enabled = true;
		
		PlayTexture.enabled = false;
		PlayTexture.collider.enabled = false;
		
		iTween.MoveBy(this.gameObject, iTween.Hash("y", 0.75f, "time", 0.25f));
		iTween.FadeTo(FullScreenFade, 0.0f, 0.25f); // full screen fade
		FullScreenFade.collider.enabled = false; // disable all collisions
		
		if(iController == null)
			AssignInputController();
		
		iController.disabledbyToolbox = false;
	}
	
	public void LoadMainMenu()
	{
		// resume time
		ResumeTime();
		
		// audio
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.ButtonPress);
		
		// Time.timeScale is global and stays at 0 after Pause, which is why it is restored before
		// the level controller's coroutine starts.
		StartCoroutine(lC.LoadMainMenu());
	}
	
	public void RestartLevel()
	{
		// audio
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.ButtonPress);
		
		lC.RestartLevel();
		// Unpause restores time, buttons, bar position and fade after the level controller
		// restarts.
		Unpause();
	}
	
	public void NextLevel()
	{
		// audio
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.ButtonPress);
		
		lC.LoadNextLevel();
	}
	
	void StopTime()
	{
		Time.timeScale = 0.0f;
	}
	
	void ResumeTime()
	{
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Shrinks only the section of the star currently held, through one branch per frame. Each
	/// width is the score scaled onto CountdownAmt minus the sections to its left. With the example
	/// numbers and CurrentScore 48000, 48000*318/60000 = 254.4 rounds to 254, and 254 - 53 - 53 =
	/// 148 for gold. Once a section reaches its minWidth, one frame switches it to Simple and a
	/// later frame takes the star, plays the loss sound and shows the next colour.
	/// </summary>
	void UpdateTopBar()
	{
		// --------------------------------------------------------------
		// STAR 3 LOGIC
		// --------------------------------------------------------------
		if (CurrentStar == 3)
		{
			// continue counting down on the GOLD SPRITE
			if(Star3_GreenSection.width > Star3_GreenSection.minWidth)
			{
				Star3_GreenSection.width = Mathf.RoundToInt((CurrentScore * CountdownAmt/StartScore) - StartingSilverSize - StartingBronzeSize); // DECREMENT THE UI (TIE) SPRITE
				// Clamping keeps the width between 0 and the section's starting size even when the
				// score lies outside this section's range.
				Star3_GreenSection.width = Mathf.Clamp(Star3_GreenSection.width, 0, StartingGoldSize);
				
				
				// Panic particles start once the section is no wider than the star icon plus 20,
				// and the isPlaying check keeps them from restarting each frame.
				if (Star3_GreenSection.width <= (Star1_On.width + 20) && !Star3_Particles_Panic.isPlaying)
				{
					// play panic particles
					Star3_Particles_Panic.Play();
				}
			}else
			{
				// CHECK SO THE GREEN SECTION IS VNT SQUARE B/F SWITCHING TO YELLOW
				if(Star3_GreenSection.type != UISprite.Type.Simple)
				{
					Star3_GreenSection.type = UISprite.Type.Simple; // set fill style to default
					
				}else
				{
					Star3_Particles_Panic.Stop();
					Star3_Particles_Panic.Clear();
					
					iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.StarLost);
					
					// From here the silver section counts down in yellow, and the bronze section
					// turns yellow too.
					CurrentStar = 2;
					// star 3 stuff
					Star3_On.enabled = false;
					
					// star 2 stuff
					Star3_GreenSection.enabled = false;
					Star2_GreenSection.enabled = false;
					Star2_YellowSection.enabled = true;
					
					// star 1
					Star1_GreenSection.enabled = false;
					Star1_YellowSection.enabled = true;
				}
			}
			// --------------------------------------------------------------
			// STAR 2 LOGIC
			// --------------------------------------------------------------
		}else if (CurrentStar == 2)
		{
			if(Star2_YellowSection.width > Star2_YellowSection.minWidth)
			{
				// Silver's share: at CurrentScore 30000 the example gives 159 - 53 - 4 = 102.
				Star2_YellowSection.width = Mathf.RoundToInt((CurrentScore * CountdownAmt/StartScore) - StartingBronzeSize - 4); // DECREMENT THE UI (TIE) SPRITE
				// 4 is left hand margin, since its position is 4 away from bronze asset
				Star2_YellowSection.width = Mathf.Clamp(Star2_YellowSection.width, 0, StartingSilverSize);
				
				
				if (Star2_YellowSection.width <= (Star1_On.width + 20) && !Star2_Particles_Panic.isPlaying)
				{
					// play panic particles
					Star2_Particles_Panic.Play();
				}
			}else
			{
				// CHECK SO THE YELLOW SECTION IS VNT SQUARE B/F SWITCHING TO RED
				if(Star2_YellowSection.type != UISprite.Type.Simple)
				{
					Star2_YellowSection.type = UISprite.Type.Simple; // set fill style to default
					
				}else
				{
					Star2_Particles_Panic.Stop();
					Star2_Particles_Panic.Clear();
					
					iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.StarLost);
					
					CurrentStar = 1;
					// star 2 stuff
					Star2_On.enabled = false;
					
					Star2_YellowSection.enabled = false;
					
					// star 1
					Star1_YellowSection.enabled = false;
					Star1_RedSection.enabled = true;
				}
			}
			// --------------------------------------------------------------
			// STAR 1 LOGIC
			// --------------------------------------------------------------
		}else if(CurrentStar == 1)
		{
			if(Star1_RedSection.width > Star1_RedSection.minWidth)
			{
				// Bronze uses the whole scaled value less 8: at CurrentScore 6000 the example
				// gives 31.8, which rounds to 32, less 8 is 24.
				Star1_RedSection.width = Mathf.RoundToInt((CurrentScore * CountdownAmt/StartScore) - 8); // DECREMENT THE UI (TIE) SPRITE
				Star1_RedSection.width = Mathf.Clamp(Star1_RedSection.width, 0, StartingBronzeSize);
				
				if (Star1_RedSection.type == UISprite.Type.Simple)
				{
					Star1_RedSection.height = Mathf.RoundToInt((CurrentScore * CountdownAmt/StartScore) + 10);
				}
				
				if (Star1_RedSection.width <= (Star1_On.width + 20) && !Star1_Particles_Panic.isPlaying)
				{
					// play panic particles
					Star1_Particles_Panic.Play();
				}
			}else
			{
				// CHECK SO THE RED SECTION IS VNT SQUARE B/F END
				if(Star1_RedSection.type != UISprite.Type.Simple)
				{
					Star1_RedSection.type = UISprite.Type.Simple; // set fill style to default
					
				}else
				{
					Star1_Particles_Panic.Stop();
					Star1_Particles_Panic.Clear();
					
					iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.StarLost);
					
					// CurrentStar 0 matches no branch, and the countdown stops with the last star.
					CurrentStar = 0;
					countdown = false;
					Star1_On.enabled = false;
					Star1_RedSection.enabled = false;
				}
			}
		}else 
		{
		}
	}
	
	/// <summary>
	/// Ends the level: stops the countdown and panic effects, lines the three star icons up on the
	/// gray background, slides the results in and the bar down, and hides every bar section and
	/// pause control.
	/// </summary>
	public void ShowPostGameScreen()
	{
		countdown = false;
		
		iController.SoundManager.PlaySound(Sound_Type.Type_Input, iController.SoundManager.LevelComplete);
		
		// get references
		Transform Star1 = Star1_On.transform.parent.transform;
		Transform Star2 = Star2_On.transform.parent.transform;
		Transform Star3 = Star3_On.transform.parent.transform;
		
		// stop panic particles
		Star1_Particles_Panic.Stop();
		Star1_Particles_Panic.Clear();
		
		Star2_Particles_Panic.Stop();
		Star2_Particles_Panic.Clear();
		
		Star3_Particles_Panic.Stop();
		Star3_Particles_Panic.Clear();
		
		// Reparenting makes the stars move with the gray background in the slide below.
		Star1.parent = GrayBG_Object.transform;
		Star2.parent = GrayBG_Object.transform;
		Star3.parent = GrayBG_Object.transform;
		
		// hardcoded animation pixel size values
		Vector3 BGDestination = new Vector3(0, -356 * GrayBG_Object.transform.lossyScale.y, GrayBG_Object.transform.position.z);
		Vector3 StarDestination = new Vector3(GrayBG_Object.transform.position.x, GrayBG_Object.transform.position.y, Star1_On.transform.position.z);
		
		// Silver sits at the background's centre and gold 47 scaled units (82 - 35) to its right.
		// The x step is then subtracted twice, putting bronze 47 units to the left.
		Star2.position = StarDestination;
		
		StarDestination.x += ((82-35) * GrayBG_Object.transform.lossyScale.x);
		
		Star3.position = StarDestination;
		
		StarDestination.x -= ((82-35) * 2 * GrayBG_Object.transform.lossyScale.x);
		
		Star1.position = StarDestination;
		
		countdown = false;
		
		if(iController == null)
			AssignInputController();
		
		iController.disabledbyToolbox = true;
		
		iTween.MoveTo(PostLevel_ScreenHolder, iTween.Hash("y", 0f,"time",1.0f));
		// MoveBy shifts by -356 times the background's vertical scale; BGDestination supplies only
		// that y offset.
		iTween.MoveBy(GrayBG_Object, iTween.Hash("y", BGDestination.y, "time", 1.0f));
		iTween.FadeTo(FullScreenFade, 100.0f/255.0f, 1.0f); // full screen fade
		
		UISprite grayBGSprite = GrayBG_Object.GetComponent<UISprite>();
		
		grayBGSprite.width = 180;
		
		// disable top bar stuff
		PauseTexture.enabled = false;
		PauseTexture.collider.enabled = false; // disable Pause Button ability
		
		PlayTexture.enabled = false;
		PlayTexture.collider.enabled = false; // disable Pause Button ability
		
		Star1_YellowSection.enabled = false;
		Star1_GreenSection.enabled = false;
		Star1_RedSection.enabled = false;
		Star1_DARK_SECTION.enabled = false;
		
		Star2_GreenSection.enabled = false;
		Star2_YellowSection.enabled = false;
		Star2_DARK_SECTION.enabled = false;
		
		Star3_GreenSection.enabled = false;
		Star3_DARK_SECTION.enabled = false;
		
		// A run that ended with no stars records nothing, unlocks nothing and does not save; the
		// continue button is turned off.
		if(CurrentStar == 0)
		{
			ContinueButton.enabled = false;
		}else
		{
			// Stored stars only rise: a 2-star result over a saved 3 leaves the record as it is.
			if (Game.Instance.Worlds[lC.worldId].levels[lC.levelId].completedStars < CurrentStar)
			{
				NewRecord.enabled = true;
				Game.Instance.Worlds[lC.worldId].levels[lC.levelId].completedStars = CurrentStar;
			}
			
			// if player is beating the last level for the level, unlock the next world
			if(lC.levelId + 1 >= Game.Instance.Worlds[lC.worldId].levels.Count)
			{
				// On a world's last level, the next world and its first level unlock only if that
				// world exists and is still locked; a replay leaves them and ShouldUnlockNextWorld
				// untouched.
				if(lC.worldId + 1 < Game.Instance.Worlds.Count && 
					!(Game.Instance.Worlds[lC.worldId + 1].unlocked))
				{
					// unlock world
					Game.Instance.Worlds[lC.worldId + 1].unlocked = true;
					
					// unlock level 1
					Game.Instance.Worlds[lC.worldId + 1].levels[0].unlocked = true;
					Game.Instance.Worlds[lC.worldId + 1].levels[0].completedStars = 0;
					
					// setting this flag true lets loadnextlevel() know to LOAD THE NEW WORLD so it will unlock
					// its 1st level in LoadWorld()
					lC.ShouldUnlockNextWorld = true;
				}
			}else // else just unlock the next level
			{
				// Otherwise the next level in this world unlocks with zero stars, unless it is
				// already open, so replays keep its saved stars.
				if(!(Game.Instance.Worlds[lC.worldId].levels[lC.levelId + 1].unlocked))
				{
					Game.Instance.Worlds[lC.worldId].levels[lC.levelId + 1].unlocked = true;
					Game.Instance.Worlds[lC.worldId].levels[lC.levelId + 1].completedStars = 0;
				}
			}
			
			// Saves once, after both the star record and any unlock are written.
			Game.Instance.SaveGame();
		}
		
		StartCoroutine(StarSplode());
		
		// --------------- metrics and data stuff
		int blocksRemaining = 0;
		
		// Blocks left are the sum of NumAvailable over every drag item under the Toolbox object,
		// sent with the final star count and remaining score.
		EN_DragAndDropItem[] items = GameObject.Find("Toolbox").GetComponentsInChildren<EN_DragAndDropItem>();
		foreach(EN_DragAndDropItem item in items)
		{
			blocksRemaining += item.NumAvailable;
		}
		
		EN_Metrics.EndLevel(lC.worldId, lC.levelId, CurrentStar, CurrentScore, blocksRemaining);
		StartCoroutine(Metrics.Flush());
		// -----------
		
	}
	
	/// <summary>
	/// Celebration timing: after 1.25 s the first star's particles and sound play if any star was
	/// kept. Then 0.3 s steps add the second star at 2 or more stars and the third at 3.
	/// </summary>
	IEnumerator StarSplode()
	{
		yield return new WaitForSeconds(1.25f);
		
		if(CurrentStar != 0)
		{
			iController.SoundManager.PlaySpecialSound(iController.SoundManager.Star_1);
			
			foreach(ParticleSystem p in Star1_Particles)
			{
				p.Play();
			}
		}
		
		yield return new WaitForSeconds(0.3f);
		
		if(CurrentStar > 1)
		{
			iController.SoundManager.PlaySpecialSound(iController.SoundManager.Star_2);
			
			foreach(ParticleSystem p in Star2_Particles)
			{
				p.Play();
			}
			
			yield return new WaitForSeconds(0.3f);
			
			if(CurrentStar > 2)
			{
				iController.SoundManager.PlaySpecialSound(iController.SoundManager.Star_3);
				
				foreach(ParticleSystem p in Star3_Particles)
				{
					p.Play();
				}
			}
		}
	}
	
	/// <summary>
	/// Flips the sound manager's mute state and refreshes the two toggle sprites to match.
	/// </summary>
	public void ToggleSound()
	{
		if(iController.SoundManager.muted)
		{
			iController.SoundManager.Unmute();
		}else
		{
			iController.SoundManager.Mute();
		}
		
		UpdateSoundToggleUI();
	}
	
	public void UpdateSoundToggleUI()
	{
		SoundToggleOn.enabled = !iController.SoundManager.muted;
		SoundToggleOff.enabled = iController.SoundManager.muted;
	}
}
