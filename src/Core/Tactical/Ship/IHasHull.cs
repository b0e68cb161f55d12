/*
 * Gives access to an object's Hull instance.
 */
namespace JALNERO.Core.Tactical.Ship
{
	public interface IHasHull
	{
		Hull getHullObject();
	}
}
