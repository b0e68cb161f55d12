/*
 * Holds a build rate multiplier, a weight class and an off-map flag as game data.
 */
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Core.Starmap;
using UnityEngine;

namespace JALNERO.Data
{
	public class BuildData : GameData
	{		
		public float buildRateMultiplier;
		public WeightClass weightClass;
		public bool offMap;
	}
}
