/*
 * Fails when a configured star system is not owned by any of a configured set of factions, checked
 * after every post-mission report while active. The constructor turns the raw "faction" and
 * "location" parameters into Faction objects and a StarSystem, and evaluate works only from those
 * resolved copies. It never completes on its own and stays Incomplete while the ownership holds.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.DFScript.Common.ProxyTypes;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    public class LocationMustBelongToFactionCondition : BaseCampaignCondition, ICampaignCondition
    {
        [ExposeInEditor]
        [MapsToParameter(1)]
        [EditorFieldName("")]
        [ValidationIsRequiredField]
        public StarSystemAny location;

        /// <summary>
        /// Resolved in the constructor from the raw "location" parameter. evaluate reads this
        /// rather than the editor field above.
        /// </summary>
        private Core.Starmap.StarSystem locationToCheck;

        [ExposeInEditor]
        [MapsToParameter(0)]
        [EditorFieldName("")]
        public List<FactionReference> faction = new List<FactionReference>();

        private List<Faction> factionsToCheck;

        public LocationMustBelongToFactionCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData)
        {
            if (campaign != null)
            {
                string factionRefNames;
                string[] refNameList;

                // Extract all the faction reference names into a list
                {
                    factionRefNames = campaignConditionData.parameterData.getValue("faction");
                    if (factionRefNames == null)
                    {
                        factionRefNames = "";
                    }
                    // A missing parameter becomes an empty string, which splits into one empty
                    // entry.
                    refNameList = factionRefNames.Split(',');
                }

                {
                    // Turn them into the actual faction objects
                    factionsToCheck = new List<Faction>();

                    for (int i = 0; i < refNameList.Length; i++)
                    {
                        int id = 0;
                        // Entries are numeric faction ids. Any entry that does not parse as an
                        // integer, including the empty one, is skipped.
                        if (Int32.TryParse(refNameList[i], out id))
                        {
                            factionsToCheck.Add(campaign.state.factionStates.factionDataCollection.getById(id));
                        }
                    }
                }

                // Get the starsystem by name
                {
                    string locref = campaignConditionData.parameterData.getValue("location");
                    if (locref == null)
                    {
                        locref = "";
                    }
                    // The result can be null when no system has that reference name, and evaluate
                    // then treats the faction as not found.
                    locationToCheck = campaign.state.starMap.findByRefName(locref);
                }
            }
        }

        public override void missionStateEventHandler(object sender, PostMissionArgs args)
        {
            evaluate();
        }

        public override void evaluate()
        {
            bool foundFaction = false;

            // Example: with factions "3,7" and owners that include faction 7, foundFaction is set
            // and the state stays Incomplete. Owners with neither faction give Failed.
            if (locationToCheck != null && factionsToCheck.Count > 0)
            {
                List<Faction> ownerList = locationToCheck.getOwners();
                for (int i = 0; i < factionsToCheck.Count; ++i)
                {
                    if (ownerList.Contains(factionsToCheck[i]))
                    {
                        foundFaction = true;
                    }
                }
            }

            // With no factions configured nothing can be checked, so the condition stays
            // Incomplete. With factions configured but an unresolved location, it fails.
            if (!foundFaction && factionsToCheck.Count > 0)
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
