using UnityEngine;
using System.Collections;

public class SpongeScript : MonoBehaviour {

    

	// Use this for initialization
	void Start () {
      
    }
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnTriggerEnter(Collider other)
    {
        // Objects without a Droplet_Controller pass through untouched.
        Droplet_Controller droplet = other.gameObject.GetComponent<Droplet_Controller>();

        if (droplet != null)
            droplet.Queue();
    }
}
