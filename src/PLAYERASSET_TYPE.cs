/// <summary>
/// Type of gameplay objects accessible to the player.
/// </summary>


using UnityEngine;





/// <summary>
/// Values follow declaration order, from Drum1 = 0 to Sponge = 7; reordering changes these numbers.
/// </summary>
public enum PLAYERASSET_TYPE

{

	Drum1,	// Size #1 Pipe section. Supports event activation. Blocks water.

	Drum2,	// Size #2 Pipe section. Supports event activation. Blocks water.

	Drum3,	// Size #3 Pipe section. Supports event activation. Blocks water.

	Cannon,	// Water drop-er.

	Wedge,	// Trigonometric solid.

	Gutter_Long,	// Similar to wedge, but contoured to guide water.

	Gutter_Short,	// Similar to wedge, but contoured to guide water.

	Sponge		// Disposes of water

};
