/*
 * Fails the condition when the local player's faction owns no star system, checked after every
 * post-mission report while active. Its evaluate only ever sets Failed or Incomplete, so it acts
 * as a fail guard rather than a goal.
 */
using System;
using JALNERO.Core.Attributes;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    public class HaveAtLeastOneShipCondition : BaseCampaignCondition, ICampaignCondition
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [IsMissionField]
        [EditorFieldName("")]
        public Faction faction;

        public HaveAtLeastOneShipCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        /// <summary>
        /// Any mission report triggers a re-evaluation, whatever mission it concerns.
        /// </summary>
        public override void missionStateEventHandler(object sender, PostMissionArgs args)
        {
            this.evaluate();
        }

        public override void evaluate()
        {
            JALNERO.Core.Starmap.StarMap starmap = campaign.state.starMap;

            Boolean foundSystem = false;

            JALNERO.Data.Faction localPlayerFaction = campaign.state.factionStates.localPlayerFaction;

            for (int i = 0; i < starmap.starSystems.Count; i++)
            {
                // The flag stops owner checks after the first system found to be owned by the
                // local player.
                if (!foundSystem)
                {
                    System.Collections.Generic.List<JALNERO.Data.Faction> ownerList = starmap.starSystems[i].getOwners();

                    if(ownerList.Contains(localPlayerFaction))
                    {
                        foundSystem = true;
                    }
                }
            }

            // Failed runs the onFail commands and, unless the condition is a persistent trigger,
            // deactivates it. Setting Incomplete again normally has no effect, because the base
            // setter only acts on a change.
            if (!foundSystem)
            {
                setConditionCompletionState(ConditionCompletionState.Failed);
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
