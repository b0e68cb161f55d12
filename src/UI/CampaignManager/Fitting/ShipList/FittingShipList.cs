/*
 * Keeps a list of ShipButtonLarge entries in step with the fittable player ships of the system
 * chosen for ship management. updateList adds buttons for new non-station ships and removes
 * buttons whose ships are gone. It runs on enable and whenever the selection-change event fires,
 * and Start fires that event once itself. The list also acts as the ship selection controller for
 * its buttons. It stores the chosen stock, refreshes every button's highlight and forwards the
 * choice to an optional loadout selector. Only the ShipStock members of IShipSelectController are
 * supported.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.Common;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting.ShipList
{
    class FittingShipList : MonoBehaviour, IShipSelectController
    {
        public GameObject shipListItemTemplate;

        /// <summary>
        /// Maps each listed stock to its button object, and is used to tell new ships from ones
        /// already shown.
        /// </summary>
        public Dictionary<ShipStock, GameObject> listedShips = new Dictionary<ShipStock, GameObject>();

        /// <summary>
        /// Holds the ships to remove while listedShips is being enumerated, since removing from a
        /// Dictionary during foreach throws. It is cleared at the end of each update.
        /// </summary>
        public List<ShipStock> toRemove = new List<ShipStock>();
        public List<ISelectable> selectables = new List<ISelectable>();

        private ShipStock selected;
        

        public LoadoutSelectorController loadoutSelectorController;

        void Awake()
        {
            // Hides the template so only the copies made from it appear in the list.
            shipListItemTemplate.SetActive(false);
        }
        
        
        void Start()
        {
            // These subscriptions are undone in OnDestroy. Firing the selection event right after
            // subscribing runs updateList at startup through the event.
            SupervisorService.GetInstance().events.FittingShipSelectionChange += updateSelectedStates; 
            
            SupervisorService.GetInstance().events.ManagerFittingSystemSelectionChange += updateList;
            SupervisorService.GetInstance().events.FireManagerFittingSystemSelectionChange();
        }

        void OnDestroy()
        {
            SupervisorService.GetInstance().events.FittingShipSelectionChange -= updateSelectedStates;
            SupervisorService.GetInstance().events.ManagerFittingSystemSelectionChange -= updateList;
        }


        void OnEnable()
        {
            // OnEnable runs before Start on first activation, so the list can be filled here
            // before the event handlers exist.
            updateList(null, null);
        }


        void Update()
        {
        }

        public void updateList(object sender, GameEventArgs e)
        {
            IList<ShipStock> shipStocks;
            if (ManagerService.GetInstance().getShipManageSystem() != null)
            {
                // Initializes stock data for the managed system before reading its ships. Without
                // a managed system the list empties.
                StockManager.mapInit(new List<StarSystem>() {ManagerService.GetInstance().getShipManageSystem()});
                shipStocks = ShipStock.getStock(ManagerService.GetInstance().getShipManageSystem().fittablePlayerShips);
            }
            else
            {
                shipStocks = new List<ShipStock>();
            }
            for (int i = 0; i < shipStocks.Count; i++)
            {
                if (!listedShips.ContainsKey(shipStocks[i]))
                {
                    // Stations never get a button and are never added to listedShips, so each
                    // update checks them again and skips them.
                    if (!shipStocks[i].getGameData<ShipData>().isStation)
                    {
                        GameObject itemIsntance = UIController.createFromTemplate(shipListItemTemplate, true, true);
                       
                        ShipButtonLarge s = itemIsntance.GetComponent<ShipButtonLarge>();
                        selectables.Add(s);
                        // The button receives this list as its selection controller.
                        s.init(shipStocks[i], this);
                        listedShips.Add(shipStocks[i], itemIsntance);
                    }
                }
            }
            foreach (var entry in listedShips)
            {
                // Any listed stock missing from the current set is queued. The Contains check
                // keeps a stock from being queued twice.
                if (!shipStocks.Contains(entry.Key))
                {
                    if (!toRemove.Contains(entry.Key))
                    {
                        toRemove.Add(entry.Key);
                    }
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                // The component is fetched before removeButton so it can still be taken out of
                // selectables afterwards.
                ShipButtonLarge sb = listedShips[toRemove[i]].GetComponent<ShipButtonLarge>();
                UIController.removeButton(listedShips[toRemove[i]]);
                selectables.Remove(sb);
                listedShips.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }

        void updateSelectedStates(object sender, GameEventArgs e)
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                selectables[i].updateHighlightState();
            }
        }
 
        #region "Implements IShipSelectController"
        public void selectShip(ShipData shipData)
        {
            // Only ShipStock selection is supported here, so the ShipData, LoadoutData and design
            // members throw NotSupportedException.
            throw new System.NotSupportedException();
        }

        public void selectShip(ShipStock shipStock)
        {
            // Stores the choice before refreshing highlights, so the buttons can compare against
            // it.
            selected = shipStock;
            updateSelectedStates(null, null);
            if (loadoutSelectorController != null)
            {
                loadoutSelectorController.setSelectedShip(shipStock);
            }
        }

        public ShipData getSelectedShipData()
        {
            throw new System.NotSupportedException();
        }

        public ShipStock getSelectedShip()
        {
            return selected;
        }

        public void selectShip(LoadoutData loadoutData)
        {
            throw new System.NotSupportedException();
        }

        public LoadoutData getSelectedDesign()
        {
            throw new System.NotSupportedException();
        }

 

        #endregion
    }
}
