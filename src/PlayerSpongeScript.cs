/*
 * Catches any object entering its trigger by snapping it to the sponge's position and stopping its
 * Rigidbody. It then plays the sponge sound until half a second passes with no further hit.
 */
using UnityEngine;

public class PlayerSpongeScript : MonoBehaviour {

    private float StopTime = .5f;

    private Transform myT;

    private float TimeSinceLastHit;
    private bool CountToReset;

    private EN_SoundManager SoundManager;
	// Use this for initialization
	void Start () {
        SoundManager = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();

        myT = transform;

	}
	
	// Update is called once per frame
	void Update () {
        if (!CountToReset)
            return;

        TimeSinceLastHit += Time.deltaTime;

        if(TimeSinceLastHit >= StopTime)
        {
            CountToReset = false;
            SoundManager.Sponge.Stop();
        }
	}

    /// <summary>
    /// Each hit resets the timer, so the sound keeps going while hits arrive less than 0.5 s apart.
    /// The entering collider needs a Rigidbody.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        other.transform.position = myT.position;
        other.rigidbody.velocity = Vector3.zero;

        TimeSinceLastHit = 0;
        CountToReset = true;
        SoundManager.PlaySpecialSound(SoundManager.Sponge, true);

        iTween.PunchScale(gameObject, new Vector3(.0025f, 0, 0), 1f);
    }

    void OnDestroy()
    {
        if (SoundManager != null)
            SoundManager.Sponge.Stop();
    }
}
