/*
 * Shows a compact build status for a shipyard's build manager. Each frame it picks one of three
 * panels: no yard when the manager has no shipyard data, busy when the queue has items, and idle
 * otherwise. While busy, it shows the head item's sprite and fills a bar with that item's
 * completion. init must supply the build manager before the first Update.
 */
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.ShipBuild;
using JALNERO.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipBuild {
	public class BuildProgressUIController : MonoBehaviour {
	
		public BuildManager buildManager; 
		public ShipStock shipyard;

		public Image barValue;
		public Image itemImage;

		public GameObject busyContainer;
		public GameObject idleContainer;
		public GameObject noYardContainer;

		[Header("Inactive BG")]
		public CanvasGroup inactiveBg;
		public float targetInactiveBgAlpha;

		public void init (ShipStock shipyard, BuildManager buildManager) {
			this.buildManager = buildManager;
			this.shipyard = shipyard;
		}

		public void Update () {
			if(buildManager.shipYardData == null) {
				// Each branch checks activeSelf first, so SetActive calls happen only when the
				// displayed state changes.
				if(!noYardContainer.activeSelf) {
					busyContainer.SetActive(false);
					idleContainer.SetActive(false);
					noYardContainer.SetActive(true);
				}
			} else {
				if ((buildManager.buildQueue.buildQueueItems.Count > 0)) {
					if (!busyContainer.activeSelf) {
						busyContainer.SetActive(true);
						idleContainer.SetActive(false);
						noYardContainer.SetActive(false);
					}

					if (itemImage.sprite != buildManager.buildQueue.buildQueueItems[0].shipData.renderedSprite) {
						itemImage.sprite = buildManager.buildQueue.buildQueueItems[0].shipData.renderedSprite;
					}
		
					barValue.fillAmount = buildManager.buildQueue.buildQueueItems[0].getCompletionAmount();

				} else {
					if (!idleContainer.activeSelf) {
						busyContainer.SetActive(false);
						idleContainer.SetActive(true);
						noYardContainer.SetActive(false);
					}
				}
			}
		}
	}
}
