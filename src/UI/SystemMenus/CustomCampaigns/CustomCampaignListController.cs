/*
 * Lists user and stock campaigns, tracks the selected one and starts it or returns to the system
 * menu. Every OnEnable rebuilds both lists from CampaignPackage: it destroys earlier items, clones
 * a template for each package and clears the selection. Item clicks call selectCampaign, which
 * highlights the matching row and enables Start; startClicked then launches the selected campaign.
 */
using JALNERO.Data;
using JALNERO.Sys;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.SystemMenus.CustomCampaigns
{
public class CustomCampaignListController : MonoBehaviour
{
	public CustomCampaignItem userCampaignItemTemplate;
	public CustomCampaignItem stockCampaignItemTemplate;
	public GameObject userCampaignListContainer;
	public GameObject stockCampaignListContainer;
	private CampaignData selectedCampaign;
	public HomeScreenMenuController homeScreenMenuController;
	public SystemMenuController systemMenuController;
	public Button startButton;
	public GameObject noCampaigns;
	public GameObject customTab;

	public void OnEnable()
	{
		// In demo builds the custom campaigns tab is hidden.
		if(Service<SystemService>.GetInstance().runAsDemo())
		{
			customTab.SetActive(false);
		}
		else
		{
			customTab.SetActive(true);
		}

		CampaignPackage.init();
		userCampaignItemTemplate.gameObject.SetActive(false);
		stockCampaignItemTemplate.gameObject.SetActive(false);

		noCampaigns.SetActive(false);

		// The selection is cleared before rebuilding, so Start stays hidden until a new row is
		// chosen.
		selectCampaign(null);
		startButton.gameObject.SetActive(false);

		// Unity's Destroy takes effect at the end of the frame, so old rows still exist while the
		// new ones are added.
		clearList();

		foreach(KeyValuePair<string, CampaignPackage> pair in CampaignPackage.customCampaigns)
		{
			addCampaignItemToList(pair.Value, userCampaignListContainer.gameObject.transform);
		}

		if(CampaignPackage.customCampaigns.Count == 0)
			noCampaigns.SetActive(true);

		// Only selectable stock campaigns are listed. Those marked hideInBuilds still appear when
		// running in the editor.
		foreach(KeyValuePair<string, CampaignPackage> pair in CampaignPackage.stockCampaigns)
		{
			if (pair.Value.campaignData.isSelectable)
            {
				if((!pair.Value.campaignData.hideInBuilds) || Application.isEditor)
					addCampaignItemToList(pair.Value, stockCampaignListContainer.gameObject.transform);
			}
		}
	}

	private void addCampaignItemToList(CampaignPackage cp, Transform listParent)
	{
		// Any parent other than the user container gets the stock template.
		CustomCampaignItem template = (listParent == userCampaignListContainer.transform) ? userCampaignItemTemplate : stockCampaignItemTemplate;
		GameObject newCampaignItem = UIController.createFromTemplate(template.gameObject, true, true);
		newCampaignItem.transform.SetParent(listParent);

		var itemCS = newCampaignItem.GetComponent<CustomCampaignItem>();
		itemCS.init(cp);
	}

	private void clearList()
	{
		// The true argument also returns inactive children; the templates are found this way and
		// skipped by reference.
		var items = userCampaignListContainer.GetComponentsInChildren<CustomCampaignItem>(true);
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] != userCampaignItemTemplate)
			{
				UnityEngine.Object.Destroy(items[i].gameObject);
			}
		}

		items = stockCampaignListContainer.GetComponentsInChildren<CustomCampaignItem>(true);
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] != stockCampaignItemTemplate)
			{
				UnityEngine.Object.Destroy(items[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Rows are matched by CampaignData reference, so passing null unhighlights every row. This
	/// overload returns only active components, so the inactive templates are left out.
	/// </summary>
	public void selectCampaign(CampaignData cd)
	{
		selectedCampaign = cd;

		CustomCampaignItem[] items = userCampaignListContainer.GetComponentsInChildren<CustomCampaignItem>();
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] != userCampaignItemTemplate)
			{
				if(items[i].campaignData == cd)
				{
					items[i].setSelected(true);
				}
				else
				{
					items[i].setSelected(false);
				}
			}
		}

		items = stockCampaignListContainer.GetComponentsInChildren<CustomCampaignItem>();
		for(int i = 0; i < items.Length; i++)
		{
			if(items[i] != userCampaignItemTemplate)
			{
				if(items[i].campaignData == cd)
				{
					items[i].setSelected(true);
				}
				else
				{
					items[i].setSelected(false);
				}
			}
		}

		if(cd != null)
		{
			startButton.gameObject.SetActive(true);
			startButton.interactable = true;
		}
		else
		{
			// With no selection the Start button is made non-interactable, but its visibility is
			// left as it was.
			startButton.interactable = false;
		}


	}

	/// <summary>
	/// Needs a selection, since it reads selectedCampaign.campaignId; selectCampaign keeps Start
	/// non-interactable while nothing is selected.
	/// </summary>
	public void startClicked()
	{
		homeScreenMenuController.launchCustomCampaignGame(selectedCampaign.campaignId);
	}

	/// <summary>
	/// Hides this list and returns the system menu to its NewGame state.
	/// </summary>
	public void cancelClicked()
	{
		this.gameObject.SetActive(false);
		systemMenuController.setState(SystemMenuController.States.NewGame);
	}
}
}
