/*
 * Drives the loadout editor by keeping a stored loadout, an editable clone of it, and a 3D preview
 * ship built from that clone. Choosing a loadout flows through setSelectedLoadout,
 * shipHullSelected, updateShipView and loadShip, which replaces the preview and collects its
 * ports. Port picks come from mouse clicks in Update or from other controllers, are pushed into
 * FittingUIService and announced through supervisor events. Fitting and hangar events copy the
 * preview's preset back into the clone and recompute the dirty flag. saveLoadout copies the
 * clone's preset into the stored loadout.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GBInput;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.UI.Animation;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.CampaignManager.Fitting.Equipment;
using JALNERO.UI.CampaignManager.Fitting.Loadouts;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using JALNERO.UI.CampaignManager.Components.ShipHullList;
using JALNERO.UI.Common;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using TMPro;

namespace JALNERO.UI.CampaignManager.LoadoutEditor
{
    public class LoadoutEditorController : MonoBehaviour, IFittingShipSelectionController
    {
        public ItemViewController itemViewController;
        public StatListController statListController;
        public GameObject shipDataArea;
        public TextPrinter designName;
        public ShipButtonLarge hullButton;
        public LoadoutListController loadoutListController;
        public ShipHullListController shipHullListController;
        public EquipmentArea equipmentArea;
        public PortList portList;
        public EquipmentList equipmentList;
        public Equipped equippedInfo;
        public TMP_InputField nameField;
        public GameObject hangarPreviewContainer;
        public HangarPreviewButtonController hangarPreviewButtonController;
        public HangarFittingListController hangarFittingListController;
        public GameObject activeBin;
        public GameObject disabledBin;
        public GameObject defaultLoadoutIcon;
        public TextPrinter createButtonText;
        /// <summary>
        /// Hull of the preview; when null, loadShip clears the view, updateStats empties the list
        /// and updateCreateButtonText does nothing.
        /// </summary>
        private ShipData selectedHull = null;
        private OperationsControl displayingShip = null;
        /// <summary>
        /// Ports on the current preview ship; it starts empty, and loadShip resets it to an empty
        /// array rather than null when there is no hull.
        /// </summary>
        private ReplaceMe[] selectedShipPorts = new ReplaceMe[0];
        private List<LoadoutData> loadouts = null;
        /// <summary>
        /// The stored loadout, next to an editable clone that receives every change; the design
        /// counts as dirty while their ship presets do not match.
        /// </summary>
        private LoadoutData selectedLoadoutData = null;
        private LoadoutData selectedLoadoutDataEditableCopy = null;
        private ReplaceMe selectedPort = null;
        private ReplaceMe hoverPort = null;
        private SupervisorService supervisor;
        private LoadoutManager loadoutManager;
        public GameObject dirtyIcon;
        private bool designIsDirty = false;
        public UnityEngine.Localization.LocalizedStringTable strategicStringTable = null;

        private Color turretOutlineColor = Color.cyan;

        /// <summary>
        /// Runs each time the editor is enabled: the child controllers are given this controller
        /// before the first loadout is selected, and the dirty icon is hidden last.
        /// </summary>
        public void OnEnable()
        {
            supervisor = Service<SupervisorService>.GetInstance();
            loadoutManager = Service<SupervisorService>.GetInstance().match.state.loadoutManager;
            portList.init(this);
            equipmentList.init(this);
            equippedInfo.init(this);
            equipmentArea.tidyEquipmentArea(null, null);
            loadoutListController.init(this, true);
            loadoutListController.selectFirstLoadout();
            shipHullListController.updateList(null, null);
            dirtyIcon.SetActive(false);
        }

        void Start()
        {
            // Fitting a port rebuilds the whole preview, while a hangar change only refreshes
            // stats and the dirty flag.
            Service<SupervisorService>.GetInstance().events.PortFitting += refreshFittingShip;
            Service<SupervisorService>.GetInstance().events.HangarFitting += handleFittingShipHangarChange;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.PortFitting -= refreshFittingShip;
            Service<SupervisorService>.GetInstance().events.HangarFitting -= handleFittingShipHangarChange;
        }


        void Update()
        {
            // Detect mouse clicks on ships
            if (!GBInputManager.isOverGUI)
            {
                // Picking is skipped while the pointer is over the GUI, leaving hover state as it
                // was. Otherwise the mouse position is mapped into item-view coordinates and
                // ray-tested with the ship selection mask. The nearest parent ReplaceMe of the hit
                // part is the port, which may be null.
                GameObject hitObject;
                float superSamplingPercentage;
                // Get the port that the mouse is hovering over
                PointerItem.find(itemViewController.getCoordinatesFromScreen(Input.mousePosition), Service<ItemViewService>.GetInstance().getCamera(), (int)ShipSelection.getSelectionMask(), out hitObject, out superSamplingPercentage);
                if (hitObject != null)
                {
                    ITargettablePart part = PointerItem.findPart(hitObject);
                    if (part != null)
                    {
                        ReplaceMe portHover = part.getGameObject().GetComponentInParent<ReplaceMe>();
                        FittingUIService.setHoverPort(portHover);

                        // Selection happens on button release and only when no drag is in
                        // progress, so a drag that ends over the ship does not pick a port.
                        if (Input.GetMouseButtonUp(0) && itemViewController.dragInProgress == 0)
                        {
                            setSelectedPort(portHover);
                            portList.updateSelectedStates();
                        }
                    }
                    else {
                        FittingUIService.setHoverPort(null);
                    }
                }
                else
                {
                    FittingUIService.setHoverPort(null);
                }
            }

        }

        

        /// <summary>
        /// Formats the localized newBlankLoadoutFromHull entry with the hull's display name; with
        /// no hull the button text is left unchanged.
        /// </summary>
        public void updateCreateButtonText()
        {
            if (selectedHull == null)
            {
                return;
            }
            Debug.Log(selectedHull.getDisplayName());
            createButtonText.setText(
                String.Format(strategicStringTable.GetTable().GetEntry("newBlankLoadoutFromHull").LocalizedValue, selectedHull.getDisplayName())
                );          
        }


        // This refreshes the contents of the fitting ship, i.e. when rearming
        public void refreshFittingShip(object sender, GameEventArgs e)
        {
            // The port number is captured before loadShip, because the rebuild destroys the old
            // ship and its ReplaceMe objects. Afterwards the same port is looked up by number
            // among the new ports and reselected if it is found.
            int portSelected = FittingUIService.selectedFittingPort.portNumber;
            loadouts = loadoutManager.getLoadouts(getSelectedShip().getGameData<ShipData>().prefabName);
            // The preview ship's current preset is copied into the editable copy before
            // rebuilding, so loadShip builds the new preview from it.
            selectedLoadoutDataEditableCopy.shipPresetData = getSelectedShip().getShipPreset();
            loadShip();
            portList.updateList(null, null);
            ReplaceMe port = FittingUIService.replaceMeFromInt(portSelected, selectedShipPorts);
            if (port != null)
            {
                Debug.Log("SELECT: " + port);
                setSelectedPort(port);
                portList.updateSelectedStates();
            }
            Debug.Log("---" + port);
            Debug.Log("---" + FittingUIService.selectedFittingPort);
            loadoutListController.updateSelectedStates();

            // Dirty while the edited preset differs from the stored loadout's preset; the flag
            // clears again once they match.
            setDirty(!selectedLoadoutDataEditableCopy.shipPresetData.Matches(selectedLoadoutData.shipPresetData));
            updateStats();
        }


        private void handleFittingShipHangarChange(object sender, GameEventArgs e)
        {
            // Unlike refreshFittingShip, the preview is not rebuilt; only the preset copy, the
            // cost in the stats and the dirty flag are updated.
            selectedLoadoutDataEditableCopy.shipPresetData = getSelectedShip().getShipPreset();
            updateStats();
            setDirty(!selectedLoadoutDataEditableCopy.shipPresetData.Matches(selectedLoadoutData.shipPresetData));
        }

        public void setDirty(Boolean isDirty)
        {
            dirtyIcon.SetActive(isDirty);
            designIsDirty = isDirty;
        }

        /// <summary>
        /// Must run after the editable copy is set, since it reads that copy's preset.
        /// </summary>
        public void shipHullSelected(ShipData shipData)
        {
            if (selectedHull != shipData)
            {
                selectedHull = shipData;
            }
            // Switching hull discards the copy's fittings: a copy whose preset names prefab A,
            // given hull B, gets a fresh ShipPresetData naming B.
            if (selectedHull != null && selectedHull.prefabName != selectedLoadoutDataEditableCopy.shipPresetData.shipPrefabName)
            {
                Debug.Log("New hull, clearing preset data: " + selectedHull.prefabName + " vs " + selectedLoadoutDataEditableCopy.shipPresetData.shipPrefabName);
                selectedLoadoutDataEditableCopy.shipPresetData = new ShipPresetData();
                selectedLoadoutDataEditableCopy.shipPresetData.shipPrefabName = shipData.prefabName;
            }
            updateShipView();
            loadoutListController.updateList(null, null);
            highlightFittings(turretOutlineColor);
            hullButton.init(shipData, null);

            updateHangarArea();

            // With no hull the preset is kept, the hull button's tutorial highlight is turned on
            // and its selected image is shown.
            if (selectedHull == null)
            {
                hullButton.getTutorialElement().highlightOn();
                hullButton.selectedImage.gameObject.SetActive(true);
            }
            else
            {
                hullButton.getTutorialElement().highlightOff();
                hullButton.selectedImage.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// The hangar preview and fitting list are shown only for hulls with hangerCapacity above
        /// zero, and are reinitialised with the current ship each time.
        /// </summary>
        private void updateHangarArea()
        {
            if (getSelectedShip() != null && getSelectedShip().getGameData<ShipData>().hangerCapacity > 0)
            {
                hangarPreviewContainer.SetActive(true);
                hangarPreviewButtonController.init(getSelectedShip());
                hangarFittingListController.init(getSelectedShip());
            }
            else
            {
                hangarPreviewContainer.SetActive(false);
            }
        }

        private void updateShipView()
        {
            // Load Ship
            loadShip();

            // Camera framing scales with the hull's menuRadius: a radius of 20 gives a distance of
            // 30 and a look-at height of 2.
            if (selectedHull != null)
            {
                shipDataArea.SetActive(true);
                Camera cam = Service<ItemViewService>.GetInstance().getCamera();
                cam.gameObject.SetActive(true);
                cam.fieldOfView = 40.0f;
                itemViewController.distance = selectedHull.menuRadius * 1.5f;
                itemViewController.lookAt = new Vector3(0.0f, selectedHull.menuRadius * 0.1f, 0.0f);
                itemViewController.rotationMomentum = -5;
                itemViewController.rotationValue = -80;

                // Default loadouts take their name from the stored data, other loadouts from the
                // editable copy.
                if (supervisor.match.state.loadoutManager.isDefault(selectedLoadoutData))
                {
                    designName.text = supervisor.match.state.loadoutManager.getName(selectedLoadoutData, selectedHull);
                }
                else
                {
                    designName.text = supervisor.match.state.loadoutManager.getName(selectedLoadoutDataEditableCopy, selectedHull);
                }
            }

            // Update ship data
            updateStats();

            // Update the central loadout list
            portList.updateList(null, null);
        }

        /// <summary>
        /// Reads stats from displayingShip, so it relies on loadShip having built a preview
        /// whenever selectedHull is set. The cost line is priced from the editable copy's preset
        /// and so shows unsaved changes; the hull's default stats come before it and its background
        /// info after.
        /// </summary>
        private void updateStats()
        {
            if (selectedHull != null)
            {
                statListController.init(displayingShip.databaseShip.shipStock.getGameData<ShipData>(), new string[] { "default" });

                statListController.append(new List<StatData>(){
            new StatData()
            {
                icon = Service<IconService>.GetInstance().getStatIcon("resources-64"),
                name = JALNERO.Database.Localization.Localize.GetTranslatedText("cost", strategicStringTable, "Cost"),
                stringValue = Service<SupervisorService>.GetInstance().match.state.loadoutManager.getPresetCost(selectedLoadoutDataEditableCopy.shipPresetData).ToString(),
                statType = StatData.StatType.Item,
            }
        });
                if (supervisor.match.state.loadoutManager.isDefault(selectedLoadoutData))
                {
                    designName.text = supervisor.match.state.loadoutManager.getName(selectedLoadoutData, selectedHull);
                }
                else
                {
                    designName.text = supervisor.match.state.loadoutManager.getName(selectedLoadoutDataEditableCopy, selectedHull);
                }
                statListController.append(displayingShip.databaseShip.shipStock.getGameData<ShipData>(), new string[] { "backgroundInfo" });
            }
            else
            {
                statListController.init(new List<StatData>());
            }
        }





        /// <summary>
        /// Rebuilds the preview from scratch on each call: the old ship stock is destroyed first,
        /// then the hull prefab is loaded from Resources by prefab name and placed at the origin.
        /// </summary>
        public OperationsControl loadShip()
        {
            Debug.Log("Loading...");
            // Destroy any currently spawned ships at the selection position
            if (displayingShip != null)
            {
                displayingShip.databaseShip.shipStock.destroy();
                displayingShip = null;
            }

            if (selectedHull != null)
            {
                // Create ship prefab
                GameObject shipPrefab = GameObject.Instantiate(Resources.Load(selectedHull.prefabName), new Vector3(0, 0, 0), Quaternion.identity) as GameObject;

                OperationsControl control = shipPrefab.GetComponent<OperationsControl>();

                control.unitPrefabInfo.prefabName = selectedHull.prefabName;

                // Created as a demo item; the preview is then built from the loadout, not from default
                // stock.
                control.createFromNothing(dontAssemble: false, asDemoItem: true);

                // The stock is configured from the editable copy before assembly, so the assembled
                // model shows the loadout's fittings.
                control.databaseShip.shipStock.configureFromLoadout(selectedLoadoutDataEditableCopy);
                control.assembler.assemble(control.databaseShip.shipStock);

                control.databaseShip.shipStock.setFaction(supervisor.match.state.factionStates.localPlayerFaction);

                Service<ItemViewService>.GetInstance().setItem(shipPrefab);
                control.setCamera(Service<ItemViewService>.GetInstance().getCamera());

                displayingShip = control;
                // Port objects belong to this instance and are replaced on every rebuild, so
                // references kept from an earlier build point at the destroyed ship.
                selectedShipPorts = displayingShip.gameObject.GetComponentsInChildren<ReplaceMe>();

                return control;
            }
            else
            {
                Service<ItemViewService>.GetInstance().setItem(null);
                displayingShip = null;
                selectedShipPorts = new ReplaceMe[0];

                return null;
            }
        }







        /// <summary>
        /// Selects the hull of the given stock, then hands FittingUIService the freshly built
        /// preview rather than the stock passed in, and clears the equipped info view.
        /// </summary>
        public void setSelectedShip(ShipStock ship)
        {
            shipHullSelected(ship.getGameData<ShipData>());
            Service<FittingUIService>.GetInstance().selectShip(displayingShip);
            equippedInfo.clear();
        }

        public ShipStock getSelectedShip()
        {
            if (displayingShip != null)
            {
                return displayingShip.databaseShip.shipStock;
            }
            return null;
        }









        /// <summary>
        /// The new name is written to both the stored loadout and the copy at once, without saving;
        /// the dirty check compares only ship presets, so renaming never marks the design dirty.
        /// </summary>
        public void setSelectedLoadoutName()
        {
            selectedLoadoutData.displayName = nameField.text;
            selectedLoadoutDataEditableCopy.displayName = nameField.text;
            designName.text = selectedLoadoutData.displayName;
            hideNameForm();
        }

        public void hideNameForm()
        {
            nameField.gameObject.SetActive(false);
        }
        public void showNameForm()
        {
            // Default loadouts cannot be renamed; for any other loadout the field opens filled
            // with the current name and focused.
            if (!supervisor.match.state.loadoutManager.isDefault(selectedLoadoutData))
            {
                nameField.gameObject.SetActive(true);
                nameField.text = supervisor.match.state.loadoutManager.getName(selectedLoadoutData, selectedHull);
                nameField.ActivateInputField();
            }
        }

        /// <summary>
        /// The copy is cloned before the hull is chosen, because shipHullSelected reads its preset;
        /// an empty prefab name means the loadout has no hull yet.
        /// </summary>
        public void setSelectedLoadout(LoadoutData loadoutData)
        {
            selectedLoadoutData = loadoutData;
            selectedLoadoutDataEditableCopy = loadoutData.Clone();

            Debug.Log("Setting selected loadout:" + loadoutData.shipPresetData.shipPrefabName);

            if (loadoutData.shipPresetData.shipPrefabName != "")
            {
                shipHullSelected(GameDataGlobal.find<ShipData>(loadoutData.shipPresetData.shipPrefabName));
            }
            else
            {
                shipHullSelected(null);
            }
            shipHullListController.updateSelectedStates(null, null);

            setDirty(!selectedLoadoutDataEditableCopy.shipPresetData.Matches(selectedLoadoutData.shipPresetData));

            // Default loadouts show the disabled bin and the default icon in place of the active
            // bin.
            if (supervisor.match.state.loadoutManager.isDefault(selectedLoadoutData))
            {
                activeBin.SetActive(false);
                disabledBin.SetActive(true);
                defaultLoadoutIcon.SetActive(true);
            }
            else
            {
                activeBin.SetActive(true);
                disabledBin.SetActive(false);
                defaultLoadoutIcon.SetActive(false);
            }

            updateCreateButtonText();

            // The event fires last, after the preview is rebuilt; EquipmentArea handles it by
            // hiding the equipment panel.
            Service<SupervisorService>.GetInstance().events.FireFittingShipSelectionChange();
        }

        public LoadoutData getSelectedLoadout()
        {
            return selectedLoadoutData;
        }

        public void highlightFittings(Color c)
        {
            if (displayingShip != null)
            {
                // Every visible part of the preview that also implements IHighlightable is
                // outlined in the given colour; other parts are skipped.
                IVisiblePart[] fittingUIs = displayingShip.gameObject.GetComponentsInChildren<IVisiblePart>();
                for (int i = 0; i < fittingUIs.Length; i++)
                {
                    if (fittingUIs[i] is IHighlightable)
                    {
                        ((IHighlightable)fittingUIs[i]).highlightOn(c);
                    }
                }
            }
        }

        public ReplaceMe[] getSelectedShipPorts()
        {
            return selectedShipPorts;
        }

        public void setSelectedPort(ReplaceMe port)
        {
            selectedPort = port;
            // The shared port selection is set before the event fires, because EquipmentArea's
            // handler reads FittingUIService.selectedFittingPort.
            FittingUIService.selectPort(getSelectedShip(), port);

            Service<SupervisorService>.GetInstance().events.FireFittingPortSelectionChange();
            equippedInfo.updateSelf();
        }

        public ReplaceMe getSelectedPort()
        {
            return selectedPort;
        }      

        public void saveLoadout()
        {
            // A clone is stored, so later edits to the editable copy do not alter the saved
            // loadout.
            selectedLoadoutData.shipPresetData = selectedLoadoutDataEditableCopy.shipPresetData.Clone();
            loadoutListController.updateList(null, null);
            setDirty(!selectedLoadoutDataEditableCopy.shipPresetData.Matches(selectedLoadoutData.shipPresetData));
        }

        public void removeLoadout()
        {
            supervisor.match.state.loadoutManager.deleteLoadout(selectedLoadoutData);
            loadoutListController.updateList(null, null);
        }

        /// <summary>
        /// Mouse hovering in Update calls FittingUIService directly, so hoverPort holds only ports
        /// set through this method.
        /// </summary>
        public void setHoverPort(ReplaceMe port)
        {
            FittingUIService.setHoverPort(port);
            hoverPort = port;
        }

        public ReplaceMe getHoverPort()
        {
            return hoverPort;
        }
    }
}
