/*
 * Shows one hangar slot row in the carrier panel. A row is either alive, bound to a Squadron with
 * one HangarItemUnit widget per squadron position, or empty, holding only a fighter type and
 * letting HangarItemBuildController offer a build. Update polls the squadron each frame to toggle
 * the construction progress bar and the launch-queue, repair and docked indicators. It switches
 * the row to empty once the squadron has no members. Actions reach the carrier through
 * carrierManagerController.selectedCarrier[0], so they work on the single-carrier view.
 */
using JALNERO.Core;
using JALNERO.Core.GBInput;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.Core.Tactical.Tutorial;

using JALNERO.Data;
using JALNERO.UI.Common.FighterBuildList;
using JALNERO.UI.Interfaces;

using System.Collections.Generic;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CarrierManager
{
    public class HangarItem : MonoBehaviour, ISelectable
    {
        /// <summary>
        /// Records which state view is shown. Update checks it so setAliveState(false) runs once
        /// when a squadron dies out, not every frame.
        /// </summary>
        private bool isAlive = true;
        public GameObject aliveState;
        public GameObject destroyedState;

        public HangarItemBuildController hangarItemBuildController;
        /// <summary>
        /// Index into the carrier's HangarAssignment. It is set by both init overloads and passed
        /// on to the build controller.
        /// </summary>
        private int slotId;

        public GameObject unitsContainer;
        public HangarItemUnit hangarItemUnitTemplate;
        public List<HangarItemUnit> listedUnits;

        public Squadron squadron;
        
        public CarrierManagerController carrierManagerController;

        public Image dockedIndicator;
        public Image selectedImage;

        public Image fighterImage;
        private ShipData fighterType;

        public DockedActionsMenu dockedActionsMenu;

        public GameObject progressBarContainer;
        public Image progressBar;

        public GameObject launchIcon;
        public Image repairIcon;

        public TutorialElement tutorialElement;

        /// <summary>
        /// Shared reset for both init overloads: hides the template and the popup, records the
        /// slot, and destroys unit widgets from a previous binding so that re-initialising a row
        /// does not stack them.
        /// </summary>
        private void commonInit(int slotId)
        {
            this.hangarItemUnitTemplate.gameObject.SetActive(false);
            this.dockedActionsMenu.gameObject.SetActive(false);

            this.slotId = slotId;

            if (this.listedUnits == null)
            {
                this.listedUnits = new List<HangarItemUnit>();
            }
            else
            {
                for (int i = 0; i < this.listedUnits.Count; i++)
                {
                    Destroy(this.listedUnits[i].gameObject);
                }
                this.listedUnits.Clear();
            }
        }

        public int getSlotId()
        {
            return this.slotId;
        }

        /// <summary>
        /// Binds the row to a live squadron. It creates one unit widget per squadronSize of the
        /// leader's ship data (squadronSize 6 gives units 0 to 5), takes the fighter type from the
        /// leader, shows the alive view, and tags the row for the tutorial by slot id.
        /// </summary>
        public void init(Squadron squadron, int slotId)
        {
            this.commonInit(slotId);

            this.squadron = squadron;

            for (int i = 0; i < squadron.leader.getGameData<ShipData>().squadronSize; i++)
            {
                HangarItemUnit unit = UIController.createFromTemplate(this.hangarItemUnitTemplate.gameObject).GetComponent<HangarItemUnit>();

                unit.init(squadron, i);
                this.listedUnits.Add(unit);
            }

            this.fighterType = squadron.leader.getGameData<ShipData>();
            this.setAliveState(true);

            this.tutorialElement.SetTutorialTag("carrier/squadronButton/"+slotId);
        }

        /// <summary>
        /// Turns the row into an empty slot of the given type. newFighterType may be null, which
        /// the build controller shows as unavailable.
        /// </summary>
        public void init(ShipData newFighterType, int slotId)
        {
            this.commonInit(slotId);
            this.squadron = null;
            this.fighterType = newFighterType;
            this.setAliveState(false);
        }

        public void launch()
        {
            this.carrierManagerController.selectedCarrier[0].ops.hangar.launchSingle(this.squadron);
        }

        /// <summary>
        /// Retires the squadron, then resets the row to the type currently assigned to its slot in
        /// the carrier's HangarAssignment.
        /// </summary>
        public void retire()
        {
            Hangar hangar = this.carrierManagerController.selectedCarrier[0].ops.hangar;
            HangarAssignment assignment = this.carrierManagerController.selectedCarrier[0].hangarAssignment;
            hangar.retire(this.squadron);
            // order is important - resetting the list state removes the squadron from this item instance
            this.init(assignment.getSlot(this.slotId), this.slotId);
        }

        /// <summary>
        /// The alive branch updates the sprite only when a type is set. The empty branch
        /// re-initialises the build controller every time, which copies this row's slot id and
        /// refreshes its button.
        /// </summary>
        private void setAliveState(bool alive)
        {
            if (alive)
            {
                this.aliveState.SetActive(true);
                this.destroyedState.SetActive(false);
                if (this.fighterType != null)
                {
                    this.fighterImage.sprite = this.fighterType.renderedSprite;
                }
                this.isAlive = alive;
            }
            else
            {
                this.aliveState.SetActive(false);
                this.destroyedState.SetActive(true);
                this.hangarItemBuildController.init(this);
                this.isAlive = alive;
            }
        }

        public ShipData getFighterType()
        {
            return this.fighterType;
        }

        /// <summary>
        /// Changes the row's type, refreshes the build button, then runs the build handler, which
        /// buys a squadron of the new type at once if the carrier has a location and funds allow.
        /// </summary>
        public void setFighterType(ShipData shipData)
        {
            this.fighterType = shipData;
            this.hangarItemBuildController.setUpBuildButton();
            this.hangarItemBuildController.buildButtonHandler();
        }

        /// <summary>
        /// Indicator toggles compare against activeSelf, so SetActive is called only when a state
        /// changes.
        /// </summary>
        private void Update()
        {
            if (this.squadron != null)
            {
                if(this.squadron.underConstruction && progressBarContainer.activeSelf == false)
                {
                    this.progressBarContainer.SetActive(true);
                    this.unitsContainer.SetActive(false);
                }
                else if (this.squadron.underConstruction == false && progressBarContainer.activeSelf == true)
                {
                    this.progressBarContainer.SetActive(false);
                    this.unitsContainer.SetActive(true);
                }

                if (this.squadron.underConstruction == true)
                {
                    // The fill is 1 minus the current hull over a full squadron's hull. Example:
                    // squadronSize 4 and max hull 100 give 400; members totalling 100 hull give a
                    // fill of 0.75.
                    float totalHull = this.squadron.leader.getGameData<ShipData>().squadronSize * this.squadron.leader.getMaxHull();
                    float currentHull = 0;

                    for (int i_unit = 0; i_unit < this.squadron.members.Count; i_unit++)
                    {
                        currentHull += this.squadron.members[i_unit].getHull();
                    }

                    this.progressBar.fillAmount = 1 - (currentHull / totalHull);
                }

                Hangar hangar = this.carrierManagerController.selectedCarrier[0].ops.hangar;

                if(hangar.hangerLaunchQueue.Contains(this.squadron.leader) && launchIcon.activeSelf == false)
                {
                    launchIcon.SetActive(true);
                }
                else if(hangar.hangerLaunchQueue.Contains(this.squadron.leader) == false && launchIcon.activeSelf == true)
                {
                    launchIcon.SetActive(false);
                }

                if (this.squadron.underRepair == true && this.repairIcon.gameObject.activeSelf == false)
                {
                    this.repairIcon.gameObject.SetActive(true);
                }
                else if (this.squadron.underRepair == false && this.repairIcon.gameObject.activeSelf == true)
                {
                    this.repairIcon.gameObject.SetActive(false);
                }
            }

            // Every unit widget is re-initialised each frame with the current squadron, including
            // null, so the units follow member changes.
            for (int i = 0; i < this.listedUnits.Count; i++)
            {
                this.listedUnits[i].init(this.squadron, i);
            }

            // No squadron or no members left means the row switches to empty, once, guarded by
            // isAlive.
            if (this.squadron == null || this.squadron.members.Count == 0)
            {
                if (this.isAlive == true)
                {
                    this.setAliveState(false);
                }
            }
            else
            {
                if (this.squadron.isDocked())
                {
                    if (this.dockedIndicator.gameObject.activeSelf == false)
                    {
                        this.dockedIndicator.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (this.dockedIndicator.gameObject.activeSelf == true)
                    {
                        this.dockedIndicator.gameObject.SetActive(false);
                    }
                }
            }
        }

        public bool isDocked()
        {
            return this.squadron.isDocked();
        }

        /// <summary>
        /// Only a launched squadron can be highlighted, and only while its leader's game object is
        /// in the ship selection.
        /// </summary>
        public void updateHighlightState()
        {
            bool isSelected = false;
            if (this.squadron != null && this.squadron.isLaunched())
            {
                isSelected = ShipSelection.selectedShips.Contains(this.squadron.leader.createdGameObject);
            }

            if (isSelected)
            {
                this.selectedImage.gameObject.SetActive(true);
            }
            else
            {
                this.selectedImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// If the squadron is launched, selects its leader on the map, passing the SelectAdd input
        /// state. If it is docked, finished and not already queued for launch, opens the docked
        /// actions popup instead.
        /// </summary>
        public void squadronSelectButtonHandler()
        {
            if (this.squadron.isLaunched())
            {
                ShipSelection.selected(new List<GameObject>() { this.squadron.leader.createdGameObject }, GBInputManager.get("SelectAdd"));
            }
            else
            {
                if(this.squadron.isDocked() && this.squadron.underConstruction == false && this.carrierManagerController.selectedCarrier[0].ops.hangar.hangerLaunchQueue.Contains(this.squadron.leader) == false)
                {
                    this.dockedActionsMenu.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Cancelling is allowed only for a docked squadron still under construction; the build
        /// controller refunds the cost and retires the squadron.
        /// </summary>
        public void squadronCancelButtonHandler()
        {
            if (this.squadron.isDocked() && this.squadron.underConstruction == true)
            {
                this.hangarItemBuildController.cancelBuildHandler();
            }
        }
    }
}
