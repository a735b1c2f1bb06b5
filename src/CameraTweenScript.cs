using UnityEngine;

/// <summary>
/// Moves its camera along z to TargetDistance.
/// </summary>
public class CameraTweenScript : MonoBehaviour
{
	public float TargetDistance;

	public void Tween(float time)
	{
		iTween.MoveTo(gameObject, iTween.Hash("z", TargetDistance, "time", time));
	}
}
