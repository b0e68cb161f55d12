/*
 * Notification button that, on click, first runs the base notification action, then resolves the
 * battle at starSystem automatically with AutoBattle and wraps the resulting battle report in a
 * new BattleReport notification for the local player's faction.
 */
using JALNERO.Core.Campaign;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Notifications.Buttons {
    public class AutoResolveLink : NotificationAction {
        public StarSystem starSystem;

        public override void OnPointerClick(PointerEventData data) {
            // The base click handling completes before the battle is resolved.
            base.OnPointerClick(data);

            AutoBattle ab = new AutoBattle(starSystem);
            BattleReport battleReport = ab.doIt();

            Notification n = new Notification(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, starSystem, NotificationController.NotificationType.BattleReport, Service<SupervisorService>.GetInstance().match.state, battleReport, null);
        }
    }
}
