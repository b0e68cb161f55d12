/*
 * Pairs a ship stock item with the reason a faction's ships should gather near it.
 */
namespace JALNERO.Core.Tactical.Map
{
	using GameState.Stock;
	using Starmap;

	public class PointOfInterest
	{
		public ShipStock item;
		public InterestType interestType;

		public enum InterestType
        {
			Mining,
			HostileWormhole,
			FriendlyStation,
			HostileStation
		}
	}
}
