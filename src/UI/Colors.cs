/*
 * Holds the shared UI colour palette as static fields and maps game values onto it: port module
 * types to their module colours, a hull fraction to green, yellow or red, and the energy bar to
 * one fixed colour. The getters return the fields themselves, and the fields are writable statics,
 * so reassigning one changes what every later lookup returns.
 */
using UnityEngine;
using JALNERO.Core;
namespace JALNERO.UI
{
	static class Colors
	{
		#region Colours

		public static Color healthBarRed = new Color(0.714f, 0.122f, 0.025f);
		public static Color healthBarYellow = new Color(0.839f, 0.83f, 0.033f);
		public static Color healthBarGreen = new Color(0.27f, 0.6f, 0.33f);
		public static Color energyBarColor = new Color(0f, 1, 0.9f);
		public static Color shipButton = new Color(0.14f, 0.29f, 0.52f, 0.78f);
		public static Color shipButtonOn = new Color(0.14f, 0.29f, 0.82f, 1f);
		public static Color moduleButton = new Color(0.57f, 0.37f, 0.16f, 0.78f);
		public static Color moduleButtonOn = new Color(0.77f, 0.4f, 0.16f, 1f);
		public static Color turretButton = new Color(0.23f, 0.57f, 0.2f, 0.78f);
		public static Color turretButtonOn = new Color(0.77f, 0.4f, 0.16f, 1f);
		public static Color unchanged = new Color(1f, 1f, 1f, 0.78f);
		public static Color increase = new Color(0.27f, 0.6f, 0.33f);
		public static Color decrease = new Color(0.714f, 0.122f, 0.025f);
		public static Color attack = new Color(0.52f, 0.09f, 0.09f, 0.85f);
		public static Color attackOff = new Color(0.52f, 0.09f, 0.09f, 0.45f);
		public static Color move = new Color(0.04f, 0.75f, 0.04f, 0.85f);
		public static Color moveIndicator = Color.yellow;
		public static Color verticalPiePlateIndicator = new Color(1, 0.5f, 0, 0.85f);
		public static Color commandOutline = new Color(0f, 0f, 0f, 0.65f);
		public static Color pulse = new Color(1f, 1f, 1f, 0.45f);
		public static Color combatModule = new Color(0.9622642f, 0.1860982f, 0.1860982f, 1f);
		public static Color industrialModule = new Color(1f, 0.9646257f, 0.003921568f, 1f);
		public static Color supportModule = new Color(0.07947665f, 0.8867924f, 0.1345261f, 1f);
		public static Color shipyardModule = new Color(1f, 0.6044539f, 0.0518868f, 1f);
		public static Color technologyModule = new Color(0.2133321f, 0.6028025f, 0.9622642f, 1f);
		#endregion

		#region Methods
		/// <summary>
		/// Each named module type has its own colour; any other PortModuleTypes value falls back to
		/// white.
		/// </summary>
		public static Color getModuleColour(PortModuleTypes pmt)
		{
			switch(pmt)
			{
				case PortModuleTypes.Combat:
					return combatModule;
				case PortModuleTypes.Industrial:
					return industrialModule;
				case PortModuleTypes.Support:
					return supportModule;
				case PortModuleTypes.Shipyard:
					return shipyardModule;
				case PortModuleTypes.Technology:
					return technologyModule;
				default:
					return Color.white;
			}
		}

		/// <summary>
		/// For Hull, health is a 0 to 1 fraction and the tests are strict, so 0.8 gives green,
		/// exactly 0.75 or 0.5 gives yellow, and exactly 0.25 or 0.1 gives red. Energy ignores
		/// health and always gives energyBarColor. Any other barType keeps Unity's built-in
		/// Color.green, not healthBarGreen.
		/// </summary>
		public static Color getBarColor(float health, Bars barType = Bars.Hull)
		{
			var color = Color.green;
			switch (barType)
			{
				case Bars.Hull:
					if (health > (3f / 4f))
					{
						color = healthBarGreen;
					}
					else if (health > (1f / 4f))
					{
						color = healthBarYellow;
					}
					else
					{
						color = healthBarRed;
					}
					break;
				case Bars.Energy:
					color = energyBarColor;
					break;
			}

			return color;
		}

		/// <summary>
		/// increase and decrease hold the same RGB values as healthBarGreen and healthBarRed, so
		/// stat changes match the health bar colours.
		/// </summary>
		public static Color getIncreaseColor()
		{
			return increase;
		}

		public static Color getDecreaseColor()
		{
			return decrease;
		}

		public static Color getUnchangedColor()
		{
			return unchanged;
		}
		
		#endregion

	}
}
