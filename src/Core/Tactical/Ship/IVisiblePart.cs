namespace JALNERO.Core.Tactical.Ship
{
	/// <summary>
	/// A part shown on the ship's model: a weapon with its own hull that can explode.
	/// </summary>
	interface IVisiblePart : IPart, IShipWeaponController, IExplodes, IHasHull
	{
	}
}
