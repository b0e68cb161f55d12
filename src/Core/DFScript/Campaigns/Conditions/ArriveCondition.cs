/*
 * Completes a campaign condition when a fleet arrives at a configured star system. While active it
 * listens to starmap arrival events. A matching arrival stores the fleet and calls evaluate, which
 * completes the condition if that fleet's current location has the same reference name. Completion
 * goes through the base state setter, which deactivates a non-persistent condition and so
 * unsubscribes the handler.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    public class ArriveCondition : BaseCampaignCondition, ICampaignCondition
    {
        private StarFleet eventFleet;

        [ExposeInEditor]
        [MapsToParameter(0)]
        [EditorFieldName("")]
        public string starSystemRefName = "";

        public ArriveCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        public override void evaluate()
        {
            if (eventFleet != null)
            {
                if (eventFleet.location.refName == starSystemRefName)
                {
                    setConditionCompletionState(ConditionCompletionState.Complete);
                }
            }
        }

        private void starmapArriveEventHandler(object sender, GameEventStarmapTravelArgs e)
        {
            // Any fleet counts. Arrivals at other systems are ignored and leave the stored fleet
            // unchanged.
            if (e.arrive.refName == starSystemRefName)
            {
                eventFleet = e.fleet;
                evaluate();
            }
        }

        public override void activate(bool withoutEvents = false)
        {
            onActivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.StarmapArrive += starmapArriveEventHandler;
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);
            Service<SupervisorService>.GetInstance().events.StarmapArrive -= starmapArriveEventHandler;
        }
    }
}
