/*
 * Which side a ship presents for broadside: port, starboard, or unset.
 */
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI.Pathing
{
	public enum BroadsideOptions
	{
		Unset,
		Port,
		Starboard
	}
}
