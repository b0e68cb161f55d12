/*
 * Holds a ship's movement tuning; only movementSpeed (m/s) and turnSpeed (deg/s) carry StatInfo
 * display metadata.
 */
using System;
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
	[Serializable]
	public class FlightCharacteristics : GameData
	{
		[StatInfo("speed", "m/s", null, "speed", UI.Common.BarStats.StatData.StatType.Item, null)]
		public float movementSpeed;

		public float movementInertia;
		[StatInfo("turnSpeed", "deg/s", null, "angle", UI.Common.BarStats.StatData.StatType.Item, null)] 
		public float turnSpeed;

		public float turnInertia;

		public float bankMax;
		public float bankRate;
	}
}
