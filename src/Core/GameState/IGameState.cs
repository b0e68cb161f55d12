/*
 * Exports state as a GameData subtype T and restores it from one.
 */
using JALNERO.Data;

namespace JALNERO.Core.GameState
{
	public interface IGameState<T> where T : GameData
	{
		T exportStateData();

		void importStateData(T data);
	}
}
