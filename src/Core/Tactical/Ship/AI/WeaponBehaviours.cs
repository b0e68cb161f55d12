/*
 * Whether ship weapons may fire at will or must hold fire.
 */
namespace JALNERO.Core.Tactical.Ship.AI
{
	public enum WeaponBehaviours
	{
		FireAtWill,
		HoldFire
	}
}
