/*
 * Click handler that asks the supervisor's event hub to switch the campaign modal to the design
 * screen, passing the current match state.
 */
using JALNERO.Core.Events;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Modals;
using UnityEngine;

namespace JALNERO.UI.CampaignManager
{
    public class DesignButtonController : MonoBehaviour
    {
        public void handleClick() {
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.Design, Service<SupervisorService>.GetInstance().match.state);
        }
    }
}
