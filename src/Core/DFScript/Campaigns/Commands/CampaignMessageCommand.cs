/*
 * Choices for a campaign message's portrait source and its pop-up action.
 */
namespace JALNERO.Core.DFScript.Campaigns.Commands
{
	public enum CampaignMessagePortraitSource
	{
		FactionImage,
		SelectPortrait
	}

	public enum CampaignPopUpMessageActionType
	{
		Continue,
		EndCampaign
	}
}
