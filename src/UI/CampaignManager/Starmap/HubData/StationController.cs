/*
 * Drives the station panel of a hub's side view. init picks one of three containers: the existing
 * outfitting station with its fitting, module and construction controls; a station being built by
 * the location's shipyard; or a purchase offer when the local player alone owns the location.
 * Otherwise all three are hidden. Authorisation comes from the faction's AI build chances, where a
 * chance of 0 marks the action as not authorised. The button handlers and stationInfoAvailable
 * read the location stored by init, so init must run before them.
 */
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Core;
using System;   
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.CampaignManager.Shipyard;
using JALNERO.UI.CampaignManager.Starmap.ModuleEditor;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState.Stock;
using TMPro;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class StationController : MonoBehaviour
    {
        /// <summary>
        /// Set by init and read by stationInfoAvailable and the button handlers.
        /// </summary>
        private StarSystem location;
        // Used by editor.
        
        public ModalManager modalManager;

        public GameObject stationContainer;
        public Image stationImage;
        public TextMeshProUGUI stationName;
        /// <summary>
        /// For a player-owned station, exactly one of these three change-station buttons is shown;
        /// for another faction's station, all three are hidden.
        /// </summary>
        public GameObject changeStationButton;
        public GameObject changeStationButtonUnavailable;
        public GameObject changeStationButtonNotAuthed;
        public Button stationFittingLink;
        public Button constructionLink;
        public UnderConstructionController underConstructionController;
        /// <summary>
        /// Build state of the player's own station: building, idle, or idle but not authorised to
        /// build ships. init shows one of them for the player's station.
        /// </summary>
        public GameObject yesConstruction;
        public GameObject noConstruction;
        public GameObject notAuthedConstruction;
        public ModuleList moduleList;
        public TutorialElement tutorialChangeConstructionButton;
        public TutorialElement tutorialSetConstructionButton;

        /// <summary>
        /// Purchase offer, shown only when the local player is the sole owner of a location with no
        /// station and nothing being built.
        /// </summary>
        public GameObject noStationContainer;
        public TextMeshProUGUI noStationCost;
        public Button stationPurchaseLink;
        public TextMeshProUGUI completeMissionText;
        public TextMeshProUGUI cannotBuildHereText;
        public TextMeshProUGUI notAuthorisedToBuildText;
        public TextMeshProUGUI insufficientFundsText;

        public GameObject buildingStationContainer;
        public UnderConstructionController stationUnderConstructionController;

        /// <summary>
        /// True when the location has an outfitting station of any faction, or when the local
        /// player is its only owner; it reads the location set by init.
        /// </summary>
        public bool stationInfoAvailable()
        {
            if(this.location.getOutfittingStation() != null || this.playerIsSoleLocationOwner())
            {
                return true;
            }
            return false;
        }

        private bool playerIsSoleLocationOwner()
        {
            var owners = this.location.getOwners();
            // Example: owners {player} gives true, while {player, other} gives false.
            return owners.Contains(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction) && owners.Count == 1;
        }

        public void init(StarSystem location)
        {
            this.location = location;
            var stationInfo = location.getOutfittingStation();
            // A station here may belong to any faction; the faction check below decides whether
            // the player can edit it.
            if (stationInfo != null)
            {
                this.stationContainer.SetActive(true);
                this.noStationContainer.SetActive(false);
                this.buildingStationContainer.SetActive(false);

                this.stationImage.sprite = stationInfo.getGameData<ShipData>().renderedSprite;
                this.stationName.text = stationInfo.getName();
                // Another faction's station is shown read-only: the links are disabled, and the
                // construction view, module view and all change-station buttons are hidden.
                if (stationInfo.getFaction() != Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
                {
                    // Player can't edit station
                    this.stationFittingLink.interactable = false;
                    this.constructionLink.interactable = false;
                    this.underConstructionController.gameObject.SetActive(false);
                    this.moduleList.gameObject.SetActive(false);
                    this.changeStationButton.SetActive(false);
                    this.changeStationButtonUnavailable.SetActive(false);
                    this.changeStationButtonNotAuthed.SetActive(false);
                }
                else
                {
                    this.stationFittingLink.interactable = true;
                    this.constructionLink.interactable = true;
                    this.moduleList.gameObject.SetActive(true);
                    // The module list is filled only for the player's own station.
                    this.moduleList.init(stationInfo);

                    this.underConstructionController.gameObject.SetActive(true);
                    // Is it building anything?
                    if(stationInfo.shipyard.getBuildOrder() != null)
                    {
                        // Yes it is
                        this.yesConstruction.SetActive(true);
                        this.noConstruction.SetActive(false);
                        this.notAuthedConstruction.SetActive(false);
                        // While the station's shipyard has a build order, its progress is shown
                        // and changing the station is marked unavailable.
                        this.underConstructionController.init(stationInfo.shipyard);
                        this.changeStationButton.SetActive(false);
                        this.changeStationButtonUnavailable.SetActive(true);
                        this.changeStationButtonNotAuthed.SetActive(false);
                    }
                    else
                    {
                        // No it's not
                        this.yesConstruction.SetActive(false);
                        // A ship build chance of 0 for the player's faction shows the
                        // not-authorised message instead of the idle one.
                        if (Service<SupervisorService>.GetInstance().match.state.factionStates.getAiShipBuildChance(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId, true) == 0)
                        {
                            this.noConstruction.SetActive(false);
                            this.notAuthedConstruction.SetActive(true);
                        }
                        else
                        {
                            this.noConstruction.SetActive(true);
                            this.notAuthedConstruction.SetActive(false);
                        }
                        // Likewise, a station build chance of 0 swaps the change-station button
                        // for its not-authorised variant.
                        if (Service<SupervisorService>.GetInstance().match.state.factionStates.getAiStationBuildChance(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId, true) == 0)
                        {
                            this.changeStationButton.SetActive(false);
                            this.changeStationButtonUnavailable.SetActive(false);
                            this.changeStationButtonNotAuthed.SetActive(true);
                        }
                        else
                        {
                            this.changeStationButton.SetActive(true);
                            this.changeStationButtonUnavailable.SetActive(false);
                            this.changeStationButtonNotAuthed.SetActive(false);
                        }
                    }
                }
                
            }
            else
            {
                // With no outfitting station, a build order on the location's own shipyard means a
                // station is under construction, and this takes precedence over the purchase
                // offer.
                if(location.shipyard.getBuildOrder() != null)
                {
                    // Station currently building
                    this.stationContainer.SetActive(false);
                    this.noStationContainer.SetActive(false);
                    this.buildingStationContainer.SetActive(true);
                    this.stationUnderConstructionController.init(location.shipyard);
                }
                else
                {
                    if(this.playerIsSoleLocationOwner())
                    {
                        // Player has an opportunity to purchase a station
                        this.stationContainer.SetActive(false);
                        this.noStationContainer.SetActive(true);
                        this.buildingStationContainer.SetActive(false);

                        // Checks run in order: a mission at the location blocks purchase first,
                        // then a location that forbids stations, then a station build chance of 0.
                        // The purchase link is enabled only when none of these applies.
                        if (location.mission != null)
                        {
                            this.stationPurchaseLink.interactable = false;
                            this.insufficientFundsText.gameObject.SetActive(false);
                            if(location.canBuildStationHere)
                            {
                                // The complete-mission text is shown only if canBuildStationHere
                                // is also true; otherwise no reason text appears while the link is
                                // disabled.
                                this.completeMissionText.gameObject.SetActive(true);
                            }
                            else
                            {
                                this.completeMissionText.gameObject.SetActive(false);
                            }
                            this.cannotBuildHereText.gameObject.SetActive(false);
                            this.notAuthorisedToBuildText.gameObject.SetActive(false);
                        }
                        else if (!location.canBuildStationHere)
                        {
                            this.stationPurchaseLink.interactable = false;
                            this.insufficientFundsText.gameObject.SetActive(false);
                            this.completeMissionText.gameObject.SetActive(false);
                            this.cannotBuildHereText.gameObject.SetActive(true);
                            this.notAuthorisedToBuildText.gameObject.SetActive(false);
                        }
                        else if (Service<SupervisorService>.GetInstance().match.state.factionStates.getAiStationBuildChance(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId, true) == 0)
                        {
                            this.stationPurchaseLink.interactable = false;
                            this.insufficientFundsText.gameObject.SetActive(false);
                            this.completeMissionText.gameObject.SetActive(false);
                            this.cannotBuildHereText.gameObject.SetActive(false);
                            this.notAuthorisedToBuildText.gameObject.SetActive(true);
                        }
                        else
                        {
                            this.stationPurchaseLink.interactable = true;
                            this.insufficientFundsText.gameObject.SetActive(false);
                            this.completeMissionText.gameObject.SetActive(false);
                            this.cannotBuildHereText.gameObject.SetActive(false);
                            this.notAuthorisedToBuildText.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        // Locations the player does not solely own, with no station and no build
                        // order, show no station panel.
                        this.stationContainer.SetActive(false);
                        this.noStationContainer.SetActive(false);
                        this.buildingStationContainer.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the station and purchase containers; buildingStationContainer and location are
        /// left as they are.
        /// </summary>
        public void clear()
        {
            this.stationContainer.SetActive(false);
            this.noStationContainer.SetActive(false);
        }

        public void outfittingButtonPressed()
        {
            // Selects this location for ship management first and then fires the fitting-system
            // change event, so listeners see the new selection.
            Service<ManagerService>.GetInstance().setShipManageSystem(this.location);
            Service<SupervisorService>.GetInstance().events.FireManagerFittingSystemSelectionChange();
        }

        public void constructionButtonPressed()
        {
            // Opens the shipyard modal for the outfitting station's shipyard; init enables this
            // link only when that station belongs to the player.
            this.modalManager.activateModal(ModalManager.ModalTypes.Shipyard, this.location.getOutfittingStation().shipyard);
        }

        public void stationConstructionButtonPressed()
        {
            // Opens the modal for the location's own shipyard, which is the one building a new
            // station.
            this.modalManager.activateModal(ModalManager.ModalTypes.Shipyard, this.location.shipyard);
        }

        public void purchaseButtonPressed()
        {
            // Do nothing
        }
    }
}
