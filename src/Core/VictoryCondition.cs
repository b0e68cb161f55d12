/*
 * Picks and describes the win rule of a match, either chosen at random or fixed to Assault, and
 * maps each rule to its display name and description text.
 */
using System;

namespace JALNERO.Core {
	public class VictoryConditionInfo {
		public enum VictoryCondition {
			StationCapture, Assault, ZoneControl
		}

		public enum VictoryState {
			Victory, Defeat, Undecided
		}

		/// <summary>
		/// Created lazily on the first random pick and reused afterwards, so repeated calls share
		/// one sequence.
		/// </summary>
		private static Random random;

		/// <summary>
		/// With safe set, the result is always Assault; otherwise any enum value is equally likely,
		/// because random.Next(3) yields 0, 1 or 2, an index into the three values.
		/// </summary>
		public static VictoryCondition getRandomVictoryCondition(bool safe = false) {
			if (safe) {
				return VictoryCondition.Assault;
			}
			Array values = Enum.GetValues(typeof(VictoryCondition));
			if (random == null) {
				random = new Random();
			}
			return (VictoryCondition) values.GetValue(random.Next(values.Length));
		}
		
		public static string getName(VictoryCondition vc) {
			switch (vc) {
				case VictoryCondition.StationCapture: return "Station Capture";
				case VictoryCondition.Assault: return "Assault";
				case VictoryCondition.ZoneControl: return "Zone Control";
			}
			// Reached only for values outside the declared enum, such as a cast integer.
			return "Unknown";
		}

		public static string getDescription(VictoryCondition vc) {
			switch (vc) {
				case VictoryCondition.StationCapture:
					return "Capture the station to secure the hub. The station must be held for a total of 60 seconds.";
				case VictoryCondition.Assault:
					return "Destroy all hostile ships. The enemy will send reinforcements from any connected hubs with stations they control.";
				case VictoryCondition.ZoneControl:
					return "Capture and hold the relays to gradually reduce the enemy's claim to the hub.";
			}
			return "Unknown";
		}
	}
}
