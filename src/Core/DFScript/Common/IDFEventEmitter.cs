/*
 * Supplies the names of the events an object can emit.
 */
namespace JALNERO.Core.DFScript.Common
{
	public interface IDFEventEmitter
	{
		string[] getEventNames();
	}
}
