/*
 * Completes when no star system is owned by any faction that the campaign's faction data marks as
 * an enemy of the local player; otherwise the condition stays Incomplete. It re-checks after every
 * post-mission report while active.
 */
using System;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    public class DestroyAllEnemiesCondition : BaseCampaignCondition, ICampaignCondition
    { 
        public DestroyAllEnemiesCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        public override void missionStateEventHandler(object sender, PostMissionArgs args)
        {
            this.evaluate();
        }

        //Check conditions. No enemy factions must own any star systems.
        public override void evaluate()
        {
            JALNERO.Core.Starmap.StarMap starmap = campaign.state.starMap;

            Boolean foundEnemy = false;

            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                // Once an enemy owner is found the remaining systems are skipped, though the loop
                // still runs to the end.
                if(!foundEnemy)
                {
                    System.Collections.Generic.List<JALNERO.Data.Faction> ownerList = starmap.starSystems[i].getOwners();
                    JALNERO.Data.Faction localPlayerFaction = campaign.state.factionStates.localPlayerFaction;

                    // Each enemy of the local player is tested against the system's owner list,
                    // and one match is enough.
                    for (int j = 0; j < campaign.campaignPackage.factionData.getEnemies(localPlayerFaction).Count; j++)
                    {
                        if (ownerList.Contains(campaign.campaignPackage.factionData.getEnemies(localPlayerFaction)[j]))
                        {
                            foundEnemy = true;
                        }
                    }
                }
            }

            // Example: with enemies X and Y, owner lists [P] and [P, Y] give Incomplete. Once Y
            // loses its last system the result is Complete, which deactivates a non-persistent
            // condition.
            if (!foundEnemy)
            {
                setConditionCompletionState(ConditionCompletionState.Complete);
            }
            else
            {
                setConditionCompletionState(ConditionCompletionState.Incomplete);
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable += missionStateEventHandler;
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.PostMissionReportAvailable -= missionStateEventHandler;
        }

    }
}
