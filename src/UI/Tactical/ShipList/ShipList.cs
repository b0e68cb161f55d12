/*
 * Keeps the tactical ship list in step with the player's ships: one button per ship, placed under
 * the header of its numbered selection group or under the unassigned header. init must run before
 * Start, because Start builds the headers from the SelectionGroupManager that init stores and then
 * runs the first rebuild. After that, game events drive updateList, which recomputes group
 * membership and order from scratch each time. Buttons are created lazily by getShipListButton;
 * they are never removed directly, only queued in toRemove and destroyed in the next Update.
 * Within every header, ships follow a fixed catalog order built once: weight class first, then
 * localized name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using JALNERO.UI.Tactical.ShipList.Ship;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipList
{
    public class ShipList : MonoBehaviour
    {
        /// <summary>
        /// One button per ship stock; getShipListButton looks here first, so a ship's button is
        /// reused rather than duplicated.
        /// </summary>
        public Dictionary<ShipStock, ShipButton> listedShips = new Dictionary<ShipStock, ShipButton>();
        /// <summary>
        /// Header UI per selection group, filled only by createSelectionGroups; updateList expects
        /// every group it touches to have an entry here.
        /// </summary>
        public Dictionary<SelectionGroup, SelectionGroupUI> listedGroups = new Dictionary<SelectionGroup, SelectionGroupUI>();
        public GameObject shipListItemTemplate;
        public GameObject selectionGroupItemTemplate;

        /// <summary>
        /// Ships whose buttons should go, drained once per frame by Update. Removal is deferred
        /// because updateList fills this while enumerating listedShips, which cannot be modified
        /// during that loop.
        /// </summary>
        public List<ShipStock> toRemove = new List<ShipStock>();

        private SelectionGroupManager selectionGroupManager;
        /// <summary>
        /// Every created button, used to push highlight refreshes on selection changes; Update
        /// removes entries together with listedShips.
        /// </summary>
        public List<ISelectable> selectables = new List<ISelectable>();

        /// <summary>
        /// Catalog order of all ship data, grouped by weight class and sorted by name within each
        /// class; putInOrder uses it as the sort key.
        /// </summary>
        private List<ShipData> shipDataInOrder;

        /// <summary>
        /// Ships placed in a numbered group during the current updateList; any ship in playerShips
        /// but not here falls to the unassigned header.
        /// </summary>
        private List<ShipStock> sortedShips;
        /// <summary>
        /// Active plus hyperspace player ships, rebuilt on every updateList; removeDestroyedShip
        /// also drops entries between rebuilds.
        /// </summary>
        private List<ShipStock> playerShips;

        private Match match;

        private List<OperationsControl> orderedList;
        private List<ShipStock> orderedStockList;

        public void init(SelectionGroupManager selectionGroupManager)
        {
            this.selectionGroupManager = selectionGroupManager;
            sortedShips = new List<ShipStock>();
            playerShips = new List<ShipStock>();

            match = Service<SupervisorService>.GetInstance().match;

            initShipDataInOrder();
        }

        /// <summary>
        /// Unsubscribes exactly the handlers Start added, so events raised after this component is
        /// gone no longer reach it.
        /// </summary>
        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.DeployQueueAddRequest -= updateList;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= removeDestroyedShip;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= updateList;
            Service<SupervisorService>.GetInstance().events.NewShip -= updateList;
            Service<SupervisorService>.GetInstance().events.SelectionChange -= updateSelectedStates;
            Service<SupervisorService>.GetInstance().events.SelectionGroupChange -= updateList;
            Service<SupervisorService>.GetInstance().events.ShipCaptured -= updateList;
            Service<SupervisorService>.GetInstance().events.RankChange -= updateRank;
        }

        /// <summary>
        /// Ignores rank changes for ships without a button, such as ships never listed or already
        /// removed.
        /// </summary>
        private void updateRank(object sender, GameEventArgs e)
        {
            if (listedShips.ContainsKey(e.ss))
            {
                listedShips[e.ss].initRank(e.ss);
            }
        }

        private void Start()
        {
            // register events for updating of list
            Service<SupervisorService>.GetInstance().events.DeployQueueAddRequest += updateList;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += removeDestroyedShip;
            Service<SupervisorService>.GetInstance().events.ShipLeave += updateList;
            Service<SupervisorService>.GetInstance().events.NewShip += updateList;
            Service<SupervisorService>.GetInstance().events.SelectionChange += updateSelectedStates;
            Service<SupervisorService>.GetInstance().events.SelectionGroupChange += updateList;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += updateList;
            Service<SupervisorService>.GetInstance().events.RankChange += updateRank;

            // disable original button templates
            shipListItemTemplate.SetActive(false);
            selectionGroupItemTemplate.SetActive(false);

            // create selection group headers in the ship list
            createSelectionGroups();

            // initialize list of available ships
            updateList(null, null);
        }
        
        /// <summary>
        /// Drains the removal queue: each listed ship loses its selectable entry, its button object
        /// and its map entry. Ships that were never listed, or were already removed, are skipped by
        /// the ContainsKey check.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < toRemove.Count; i++)
            {
                if (listedShips.ContainsKey(toRemove[i]))
                {
                    var button = listedShips[toRemove[i]];
                    
                    selectables.Remove(button);
                    UIController.removeButton(listedShips[toRemove[i]].gameObject);
                    listedShips.Remove(toRemove[i]);
                }
            }
            // Cleared even for entries that had no button, so they are not retried.
            toRemove.Clear();
        }

        /// <summary>
        /// One header per group in the manager's list, keyed by group; called once from Start, and
        /// a second call would throw on duplicate keys in Dictionary.Add.
        /// </summary>
        public void createSelectionGroups()
        {
            for (int i = 0; i < selectionGroupManager.selectionGroups.Count; i++)
            {
                var newGroup = UIController.createFromTemplate(selectionGroupItemTemplate, false, false).GetComponent<SelectionGroupUI>();
                newGroup.init(selectionGroupManager.selectionGroups[i]);
                listedGroups.Add(selectionGroupManager.selectionGroups[i], newGroup);
            }
        }

        /// <summary>
        /// Returns the ship's button, creating it on first request. An Active ship with a spawned
        /// game object is bound to its OperationsControl; otherwise the button is bound to the
        /// stock. An existing button is returned as is and is not re-bound here, even if the ship's
        /// status has changed since then.
        /// </summary>
        private ShipButton getShipListButton(ShipStock shipStock)
        {
            if (listedShips.ContainsKey(shipStock) == false)
            {
                var uiListObject = UIController.createFromTemplate<ShipButton>(shipListItemTemplate, true, false);

                selectables.Add(uiListObject);
                if ((shipStock.getStatus() == StockItemStatus.Active) && (shipStock.createdGameObject != null))
                {
                    OperationsControl controlsOps = shipStock.createdGameObject.GetComponent<OperationsControl>();
                    uiListObject.init(controlsOps);
                }
                else
                {
                    uiListObject.init(shipStock);
                }

                listedShips.Add(shipStock, uiListObject);
            }

            return listedShips[shipStock];
        }

        /// <summary>
        /// Only player ships react; the button is queued for Update rather than removed inside the
        /// event.
        /// </summary>
        public void removeDestroyedShip(object sender, JALNERO.Core.Events.Args.GameEventArgs e)
        {
            if (playerShips.Contains(e.ops.databaseShip.shipStock))
            {
                playerShips.Remove(e.ops.databaseShip.shipStock);
                toRemove.Add(e.ops.databaseShip.shipStock);
            }
        }

        /// <summary>
        /// Weight classes come in the order Enum.GetValues returns, by underlying value. Within
        /// each class, ship data is sorted by localized display name. For example, light ships Wasp
        /// and Hornet and a heavy ship Anvil give Hornet, Wasp, Anvil when light has the lower
        /// value.
        /// </summary>
        private void initShipDataInOrder()
        {
            List<ShipData> shipDataUnsorted = new List<ShipData>();

            shipDataInOrder = new List<ShipData>();

            foreach (WeightClass weightClass in Enum.GetValues(typeof(WeightClass)))
            {
                // Reused buffer for one weight class; AddRange copies its sorted contents before
                // the next class clears it.
                shipDataUnsorted.Clear();

                foreach (KeyValuePair<string, ShipData> kp in ShipData.list)
                {
                    if (kp.Value.weightClass == weightClass)
                    {
                        shipDataUnsorted.Add(kp.Value);
                    }
                }

                shipDataInOrder.AddRange(shipDataUnsorted.OrderBy(o => Localize.GetText(o.getTranslationKey("displayName"), o.displayName)).ToList());
            }
        }

        /// <summary>
        /// Full rebuild, run for every subscribed event and once from Start with null arguments,
        /// which it never reads.
        /// </summary>
        public void updateList(object sender, GameEventArgs e)
        {
            playerShips.Clear();
            playerShips.AddRange(ShipStock.getStock(
                match.state.getTacticalSystem().activePlayerShips)
            );
            playerShips.AddRange(ShipStock.getStock(
                match.state.getTacticalSystem().hyperspacePlayerShips)
            );

            sortedShips.Clear();

            // Numbered groups 1 to 10; selectionGroups[i] is indexed with the same number, so the
            // manager's list needs at least 11 entries.
            for (int i = 1; i < 11; i++)
            {
                List<OperationsControl> group = putInOrder(ShipSelection.getSelectionGroup(i));

                var sgHasShips = false;
                for (int j = 0; j < group.Count; j++)
                {
                    // Only ships whose data allows a GUI button and that are Active get a place in
                    // a numbered group.
                    if (group[j].databaseShip.shipData.GUIButton == true && group[j].databaseShip.shipStock.getStatus() == StockItemStatus.Active)
                    {
                        ShipButton indicator = getShipListButton(group[j].databaseShip.shipStock);
                        // The button is placed only when its ops is set and belongs to this group;
                        // otherwise the ship is not marked sorted and can fall through to the
                        // unassigned header.
                        if ((indicator.ops != null) &&
                            (group.Contains(indicator.ops)))
                        {
                            if (indicator.gameObject.transform.parent != listedGroups[selectionGroupManager.selectionGroups[i]].buttonGrid)
                            {
                                indicator.gameObject.transform.SetParent(listedGroups[selectionGroupManager.selectionGroups[i]].buttonGrid);
                            }

                            // The sibling index is the ship's position in the catalog-ordered
                            // group, so buttons appear in catalog order.
                            indicator.transform.SetSiblingIndex(j);
                            sortedShips.Add(group[j].databaseShip.shipStock);

                            sgHasShips = true;
                        }
                    }
                }

                // A header with no placed ship is hidden rather than shown empty.
                if (sgHasShips)
                {
                    listedGroups[selectionGroupManager.selectionGroups[i]].gameObject.SetActive(true);
                }
                else
                {
                    listedGroups[selectionGroupManager.selectionGroups[i]].gameObject.SetActive(false);
                }
            }

            var unassignedHasShips = false;
            
            var unassignedShips = new List<ShipStock>();
            for (int i = 0; i < playerShips.Count; i++)
            {
                if (sortedShips.Contains(playerShips[i]) == false)
                {
                    unassignedShips.Add(playerShips[i]);
                }
            }

            // Unassigned ships are catalog-ordered too; a ship whose data is missing from
            // shipDataInOrder drops out here.
            unassignedShips = putInOrder(unassignedShips);

            for (int i = 0; i < unassignedShips.Count; i++)
            {
                if (sortedShips.Contains(unassignedShips[i]) == false && unassignedShips[i].getGameData<JALNERO.Data.ShipData>().GUIButton == true)
                {
                    // Unlike in numbered groups, ships queued to jump are listed even when they
                    // are not Active.
                    if (unassignedShips[i].getStatus() == StockItemStatus.Active || unassignedShips[i].jumpQueued)
                    {
                        ShipButton indicator = getShipListButton(unassignedShips[i]);
                        // Reparented every time, which also moves a button out of a numbered group
                        // once its ship has left that group.
                        indicator.transform.SetParent(listedGroups[selectionGroupManager.unassignedGroup].buttonGrid);
                        indicator.transform.SetSiblingIndex(i);
                        unassignedHasShips = true;
                    }
                }
            }

            if (unassignedHasShips)
            {
                listedGroups[selectionGroupManager.unassignedGroup].gameObject.SetActive(true);
            }
            else
            {
                listedGroups[selectionGroupManager.unassignedGroup].gameObject.SetActive(false);
            }

            // Any button whose ship is no longer a player ship is queued once; the Contains check
            // keeps toRemove free of repeats.
            foreach (var kp in listedShips)
            {
                if (playerShips.Contains(kp.Key) == false && toRemove.Contains(kp.Key) == false)
                {
                    toRemove.Add(kp.Key);
                }
            }
        }

        private void updateSelectedStates(object sender, GameEventArgs e)
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                selectables[i].updateHighlightState();
            }
        }

        /// <summary>
        /// Stable bucket sort by catalog: for each catalog entry in turn, the matching ships are
        /// appended in input order. Input [C1, F, C2] with catalog [F, C] gives [F, C1, C2]. Ships
        /// whose data is outside the catalog are dropped, and the cost is catalog size times input
        /// size.
        /// </summary>
        private List<OperationsControl> putInOrder(List<OperationsControl> ships)
        {
            orderedList = new List<OperationsControl>();

            for (int i = 0; i < shipDataInOrder.Count; i++)
            {
                for (int j = 0; j < ships.Count; j++)
                {
                    if (ships[j].databaseShip.shipData == shipDataInOrder[i])
                    {
                        orderedList.Add(ships[j]);
                    }
                }
            }

            // Returns a copy, so the caller's list is separate from the orderedList field that the
            // next call replaces.
            return new List<OperationsControl>(orderedList);
        }

        /// <summary>
        /// Same ordering for ship stocks, matched through their ShipData game data.
        /// </summary>
        private List<ShipStock> putInOrder(List<ShipStock> ships)
        {
            var orderedStocks = new List<ShipStock>();

            for (int i = 0; i < shipDataInOrder.Count; i++)
            {
                for (int j = 0; j < ships.Count; j++)
                {
                    if (ships[j].getGameData<ShipData>() == shipDataInOrder[i])
                    {
                        orderedStocks.Add(ships[j]);
                    }
                }
            }

            return new List<ShipStock>(orderedStocks);
        }
    }
}
