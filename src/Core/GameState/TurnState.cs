/*
 * Holds the movesMade count and copies that single value to and from its StateData turn block.
 */
using JALNERO.Data;
using JALNERO.Data.GameState;

namespace JALNERO.Core.GameState
{
	public class TurnState : IGameState<StateData.TurnStateData>
	{
        public int movesMade = 0;

        public StateData.TurnStateData exportStateData()
        {
            StateData.TurnStateData sd = new StateData.TurnStateData();
            sd.movesMade = movesMade;
            return sd;
        }

        public void importStateData(StateData.TurnStateData data)
        {
            movesMade = data.movesMade;
        }
    }
}
