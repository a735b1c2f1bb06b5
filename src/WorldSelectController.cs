/*
 * Controls one world tile on the world-select menu. UnlockWorld stores and shows the player's and
 * total star counts, and LockWorld hides them. GoToWorld does nothing while locked; otherwise it
 * copies the name and counts into the menu header and opens the level panel. UnlockWorldFromLevel
 * plays a delayed unlock with particles and sound and shows the star widgets, leaving the stored
 * counts and label text as they are.
 */
using UnityEngine;
using System.Collections;

public class WorldSelectController : MonoBehaviour {
	public UISprite LockedTexture;
	public UILabel TotalStarsText;
	public UISprite StarIcon;
	
	public GameObject LevelSelectPanel;
	
	public MenuController mC;
	public Transform ScreenCenterLocation;
	
	public string WorldName;
	public int WorldID;
	
	public bool unlocked;
	
	public ParticleSystem UnlockParticles;
	public ParticleSystem FramingParticles;
	
	private int m_playerStars;
	private int m_totalStars;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void GoToWorld()
	{
		if(!unlocked)
		{
			return;
		}
		
		mC.TopLabel.text = WorldName;
		mC.StarLabel.text = m_playerStars + "/" + m_totalStars;
		
		mC.ShowWorld(LevelSelectPanel, WorldID);
		
		// Framing particles started by the delayed unlock stop once the player enters the world.
		if(FramingParticles.isPlaying)
		{
			FramingParticles.Stop();
		}
	}
	
	public void UnlockWorld(int playerStars, int totalStars)
	{
		m_playerStars = playerStars;
		m_totalStars = totalStars;
		
		unlocked = true;
		
		LockedTexture.enabled = false;
		StarIcon.enabled = true;
		
		TotalStarsText.text = playerStars + "/" + totalStars;
		
		TotalStarsText.enabled = true;
	}
	
	public void LockWorld()
	{
		unlocked = false;
		LockedTexture.enabled = true;
		StarIcon.enabled = false;
		TotalStarsText.enabled = false;
	}
	
	public void UnlockWorldFromLevel()
	{
		StartCoroutine(UnlockWithParticles());
	}
	
	IEnumerator UnlockWithParticles()
	{
		yield return new WaitForSeconds(1.0f);
		
		UnlockParticles.Play();
		FramingParticles.Play();
		
		mC.SoundManager.PlaySpecialSound(mC.SoundManager.Star_3);
		
		unlocked = true;
		LockedTexture.enabled = false;
		StarIcon.enabled = true;
		TotalStarsText.enabled = true;
	}
}
