using UnityEngine;

public class PauseMenuController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only writes a log line; nothing is paused.
	/// </summary>
	public void Pause()
	{
		Debug.Log ("K");
	}
}
