/*
 * Single hook to refresh an element's highlight state.
 */
namespace JALNERO.UI.Interfaces
{
	public interface ISelectable
	{
		void updateHighlightState();
	}
}
