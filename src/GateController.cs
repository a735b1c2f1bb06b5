/*
 * Opens a gate while droplets pass through it and closes it again after a quiet spell. When an
 * object whose name starts with "Droplet" enters the trigger, both renderers and the collider are
 * disabled and a timer starts, which Update advances. Reset restores them once TimeToReset seconds
 * have passed.
 */
using UnityEngine;

public class GateController : MonoBehaviour
{
	public float TimeToReset = 2.0f; 
	private bool CountToReset = false;
	private EN_SoundManager SoundManager;
	
	public Renderer GateRenderer;
	public Renderer GateRenderer2;
	public Collider GateCollider;
	public ParticleSystem KeyParticle;

	private float TimeSinceLastEnter = 0; 
	
	// Use this for initialization
	void Start () {
		SoundManager = GameObject.Find("SoundManager").GetComponent<EN_SoundManager>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!CountToReset)
			return;
		
		TimeSinceLastEnter += Time.deltaTime; 
		
		if(TimeSinceLastEnter >= TimeToReset){
			Reset(); 
		}

	}
	
	/// <summary>
	/// Each droplet entry sets the timer back to zero, so the gate stays open until TimeToReset
	/// seconds pass with no new droplet.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if(other.name.StartsWith("Droplet")){
			if(!CountToReset){//So that it only plays the sound once 
				SoundManager.PlaySpecialSound(SoundManager.Door_OpenedSource, false);
			}
			GateRenderer.enabled = false; 
			GateRenderer2.enabled = false; 
			GateCollider.enabled = false; 
			TimeSinceLastEnter = 0;
			CountToReset = true;
			KeyParticle.Emit(10);
		}
	}
	
	void Reset(){
		 				
		SoundManager.PlaySpecialSound(SoundManager.Door_ClosedSource, false);

		GateRenderer.enabled = true; 
		GateRenderer2.enabled = true; 
		GateCollider.enabled = true; 
		TimeSinceLastEnter = 0;
		CountToReset = false; 
	}
}
