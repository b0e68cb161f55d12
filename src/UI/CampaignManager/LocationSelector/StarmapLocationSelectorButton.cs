/*
 * Opens a starmap overlay in location-selection mode when its button handler is called. The
 * overlay closes whenever the fitting system selection changes, for example after a system is
 * picked. The overlay starts hidden in Awake, and the event subscription lasts from Start until
 * OnDestroy.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;
using JALNERO.UI.Animation;
using JALNERO.UI.CampaignManager.Starmap;
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.LocationSelector
{
    public class StarmapLocationSelectorButton : MonoBehaviour
    {
        public GameObject starmapContainer;
        public StarmapUI starmapUi;

        private void Awake()
        {
            starmapContainer.SetActive(false);
        }

        private void Start()
        {
            Service<SupervisorService>.GetInstance().events.ManagerFittingSystemSelectionChange += closeStarmap;
        }

        void closeStarmap(object sender, GameEventArgs e)
        {
            starmapContainer.SetActive(false);
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.ManagerFittingSystemSelectionChange -= closeStarmap;
        }

        public void changeButtonHandler()
        {
            starmapContainer.gameObject.SetActive(true);
            // The starmap is initialised on every open with the current match state, so it
            // reflects the latest campaign state.
            starmapUi.init(Service<SupervisorService>.GetInstance().match.state, StarmapUI.Mode.LocationSelector);
        }
    }
}
