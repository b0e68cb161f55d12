/*
 * Shows the progress of a shipyard's current build order and offers to finish it instantly with
 * protomatter, or to cancel it. init refreshes every widget from the shipyard's state and should
 * be called again whenever that state changes. The two button handlers change the shipyard, fire
 * events, and call ShipyardListController.selectShipyard, which in turn calls init again. Several
 * widgets are optional, so each is updated only when it has been assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Database.Stock.Manager;
using JALNERO.Core.GameState.Stock;
using TMPro;
using JALNERO.UI.CampaignManager.Shipyard.ShipyardList;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core;
using JALNERO.UI.Buttons;
using UnityEngine.Localization;
using UnityEngine.Localization.Tables;
using JALNERO.Data;

namespace JALNERO.UI.CampaignManager.Shipyard
{
    public class UnderConstructionController : MonoBehaviour
    {
        public Image buildingProgress;
        public ShipyardListController shipyardListController;
        public TextMeshProUGUI buildOrderOverallProgress;
        public TextMeshProUGUI currentShipTurnsRemaining;
        public TextMeshProUGUI overallTurnsRemaining;
        public Image shipIcon;
        public GameObject lowPowerOverlayIcon;
        public GameObject lowPowerMessage;
        public GameObject hideWhenLowPower;
        public ConfigurableButton useProtomatterButton;
        /// <summary>
        /// When true, init also pushes the building hull into ShipyardUIService, and
        /// protomatterButtonHandler reselects the shipyard afterwards.
        /// </summary>
        public bool amInShipyardScreen = true;

        IShipyard selectedShipyard;

        State state;

        public LocalizedStringTable strategicStringTable;

        /// <summary>
        /// The progress bar jumps straight to its target when the shipyard differs from the
        /// previous call, and animates over one second when the same shipyard is shown again.
        /// </summary>
        public void init(IShipyard selectedShipyard)
        {
            bool hasSetSpriteOnce = !(this.selectedShipyard == selectedShipyard);

            state = SupervisorService.GetInstance().match.state;
            this.selectedShipyard = selectedShipyard;

            float tmpProgressIncreaseAmount = selectedShipyard.getTurnProgressAmount();
            float tmpProgressTargetAmount;
            // Early in a build, the bar is drawn a quarter turn ahead of the real progress. For
            // example, with progress 0.1 and 0.2 per turn, 0.1 is below 0.2, so the target is 0.1
            // + 0.05 = 0.15. With progress 0.5, the bar shows 0.5.
            if (selectedShipyard.getBuildProgress() < tmpProgressIncreaseAmount)
            {
                tmpProgressTargetAmount = selectedShipyard.getBuildProgress() + (selectedShipyard.getTurnProgressAmount() * 0.25f);
            }
            else
            {
                tmpProgressTargetAmount = selectedShipyard.getBuildProgress();
            }

            if (hasSetSpriteOnce)
            {
                buildingProgress.fillAmount = tmpProgressTargetAmount;
            }
            else
            {
                LeanTween.value(this.gameObject, buildingProgress.fillAmount, tmpProgressTargetAmount, 1f).setEase(LeanTweenType.easeInOutCirc).setOnUpdate((float val) =>
                {
                    buildingProgress.fillAmount = val;
                });
            }
            

            currentShipTurnsRemaining.text = selectedShipyard.getBuildTurnsRemaining().ToString();

            if (overallTurnsRemaining != null)
            {
                overallTurnsRemaining.text = selectedShipyard.getBuildTurnsRemainingOverall().ToString();
            }

            if (buildOrderOverallProgress != null)
            {
                // Shows the position of the current ship in the order. For example, with 3 ordered
                // and 3 remaining, it shows 1/3; with 1 remaining, it shows 3/3.
                buildOrderOverallProgress.text = (selectedShipyard.getBuildOrderInitialCount() - (selectedShipyard.getBuildOrderRemainingCount() - 1)).ToString() + "/" + selectedShipyard.getBuildOrderInitialCount().ToString();
            }

            if (shipIcon != null)
            {
                shipIcon.sprite = selectedShipyard.getBuildOrder().getBuildShipData().renderedSprite;
            }

            if (amInShipyardScreen)
            {
                // Selecting the hull being built fires the shared selection event, so the shipyard
                // screen's detail view shows that ship.
                ShipyardUIService.GetInstance().selectShip(selectedShipyard.getBuildOrder().getBuildShipData());
            }

            var activationText = strategicStringTable.GetTable().GetEntry("completeInstantly");
            var protomatterRequiredText = strategicStringTable.GetTable().GetEntry("insufficientProtomatter");
            // English fallbacks are used when the localization table has no entry for these keys.
            string activationTextFormatted = "Complete instantly";
            string protomatterRequiredTextFormatted = "insufficient protomatter";

            if (activationText != null)
            {
                activationTextFormatted = activationText.LocalizedValue;
            }

            if (protomatterRequiredText != null)
            {
                protomatterRequiredTextFormatted = protomatterRequiredText.LocalizedValue;
            }

            int protomatterButtonCost = selectedShipyard.getBuildProtomatterCost();
            useProtomatterButton.setText(protomatterButtonCost.ToString());
            // The button is disabled when the build's protomatter cost exceeds the faction's
            // current protomatter, and the tooltip then adds the shortage text in brackets.
            if (protomatterButtonCost > SupervisorService.GetInstance().match.state.factionStates.getProtomatter(selectedShipyard.getFaction().factionId))
            {
                useProtomatterButton.button.interactable = false;
                useProtomatterButton.setTooltip(activationTextFormatted + " (" + protomatterRequiredTextFormatted + ")");
            }
            else
            {
                useProtomatterButton.button.interactable = true;
                useProtomatterButton.setTooltip(activationTextFormatted);
            }

            // Without enough power, the build is flagged: the overlay and message are shown and
            // the normal content is hidden; otherwise the reverse is done.
            if (selectedShipyard.hasEnoughPowerForBuild() == false)
            {
                if (lowPowerOverlayIcon != null)
                {
                    lowPowerOverlayIcon.SetActive(true);
                }
                if (hideWhenLowPower != null)
                {
                    hideWhenLowPower.SetActive(false);
                }
                if (lowPowerMessage != null)
                {
                    lowPowerMessage.SetActive(true);
                }
            }
            else
            {
                if (lowPowerOverlayIcon != null)
                {
                    lowPowerOverlayIcon.SetActive(false);
                }
                if (hideWhenLowPower != null)
                {
                    hideWhenLowPower.SetActive(true);
                }
                if (lowPowerMessage != null)
                {
                    lowPowerMessage.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Deducts the protomatter cost from the shipyard's faction, fills the progress, and
        /// advances the build order. When that order yields a ship owned by the local player, a
        /// notification is created and the star map is told about the new ship.
        /// </summary>
        public void protomatterButtonHandler()
        {
            int cost = selectedShipyard.getBuildProtomatterCost();
            state.factionStates.setProtomatter(selectedShipyard.getFaction().factionId, state.factionStates.getProtomatter(selectedShipyard.getFaction().factionId) - cost);
            selectedShipyard.completeBuildProgress();
            ShipStock completedShip = selectedShipyard.updateBuildOrder();

            if (completedShip != null && completedShip.getFaction() == SupervisorService.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                Notification notification = new Notification(completedShip.getFaction(), completedShip.getLocation(), NotificationController.NotificationType.ShipBuilt, SupervisorService.GetInstance().match.state, null, completedShip);
                SupervisorService.GetInstance().events.FireStarmapNewShip(completedShip);
            }

            // Firing the build-start event makes ShipyardListController rebuild its list.
            SupervisorService.GetInstance().events.FireShipyardBuildStart(selectedShipyard);
            
            if(amInShipyardScreen && shipyardListController != null)
            {
                shipyardListController.selectShipyard(selectedShipyard);
            }
        }

        /// <summary>
        /// The shipyard is reselected right after cancelling, so the panel switches back to the
        /// ship list when no order remains; the events then refresh the list and the star map hub
        /// for that location.
        /// </summary>
        public void cancelButtonHandler()
        {
            selectedShipyard.cancelBuildOrder();
            if(shipyardListController != null)
            {
                shipyardListController.selectShipyard(selectedShipyard);
            }
            SupervisorService.GetInstance().events.FireShipyardBuildStart(selectedShipyard);
            SupervisorService.GetInstance().events.FireStarmapHubChange(selectedShipyard.getLocation());
        }
    }
}
