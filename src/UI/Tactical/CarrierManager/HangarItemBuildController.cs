/*
 * Runs the build area of an empty hangar row. It shows the slot's fighter type and cost, enables
 * the build button only while the carrier's faction can afford it, buys a new squadron, and
 * refunds and retires one still under construction. It also opens a FighterBuildListController to
 * choose another type for the slot. HangarItem calls init whenever the row turns empty, which
 * copies the row's slot id and sets up the button. FundsChange events re-check affordability
 * against the match state.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.UI.Common.FighterBuildList;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CarrierManager
{
    public class HangarItemBuildController : MonoBehaviour, IHangerItemBuildController
    {
        public HangarItem hangarItem;

        public Image buildImage;
        public Image buildImageUnavailable;
        public GameObject buildCostContainer;
        public TextMeshProUGUI buildCost;
        public int buildCostInt;
        public Button buildButton;
        public FighterBuildListController fighterBuildListController;
        /// <summary>
        /// The row's slot, handed on by init. Slot reads and writes use this value.
        /// </summary>
        public int slotId;

        /// <summary>
        /// Match state that holds faction funds. It is captured in Awake, and init fetches it again
        /// if init runs before Awake, since Unity delays Awake until the object is first active.
        /// </summary>
        private State state;

        private void Awake()
        {
            this.state = JALNERO.Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().match.state;
        }

        void Start()
        {
            JALNERO.Service<SupervisorService>.GetInstance().events.FundsChange += this.updateButtonFundsHandler;
        }

        void OnDestroy()
        {
            JALNERO.Service<SupervisorService>.GetInstance().events.FundsChange -= this.updateButtonFundsHandler;
        }

        private void Update()
        {
        }

        /// <summary>
        /// Reacts only in the single-carrier view and only to fund changes of that carrier's
        /// faction.
        /// </summary>
        private void updateButtonFundsHandler(object sender, GameEventArgs e)
        {
            if (this.hangarItem.carrierManagerController.selectedCarrier.Count == 1)
            {
                if (e.faction == this.hangarItem.carrierManagerController.selectedCarrier[0].getFaction())
                {
                    this.updateButtonFunds(e.faction);
                }
            }
        }

        /// <summary>
        /// Equal funds are enough: a cost of 200 with 200 funds enables the button.
        /// </summary>
        private void updateButtonFunds(JALNERO.Data.Faction f)
        {
            if(this.buildCostInt > this.state.factionStates.getFunds(f.factionId))
            {
                this.buildButton.interactable = false;
            }
            else
            {
                this.buildButton.interactable = true;
            }
        }

        public void init(HangarItem hangarItem)
        {
            if (this.state == null)
            {
                this.state = JALNERO.Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().match.state;
            }
            this.fighterBuildListController.gameObject.SetActive(false);
            this.hangarItem = hangarItem;
            this.slotId = hangarItem.getSlotId();
            this.setUpBuildButton();
        }

        /// <summary>
        /// Callback from the build list. It writes the chosen type into the carrier's slot
        /// assignment, then setFighterType refreshes the button and tries to build at once.
        /// </summary>
        public void setNewBuild(ShipData shipData)
        {
            this.getCarrier().hangarAssignment.setSlot(this.slotId, shipData);
            this.hangarItem.setFighterType(shipData);
            this.fighterBuildListController.gameObject.SetActive(false);
        }

        public void setUpBuildButton()
        {
            this.buildButton.gameObject.SetActive(true);

            if (this.hangarItem.getFighterType() != null)
            {
                HangarAssignment assignment = this.getCarrier().hangarAssignment;
                this.buildImage.gameObject.SetActive(true);
                this.buildCostContainer.gameObject.SetActive(true);
                this.buildImageUnavailable.gameObject.SetActive(false);
                this.buildImage.sprite = this.hangarItem.getFighterType().renderedSprite;
                // The cost is cached because both the affordability checks and the refund in
                // cancelBuildHandler use this value.
                this.buildCostInt = assignment.getCost(this.slotId, this.hangarItem.getFighterType(), withRefund: false, ignoreContents: true);
                this.buildCost.text = this.buildCostInt.ToString();

                this.updateButtonFunds(this.hangarItem.carrierManagerController.selectedCarrier[0].getFaction());
            }
            else
            {
                this.buildImage.gameObject.SetActive(false);
                this.buildCostContainer.gameObject.SetActive(false);
                this.buildImageUnavailable.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Builds only when a type is set, the carrier has a location, and funds cover the cost.
        /// Funds are deducted first, then the hangar builds a squadron from the type's prefab name,
        /// and the row re-initialises as alive in the same slot.
        /// </summary>
        public void buildButtonHandler()
        {
            if (this.hangarItem.getFighterType() != null)
            {
                if (this.hangarItem.carrierManagerController.selectedCarrier[0].getLocation() != null)
                {
                    var faction = this.hangarItem.carrierManagerController.selectedCarrier[0].getFaction();
                    if (this.buildCostInt <= this.state.factionStates.getFunds(faction.factionId))
                    {
                        this.state.factionStates.addToFunds(faction.factionId , 0 - this.buildCostInt);
                        Squadron squadron = this.hangarItem.carrierManagerController.selectedCarrier[0].ops.hangar.buildNewSquadron(this.hangarItem.getFighterType().prefabName);

                        this.hangarItem.init(squadron, this.hangarItem.getSlotId());
                    }
                }
            }
        }

        /// <summary>
        /// Refunds the cached buildCostInt rather than asking for a fresh cost, then retires the
        /// squadron, which resets the row to empty.
        /// </summary>
        public void cancelBuildHandler()
        {
            if (this.hangarItem.getFighterType() != null)
            {
                if (this.hangarItem.squadron.underConstruction == true && this.hangarItem.isDocked())
                {
                    var faction = this.hangarItem.carrierManagerController.selectedCarrier[0].getFaction();
                    this.state.factionStates.addToFunds(faction.factionId, this.buildCostInt);
                    this.hangarItem.retire();
                }
            }
        }

        /// <summary>
        /// Passes itself to the list so a choice comes back through setNewBuild.
        /// </summary>
        public void changeButtonHandler()
        {
            this.fighterBuildListController.gameObject.SetActive(true);
            this.fighterBuildListController.init(this);
        }

        public void refundBuild()
        {
            
        }

        /// <summary>
        /// Returns the carrier only when exactly one is selected; otherwise it returns null.
        /// </summary>
        public ShipStock getCarrier()
        {
            if (this.hangarItem.carrierManagerController.selectedCarrier.Count == 1)
            {
                return this.hangarItem.carrierManagerController.selectedCarrier[0];
            }
            else
            {
                return null;
            }
        }
        public int getSlotId() {  return this.slotId; }
    }
}
