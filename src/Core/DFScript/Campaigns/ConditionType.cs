/*
 * Kinds of campaign condition: mission completion, campaign start, or arrival.
 */
namespace JALNERO.Core.DFScript.Campaigns
{
	public enum ConditionType
	{
		CompleteMission,
		CampaignStart,
		Arrive
	}
}
