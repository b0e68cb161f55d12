/*
 * Carries a battle report or a loaded save into the manager scene.
 */
using JALNERO.UI.CampaignManager;

namespace JALNERO.Core.Supervisor {
  public class ManagerPayload {
    public BattleReport battleReport;
    public Data.GameState.StateData loadedState;
  }
}
