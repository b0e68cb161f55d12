/*
 * Displays one saved loadout as a row with hull sprite, name, default marker, cost and selection
 * frame, and passes select, save, rename and remove actions to its `LoadoutListController`. `init`
 * must run first, since it stores the list controller, the loadout and the ship selection
 * controller, and takes the loadout manager from the current match. `updateSelectedState` derives
 * the delete button, the cost label and whether the row is clickable from the list's selection,
 * its configuration mode and the selected ship.
 */
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.UI.Animation;
using JALNERO.UI.Interfaces;

namespace JALNERO.UI.CampaignManager.Fitting.Loadouts
{
    public class LoadoutButton : MonoBehaviour
    {
        /// <summary>
        /// May be null. The cost lookups in `updateSelectedState` are then skipped.
        /// </summary>
        private IFittingShipSelectionController shipSelectionController;

        public LoadoutListController loadoutController;
        public JALNERO.Data.LoadoutData loadoutData;
        public TextPrinter loadoutName;
        public Image hullImage;
        public InputField nameField;
        public Button deleteButton;
        public Button saveButton;
        public Image selectedImage;
        public TextMeshProUGUI costLabel;
        public GameObject costIcon;
        public Button ourButton;
        public GameObject defaultIcon;
        public JALNERO.Core.GameState.LoadoutManager loadoutManager;

        public void init(LoadoutListController loadoutController, JALNERO.Data.LoadoutData loadoutData, IFittingShipSelectionController shipSelectionController)
        {
            // Read from the match at `init` time and reused by `OnEnable` to refresh the name.
            loadoutManager =  Service<SupervisorService>.GetInstance().match.state.loadoutManager;
            this.loadoutController = loadoutController;
            this.loadoutData = loadoutData;
            this.shipSelectionController = shipSelectionController;
            hullImage.sprite = loadoutData.getShipData().renderedSprite;
            // The label uses the manager's name for the loadout and its ship, not `displayName`
            // directly.
            loadoutName.text = loadoutManager.getName(loadoutData, loadoutData.getShipData());
            updateSelectedState();
            if (loadoutManager.isDefault(loadoutData))
            {
                defaultIcon.SetActive(true);
            }
            else
            {
                defaultIcon.SetActive(false);
            }
        }

        public void OnEnable()
        {
            // `OnEnable` can run before `init`, when no loadout is set yet. Afterwards it
            // refreshes the name each time the row is shown again.
            if (loadoutData != null)
            {
                loadoutName.text = loadoutManager.getName(loadoutData, loadoutData.getShipData());
            }
        }

        public void saveChanges()
        {
            loadoutController.saveLoadout(loadoutData);
        }

        public void selectLoadout()
        {
            // Clicking the already-selected loadout does nothing. Any other click goes through the
            // list controller, which also hides the list.
            if (loadoutController.getSelectedLoadout() != loadoutData)
            {
                loadoutController.selectLoadout(loadoutData);
            }
        }

        public void nameEntered()
        {
            // The typed name is stored on the loadout and shown as is, until the next `init` or
            // `OnEnable` shows the manager's name again.
            loadoutData.displayName = nameField.text;
            loadoutName.text = loadoutData.displayName;
            hideForm();
        }
        /// <summary>
        /// Swaps back from the rename input field to the printed name.
        /// </summary>
        public void hideForm()
        {
            nameField.gameObject.SetActive(false);
            loadoutName.gameObject.SetActive(true);
        }
        /// <summary>
        /// Opens the rename field pre-filled with the current display name and focuses it, so
        /// typing starts at once.
        /// </summary>
        public void showForm()
        {
            nameField.gameObject.SetActive(true);
            nameField.text = loadoutData.displayName;
            nameField.ActivateInputField();
            loadoutName.gameObject.SetActive(false);
        }

        public void updateSelectedState()
        {
            bool isDuplicate = false;
            if (loadoutController.getSelectedLoadout() == loadoutData)
            {
                selectedImage.gameObject.SetActive(true);

                // Delete is offered only on the selected row, only for deleteable loadouts and
                // only in configuration mode.
                if (loadoutData.deleteable && loadoutController.inConfigurationMode)
                {
                    deleteButton.gameObject.SetActive(true);
                }
                else
                {
                    deleteButton.gameObject.SetActive(false);
                }

                saveButton.gameObject.SetActive(false);
            }
            else
            {
                selectedImage.gameObject.SetActive(false);
                deleteButton.gameObject.SetActive(false);
                saveButton.gameObject.SetActive(false);
            }

            // `cost` holds the cost difference against the selected ship's preset;
            // `preRenderCosts` holds the full preset cost in configuration mode.
            int cost = 0;
            int preRenderCosts = 0;
            if (shipSelectionController != null)
            {
                if (loadoutController.inConfigurationMode)
                {
                    // In configuration mode the whole preset cost is shown instead of a
                    // difference.
                    preRenderCosts = Service<SupervisorService>.GetInstance().match.state.loadoutManager.getPresetCost(loadoutData.shipPresetData);
                }
                else if (shipSelectionController.getSelectedShip() != null)
                {
                    // With no ship selected yet there is no difference to show.
                    cost = Service<SupervisorService>.GetInstance().match.state.loadoutManager.getCostDifference(shipSelectionController.getSelectedShip().getShipPreset(), loadoutData);
                }
            }

            // The preset cost takes precedence over the difference. A value of zero hides the
            // label and icon.
            if (preRenderCosts != 0) {
                costLabel.gameObject.SetActive(true);
                costIcon.gameObject.SetActive(true);
                costLabel.text = preRenderCosts.ToString();
            }
            else if (cost != 0 && !isDuplicate)
            {
                costLabel.gameObject.SetActive(true);
                costIcon.gameObject.SetActive(true);
                // `canAffordLoadout` adds the difference to the funds, so a difference of -200 is
                // a charge and is displayed as "200".
                costLabel.text = (0 - cost).ToString();
            }
            else
            {
                costLabel.gameObject.SetActive(false);
                costIcon.gameObject.SetActive(false);
            }
            // Configuration mode ignores funds; otherwise the button is only usable when a ship is
            // selected and canAffordLoadout allows it.
            if (loadoutController.inConfigurationMode)
            {
                ourButton.interactable = true;
            }
            else if (shipSelectionController.getSelectedShip() != null && loadoutController.canAffordLoadout(loadoutData))
            {
                ourButton.interactable = true;
            }
            else
            {
                ourButton.interactable = false;
            }
            // Closes any rename field left open on this row.
            hideForm();

        }

        /// <summary>
        /// The controller deletes the loadout and rebuilds the list, which destroys this button.
        /// </summary>
        public void removeLoadout()
        {
            loadoutController.removeLoadout(loadoutData);
        }
    }
}
