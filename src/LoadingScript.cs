using UnityEngine;

/// <summary>
/// Holds no state and has no behaviour.
/// </summary>
public class LoadingScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
