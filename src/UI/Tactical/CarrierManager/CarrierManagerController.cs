/*
 * Runs the carrier panel of the tactical UI. It keeps a selection of the player's carriers and
 * shows one of two views: a single-carrier view with one HangarItem row per hangar slot, or a
 * multi-carrier strip of CarrierItem icons. It also issues launch and dock orders for the selected
 * carriers. The selection changes through supervisor events, the prev/next buttons, and Update,
 * which drops carriers that are destroyed or in hyperspace. Every change of selection ends in
 * init, which toggles the panel sections and rebuilds the rows through initList, purgeList and
 * checkList.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.Core.Tactical.UI.CarrierManager;
using JALNERO.Data;

using JALNERO.UI.Tactical.CarrierManager;

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CarrierManager
{
    public class CarrierManagerController : MonoBehaviour
    {
        /// <summary>
        /// Current carrier selection. Empty shows the no-carriers label, one entry shows the hangar
        /// slot rows, and more than one shows the carrier strip. HangarItem and
        /// HangarItemBuildController read entry 0 directly, so their actions work on the first
        /// selected carrier.
        /// </summary>
        public List<JALNERO.Core.GameState.Stock.ShipStock> selectedCarrier = new();
        public GameObject singleCarrierControls;
        public GameObject multiCarrierControls;
        public CarrierItem multiCarrierItemTemplate;
        /// <summary>
        /// Icons of the multi-carrier strip, keyed by carrier. showMultipleSelectedCarriers
        /// compares this with the requested list, so icons that are still wanted survive and only
        /// changed ones are destroyed or created.
        /// </summary>
        private Dictionary<JALNERO.Core.GameState.Stock.ShipStock, CarrierItem> carrierItems = new();
        public GameObject buttons;

        public GameObject noCarriersLabel;
        public Image carrierImage;
        public Image carrierRankImage;
        public HangarItem templateHangarItem;
        /// <summary>
        /// Rows for the single selected carrier, in slot order: createBlankList adds them by slot
        /// index 0..capacity-1, and placeIntoSlot uses the list index as the slot id.
        /// </summary>
        public List<HangarItem> listedHangarItems = new();
        public List<HangarItem> selectedHangarItems = new();

        public JALNERO.Core.Tactical.MapController mapController;

        public Text carrierContent;

        public Dictionary<JALNERO.Core.GameState.Stock.ShipStock, List<StoredListStateItem>> storedListLayouts = new();

        void Start()
        {
            // SelectionChange has two handlers: one refreshes row highlights, the other may change
            // which carrier is shown. Every subscription here has a matching removal in OnDestroy.
            JALNERO.Service<SupervisorService>.GetInstance().events.SelectionChange += this.updateSelectedStates;
            JALNERO.Service<SupervisorService>.GetInstance().events.SelectionChange += this.selectRelevantCarrier;
            JALNERO.Service<SupervisorService>.GetInstance().events.NewShip += this.handleNewShip;
            JALNERO.Service<SupervisorService>.GetInstance().events.RankChange += this.updateRank;

            // Needed only by iconClick to reach the map camera.
            this.mapController = FindObjectOfType<JALNERO.Core.Tactical.MapController>();

            // The template stays hidden and serves only as the source for cloned strip icons.
            this.multiCarrierItemTemplate.gameObject.SetActive(false);

            // Runs the new-ship logic once with null arguments, which handleNewShip ignores. This
            // selects a carrier that already exists at start and puts the panel into a defined
            // state.
            this.handleNewShip(null, null);
        }

        /// <summary>
        /// Acts only while nothing is selected. It picks the first eligible carrier and calls init
        /// even when none was found, so the panel shows the no-carriers state. An existing
        /// selection is left alone when another ship arrives.
        /// </summary>
        private void handleNewShip(object sender, GameEventArgs e)
        {
            if (this.selectedCarrier.Count == 0)
            {
                List<JALNERO.Core.GameState.Stock.ShipStock> carrierStocks = this.getCarrierList();
                if (carrierStocks.Count > 0)
                {
                    this.selectedCarrier.Add(carrierStocks[0]);
                }
                this.init(this.selectedCarrier);
            }
        }

        /// <summary>
        /// Scratch list reused between calls. Keys are collected first because a Dictionary cannot
        /// be modified while it is being enumerated.
        /// </summary>
        private List<JALNERO.Core.GameState.Stock.ShipStock> carrierItemsToRemoveFromList = new();
        /// <summary>
        /// Example: showing [A, B] while icons exist for B and C destroys C's icon, keeps B's, and
        /// creates a new one for A with its ship sprite.
        /// </summary>
        private void showMultipleSelectedCarriers(List<JALNERO.Core.GameState.Stock.ShipStock> carriersToShow)
        {
            this.carrierItemsToRemoveFromList.Clear();

            foreach(KeyValuePair<JALNERO.Core.GameState.Stock.ShipStock, CarrierItem> kv in this.carrierItems)
            {
                if(carriersToShow.Contains(kv.Value.carrier) == false)
                {
                    this.carrierItemsToRemoveFromList.Add(kv.Key);
                }
            }

            for(int i = 0; i < this.carrierItemsToRemoveFromList.Count; i++)
            {
                UnityEngine.Object.Destroy(this.carrierItems[this.carrierItemsToRemoveFromList[i]].gameObject);
                this.carrierItems.Remove(this.carrierItemsToRemoveFromList[i]);
            }

            for(int i = 0; i < carriersToShow.Count; i++)
            {
                if(this.carrierItems.ContainsKey(carriersToShow[i]) == false)
                {
                    CarrierItem newCarrierItem = UIController.createFromTemplate<CarrierItem>(this.multiCarrierItemTemplate.gameObject);
                    newCarrierItem.carrier = carriersToShow[i];
                    newCarrierItem.carrierImage.sprite = carriersToShow[i].getGameData<ShipData>().renderedSprite;
                    this.carrierItems.Add(carriersToShow[i], newCarrierItem);
                }
            }
        }

        /// <summary>
        /// Maps the current ship selection onto carriers. A selected ship counts only if it has
        /// hangar capacity and is also in getCarrierList. If the shown single carrier is exactly
        /// what is selected, nothing happens, so its rows are not rebuilt. Any other non-empty
        /// match replaces the selection and re-inits.
        /// </summary>
        private void selectRelevantCarrier(object sender, GameEventArgs e)
        {
            List<JALNERO.Core.GameState.Stock.ShipStock> carrierStocks = this.getCarrierList();

            List<JALNERO.Core.GameState.Stock.ShipStock> carriersInSelection = new();

            for(int i = 0; i < ShipSelection.selectedShipOps.Count; i++)
            {
                if(ShipSelection.selectedShipOps[i].databaseShip.shipData.hangerCapacity > 0)
                {
                    if (carrierStocks.Contains(ShipSelection.selectedShipOps[i].databaseShip.shipStock))
                    {
                        carriersInSelection.Add(ShipSelection.selectedShipOps[i].databaseShip.shipStock);
                    }
                }
            }

            if (carriersInSelection.Count  == 1 && this.selectedCarrier.Count == 1 && carriersInSelection[0] == this.selectedCarrier[0])
            {

            }
            else
            {
                if (carriersInSelection.Count > 0)
                {
                    // The selection now refers to the new list object built above.
                    this.selectedCarrier = carriersInSelection;
                    this.init(this.selectedCarrier);
                }
                else
                {
                    // Example: selecting only fighters keeps the shown carrier. Clearing the whole
                    // selection while three carriers are shown falls back to the first eligible
                    // carrier.
                    if (ShipSelection.selectedShipOps.Count == 0 && this.selectedCarrier.Count > 1)
                    {
                        this.selectedCarrier.Clear();
                        if (carrierStocks.Count > 0)
                        {
                            this.selectedCarrier.Add(carrierStocks[0]);
                        }
                        this.init(this.selectedCarrier);
                    }
                }
            }
        }

        void OnDestroy()
        {
            JALNERO.Service<SupervisorService>.GetInstance().events.SelectionChange -= this.updateSelectedStates;
            JALNERO.Service<SupervisorService>.GetInstance().events.SelectionChange -= this.selectRelevantCarrier;
            JALNERO.Service<SupervisorService>.GetInstance().events.NewShip -= this.handleNewShip;
            JALNERO.Service<SupervisorService>.GetInstance().events.RankChange -= this.updateRank;
        }

        /// <summary>
        /// Eligible carriers are the battle location's active player ships whose ship data has
        /// hangar capacity above zero and which currently allow new orders. The order of this list
        /// drives prev/next cycling and every "first carrier" fallback.
        /// </summary>
        public List<JALNERO.Core.GameState.Stock.ShipStock> getCarrierList()
        {
            var redOpShipStocks = JALNERO.Core.GameState.Stock.ShipStock.getStock(JALNERO.Service<BattleReportService>.GetInstance().location.activePlayerShips);
            List<JALNERO.Core.GameState.Stock.ShipStock> options = new();

            for (int i = 0; i < redOpShipStocks.Count; i++)
            {
                if(redOpShipStocks[i].getGameData<ShipData>().hangerCapacity > 0 && redOpShipStocks[i].allowNewOrders)
                {
                    options.Add(redOpShipStocks[i]);
                }
            }

            return options;
        }

        /// <summary>
        /// Scratch list reused each frame.
        /// </summary>
        private List<JALNERO.Core.GameState.Stock.ShipStock> carriersToRemoveFromSelection = new();
        /// <summary>
        /// Each frame, drops selected carriers that are destroyed or in hyperspace. If that empties
        /// the selection it falls back to the first eligible carrier, and init runs only when
        /// something was removed. With exactly one carrier it calls checkList so new squadrons get
        /// a row. When the carrierContent text is active, it writes one line per hangar group: the
        /// first four characters of the group's name, its status, and the first four characters of
        /// its leader's name.
        /// </summary>
        public void Update()
        {
            this.carriersToRemoveFromSelection.Clear();
            for(int i = 0; i < this.selectedCarrier.Count; i++)
            {
                if (this.selectedCarrier[i].getStatus() == JALNERO.Core.GameState.Stock.StockItemStatus.Destroyed || this.selectedCarrier[i].getStatus() == JALNERO.Core.GameState.Stock.StockItemStatus.Hyperspace)
                {
                    this.carriersToRemoveFromSelection.Add(this.selectedCarrier[i]);
                }
            }

            if(this.carriersToRemoveFromSelection.Count > 0)
            {
                // Removal happens after the scan so the index loop is not shifted while it runs.
                this.selectedCarrier.RemoveAll(x => this.carriersToRemoveFromSelection.Contains(x));

                if (this.selectedCarrier.Count == 0)
                {
                    List<JALNERO.Core.GameState.Stock.ShipStock> carrierStocks = this.getCarrierList();
                    if (carrierStocks.Count > 0)
                    {
                        this.selectedCarrier.Add(carrierStocks[0]);
                    }
                }

                this.init(this.selectedCarrier);
            }

            if (this.selectedCarrier.Count == 1)
            {
                this.checkList(this.selectedCarrier[0]);
                if (this.carrierContent.gameObject.activeSelf)
                {
                    string content = "";
                    for (int i = 0; i < this.selectedCarrier[0].ops.hangar.hangarGroupAll.Count; i++)
                    {
                        content += this.selectedCarrier[0].ops.hangar.hangarGroupAll[i].refName.Substring(0, 4) + " ";
                        content += this.selectedCarrier[0].ops.hangar.hangarGroupAll[i].getStatus().ToString() + " "
                            + this.selectedCarrier[0].ops.hangar.hangarGroupAll[i].squadron.leader.refName.Substring(0, 4) + "\n";
                    }

                    this.carrierContent.text = content;
                }
            }
        }

        void OnEnable()
        {
            this.templateHangarItem.gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves to the previous carrier and wraps to the last one. If the current carrier is no
        /// longer listed, IndexOf gives -1, so it wraps to the last one. An empty carrier list
        /// throws.
        /// </summary>
        public void prevClick()
        {
            List<JALNERO.Core.GameState.Stock.ShipStock> carrierStocks = this.getCarrierList();

            if (this.selectedCarrier.Count == 0)
            {
                this.selectedCarrier.Add(carrierStocks[carrierStocks.Count - 1]);
            }
            else
            {
                int index = carrierStocks.IndexOf(this.selectedCarrier[0]);
                if (index > 0)
                {
                    this.selectedCarrier[0] = carrierStocks[index - 1];
                }
                else
                {
                    this.selectedCarrier[0] = carrierStocks[carrierStocks.Count - 1];
                }
            }

            this.init(this.selectedCarrier);
        }

        /// <summary>
        /// Mirror of prevClick, stepping forward and wrapping to the first carrier. If the current
        /// carrier is no longer listed, IndexOf gives -1 and index + 1 is 0, so it lands on the
        /// first. Only entry 0 is replaced, so other selected carriers stay in the list. An empty
        /// carrier list throws.
        /// </summary>
        public void nextClick()
        {
            List<JALNERO.Core.GameState.Stock.ShipStock> carrierStocks = this.getCarrierList();

            if (this.selectedCarrier.Count == 0)
            {
                this.selectedCarrier.Add(carrierStocks[0]);
            }
            else
            {
                int index = carrierStocks.IndexOf(this.selectedCarrier[0]);
                if (index != carrierStocks.Count - 1)
                {
                    this.selectedCarrier[0] = carrierStocks[index + 1];
                }
                else
                {
                    this.selectedCarrier[0] = carrierStocks[0];
                }
            }

            this.init(this.selectedCarrier);
        }

        /// <summary>
        /// Focuses the map camera on the game objects of all selected carriers. mapController is
        /// looked up in Start.
        /// </summary>
        public void iconClick()
        {
            this.mapController.cameraScript.setCameraFocus(
                this.selectedCarrier.Select(x => x.createdGameObject).ToList());
        }

        /// <summary>
        /// Picks a layout by selection size. None hides the controls and shows the no-carriers
        /// label. One shows the carrier's sprite and rank icon and rebuilds its slot rows. More
        /// than one clears the rows and shows the carrier strip. In the multi case the carrier and
        /// rank images keep whatever active state they already had.
        /// </summary>
        public void init(List<JALNERO.Core.GameState.Stock.ShipStock> carrierStock)
        {
            if (carrierStock.Count == 0)
            {
                this.singleCarrierControls.SetActive(false);
                this.multiCarrierControls.SetActive(false);
                this.buttons.SetActive(false);
                this.carrierImage.gameObject.SetActive(false);
                this.carrierRankImage.gameObject.SetActive(false);
                this.noCarriersLabel.SetActive(true);

                this.initList(null);
            }
            else if (carrierStock.Count == 1)
            {
                this.singleCarrierControls.SetActive(true);
                this.multiCarrierControls.SetActive(false);
                this.buttons.SetActive(true);
                this.carrierImage.gameObject.SetActive(true);
                this.carrierRankImage.gameObject.SetActive(true);
                this.noCarriersLabel.SetActive(false);
                this.carrierImage.sprite = carrierStock[0].getGameData<ShipData>().renderedSprite;
                this.carrierRankImage.sprite = JALNERO.Service<JALNERO.Core.IconService>.GetInstance().getRankIcon(carrierStock[0].veterancyData.rankIndex);

                this.initList(carrierStock[0]);
                // Refreshes the highlights of the new rows against the current ship selection.
                this.updateSelectedStates(null, null);
            }
            else
            {
                this.singleCarrierControls.SetActive(false);
                this.multiCarrierControls.SetActive(true);
                this.buttons.SetActive(true);
                this.noCarriersLabel.SetActive(false);

                this.initList(null);

                this.showMultipleSelectedCarriers(carrierStock);
            }
        }

        /// <summary>
        /// Acts only when exactly one carrier is shown and the event's ss equals it; the rank icon
        /// exists only in that view.
        /// </summary>
        private void updateRank(object sender, GameEventArgs e)
        {
            if(this.selectedCarrier.Count == 1)
            {
                if(e.ss == this.selectedCarrier[0])
                {
                    this.carrierRankImage.sprite = JALNERO.Service<JALNERO.Core.IconService>.GetInstance().getRankIcon(this.selectedCarrier[0].veterancyData.rankIndex);
                }
            }
        }

        /// <summary>
        /// Always purges first. A null carrier leaves the list empty, which is how init clears rows
        /// in the empty and multi cases.
        /// </summary>
        public void initList(JALNERO.Core.GameState.Stock.ShipStock carrierStock)
        {
            this.purgeList();

            if (carrierStock != null)
            {
                this.checkList(carrierStock);
            }
        }

        public void purgeList()
        {
            for (int i = 0; i < this.listedHangarItems.Count; i++)
            {
                UnityEngine.Object.Destroy(this.listedHangarItems[i].gameObject);
            }

            this.listedHangarItems.Clear();
            this.selectedHangarItems.Clear();
        }

        /// <summary>
        /// Creates one empty row per hangar slot. Each row takes the fighter type that the
        /// carrier's HangarAssignment holds for that slot.
        /// </summary>
        public void createBlankList(JALNERO.Core.GameState.Stock.ShipStock carrierStock)
        {
            JALNERO.Core.GameState.Stock.HangarAssignment assignment = carrierStock.hangarAssignment;

            for (int i = 0; i < carrierStock.getGameData<ShipData>().hangerCapacity; i++)
            {
                this.addToList(assignment.getSlot(i), i);
            }
        }

        /// <summary>
        /// Keeps the rows in step with the carrier's hangar. Rows are rebuilt only when their count
        /// differs from the hangar capacity; for example, after initList purged them, 0 rows
        /// against capacity 4 creates four. Otherwise existing rows keep their squadrons. Then each
        /// squadron led by a hangar ship that no row shows yet goes to placeIntoSlot. Update calls
        /// this every frame, so a new squadron gets a row within a frame.
        /// </summary>
        public void checkList(JALNERO.Core.GameState.Stock.ShipStock carrierStock)
        {
            if (this.listedHangarItems.Count != carrierStock.getGameData<ShipData>().hangerCapacity)
            {
                if (this.listedHangarItems.Count > 0)
                {
                    this.purgeList();
                }

                this.createBlankList(carrierStock);
            }

            // Squadrons already shown. Adding each placed squadron here means a squadron listed
            // under several leaders is slotted only once.
            List<Squadron> foundSquadrons = new();

            for (int i = 0; i < this.listedHangarItems.Count; i++)
            {
                if (this.listedHangarItems[i].squadron != null)
                {
                    foundSquadrons.Add(this.listedHangarItems[i].squadron);
                }
            }

            List<JALNERO.Core.GameState.Stock.ShipStock> squadronLeaders = carrierStock.createdGameObject.GetComponent<OperationsControl>().hangar.getSquadronLeaders();

            for (int i = 0; i < squadronLeaders.Count; i++)
            {
                if (squadronLeaders[i].squadron != null && !foundSquadrons.Contains(squadronLeaders[i].squadron))
                {
                    this.placeIntoSlot(carrierStock, squadronLeaders[i].squadron);
                    foundSquadrons.Add(squadronLeaders[i].squadron);
                }
            }
        }

        /// <summary>
        /// Makes two passes over the rows. First it takes the lowest free row whose assigned type
        /// equals the leader's ship data. Failing that, it takes the lowest free row of any type
        /// and overwrites that slot's assignment. Example: free rows 1 (type A) and 3 (type B) with
        /// a type B squadron takes row 3; a type C squadron takes row 1, and slot 1 becomes type C.
        /// With no free row it only logs an error.
        /// </summary>
        public void placeIntoSlot(JALNERO.Core.GameState.Stock.ShipStock carrierStock, Squadron unlistedSquadron)
        {
            JALNERO.Core.GameState.Stock.HangarAssignment assignment = carrierStock.hangarAssignment;
            bool added = false;
            ShipData shipData = unlistedSquadron.leader.getGameData<ShipData>();

            for (int i = 0; i < this.listedHangarItems.Count; i++)
            {
                if (added == false && this.listedHangarItems[i].squadron == null)
                {
                    if (this.listedHangarItems[i].getFighterType() == shipData)
                    {
                        this.listedHangarItems[i].init(unlistedSquadron, i);
                        added = true;
                    }
                }
            }

            if (added == false)
            {
                for (int i = 0; i < this.listedHangarItems.Count; i++)
                {
                    if (added == false && this.listedHangarItems[i].squadron == null)
                    {
                        this.listedHangarItems[i].init(unlistedSquadron, i);
                        assignment.setSlot(i, shipData);
                        added = true;
                    }
                }
            }

            if (added == false)
            {
                UnityEngine.Debug.LogError("Could not find a suitable hangar slot for squadron - no empty slots available.");
            }
        }

        /// <summary>
        /// Clones the template row and sets it up as an empty slot of the given type. Rows stay in
        /// slot order only if callers add them by increasing slot id, as createBlankList does.
        /// </summary>
        public HangarItem addToList(ShipData fighterType, int slotId)
        {
            HangarItem hangerItem = UIController.createFromTemplate<HangarItem>(this.templateHangarItem.gameObject);
            hangerItem.init(fighterType, slotId);
            this.listedHangarItems.Add(hangerItem);
            return hangerItem;
        }

        public void removeFromList(HangarItem hangarItem)
        {
            this.selectedHangarItems.Remove(hangarItem);
            this.listedHangarItems.Remove(hangarItem);
            UnityEngine.Object.Destroy(hangarItem.gameObject);
        }

        /// <summary>
        /// Tells each selected carrier's hangar to launch, then fires a single general-order event
        /// with Job.Launch that covers all the carriers together.
        /// </summary>
        public void launchAll()
        {
            List<OperationsControl> opsToBeLaunched = new ();
            List<GameObject> shipsToBeLaunched = new ();

            for (int i = 0; i < this.selectedCarrier.Count; i++)
            {
                this.selectedCarrier[i].createdGameObject.GetComponent<OperationsControl>().hangar.launch();
                opsToBeLaunched.Add(selectedCarrier[i].ops);
                shipsToBeLaunched.Add(this.selectedCarrier[i].createdGameObject);
            }

            JALNERO.Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(opsToBeLaunched, shipsToBeLaunched, JALNERO.Core.Tactical.Ship.AI.Job.Launch, false);
        }

        /// <summary>
        /// For each carrier, orders its launched hangar group to dock with the carrier's own ops
        /// object, as a new queue given by the local player, and fires a matching general-order
        /// event. Unlike launchAll, this raises one event per carrier.
        /// </summary>
        public void dockAll()
        {
            for (int i = 0; i < this.selectedCarrier.Count; i++)
            {
                JALNERO.Core.Tactical.Ship.Hangar hangar = this.selectedCarrier[i].createdGameObject.GetComponent<OperationsControl>().hangar;
                Orders.giveOrders(hangar.hangarGroupLaunched,
                    new List<GameObject>() { hangar.ops.gameObject },
                    JALNERO.Core.Tactical.Ship.AI.Job.Dock,
                    newQueue: true, givenByLocalPlayer: true, forceOrder: false);

                JALNERO.Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(hangar.hangarGroupLaunched,
                    new List<GameObject>() { hangar.ops.gameObject },
                    JALNERO.Core.Tactical.Ship.AI.Job.Dock,
                    false);
            }
        }

        /// <summary>
        /// Called on selection change and after init builds rows; each row decides its own
        /// highlight.
        /// </summary>
        private void updateSelectedStates(object sender, GameEventArgs e)
        {
            for(int i = 0; i < this.listedHangarItems.Count; i++)
            {
                this.listedHangarItems[i].updateHighlightState();
            }
        }
    }
}
