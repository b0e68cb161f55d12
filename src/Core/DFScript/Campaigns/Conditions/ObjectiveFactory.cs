/*
 * Builds a runtime objective from objective data read from a campaign script. The data's
 * conditionType string is matched against eight known names, the matching condition is
 * constructed, and it is wrapped in a CampaignObjective together with the same campaign and data.
 * Unknown types log an error and yield null, so callers must check the result.
 */
using JALNERO.Data.DFScript;
using JALNERO.Core.DFScript.Campaigns.Objective;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Conditions
{
  public class ObjectiveFactory
  {
    /// <summary>
    /// Matching is exact and case-sensitive. "Arrive" yields an ArriveCondition wrapped in a
    /// CampaignObjective, while "arrive" or a null conditionType goes to the default branch.
    /// </summary>
    public ICampaignObjective getCampaignObjective(Campaign campaign, DFScriptController.ObjectiveData campaignObjectiveData)
    {
      switch (campaignObjectiveData.conditionType)
      {
        case "Arrive":
          return new CampaignObjective(new ArriveCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "CampaignStart":
          return new CampaignObjective(new CampaignStartCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "CompleteMission":
          return new CampaignObjective(new CompleteMissionCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "DestroyAllEnemies":
          return new CampaignObjective(new DestroyAllEnemiesCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "HaveAtLeastOneShip":
          return new CampaignObjective(new HaveAtLeastOneShipCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "LocationMustBelongToFaction":
          return new CampaignObjective(new LocationMustBelongToFactionCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData);
        case "TutorialElementClicked":
          return new CampaignObjective(new TutorialElementClickedCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData); 
        case "MessageButtonClicked":
          return new CampaignObjective(new MessageButtonClickedCondition(campaign, campaignObjectiveData), campaign, campaignObjectiveData); 
        // The method returns null instead of throwing. A null conditionType also lands here and
        // logs an empty type name.
        default:
          Debug.LogError("Unknown campaign objective type: " + campaignObjectiveData.conditionType);
          return null;
      }
    }
  }
}
