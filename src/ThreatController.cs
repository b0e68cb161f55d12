/*
 * Shows the campaign threat level as a row of dit images, and hides itself when the campaign's
 * threat meter is off or marked hidden. On each tick of a Ticker built with 0.25, it resizes the
 * row if maxThreat changed and clamps the threat to 1..maxThreat. It then adds or removes one dit
 * toward that count, so a large change takes several ticks.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Data;
using JALNERO.UI;
using UnityEngine.UI;


public class ThreatController : MonoBehaviour
{

	public int maxThreat = 10;
	public int currentThreat = 1;

	public RectTransform threatDit;

	int oldMaxThreat = 0;

	public RectTransform threatContainer;
	public HorizontalLayoutGroup threatGraphHorizontalLayout;
	public LayoutElement threatGraphLayoutElement;

	public List<GameObject> threatDits;

	Ticker ditUpdate;

	State state;

	// Use this for initialization
	void Start()
	{
		ditUpdate = new Ticker(0.25f);
		// The template dit stays hidden, and addDit creates each shown dit from it.
		threatDit.gameObject.SetActive(false);

		state = Service<SupervisorService>.GetInstance().match.state;

		gameObject.SetActive(state.campaignPackage.campaignData.threatMeter && !state.campaignPackage.campaignData.threatMeterHidden);
	}

	// Update is called once per frame
	void Update()
	{
		currentThreat = state.campaign.threatLevel;

		if (ditUpdate.tick(true))
		{
			if (maxThreat != oldMaxThreat)
			{
				oldMaxThreat = maxThreat;
				// Width is the dit widths plus the gaps between them plus the padding. For
				// example, 10 dits of 8 with spacing 2 and padding 4 + 4 gives 80 + 18 + 8 = 106.
				threatGraphLayoutElement.preferredWidth = ((threatDit.sizeDelta.x * maxThreat) + (threatGraphHorizontalLayout.spacing * (maxThreat - 1)) + threatGraphHorizontalLayout.padding.left + threatGraphHorizontalLayout.padding.right);
			}

			if(currentThreat < 1)
			{
				currentThreat = 1;
			}
			else if (currentThreat > maxThreat)
			{
				currentThreat = maxThreat;
			}

			if (threatDits.Count < currentThreat)
			{
				addDit();
			}
			else if (threatDits.Count > currentThreat)
			{
				removeDit();
			}
		}
	}

	private void addDit()
	{
		threatDits.Add(UIController.createFromTemplate(threatDit.gameObject, true, true));
	}

	private void removeDit()
	{
		Destroy(threatDits[threatDits.Count - 1]);
		threatDits.RemoveAt(threatDits.Count - 1);
	}
}
