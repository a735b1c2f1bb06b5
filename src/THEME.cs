/// <summary>
/// All possible themes for the Player's equipment.
/// </summary>

using UnityEngine;





/// <summary>
/// Seven values, 0 to 6, in declared order.
/// </summary>
public enum THEME

{

	THEME_EVEREST,

	THEME_AURORA,

	THEME_RIO,

	THEME_REEF,

	THEME_CANYON,

	THEME_VOLCANO,

	THEME_FALLS

};
