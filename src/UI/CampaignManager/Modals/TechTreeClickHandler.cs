/*
 * Handles clicks on tech tree entries for the local player. A click records the entry as selected
 * and, if the purchase is allowed, unlocks the tech and deducts its costs. init must supply the
 * game state before any click, because every check reads it. Mouse enter, mouse exit and right
 * click do nothing.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.CampaignManager.TechTree;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class TechTreeClickHandler : ITechTreeDataDisplayer
    {
        TechTreeItemData selectedTechTreeItemData;
        State state;
        public StrategicUIAudio strategicUIAudio;
        public TechTreeItemData getSelectedItemData()
        {
            return this.selectedTechTreeItemData;
        }

        /// <summary>
        /// The selection is recorded even when the purchase is refused.
        /// </summary>
        public void techTreeItemClick(TechTreeUIItem techTreeItemData)
        {
            this.selectedTechTreeItemData = techTreeItemData.techTreeItemData;

            // A purchase needs research, funds and protomatter each at least the entry's cost, the
            // entry marked researchable, and the tech not yet unlocked. For example, 50 research
            // against a cost of 50 passes, but 49 fails.
            if (this.state.factionStates.getResearch(this.state.factionStates.localPlayerFaction.factionId) >= techTreeItemData.techTreeItemData.researchCost &&
                this.state.factionStates.getFunds(this.state.factionStates.localPlayerFaction.factionId) >= techTreeItemData.techTreeItemData.resourceCost &&
                this.state.factionStates.getProtomatter(this.state.factionStates.localPlayerFaction.factionId) >= techTreeItemData.techTreeItemData.protomatterCost &&
                techTreeItemData.isResearchable &&
                !this.state.tech.isUnlocked(this.state.factionStates.localPlayerFaction, GameDataGlobal.findTech(techTreeItemData.techTreeItemData.techReference.gameDataPrefabName)))
            {
                // The tech is added first; then each of the three balances is set to its current
                // value minus the entry's cost.
                this.state.tech.add(this.state.factionStates.localPlayerFaction, GameDataGlobal.findTech(techTreeItemData.techTreeItemData.techReference.gameDataPrefabName));
                this.state.factionStates.setResearch(this.state.factionStates.localPlayerFaction.factionId, this.state.factionStates.getResearch(this.state.factionStates.localPlayerFaction.factionId) - techTreeItemData.techTreeItemData.researchCost, false);
                this.state.factionStates.setFunds(this.state.factionStates.localPlayerFaction.factionId, this.state.factionStates.getFunds(this.state.factionStates.localPlayerFaction.factionId) - techTreeItemData.techTreeItemData.resourceCost, false);
                this.state.factionStates.setProtomatter(this.state.factionStates.localPlayerFaction.factionId, this.state.factionStates.getProtomatter(this.state.factionStates.localPlayerFaction.factionId) - techTreeItemData.techTreeItemData.protomatterCost, false);
                techTreeItemData.setResearchedState(true);

                // Audio is optional; a null StrategicUIAudio only skips the sound.
                if (this.strategicUIAudio != null)
                {
                    this.strategicUIAudio.playResearchSelect();
                }

                // Fires a confirm highlight on the clicked item through the supervisor's events.
                Service<SupervisorService>.GetInstance().events.FireUIEffect(techTreeItemData.gameObject, GameEventArgsHighlightElement.HighlightType.Confirm, true);
            }
        }

        public void init(State state, StrategicUIAudio strategicUIAudio)
        {
            this.state = state;
            this.strategicUIAudio = strategicUIAudio;
        }

        public void techTreeItemMouseEnter(TechTreeUIItem techTreeItemData)
        {
        }
        public void techTreeItemMouseExit(TechTreeUIItem techTreeItemData)
        {
        }

        public void techTreeItemRightClick(TechTreeUIItem techTreeItemData)
        {
        }
    }
}
