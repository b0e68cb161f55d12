/*
 * Builds a runtime trigger from condition data. The same eight conditionType names select the same
 * condition classes as the objective factory, but each condition is built from ConditionData and
 * wrapped in a CampaignTrigger.
 */
using JALNERO.Data.DFScript;
using JALNERO.Core.DFScript.Campaigns.Triggers;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
  public class TriggerFactory
  {
    /// <summary>
    /// The names are matched exactly and case-sensitively. A new condition type needs a case here
    /// and a separate case in the objective factory, because each switch keeps its own list.
    /// </summary>
    public ICampaignTrigger getCampaignTrigger(Campaign campaign, DFScriptController.ConditionData conditionData)
    {
      switch (conditionData.conditionType)
      {
        case "Arrive":
          return new CampaignTrigger(new ArriveCondition(campaign, conditionData), campaign, conditionData);
        case "CampaignStart":
          return new CampaignTrigger(new CampaignStartCondition(campaign, conditionData), campaign, conditionData);
        case "CompleteMission":
          return new CampaignTrigger(new CompleteMissionCondition(campaign, conditionData), campaign, conditionData);
        case "DestroyAllEnemies":
          return new CampaignTrigger(new DestroyAllEnemiesCondition(campaign, conditionData), campaign, conditionData);
        case "HaveAtLeastOneShip":
          return new CampaignTrigger(new HaveAtLeastOneShipCondition(campaign, conditionData), campaign, conditionData);
        case "LocationMustBelongToFaction":
          return new CampaignTrigger(new LocationMustBelongToFactionCondition(campaign, conditionData), campaign, conditionData);
        case "TutorialElementClicked":
          return new CampaignTrigger(new TutorialElementClickedCondition(campaign, conditionData), campaign, conditionData);
        case "MessageButtonClicked":
          return new CampaignTrigger(new MessageButtonClickedCondition(campaign, conditionData), campaign, conditionData);
        // Unknown or null types log an error and return null, which every caller must handle.
        default:
          Debug.LogError("Unknown trigger type: " + conditionData.conditionType);
          return null;
      }
    }
  }
}
