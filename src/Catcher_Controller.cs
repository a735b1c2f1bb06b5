using UnityEngine;

/// <summary>
/// Counts and queues the droplets of its type that enter it; once DropletsNeeded have come, it tells
/// the level this type is complete.
/// </summary>
public class Catcher_Controller : MonoBehaviour
{
	public DropperType type;
	public int DropletsNeeded = 5;
	public int DropletsCaught;
	public LevelController lC;

	private bool completed;

	void OnTriggerEnter(Collider other)
	{
		Droplet_Controller droplet = other.GetComponent<Droplet_Controller>();
		if (droplet == null || droplet.type != type)
			return;

		DropletsCaught++;
		droplet.Queue();

		if (!completed && DropletsCaught >= DropletsNeeded)
		{
			completed = true;
			lC.SetComplete(true, type);
		}
	}
}
