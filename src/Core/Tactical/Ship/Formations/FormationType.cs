/*
 * Grouping kinds for ships: squadron, formation, or group formation.
 */
namespace JALNERO.Core.Tactical.Ship.Formations
{
	public enum FormationType
	{
		Squadron,
		Formation,
		GroupFormation
	}
}
