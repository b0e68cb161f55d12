/*
 * Campaign condition that wraps an inner condition and supplies display text.
 */
namespace JALNERO.Core.DFScript.Campaigns
{
	public interface ICampaignObjective : ICampaignCondition
	{
		ICampaignCondition getCondition();
		string getText();
	}
}
