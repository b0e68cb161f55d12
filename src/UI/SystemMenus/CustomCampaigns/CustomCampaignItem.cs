/*
 * Fills one campaign row from a CampaignPackage, with localized name and description, author
 * details and image, and reports clicks to the list controller, which marks the selected row
 * through setSelected.
 */
using JALNERO.Data;
using JALNERO.Database.Localization;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus.CustomCampaigns
{
public class CustomCampaignItem : MonoBehaviour
{
	public Image image;
	public TextMeshProUGUI campaignName;
	public TextMeshProUGUI details;
	public TextMeshProUGUI description;
	public CustomCampaignListController customCampaignListController;
	public CampaignData campaignData;
	public GameObject selected;

	#region INIT
	public void init(CampaignPackage campaignPackage)
	{
		campaignData = campaignPackage.campaignData;

		// The raw field is passed as the second argument to Localize.GetText alongside the
		// translation key.
		campaignName.text = Localize.GetText(campaignData.getTranslationKey("displayName"), campaignData.displayName);

		// Name and email are joined with " - ", and an empty one is skipped. When both are empty,
		// details keeps the text it came with from the template.
		if(campaignData.campaignAuthorName != "" || campaignData.campaignAuthorEmail != "")
		{
			var detailsString = new List<string>();
			if(campaignData.campaignAuthorName != "")
				detailsString.Add(campaignData.campaignAuthorName);

			if(campaignData.campaignAuthorEmail != "")
				detailsString.Add(campaignData.campaignAuthorEmail);

			details.text = string.Join(" - ", detailsString.ToArray());
		}

		description.text = Localize.GetText(campaignData.getTranslationKey("campaignDescription"), campaignData.campaignDescription);

		var campIm = campaignPackage.getCampaignImage();
		// Without a campaign image the template's sprite stays.
		if(campIm != null) 
		{
			image.sprite = campIm;
		}

		selected.SetActive(false);
	}
	#endregion

	public void selectCampaign()
	{
		customCampaignListController.selectCampaign(campaignData);
	}

	public void setSelected(bool isSelected)
	{
		selected.SetActive(isSelected);
	}


}
}
