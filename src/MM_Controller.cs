/*
 * Sets a 60 fps target on start; its button handlers only log, and LoadLevel does nothing.
 */
using UnityEngine;

public class MM_Controller : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
		Application.targetFrameRate = 60;
	}
	
	public void WorldsPressed()
	{
		Debug.Log ("Worlds Pressed");
	}
	
	public void SettingsPressed()
	{
		Debug.Log ("Settings Pressed");
	}
	
	public void LoadLevel(string levelname)
	{		
	}
}
