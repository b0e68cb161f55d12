/*
 * Ship manoeuvre modes, including holding station, plus an Unset marker.
 */
namespace JALNERO.Core.Tactical.Ship.AI
{
	public enum ManeouverBehaviours
	{
		Maneouver,
		HoldStation,
		HoldStationAndRotate,
		Unset
	}
}
