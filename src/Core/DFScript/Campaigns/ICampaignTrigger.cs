/*
 * Campaign condition that exposes an inner condition, without any text.
 */
namespace JALNERO.Core.DFScript.Campaigns
{
	public interface ICampaignTrigger : ICampaignCondition
	{
		ICampaignCondition getCondition();
	}
}
