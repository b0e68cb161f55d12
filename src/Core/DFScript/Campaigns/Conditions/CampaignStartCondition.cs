/*
 * Completes as soon as it is activated, so the campaign's start commands run right after
 * activation.
 */
using Assets.Script.Fleet.Attributes;
using JALNERO.Core.Attributes;
using static JALNERO.Data.DFScript.DFScriptController;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
    [IsUniqueCondition]
    [ConditionAlwaysActiveAtStart]
    [HideEditorFields("activate,deactivate,onActivate,onDeactivate,onFail,displayName")]
    public class CampaignStartCondition : BaseCampaignCondition, ICampaignCondition
    {
        public CampaignStartCondition(Campaign campaign, ConditionData campaignConditionData) : base(campaign, campaignConditionData) { }

        public override void evaluate()
        {
            setConditionCompletionState(ConditionCompletionState.Complete);
        }

        public override void activate(bool withoutEvents = false)
        {
            // onActivate must run first because on a reactivation it resets a finished state to
            // Incomplete. The Complete set by evaluate is then a real change, and the completion
            // commands run again.
            onActivate(withoutEvents);
            evaluate();
        }

        public override void deactivate(bool withoutEvents = false)
        {
            onDeactivate(withoutEvents);
        }
    }
}
