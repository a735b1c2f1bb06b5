using UnityEngine;

/// <summary>
/// A droplet dropped by a Dropper_Controller, whose child it is.
/// </summary>
public class Droplet_Controller : MonoBehaviour
{
	public DropperType type;

	/// <summary>
	/// Takes the droplet out of play, back at its dropper, still and inactive, ready for reuse.
	/// </summary>
	public void Queue()
	{
		rigidbody.velocity = Vector3.zero;
		transform.position = transform.parent.position;
		gameObject.SetActive(false);
	}
}
