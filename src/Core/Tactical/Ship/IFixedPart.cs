/*
 * Part set up by an initialiser with no arguments, exposing its GameData.
 */
using JALNERO.Data;

namespace JALNERO.Core.Tactical.Ship
{
	interface IFixedPart
	{
		void initialiseFixedPart();

		GameData getData();
	}
}
