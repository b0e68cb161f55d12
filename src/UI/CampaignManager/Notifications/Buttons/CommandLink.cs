/*
 * Notification button that starts a tactical battle at starSystem. It runs the base action, builds
 * a payload for the system with a restart state attached, and switches the supervisor into
 * tactical mode.
 */
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons {
    public class CommandLink : NotificationAction {
        public StarSystem starSystem;

        public override void OnPointerClick(PointerEventData data) {
            base.OnPointerClick(data);

            TacticalPayload payload = new TacticalPayload(starSystem);
            // The campaign state is exported before the mode switch, so the restart state matches
            // the campaign at the moment of the click.
            payload.setRestartState(Service<SupervisorService>.GetInstance().match.state.exportStateData());

            Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.Tactical, payload);
        }
    }
}
