/*
 * Lists every shipyard the local player's faction owns across the star systems, and switches the
 * panel beside it between the buildable ship list and the under-construction view for the selected
 * one. The list is rebuilt from scratch on enable, when a build starts and after each turn.
 * Selecting an item stores the shipyard in selectedShipyard, which ShipyardController and
 * UnderConstructionController read back.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Shipyard.ShipList;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Shipyard.ShipyardList
{
    public class ShipyardListController : MonoBehaviour
    {
        /// <summary>
        /// Created lazily by clearList, so it stays null until updateList has run at least once.
        /// </summary>
        List<ShipyardListItem> listedItems;
        public ShipyardListItem shipyardListItemTemplate;

        public IShipyard selectedShipyard;

        public ShipyardShipList shipyardShipList;
        public GameObject shipListContainer;
        public UnderConstructionController underConstructionController;
        public ShipyardController shipyardController;

        private void Start()
        {
            // Both events are routed to updateList through the overloads below, which match each
            // event's argument type.
            SupervisorService.GetInstance().events.ShipyardBuildStart += updateList;
            SupervisorService.GetInstance().events.TurnProcessingComplete += updateList;
        }

        private void OnDestroy()
        {
            SupervisorService.GetInstance().events.ShipyardBuildStart -= updateList;
            SupervisorService.GetInstance().events.TurnProcessingComplete -= updateList;
        }

        private void OnEnable()
        {
            // updateList must run before the Count check below, because it is what creates
            // listedItems.
            updateList();
            
            shipyardListItemTemplate.gameObject.SetActive(false);
            shipListContainer.SetActive(false);
            underConstructionController.gameObject.SetActive(false);

            // The first shipyard is selected automatically by simulating a click, so the panel
            // never opens without a selection when shipyards exist.
            if(listedItems.Count > 0)
            {
                listedItems[0].clickHandler();
            }
        }

        /// <summary>
        /// Expects a non-null shipyard, since its build order is read right after storing it. Item
        /// highlights are refreshed first, then the side panel follows the build queue: under
        /// construction while an order exists, otherwise the ship list plus the empty-list message.
        /// </summary>
        public void selectShipyard(IShipyard shipStock)
        {
            selectedShipyard = shipStock;

            if(listedItems != null)
            {
                //Update each list item's selected status.
                for (int i = 0; i < listedItems.Count; i++)
                {
                    listedItems[i].updateSelectedState();
                }
            }

            //Check shipyards, show under construction screen if build queue is not empty.
            if (selectedShipyard.getBuildOrder() != null)
            {
                shipListContainer.SetActive(false);
                underConstructionController.gameObject.SetActive(true);
                underConstructionController.init(selectedShipyard);
            }
            else
            {
                shipListContainer.SetActive(true);
                underConstructionController.gameObject.SetActive(false);
                shipyardShipList.updateList(null, null);
                shipyardController.updateNoneAvailable();
            }
        }

        private void updateList(object sender, GameEventArgs e)
        {
            updateList();
        }

        private void updateList(object sender, GameEventShipyardArgs e)
        {
            updateList();
        }

        /// <summary>
        /// Destroys the existing items and creates one new item from the template for each player
        /// shipyard; the current selection is left unchanged.
        /// </summary>
        private void updateList()
        {
            clearList();

            //Get any star systems which contain player shipyards
            List<IShipyard> tmpPlayerShipyards = SupervisorService.GetInstance().match.state.factionStates.factionDataCollection.getShipyards(SupervisorService.GetInstance().match.state.starMap.starSystems, SupervisorService.GetInstance().match.state.factionStates.localPlayerFaction);

            //Generate the list for each star system with a shipyard
            for (int i = 0; i < tmpPlayerShipyards.Count; i++)
            {
                ShipyardListItem newAsteroidListItem = UIController.createFromTemplate<ShipyardListItem>(shipyardListItemTemplate.gameObject, true, true);
                newAsteroidListItem.init(this, tmpPlayerShipyards[i]);

                listedItems.Add(newAsteroidListItem);
            }
        }

        /// <summary>
        /// On the first call this only creates the list; afterwards it destroys each item's
        /// GameObject before emptying the list.
        /// </summary>
        private void clearList()
        {
            if (listedItems == null)
            {
                listedItems = new List<ShipyardListItem>();
            }
            else
            {
                for (int i = 0; i < listedItems.Count; i++)
                {
                    Destroy(listedItems[i].gameObject);
                }
                listedItems.Clear();
            }
        }

        public IShipyard getSelectedShipyard()
        {
            return selectedShipyard;
        }
    }
}
