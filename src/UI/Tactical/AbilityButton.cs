/*
 * Drives one tactical ability button that stands for a group of ability trackers sharing the first
 * tracker's module and ability data. init copies the tracker list and sets the icon, tooltip,
 * tutorial tag and cost label from tracker 0. Each frame, Update re-checks funds, readiness and
 * activation to set interactability, cost colour, timer fill and the selected overlay. A click
 * either hands the trackers to ShipSelection for targeting or activates them all at once. Most
 * members index abilityTrackers[0], so the list must be non-empty and init must run before Update.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical;
using TMPro;
using JALNERO.UI.Buttons;
using UnityEngine.UI;
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Core.Tactical.Tutorial;

namespace JALNERO.UI.Tactical
{
    public class AbilityButton: MonoBehaviour
    {
        public List<AbilityTracker> abilityTrackers;
        public ConfigurableButton configurableButton;
        public TutorialElement tutorialElement;
        public string tutorialPrefix = "";

        bool affordable = true;
        bool lastAffordable = true;
        public GameObject costContainer;
        public Image costIcon;
        public TextMeshProUGUI costValue;
        bool initComplete;
        float activatePercentage;
        float loopActivatePercentage;
        float chargePercentage;
        float loopChargePercentage;

        /// <summary>
        /// Copies the list so later changes to the caller's list do not alter this button; an empty
        /// list throws at the first index. Ends with updateCost because Update only recolours when
        /// affordability changes, and affordable starts as true.
        /// </summary>
        public void init(List<AbilityTracker> abilityTracker)
        {
            abilityTrackers = new List<AbilityTracker>(abilityTracker);
            ModuleData md = abilityTrackers[0].moduleStock.getGameData<ModuleData>();
            configurableButton.setIcon(abilityTrackers[0].icon);
            configurableButton.setPrimaryAction(buttonActivate);
            configurableButton.setTooltip(Localize.GetText(md.getTranslationKey("displayName"), md.displayName), true);
            
            if(tutorialElement != null)
            {
                tutorialElement.SetTutorialTag(tutorialPrefix + md.getPrefabName());
            }

            // Abilities with no activation cost hide the cost label entirely.
            if (abilityTrackers[0].ability.activationCost > 0)
            {
                costContainer.SetActive(true);
                costValue.text = abilityTracker[0].ability.activationCost.ToString();
            }
            else
            {
                costContainer.SetActive(false);
            }

            updateCost( canAfford() );
            // Gates updateSelectionState, which Update calls every frame.
            initComplete = true;
        }
        
        public void showCostOverlay()
        {
            
        }

        public bool anyTrackersEnabled()
        {
            for (int i = 0; i < abilityTrackers.Count; i++)
            {
                if (abilityTrackers[i].isEnabled())
                {
                    return true;
                }
            }

            return false;
        }

        public bool anyTrackersReady()
        {
            for(int i = 0; i < abilityTrackers.Count; i++)
            {
                if(abilityTrackers[i].isReady())
                {
                    return true;
                }
            }

            return false;
        }

        public bool anyTrackersEnabledAndReady()
        {
            for(int i = 0; i < abilityTrackers.Count; i++)
            {
                if(abilityTrackers[i].isEnabled() && abilityTrackers[i].isReady())
                {
                    return true;
                }
            }

            return false;
        }

        public bool anyTrackersActivating()
        {
            for (int i = 0; i < abilityTrackers.Count; i++)
            {
                if (abilityTrackers[i].isActivating())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the highest activation progress among the trackers, never below 0 since the
        /// search starts there; with trackers at 0.3 and 0.7 the button shows 0.7. The fields used
        /// here are scratch values overwritten on each call.
        /// </summary>
        public float getBestActivatePercentage()
        {
            activatePercentage = 0;
            for (int i = 0; i < abilityTrackers.Count; i++)
            {
                loopActivatePercentage = abilityTrackers[i].getActivatePercentage();
                if (loopActivatePercentage > activatePercentage)
                {
                    activatePercentage = loopActivatePercentage;
                }
            }

            return activatePercentage;
        }

        /// <summary>
        /// Same maximum search as getBestActivatePercentage, over recharge progress.
        /// </summary>
        public float getBestChargePercentage()
        {
            chargePercentage = 0;
            for (int i = 0; i < abilityTrackers.Count; i++)
            {
                loopChargePercentage = abilityTrackers[i].getChargePercentage();
                if (loopChargePercentage > chargePercentage)
                {
                    chargePercentage = loopChargePercentage;
                }
            }

            return chargePercentage;
        }

        void Update()
        {
            // lastAffordable keeps the previous frame's result so updateCost runs only on a
            // change, e.g. funds dropping below the cost turns the label red once rather than
            // every frame.
            lastAffordable = affordable;
            affordable = canAfford();
            
            // The button is clickable only when some single tracker is both enabled and ready and
            // the local faction can pay the cost.
            if(anyTrackersEnabledAndReady() && affordable)
            {
                configurableButton.button.interactable = true;
            }
            else
            {
                configurableButton.button.interactable = false;
            }

            if(affordable != lastAffordable)
            {
                updateCost(affordable);
            }

            // While any tracker is activating, the fill shows activation progress; otherwise it
            // shows recharge progress.
            if (anyTrackersActivating())
            {
                configurableButton.setTimerFill(getBestActivatePercentage());
            }
            else
            {
                configurableButton.setTimerFill(getBestChargePercentage());
            }

            updateSelectionState();
        }

        void updateCost(bool affordable)
        {
            if(affordable)
            {
                costIcon.color = UnityEngine.Color.white;
                costValue.color = UnityEngine.Color.white;
            }
            else
            {
                costIcon.color = UnityEngine.Color.red;
                costValue.color = UnityEngine.Color.red;
            }
        }
        
        /// <summary>
        /// Only Ship-target abilities do anything here; other targets fall through both branches.
        /// Abilities aimed at other ships pass the whole tracker list to ShipSelection and switch
        /// the pointer to the ability's targeting mode, while self-applied ones activate every
        /// tracker at once with no target. Readiness is checked for any tracker, not per tracker.
        /// </summary>
        public void buttonActivate(object data)
        {
            if (anyTrackersReady())
            {
                if (abilityTrackers[0].ability.target == AbilityData.Target.Ship && abilityTrackers[0].ability.appliesTo != AbilityData.AppliesTo.Self)
                {
                    ShipSelection.selected(abilityTrackers);
                    MousePointer.mouseMode = GameInputs.getMousePointerForAbility(abilityTrackers[0].ability, false);
                }
                else
                    if (abilityTrackers[0].ability.target == AbilityData.Target.Ship && abilityTrackers[0].ability.appliesTo == AbilityData.AppliesTo.Self)
                {
                    for (int i = 0; i < abilityTrackers.Count; i++)
                    {
                        abilityTrackers[i].activate(null);
                    }
                }
            }
        }

        /// <summary>
        /// Compares first, so SetActive is called only when the first tracker's selection state and
        /// the overlay disagree; initComplete keeps this from running before the tracker list
        /// exists.
        /// </summary>
        public void updateSelectionState()
        {
            if(initComplete && ShipSelection.selectedAbilityTracker.Contains(abilityTrackers[0]) != configurableButton.selectedOverlay.activeSelf)
            {
                configurableButton.selectedOverlay.SetActive(ShipSelection.selectedAbilityTracker.Contains(abilityTrackers[0]));
            }
        }

        /// <summary>
        /// Compares the local player's faction funds against the first tracker's activation cost;
        /// with funds 50 and cost 60 this returns false, and a cost of 0 passes whenever funds are
        /// not negative.
        /// </summary>
        public bool canAfford()
        {
            if(Service<SupervisorService>.GetInstance().match.state.factionStates.getFunds( Service< SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.factionId) >= abilityTrackers[0].ability.activationCost)
            {
                return true;
            }

            return false;
        }
    }
}
