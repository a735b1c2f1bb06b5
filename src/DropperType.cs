/// <summary>
/// TYPE of Drop.
/// DO NOT MODIFY THIS FILE.
/// </summary>


using UnityEngine;
using GalriRo.Core;

/// <summary>
/// Values run 0 to 2 in declared order.
/// </summary>
public enum DropperType
{
	TYPE_WATER,
	TYPE_FIRE,
	TYPE_SLUDGE
}
