/*
 * Single start hook that implementers run through an explicit call.
 */
namespace JALNERO.Core.Tactical.Ship
{
	public interface IManualStart
	{
		void manualStart();
	}
}
