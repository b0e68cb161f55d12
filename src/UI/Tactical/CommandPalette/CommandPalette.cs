/*
 * Shows or hides the tactical command palette as the ship selection changes. Start caches the
 * match state, subscribes to selection changes and runs one refresh so the palette starts with the
 * right visibility; OnDestroy removes the subscription.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.Tactical.Modules;
using System.Linq;
using UnityEngine;

namespace JALNERO.UI.Tactical.CommandPalette
{
    class CommandPalette : MonoBehaviour
    {
        public Orders commandContainer;
        public ModulePanelController moduleContainer;
        State state;

        private void Start()
        {
            state = Service<SupervisorService>.GetInstance().match.state;
            Service<SupervisorService>.GetInstance().events.SelectionChange += updateStates;
            updateStates(null, null);
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.SelectionChange -= updateStates;
        }

        public void updateStates(object sender, GameEventArgs e)
        {
            // The panels appear only if at least one selected ship belongs to the local player's
            // faction; ships of other factions in the selection don't count.
            if (JALNERO.Core.ShipSelection.selectedShipOps.Count(x => x.databaseShip.shipStock.getFaction() == state.factionStates.localPlayerFaction) > 0)
            {
                commandContainer.gameObject.SetActive(true);
                commandContainer.updateStates(null, e);

                // updateList rebuilds the module buttons and returns how many it made, so a count
                // of zero keeps the module panel hidden.
                moduleContainer.gameObject.SetActive((moduleContainer.updateList(null, e) > 0));
            }
            else
            {
                commandContainer.gameObject.SetActive(false);
                moduleContainer.gameObject.SetActive(false);
            }
        }
    }
}
