/*
 * Special faction roles: none, player, default enemy, or world faction.
 */
namespace JALNERO.Data
{
	public enum FactionUniqueType
	{
		None,
		Player,
		DefaultEnemy,
		WorldFaction
	}
}
