/*
 * Starts an endlessly looping linear iTween rotation by 0.18 about x, with no delay.
 */
using UnityEngine;

public class RotateSample : MonoBehaviour {
	// Use this for initialization
	void Start () {
		iTween.RotateBy(gameObject, iTween.Hash("x", .18, "easeType", "Linear", "loopType", "loop", "delay", 0f));
	}
}
