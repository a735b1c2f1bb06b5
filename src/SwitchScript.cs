/*
 * Pressure switch pressed by droplets. The first droplet sinks it, enables the linked dropper, and
 * starts lights and sound. It springs back once TimeToReset seconds pass with no droplet entering.
 */
using UnityEngine;

public class SwitchScript : MonoBehaviour {

    public Dropper_Controller dC;

    public ParticleSystem Lights;

    public float TimeToReset = 2f; //Time before it resets
    private bool CountToReset;
    private float TimeSinceLastEnter = 0;

    private EN_SoundManager SoundManager;
	// Use this for initialization
	void Start () {
        SoundManager = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();
	}
	
	// Update is called once per frame
	void Update () {
        if (!CountToReset)
            return;

        TimeSinceLastEnter += Time.deltaTime;

        if(TimeSinceLastEnter >= TimeToReset)
        {
            Reset();
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.StartsWith("Droplet"))
        {
            // Only the first entry presses the switch. Later droplets that arrive while it is
            // pressed just restart the countdown.
            if (!CountToReset)
            {
                iTween.MoveBy(gameObject, new Vector3(0, -.2f, 0), .25f);
                dC.isEnabled = true;
                Lights.Play(true);
                SoundManager.PlaySpecialSound(SoundManager.Switch_Source, false);
            }

            TimeSinceLastEnter = 0;
            CountToReset = true;
        }
    }

    void Reset()
    {
        SoundManager.PlaySpecialSound(SoundManager.Switch_Source, false);
        dC.isEnabled = false;
        TimeSinceLastEnter = 0;
        // CountToReset stays true until this rise ends and CountToResetFalse runs, so a droplet
        // arriving mid-rise does not press the switch again.
        iTween.MoveBy(gameObject, iTween.Hash("amount", new Vector3(0, .2f, 0), "time", .25f, "oncomplete", "CountToResetFalse"));
        Lights.Stop(true);
    }

    public void CountToResetFalse()
    {
        CountToReset = false;
    }
}
