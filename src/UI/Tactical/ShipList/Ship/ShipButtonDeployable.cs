/*
 * List entry for a ship that can still be deployed. It reuses ShipButton's shared setup and
 * details panel but shows the command point cost instead of an order icon. It does not subscribe
 * to NewShip and never binds to a live ship. A left click sends a deploy-queue request for the
 * stock. A limit-reached label, on or off according to limitReached, which only
 * updateDeployLimitUI sets from outside counts, is refreshed in Update.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database;
using JALNERO.Database.Localization;
using UnityEngine;
using UnityEngine.EventSystems;


namespace JALNERO.UI.Tactical.ShipList.Ship {
    public class ShipButtonDeployable: ShipButton {

        public GameObject limitReachedLabel;
        public GameObject limitReachedLabelMouseOver;
        /// <summary>
        /// Set only by updateDeployLimitUI; Update turns it into the label state.
        /// </summary>
        public bool limitReached = false;

        public override void init(ShipStock ss)
        {
            loadoutManager = Service<SupervisorService>.GetInstance().match.state.loadoutManager;

            ds = new DatabaseShip(ss);
            commonInit(ds);

            orderIcon.gameObject.SetActive(false);
            commandPointCost.gameObject.SetActive(true);
            commandPointCost.text = ds.shipData.commandPointCost.ToString();

            // The hull bar is shown only for a damaged ship. For example, 80 of 100 gives 0.8 and
            // shows the bars, while 1 exactly hides them both.
            float health = ((float)ss.getHull() / (float)ss.getMaxHull());
            this.healthBar.fillAmount = health;
            this.healthBar.color = Colors.getBarColor(health, Bars.Hull);

            if(health == 1)
            {
                healthBar.gameObject.SetActive(false);
                healthBarBG.gameObject.SetActive(false);
            }
            else {
                healthBar.gameObject.SetActive(true);
                healthBarBG.gameObject.SetActive(true);
            }


            this.limitReachedLabel.SetActive(false);
            this.limitReachedLabelMouseOver.SetActive(false);
        }
        /// <summary>
        /// Replaces the base Update entirely, since there is no ops or hull to read here.
        /// </summary>
        public override void Update()
        {
            setButtonActive();

			if(isOverDetails || isOverButton)
			{
				activateDetails();
			}
			else
			{
				deactivateDetails();
			}

            // While hovered, only the mouse-over label follows limitReached and the plain label
            // keeps its last state; otherwise the plain label follows limitReached and the
            // mouse-over label is hidden.
            if(this.isOverButton)
            {
                if(this.limitReached)
                {
                    if(!this.limitReachedLabelMouseOver.activeSelf)
                    {
                        this.limitReachedLabelMouseOver.SetActive(true);
                    }
                }
                else {
                    if(this.limitReachedLabelMouseOver.activeSelf)
                    {
                        this.limitReachedLabelMouseOver.SetActive(false);
                    }
                }
            }
            else
            {
                if(this.limitReachedLabel.activeSelf != this.limitReached)
                {
                    this.limitReachedLabel.SetActive(this.limitReached);
                }

                if(this.limitReachedLabelMouseOver.activeSelf)
                {
                    this.limitReachedLabelMouseOver.SetActive(false);
                }
            }
        }
        public override void OnPointerClick(PointerEventData data)
		{
			switch(data.button)
			{
				case PointerEventData.InputButton.Left:
					if (this.button.interactable && isActive)
					{
                        // Deploying is requested through the supervisor's events rather than done
                        // here; there is no selection or multi-press handling.
                        Service<SupervisorService>.GetInstance().events.FireDeployQueueAddRequest(this.ds.shipStock);
					}
					break;
				case PointerEventData.InputButton.Right:
					break;
				case PointerEventData.InputButton.Middle:
					break;
			}
		}

		/// <summary>
		/// Only the hover flag is set; ShipSelection.overButton is left untouched, unlike in the
		/// base class.
		/// </summary>
		public override void OnPointerEnter(PointerEventData data)
		{
            this.isOverButton = true;
		}

		public override void OnPointerExit(PointerEventData data)
		{
            this.isOverButton = false;
		}

        public void updateDeployLimitUI(Dictionary<ShipData, int> typeCounts)
        {
            // A deployLimit of 0 or less means no limit and skips the lookup. With a limit of 2
            // and a count of 2 the limit is reached. When the limit is positive, typeCounts must
            // hold this ship data, because the indexer is read directly.
            if(this.ds.shipData.deployLimit > 0 && typeCounts[this.ds.shipData] >= this.ds.shipData.deployLimit)
            {
                this.limitReached = true;
            }
            else
            {
                this.limitReached = false;
            }
        }
    }
}
