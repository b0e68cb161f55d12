/*
 * Drives the fighter-hangar control shown for one ship in the ship list. initOps binds it to an
 * OperationsControl. A ship with no hangar capacity hides the control; any other ship subscribes
 * to the supervisor's launch events and hands the same ops to the launch and select child buttons.
 * Launch events switch between a ready look and a launching look with a spinner, and only events
 * for this ship apply. updateHighlightState shows how much of the launched fighter group is
 * currently selected.
 */
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipList
{
    public class FightersButton : MonoBehaviour, ISelectable
    {
        public OperationsControl ops;
        public Image spinner;
        public Image icon;

        public Image buttonImage;

        public Image selectedImage;
        public FighterLaunchButton fighterLaunchButton;
        public FighterSelectButton fighterSelectButton;

        /// <summary>
        /// Set only when initOps subscribed, so OnDestroy removes exactly the handlers that were
        /// added.
        /// </summary>
        bool eventsAdded;

        /// <summary>
        /// Only resets the visuals to the ready state; ops is bound separately through initOps.
        /// </summary>
        public void init()
        {
            setReady();
        }

        public void initOps(OperationsControl ops)
        {
            this.ops = ops;
            // Zero hangar capacity hides the control and attaches no handlers.
            if (ops.databaseShip.shipData.hangerCapacity > 0)
            {
                Service<SupervisorService>.GetInstance().events.LaunchStart += updateForLaunchStart;
                Service<SupervisorService>.GetInstance().events.LaunchComplete += updateForLaunchComplete;
                eventsAdded = true;
                // The object is activated before updateHighlightState, which does nothing while
                // activeSelf is false.
                this.gameObject.SetActive(true);
                updateHighlightState();
                fighterLaunchButton.ops = this.ops;
                fighterSelectButton.ops = this.ops;
                
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (eventsAdded)
            {
                Service<SupervisorService>.GetInstance().events.LaunchStart -= updateForLaunchStart;
                Service<SupervisorService>.GetInstance().events.LaunchComplete -= updateForLaunchComplete;
            }
        }

        public void updateForLaunchComplete(object sender, GameEventArgs e)
        {
            // Launch events are raised for every ship, so comparing e.ops keeps other ships'
            // launches from changing this control.
            if (e.ops == ops)
            {
                setReady();
            }
        }

        public void updateForLaunchStart(object sender, GameEventArgs e)
        {
            if (e.ops == ops)
            {
                setLaunching();
            }
        }

        public void setReady()
        {
            spinner.enabled = false;
            spinner.gameObject.SetActive(false);
            // The ready look hides the spinner completely and restores the icon to full opacity;
            // setLaunching shows the spinner and halves the icon's alpha.
            spinner.color = new Color(1, 1, 1, 0);
            icon.color = new Color(1, 1, 1, 1);
        }

        public void setLaunching()
        {
            spinner.enabled = true;
            spinner.gameObject.SetActive(true);
            spinner.color = new Color(1, 1, 1, 1);
            icon.color = new Color(1, 1, 1, 0.5f);
        }

        public void updateHighlightState()
        {
            if (this.gameObject.activeSelf)
            {
                int highlightCount = ShipSelection.areSelected(ops.hangar.hangarGroupLaunched);

                // Example: 3 launched with 3 selected takes this branch, and 2 of 3 selected takes
                // the next one. 1 of 3, or 0 of 0, falls through to the unselected look.
                if (highlightCount == ops.hangar.hangarGroupLaunched.Count && highlightCount > 0)
                {
                    selectedImage.gameObject.SetActive(true);
                    buttonImage.color = JALNERO.UI.Colors.shipButtonOn;
                }
                else if (highlightCount > 1)
                {
                    selectedImage.gameObject.SetActive(true);
                    buttonImage.color = JALNERO.UI.Colors.shipButtonOn;
                }
                else
                {
                    selectedImage.gameObject.SetActive(false);
                    buttonImage.color = JALNERO.UI.Colors.shipButton;
                }

                // With nothing launched there is nothing to select, so the select button is made
                // non-interactable.
                if(ops.hangar.hangarGroupLaunched.Count == 0 ) {
                    fighterSelectButton.button.interactable = false;
                }
                else {
                    fighterSelectButton.button.interactable = true;
                }

            }

        }


    }

}
