/*
 * Drives the loadout editing screen for one owned ship. On enable it hides the panels, drops a
 * remembered ship whose stock reports destroyed, refreshes the star system label and reselects the
 * ship. Selecting a ship looks up the saved loadouts for its prefab, matches the ship's current
 * preset against them, builds a 3D preview in the item view and hands that preview to the fitting
 * UI service. Choosing a loadout adds the cost difference to the owning faction's funds, then
 * reconfigures the ship and rebuilds the preview. The preview and its port components are replaced
 * whenever loadShip runs, including when a port-fitting event arrives while the object is active.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.CampaignManager.Fitting.Loadouts;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.Animation;
using JALNERO.UI.Common.Starmap;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.LoadoutEditor
{
    public class LoadoutSelectorController : MonoBehaviour, IFittingShipSelectionController, IHubDataDisplayer
    {
        public ItemViewController itemViewController;
        
        public GameObject loadoutColumn;

        public ShipInfo shipInfo;
        
        public TextPrinter shipName;
        public LoadoutListController loadoutListController;
        
        public GameObject hangarEditor;
        public HangarFittingListController hangarItemListController;
        
        public TextPrinter systemName;
        public GameObject systemNameDivider;

        /// <summary>
        /// The ship stock being edited. It stays set across disable and enable so the screen
        /// reopens on the same ship, and checkSelectedShip clears it once the stock reports
        /// destroyed.
        /// </summary>
        private ShipStock selectedShip;

        /// <summary>
        /// The live preview instance built by loadShip. Each rebuild destroys it before making a
        /// new one, so only one preview exists at a time.
        /// </summary>
        private OperationsControl displayingShip;
        
        /// <summary>
        /// Port components found under the current preview. It starts as an empty array, so
        /// getSelectedShipPorts returns an empty array rather than null before any ship is loaded.
        /// </summary>
        ReplaceMe[] selectedShipPorts = new ReplaceMe[0];

        private Color turretOutlineColor = Color.cyan;
        private Color turretHoverColor = Color.yellow;
        private Color turretOutlineHighlighColor1 = Color.white;
        private Color turretOutlineHighlighColor2 = Color.grey;

        /// <summary>
        /// Loadouts saved for the selected ship's prefab name, fetched again on every
        /// setSelectedShip.
        /// </summary>
        private List<Data.LoadoutData> loadouts;
        /// <summary>
        /// Null when the ship has no loadoutData or its preset matches none of the saved loadouts.
        /// </summary>
        private Data.LoadoutData selectedLoadoutData;
        
        
        private SupervisorService supervisor;
        private LoadoutManager loadoutManager;
        
        /// <summary>
        /// Runs each time the screen is shown. All panels are hidden first and only reappear
        /// through setSelectedShip and activateFittingArea, so with no selected ship the editor
        /// stays collapsed.
        /// </summary>
        public void OnEnable()
        {

            supervisor = Service<SupervisorService>.GetInstance();
            // Fetched on every enable, so the loadout manager of the current match state is used.
            loadoutManager = Service<SupervisorService>.GetInstance().match.state.loadoutManager;

            loadoutListController.init(this, false);
            hangarEditor.SetActive(false);
            shipInfo.gameObject.SetActive(false);
            systemName.gameObject.SetActive(false);
            systemNameDivider.SetActive(false);
            loadoutColumn.SetActive(false);
            
            // Must run before the null check below so that a destroyed ship is not reselected.
            checkSelectedShip();
            
            // The starmap location button listens for this event and closes its starmap overlay.
            Service<SupervisorService>.GetInstance().events.FireManagerFittingSystemSelectionChange();
            updateFittingSystem();


            if (getSelectedShip() != null)
            {
                setSelectedShip(getSelectedShip());
            }
            else
            {
                Debug.Log("It was null");
            }
        }

        /// <summary>
        /// Leaves a null selection unchanged and clears only a ship whose stock reports destroyed.
        /// </summary>
        void checkSelectedShip()
        {
            if (selectedShip != null)
            {
                if (selectedShip.isDestroyed())
                {
                    selectedShip = null;
                }    
            }
            
        }

        void Start()
        { 
            // The handler is subscribed in Start and removed in OnDestroy, so it stays registered
            // while the screen is hidden; refreshFittingShip checks activeSelf for that case.
            Service<SupervisorService>.GetInstance().events.PortFitting += refreshFittingShip;
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.PortFitting -= refreshFittingShip;
        }

        /// <summary>
        /// Shows the system name and divider only when the manager service has a ship-management
        /// system set, and hides both otherwise.
        /// </summary>
        void updateFittingSystem()
        {
            if (Service<ManagerService>.GetInstance().getShipManageSystem() != null)
            {
                systemNameDivider.SetActive(true);
                systemName.gameObject.SetActive(true);
                systemName.setText(Service<ManagerService>.GetInstance().getShipManageSystem().name);
            }
            else
            {
                systemNameDivider.SetActive(false);
                systemName.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads FittingUIService.selectedShip, so selectShip must run first, as setSelectedShip
        /// arranges. A hangar capacity of 0 hides the hangar editor; any positive capacity fills
        /// the hangar list from the ship's stock.
        /// </summary>
        public void activateFittingArea(object sender, GameEventArgs e)
        {
            Data.ShipData shipData = FittingUIService.selectedShip.shipData;
            loadoutColumn.SetActive(true);
            if (shipData.hangerCapacity > 0)
            {
                hangarEditor.SetActive(true);
                hangarItemListController.init(FittingUIService.selectedShip.shipStock);
            }
            else
            {
                hangarEditor.SetActive(false);
            }
        }

        void Update()
        {
            _ = JALNERO.Core.GBInput.GBInputManager.isOverGUI;
        }

        public void refreshFittingShip(object sender, GameEventArgs e)
        {
            // Rebuilds only while the screen is active, because the subscription outlives
            // OnDisable.
            if (gameObject.activeSelf)
            {
                loadShip();
                // The old preview was destroyed by loadShip, so the fitting service is pointed at
                // the new instance.
                Service<FittingUIService>.GetInstance().selectShip(displayingShip);
            }
        }

        /// <summary>
        /// Camera framing scales with the ship's menuRadius. For example, a radius of 20 gives an
        /// orbit distance of 30 and a look-at height of 2, with a fixed 40° field of view and a
        /// starting rotation of -80.
        /// </summary>
        void updateShipView()
        {
            // The title is the display name followed by "Mk" and the upgrade level, for example
            // "... Mk2".
            shipName.text = selectedShip.getGameData<Data.ShipData>().displayName + " Mk" + selectedShip.getUpgradeLevel();
            
            loadShip();
            
            UnityEngine.Camera itemViewCamera = Service<ItemViewService>.GetInstance().getCamera();
            itemViewCamera.gameObject.SetActive(true);
            itemViewCamera.fieldOfView = 40;
            
            itemViewController.distance = selectedShip.getGameData<Data.ShipData>().menuRadius * 1.5f;
            itemViewController.lookAt = new UnityEngine.Vector3(
                0f, 
                selectedShip.getGameData<Data.ShipData>().menuRadius * 0.1f,
                0f);
            itemViewController.rotationMomentum = -5f;
            itemViewController.rotationValue = -80f;

            shipInfo.gameObject.SetActive(true);
            // Fills the info panel from the preview's database stock, which createFromStock built
            // from selectedShip.
            shipInfo.populateShipData(displayingShip.databaseShip.shipStock);
        }

        /// <summary>
        /// Requires selectedShip to be set. The method instantiates the prefab named in the ship
        /// data at the origin, builds it from the stock, assembles its fittings and switches it to
        /// display mode. It then registers the preview with the item-view service and its camera,
        /// stores it in displayingShip and returns it.
        /// </summary>
        public OperationsControl loadShip()
        {
            Debug.Log("Loading...");
                        
            if (displayingShip != null)
            {
                Destroy(displayingShip.gameObject);
            }
            
            GameObject modelPreviewObject = Instantiate(UnityEngine.Resources.Load(selectedShip.getGameData<Data.ShipData>().prefabName), Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
            OperationsControl databaseShip = modelPreviewObject.GetComponent<OperationsControl>();
            // Copies the prefab name onto the instance's prefab info before createFromStock runs.
            databaseShip.unitPrefabInfo.prefabName = selectedShip.getGameData<Data.ShipData>().prefabName;
            databaseShip.createFromStock(selectedShip);
            databaseShip.assembler.assemble(databaseShip.databaseShip.shipStock);
            databaseShip.setDisplayMode(true);
            Service<ItemViewService>.GetInstance().setItem(modelPreviewObject);
            databaseShip.setCamera(Service<ItemViewService>.GetInstance().getCamera());

            displayingShip = databaseShip;
            
            // Ports are collected again after each rebuild, because the previous components went
            // with the destroyed instance.
            selectedShipPorts = displayingShip.gameObject.GetComponentsInChildren<ReplaceMe>();
            
            return databaseShip;
        }

        /// <summary>
        /// Order matters here. Loadouts and selectedLoadoutData are settled before the view and
        /// list refresh. The preview is built before selectShip so the fitting service receives the
        /// new instance, and selectShip comes before activateFittingArea, which reads that
        /// selection.
        /// </summary>
        public void setSelectedShip(ShipStock ship)
        {
            selectedShip = ship;

            loadouts = loadoutManager.getLoadouts(selectedShip.getGameData<Data.ShipData>().prefabName);
            
            bool shipHasLoadout = false;
            // A ship without loadoutData skips matching and ends with no selected loadout.
            if (selectedShip.loadoutData != null)
            {
                // The loop does not break, so if several saved loadouts compare equal, the last
                // one is the one selected.
                for (int i = 0; i < loadouts.Count; i++)
                {
                    if (Service<SupervisorService>.GetInstance().match.state.loadoutManager.compare(loadouts[i].shipPresetData, selectedShip.loadoutData.shipPresetData))
                    {
                        shipHasLoadout = true;
                        selectedLoadoutData = loadouts[i];
                    }
                }    
            }

            if (!shipHasLoadout)
            {
                selectedLoadoutData = null;
                Debug.Log("Selecting null loadout...");
            }

            
            updateShipView();
            loadoutListController.updateList(null, null);
            
            Service<FittingUIService>.GetInstance().selectShip(displayingShip);

            activateFittingArea(null, null);
        }

        public ShipStock getSelectedShip()
        {
            return selectedShip;
        }

        /// <summary>
        /// The cost difference is computed from the ship's preset before configureFromLoadout
        /// replaces it, and the result is added to the faction's funds as it is, with its sign. The
        /// view is then rebuilt and the new preview reselected.
        /// </summary>
        public void setSelectedLoadout(Data.LoadoutData loadoutData)
        {
            selectedLoadoutData = loadoutData;
            
            int loadoutCompared = Service<SupervisorService>.GetInstance().match.state.loadoutManager.getCostDifference(getSelectedShip().getShipPreset(), loadoutData);
            Data.Faction faction = getSelectedShip().getFaction();
            Service<SupervisorService>.GetInstance().match.state.factionStates.addToFunds(faction.factionId, loadoutCompared, false);

            getSelectedShip().configureFromLoadout(loadoutData);
            
            updateShipView();
            Service<FittingUIService>.GetInstance().selectShip(displayingShip);
        }

        public Data.LoadoutData getSelectedLoadout()
        {
            return selectedLoadoutData;
        }

        public ReplaceMe[] getSelectedShipPorts()
        {
            return selectedShipPorts;
        }

        public void setSelectedPort(ReplaceMe port)
        {
            throw new NotImplementedException();
        }

        public ReplaceMe getSelectedPort()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stores the system in the manager service, refreshes the label, then fires the change
        /// event that closes the starmap overlay.
        /// </summary>
        public void selectStarSystem(JALNERO.Core.Starmap.StarSystem starSystem, bool isChangedSelection = false)
        {
            Service<ManagerService>.GetInstance().setShipManageSystem(starSystem);
            updateFittingSystem();
            Service<SupervisorService>.GetInstance().events.FireManagerFittingSystemSelectionChange();
        }

        public void registerChange()
        {
        }

        /// <summary>
        /// Reads the system back from the manager service; this controller keeps no copy of its
        /// own.
        /// </summary>
        public JALNERO.Core.Starmap.StarSystem getSelectedStarSystem()
        {
            return Service<ManagerService>.GetInstance().getShipManageSystem();
        }

        public void refreshSelectedHub()
        {
            throw new NotImplementedException();
        }

        public void secondaryAction(JALNERO.Core.Starmap.StarSystem starSystem)
        {
        }

        public void setHoverPort(ReplaceMe port)
        {
            throw new NotImplementedException();
        }

        public ReplaceMe getHoverPort()
        {
            throw new NotImplementedException();
        }

        public List<JALNERO.Core.Starmap.StarFleet> getSelectedFleets()
        {
            throw new NotImplementedException();
        }
    }
}
