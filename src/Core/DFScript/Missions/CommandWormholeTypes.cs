/*
 * Spawn method choices by wormhole, and the allegiance types a wormhole can have.
 */
namespace JALNERO.Core.DFScript.Missions
{
	public enum CommandSpawnMethod
	{
		EnemyWormhole,
		AlliedWormhole,
		PlayerStartWormhole,
		AnyWormhole,
		PresetSystemWormhole
	}

	public enum CommandWormholeTypes
	{
		Allied,
		Enemy,
		Neutral,
		PresetSystemWormhole
	}
}
