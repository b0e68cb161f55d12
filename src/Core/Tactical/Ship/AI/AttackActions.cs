/*
 * Attack states for ship AI: none, or attacking.
 */
namespace JALNERO.Core.Tactical.Ship.AI
{
	public enum AttackActions
	{
		None,
		Attack
	}
}
