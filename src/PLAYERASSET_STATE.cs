/// <summary>
/// Current status of placed objects on the Playfield.
/// </summary>

using UnityEngine;





/// <summary>
/// Enabled = 0, Disabled = 1.
/// </summary>
public enum PLAYERASSET_STATE

{

	Enabled,	// Fully interactable.

	Disabled	// Not interactable. Rendered in different color.

};
