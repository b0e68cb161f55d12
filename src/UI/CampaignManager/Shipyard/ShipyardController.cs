/*
 * Drives the shipyard screen: when the shared ship selection changes, it shows the chosen hull and
 * loadout, spawns a 3D preview, fills the stat lists and sets the build button's state. A purchase
 * then goes through an optional confirmation dialog before the build order is placed. The selected
 * ship and loadout are read from ShipyardUIService, and the selected shipyard is read from
 * ShipyardListController, so both must already be set when updateShipView or the purchase methods
 * run. The shipData field is set in updateShipView and read by the button and purchase code
 * afterwards. Event handlers are added on the first enable and removed only when the object is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.GameState.Stock;
using JALNERO.UI.CampaignManager.Shipyard.ShipList;
using System.Collections.Generic;
using JALNERO.UI.CampaignManager.Shipyard.ShipyardList;
using JALNERO.UI.Common.BarStats;
using System;
using System.Linq;
using JALNERO.Data;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.Database.Stock.Manager;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Events.Args;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Animation;
using UnityEngine.Localization;
using JALNERO.Database.Localization;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.UI.Common.ItemView;
using JALNERO.Core.GameState;

namespace JALNERO.UI.CampaignManager.Shipyard
{
    public class ShipyardController : MonoBehaviour
    {
        public StrategicUIAudio strategicUiAudio;

        public ItemViewController itemViewController;
        public StatListController statListController;
        public StatListController backgroundInfoListController;

        public ShipyardListController shipyardListController;
        public ShipyardShipList shipyardShipList;
        public ShipInfo shipInfo;
        public GameObject noneAvailableMessage;

        public TextMeshProUGUI locationName;
        public GameObject shipDataArea;
        public TextPrinter loadoutName;
        public TextPrinter hullName;
        public TextMeshProUGUI shipCost;
        public Image shipIcon;
        /// <summary>
        /// Hull data of the current selection, assigned only in updateShipView; updateActionButtons
        /// and the purchase methods dereference it, so they rely on a selection having been shown
        /// first.
        /// </summary>
        private ShipData shipData;
        private List<LoadoutData> shipDataLoadouts;

        public GameObject purchaseConfirm;
        public TextPrinter purchaseConfirm_shipName;
        public Image purchaseConfirm_shipImage;
        public TextMeshProUGUI purchaseConfirmButton_shipCost;

        public GameObject buttonContainer;
        public Button buildButton;
        public TextMeshProUGUI buildButtonText;
        public TextMeshProUGUI buildButtonBusyText;
        public TextMeshProUGUI buildButtonAlreadyPresentText;
        public TextMeshProUGUI buildButtonInsufficientFunds;

        public TextPrinter purchaseConfirmSum_resources;
        public TextPrinter purchaseConfirmSum_shipCost;
        public TextPrinter purchaseConfirmSum_remaining;
        public GameObject purchaseConfirm_actions;
        public GameObject purchaseConfirm_actionsUnavailable;
        public GameObject purchaseConfirm_purchaseButton;
        public GameObject purchaseConfirm_actionsUnavailable_funds;
        /// <summary>
        /// Number of ships to build in one purchase; showPurchaseConfirm resets it to 1, and
        /// decrementCount never lets it drop below 1.
        /// </summary>
        private int purchaseConfirm_count = 1;
        
        public LoadoutData purchaseConfirm_selectedLoadout;
        public Dropdown purchaseConfirm_loadoutsDropDown;

        public TextMeshProUGUI purchaseConfirm_amountLabel;

        /// <summary>
        /// Preview ship currently spawned in the item view; loadShip destroys its stock before
        /// spawning the next one, so only one preview exists at a time.
        /// </summary>
        public OperationsControl displayingShip;

        State state;
        public ModalManager modalManager;
        
        #region MonoBehaviour

        /// <summary>
        /// Keeps the three event subscriptions from being added again each time the panel is
        /// re-enabled, because OnDisable does not remove them.
        /// </summary>
        private bool eventsRegistered = false;
        
        private void Awake()
        {
            // The match state is cached once here, and every cost, funds and loadout lookup in
            // this class goes through it.
            state = SupervisorService.GetInstance().match.state;
            noneAvailableMessage.SetActive(false);
        }

        private void Start()
        {
        }

        private void OnDestroy()
        {
            // Unsubscribes the handlers added in OnEnable so the event hub no longer calls into a
            // destroyed component.
            SupervisorService.GetInstance().events.ShipyardShipSelectionChange -= updateShipView;
            SupervisorService.GetInstance().events.ManagerFittingSystemSelectionChange -= updatePurchaseConfirmState;
            SupervisorService.GetInstance().events.TurnProcessingComplete -= turnIncrementHandler;
        }

        private void OnEnable()
        {
            if (!eventsRegistered)
            {
                SupervisorService.GetInstance().events.ShipyardShipSelectionChange += updateShipView;
                SupervisorService.GetInstance().events.ManagerFittingSystemSelectionChange += updatePurchaseConfirmState;
                SupervisorService.GetInstance().events.TurnProcessingComplete += turnIncrementHandler;
                eventsRegistered = true;
            }
            
            // The item view is switched on for every enable and off in OnDisable, so the preview
            // camera only runs while the screen is visible.
            ItemViewService.GetInstance().enable();

            // The detail area and buttons stay hidden until the first selection event fires
            // updateShipView, which shows them again.
            shipDataArea.SetActive(false);
            buttonContainer.SetActive(false);

            shipyardShipList.init(state);
        }
        
        private void OnDisable()
        {
            ItemViewService.GetInstance().disable();
        }

        #endregion

        /// <summary>
        /// Handles ShipyardShipSelectionChange and rebuilds the whole detail view from the
        /// service's current ship and loadout. It sets names and cost, refreshes the build button,
        /// spawns the preview, places the camera, and fills the stat lists, in that order. The
        /// order matters at the end, because shipInfo reads displayingShip, which loadShip sets
        /// earlier in this method.
        /// </summary>
        void updateShipView(object sender, GameEventArgs e)
        {
            // The location label uses the localized star map key for the shipyard's location and
            // falls back to the location's plain name.
            locationName.text = Localize.GetText(state.campaignPackage.starmapData.getStarmapDataTranslationKey(shipyardListController.getSelectedShipyard().getLocation().refName) + "/displayName", shipyardListController.getSelectedShipyard().getLocation().name);

            ShipData tmpShipData = ShipyardUIService.GetInstance().getSelectedShipData();
            LoadoutData tmpShipLayout = ShipyardUIService.GetInstance().getSelectedDesign();
            this.shipData = tmpShipData;

            shipDataArea.SetActive(true);
            buttonContainer.SetActive(true);

            loadoutName.text = state.loadoutManager.getName(tmpShipLayout, tmpShipData);
            // For a default loadout, the loadout name alone identifies the ship, so the separate
            // hull name line is hidden.
            if (state.loadoutManager.isDefault(tmpShipLayout))
            {
                hullName.gameObject.SetActive(false);
            }
            else
            {
                hullName.gameObject.SetActive(true);
                hullName.text = tmpShipData.getDisplayName();
            }

            // A station's cost comes from its fixed tradeCost; any other ship's cost is computed
            // from its loadout's preset, and the same split is used for the affordability check in
            // updateActionButtons.
            if (!tmpShipData.isStation)
                shipCost.text = state.loadoutManager.getPresetCost(tmpShipLayout.shipPresetData).ToString();
            else
                shipCost.text = tmpShipData.tradeCost.ToString();
            
            shipIcon.sprite = tmpShipData.sprite;

            // The tutorial tag includes the prefab name so tutorial steps can target the build
            // button for one specific hull.
            buildButton.GetComponent<TutorialElement>().SetTutorialTag("shipyard/buildbutton/" + shipData.prefabName);

            updateActionButtons();
            loadShip(tmpShipData, tmpShipLayout);

            //Handle display object
            Camera tmpCamera = ItemViewService.GetInstance().getCamera();
            tmpCamera.gameObject.SetActive(true);
            tmpCamera.fieldOfView = 40;

            // The camera framing scales with the hull radius times the shipyard's own modifiers;
            // for example, a radius of 10 with a radius modifier of 3 places the camera at a
            // distance of 30, looking at height 10 times the height modifier.
            itemViewController.distance = tmpShipData.radius * shipyardListController.selectedShipyard.getRadiusViewModifier();
            itemViewController.lookAt = new Vector3(0, tmpShipData.radius * shipyardListController.selectedShipyard.getHeightViewModifier(), 0);
            // A negative momentum makes the preview turn slowly in one direction, starting from
            // the shipyard's preferred view angle.
            itemViewController.rotationMomentum = -5;
            itemViewController.rotationValue = shipyardListController.selectedShipyard.getViewAngle();

            // The stat list always starts with the preset-based cost row; for a station this can
            // differ from the tradeCost shown in the header.
            statListController.init(new List<StatData>() {
                new StatData()
                {
                    name = statListController.getTranslatedText("cost"),
                    stringValue = state.loadoutManager.getPresetCost(tmpShipLayout.shipPresetData).ToString(),
                    statType = StatData.StatType.Item,
                    icon = IconService.GetInstance().getStatIcon("resources-64")
                }
            });

            statListController.append(tmpShipData, new string[] { "default" });

            //Add extra stat information
            if (tmpShipData.hasModuleSlots())
            {
                // A section header is added only for hulls with module slots, followed by one row
                // per Module slot.
                statListController.append(new List<StatData>()
                {
                    new StatData()
                    {
                        name = statListController.getTranslatedText("modules"),
                        statType = StatData.StatType.SectionHeader
                    },
                });

                for (int i = 0; i < tmpShipData.slots.Count; i++)
                {
                    if (tmpShipData.slots[i].subsystemType == SubsystemTypes.Module)
                    {
                        statListController.append(new List<StatData>()
                    {
                        new StatData()
                        {
                            // A slot that accepts several module types lists all their translated
                            // names, separated by commas, while the icon colour comes from the
                            // first type only.
                            name = String.Join(", ",tmpShipData.slots[i].portModuleType.Select(s=>statListController.getTranslatedText("moduleType"+s)).ToArray()),
                            statType = StatData.StatType.Item,
                            icon = IconService.GetInstance().getStatIcon("module"),
                            iconColor = Colors.getModuleColour(tmpShipData.slots[i].portModuleType[0])
                        }
                    });
                    }
                }
            }

            backgroundInfoListController.init(tmpShipData, new string[] { "backgroundInfo" });

            shipInfo.populateShipData(displayingShip.databaseShip.shipStock);
        }
        

        /// <summary>
        /// After each turn, a shipyard destroyed during processing is dropped from the selection,
        /// and the build button is re-evaluated because funds or build orders may have changed.
        /// </summary>
        public void turnIncrementHandler(object sender, GameEventArgs e)
        {
            if(shipyardListController.selectedShipyard != null && shipyardListController.selectedShipyard.isDestroyed())
            {
                shipyardListController.selectedShipyard = null;
            }
            updateActionButtons();
        }

        /// <summary>
        /// Sets the build button to one of four states: available, station already present,
        /// insufficient funds, or busy with an existing build order. It does nothing when no
        /// shipyard is selected.
        /// </summary>
        public void updateActionButtons()
        {
            LoadoutData tmpShipLayout = ShipyardUIService.GetInstance().getSelectedDesign();

            if (shipyardListController.selectedShipyard != null)
            {
                if (shipyardListController.selectedShipyard.getBuildOrder() == null)
                {
                    buttonContainer.SetActive(true);

                    ShipStock prevStation = shipyardListController.selectedShipyard.getLocation().getOutfittingStation(null);
                    // A station cannot be built where an identical station type is already the
                    // location's outfitting station; a different station type may still be built.
                    if (shipData.isStation == true && prevStation != null && shipData == prevStation.getGameData<ShipData>())
                    {
                        buildButton.interactable = false;
                        buildButtonText.gameObject.SetActive(false);
                        buildButtonAlreadyPresentText.gameObject.SetActive(true);
                        buildButtonInsufficientFunds.gameObject.SetActive(false);
                    }
                    else if (shipData.isStation == true && shipData.tradeCost > state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId) || (shipData.isStation == false && state.loadoutManager.getPresetCost(tmpShipLayout.shipPresetData) > state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId)))
                    {
                        buildButton.interactable = false;
                        buildButtonText.gameObject.SetActive(false);
                        buildButtonAlreadyPresentText.gameObject.SetActive(false);
                        buildButtonInsufficientFunds.gameObject.SetActive(true);
                    }
                    else
                    {
                        buildButton.interactable = true;
                        buildButtonText.gameObject.SetActive(true);
                        buildButtonAlreadyPresentText.gameObject.SetActive(false);
                        buildButtonInsufficientFunds.gameObject.SetActive(false);
                    }
                    buildButtonBusyText.gameObject.SetActive(false);
                }
                else
                {
                    // While a build order is in progress, the whole button area is hidden and only
                    // the busy text is activated.
                    buttonContainer.SetActive(false);
                    buildButton.interactable = false;
                    buildButtonText.gameObject.SetActive(false);
                    buildButtonAlreadyPresentText.gameObject.SetActive(false);
                    buildButtonInsufficientFunds.gameObject.SetActive(false);
                    buildButtonBusyText.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Spawns the preview ship for the given hull and loadout, replacing any previous preview.
        /// The loadout is applied to the stock before assemble, so the assembled model reflects the
        /// chosen systems. The ship is given the local player's faction, handed to the item view
        /// with its camera, and stored in displayingShip.
        /// </summary>
        public OperationsControl loadShip(ShipData shipData, LoadoutData loadoutData)
        {
            if (displayingShip != null)
            {
                displayingShip.databaseShip.shipStock.destroy();
            }

            ShipData tmpShipData = shipData;

            // The prefab is loaded from Resources by the hull's prefabName and placed at the
            // origin, which is where the item view camera is aimed.
            GameObject ship = Instantiate(Resources.Load(tmpShipData.prefabName), Vector3.zero, Quaternion.identity) as GameObject;

            OperationsControl tmpOperationsControl = ship.GetComponent<OperationsControl>();
            tmpOperationsControl.unitPrefabInfo.prefabName = tmpShipData.prefabName;
            tmpOperationsControl.createFromNothing(false, true);

            //Configure ship based off loadout.
            tmpOperationsControl.databaseShip.shipStock.configureFromLoadout(loadoutData);
            tmpOperationsControl.assembler.assemble(tmpOperationsControl.databaseShip.shipStock, false);

            //Fetch the local faction.
            tmpOperationsControl.databaseShip.shipStock.setFaction(state.factionStates.localPlayerFaction);

            ItemViewService.GetInstance().setItem(ship);
            tmpOperationsControl.setCamera(ItemViewService.GetInstance().getCamera());
            displayingShip = tmpOperationsControl;

            return tmpOperationsControl;
        }
        
        /// <summary>
        /// Entry point of the purchase flow: it resets the quantity to 1 and refreshes the dialog's
        /// data. Shipyards that skip the confirm step buy immediately with that quantity of 1.
        /// </summary>
        public void showPurchaseConfirm()
        {
            purchaseConfirm_count = 1;
            updatePurchaseConfirmData();

            if (shipyardListController.selectedShipyard.includeConfirmStep())
            {
                purchaseConfirm.SetActive(true);
            }
            else
            {
                doPurchase();
            }
        }

        public void selectLoadout(int index)
        {
            purchaseConfirm_selectedLoadout = shipDataLoadouts[index];
            updatePurchaseConfirmData();
        }

        /// <summary>
        /// Recomputes every figure in the confirmation dialog from the currently selected design
        /// and the quantity. Remaining funds are current funds minus unit cost times count; for
        /// example, 1000 funds and a cost of 300 with count 4 give -200, which hides the actions
        /// and shows the insufficient-funds notice.
        /// </summary>
        public void updatePurchaseConfirmData()
        {
            // The loadout is taken from the shared selection each time, so the dialog always
            // matches what ShipyardUIService currently holds.
            purchaseConfirm_selectedLoadout = ShipyardUIService.GetInstance().getSelectedDesign();
            Debug.Log(purchaseConfirm_selectedLoadout.refName);
            int tmpShipCost = state.loadoutManager.getPresetCost(purchaseConfirm_selectedLoadout.shipPresetData);

            int remainingFunds = state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId) - (tmpShipCost * purchaseConfirm_count);
            bool showMessageAreaInfo = true;

            purchaseConfirm_purchaseButton.GetComponent<TutorialElement>().SetTutorialTag("shipyard/purchase/buildbutton/" + shipData.prefabName);

            purchaseConfirm_actions.SetActive(false);
            purchaseConfirm_actionsUnavailable.SetActive(false);
            purchaseConfirm_actionsUnavailable_funds.SetActive(false);

            purchaseConfirm_shipName.text = state.loadoutManager.getName(purchaseConfirm_selectedLoadout, shipData);
            purchaseConfirmButton_shipCost.text = (tmpShipCost * purchaseConfirm_count).ToString();
            purchaseConfirm_shipImage.sprite = shipData.renderedSprite;

            purchaseConfirmSum_resources.text = state.factionStates.getFunds(state.factionStates.localPlayerFaction.factionId).ToString();
            purchaseConfirmSum_shipCost.text = (tmpShipCost * purchaseConfirm_count).ToString();
            purchaseConfirmSum_remaining.text = remainingFunds.ToString();

            purchaseConfirm_amountLabel.text = purchaseConfirm_count.ToString();

            if (remainingFunds < 0)
            {
                showMessageAreaInfo = false;
                purchaseConfirm_actionsUnavailable.SetActive(true);
                purchaseConfirm_actionsUnavailable_funds.SetActive(true);
            }
            else
            {
                showMessageAreaInfo = true;
                purchaseConfirm_actionsUnavailable.SetActive(false);
            }

            if (showMessageAreaInfo)
            {
                purchaseConfirm_actions.SetActive(true);
            }
            else
            {
                purchaseConfirm_actions.SetActive(false);
            }
        }

        /// <summary>
        /// Handles ManagerFittingSystemSelectionChange only while the dialog is open, by running
        /// showPurchaseConfirm again; this also resets the quantity to 1.
        /// </summary>
        public void updatePurchaseConfirmState(object sender, GameEventArgs e)
        {
            if (purchaseConfirm.activeSelf)
            {
                showPurchaseConfirm();
            }
        }

        public void hidePurchaseConfirm()
        {
            purchaseConfirm.SetActive(false);
        }

        /// <summary>
        /// Places the build order for the confirmed quantity, then refreshes this screen, the
        /// shipyard list and the star map hub, plays a sound, and closes the modal.
        /// </summary>
        public void doPurchase()
        {
            hidePurchaseConfirm();

            Transactions tmpTransactions = new Transactions(SupervisorService.GetInstance().match.state);

            // A new station takes the place of any station already at the location, so the
            // existing one is destroyed before the build is placed.
            if (shipData.isStation)
            {
                ShipStock replaceStation = shipyardListController.getSelectedShipyard().getLocation().getStation(null);
                if (replaceStation != null)
                {
                    replaceStation.destroy();
                }
            }

            // Whether loadout costs are charged is decided by the shipyard itself and passed
            // through to the transaction.
            tmpTransactions.doShipBuild(shipData, purchaseConfirm_selectedLoadout, shipyardListController.getSelectedShipyard(), purchaseConfirm_count, shipyardListController.selectedShipyard.includeLoadoutCosts());

            updateActionButtons();
            //Reselect the shipyard to refresh the list (Add under construction ship)
            shipyardListController.selectShipyard(shipyardListController.getSelectedShipyard());

            if (shipData.isStation)
            {
                strategicUiAudio.playBuildStartBig();
            }
            else
            {
                strategicUiAudio.playBuildStart();
            }

            //Fire event for starmap hub to re-populate any ships in orbit (Remove destroyed ship, add new ship but under construction)
            SupervisorService.GetInstance().events.FireStarmapHubChange(shipyardListController.getSelectedShipyard().getLocation());

            modalManager.close();
        }
        public void incrementCount()
        {
            purchaseConfirm_count++;
            updatePurchaseConfirmData();
        }
        /// <summary>
        /// Lowers the quantity but clamps it at 1, so the dialog never shows zero or negative
        /// amounts.
        /// </summary>
        public void decrementCount()
        {
            purchaseConfirm_count--;
            if (purchaseConfirm_count < 1)
            {
                purchaseConfirm_count = 1;
            }

            updatePurchaseConfirmData();
        }

        /// <summary>
        /// Shows the "none available" message exactly when the ship list for the selected shipyard
        /// has no entries; ShipyardListController calls this after refreshing that list.
        /// </summary>
        internal void updateNoneAvailable()
        {
            if (shipyardShipList.listedShips.Count == 0)
            {
                noneAvailableMessage.SetActive(true);
            }
            else
            {
                noneAvailableMessage.SetActive(false);
            }
        }
    }
}
