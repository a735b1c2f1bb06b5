using UnityEngine;

/// <summary>
/// While enabled and isEnabled, drops a droplet of its type from its position every DropInterval
/// seconds, reusing a queued droplet when it has one.
/// </summary>
public class Dropper_Controller : MonoBehaviour
{
	public DropperType type;
	public bool autoStart;
	public bool isEnabled;
	public LevelController lC;

	public GameObject DropletPrefab;
	public float DropInterval = 1.0f;

	private float TimeSinceLastDrop;

	void Update()
	{
		if (!isEnabled)
			return;

		TimeSinceLastDrop += Time.deltaTime;
		if (TimeSinceLastDrop >= DropInterval)
		{
			TimeSinceLastDrop -= DropInterval;
			Drop();
		}
	}

	void Drop()
	{
		Droplet_Controller droplet = null;
		foreach (Droplet_Controller queued in GetComponentsInChildren<Droplet_Controller>(true))
		{
			if (!queued.gameObject.activeSelf)
			{
				droplet = queued;
				break;
			}
		}

		if (droplet == null)
		{
			GameObject dropletObj = (GameObject)Instantiate(DropletPrefab, transform.position, Quaternion.identity);
			dropletObj.transform.parent = transform;
			droplet = dropletObj.GetComponent<Droplet_Controller>();
		}

		droplet.type = type;
		droplet.transform.position = transform.position;
		droplet.rigidbody.velocity = Vector3.zero;
		droplet.gameObject.SetActive(true);
	}
}
