/*
 * Carries what a battle start needs: the star system's reference name, a state to restart from and
 * a saved state to load; setGameMode applies each non-null field.
 */
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical;
using JALNERO.Data.GameState;

namespace JALNERO.Core.Supervisor {
  public class TacticalPayload {
    public string locationRefName;
    public StateData restartState;
    public StateData loadedState;

    public TacticalPayload(StarSystem location) {
      if (location != null) {
        locationRefName = location.refName;
      } else {
        locationRefName = null;
      }
    }

    public void setRestartState(StateData restartState) {
      this.restartState = restartState;
    }

    public void setLoadedState(StateData loadedState) {
      this.loadedState = loadedState;
    }
  }
}
