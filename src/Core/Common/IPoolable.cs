/*
 * Pair of hooks for activating and destroying an object in a pool.
 */
namespace JALNERO.Core.Common
{
	public interface IPoolable
	{
		void poolActivate();
		void poolDestroy();
	}
}
