/*
 * Drives the shipyard build panel. It lists one build option for each loadout the local player can
 * build at the selected shipyard. It also mirrors that shipyard's build queue as a highlighted
 * current item, up to maxQueueItems further queue rows, and blank filler rows. init binds the
 * panel to a shipyard and build manager and has to run before Start, which reads the build
 * manager's queue. Queue rows are rebuilt whenever a build queue change event names this shipyard;
 * old rows are hidden at once and destroyed a second later. The inactive background fades in while
 * the queue is empty and out while it holds items.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.ShipBuild;
using JALNERO.Data;
using JALNERO.Database.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.Events;

namespace JALNERO.UI.Tactical.ShipBuild {
	public class BuildManagerUIController : MonoBehaviour {
		public BuildManager buildManager; 
		public Dictionary<ShipStock, List<BuildData>> shipYardData;
		public ShipStock shipyard;

		public TextMeshProUGUI systemName;

		public Image stationImage;

		public BuildOptionUI buildItemTemplate;
		public BuildQueueUIItem buildQueueItemTemplate;
		public BuildQueueUIItem currentItemTemplate;
		public GameObject blankTemplate;
		public BuildQueueUIItem currentItem;

		public List<BuildOptionUI> listedBuildableItems = new List<BuildOptionUI>();
		public List<BuildQueueUIItem> listedBuildQueueItems = new List<BuildQueueUIItem>();
		public List<GameObject> blankItems = new List<GameObject>();

		/// <summary>
		/// Rows taken off the queue view wait here, hidden, until clearQueueListAfterDelay destroys
		/// them; clearQueueList is what fills this list.
		/// </summary>
		public List<BuildQueueUIItem> listedBuildQueueItemsToDestroy = new List<BuildQueueUIItem>();
		public List<GameObject> blankItemsToDestroy = new List<GameObject>();
		/// <summary>
		/// Cap on plain queue rows; the current item row is not counted, and blanks pad the listed
		/// rows up to this number.
		/// </summary>
		public int maxQueueItems = 4;

		public GameObject noShipyardsMessage;
		public GameObject interfaceContainer;

		/// <summary>
		/// Unlocked-ship count seen when the buildable list was last built; OnEnable compares it
		/// with a fresh count to decide whether to rebuild.
		/// </summary>
		int lastUnlockedShipsCount;
		int unlockedShipsCount;

		[Header("Inactive BG")]
		public CanvasGroup inactiveBg;
		/// <summary>
		/// Alpha the inactive background eases toward in Update: rebuildQueue sets 0 while the
		/// queue has items and 1 while it is empty.
		/// </summary>
		public float targetInactiveBgAlpha;

		//When the selected shipyard changes.
		//e.g. Player selects and clicks another shipyard or builds a shipyard (is currently the default selected).
		public void init (ShipStock shipyard, global::JALNERO.Core.Tactical.ShipBuild.BuildManager buildManager) {
			this.buildManager = buildManager;
			this.shipyard = shipyard;

			stationImage.sprite = shipyard.getGameData<ShipData>().renderedSprite;

			// The system label is looked up from the location's starmap translation key with
			// "/displayName" appended, and the location's own name is passed along with it.
			string nameKey = Service<SupervisorService>.GetInstance().match.state.campaignPackage.starmapData.getStarmapDataTranslationKey(shipyard.getLocation().refName) + "/" + "displayName";

			systemName.text = Localize.GetText(nameKey, shipyard.getLocation().name);

			// The list is built for buildManager.shipyard rather than the shipyard argument;
			// setupForShipyard skips the build when that is null.
			setupForShipyard(buildManager.shipyard);

			// Recorded after the list is built, so OnEnable only rebuilds when later tech unlocks
			// change the count.
			lastUnlockedShipsCount = Service<SupervisorService>.GetInstance().match.state.tech.getAllUnlockedShipsCount(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
		}

		void Start () {
			// Templates are hidden so that only the clones made from them show in the layout.
			buildItemTemplate.gameObject.SetActive(false);
			buildQueueItemTemplate.gameObject.SetActive(false);
			currentItemTemplate.gameObject.SetActive(false);
			blankTemplate.SetActive(false);
			// Subscribed here and removed in OnDestroy, so the handler keeps running while the
			// component is disabled.
			Service<SupervisorService>.GetInstance().events.BuildQueueChange += buildQueueChangeHandler;
			// A queue that already holds items when the panel starts gets a change event raised
			// for this shipyard, so its rows are drawn without waiting for the next change.
			if(buildManager.buildQueue.buildQueueItems.Count>0) {
				Service<GameEvents>.GetInstance().FireBuildQueueChange(shipyard);
			}
		}

		private void OnEnable () {
			// Snaps the background straight to its target so a reopened panel does not fade from a
			// stale alpha.
			inactiveBg.alpha = targetInactiveBgAlpha;
			unlockedShipsCount = Service<SupervisorService>.GetInstance().match.state.tech.getAllUnlockedShipsCount(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction);
			if (shipyard != null) {
				// Example: init stored 5 unlocked ships and a sixth is unlocked while the panel is
				// hidden; on enable 6 differs from 5, so the list is rebuilt and 6 becomes the
				// stored count.
				if (unlockedShipsCount != lastUnlockedShipsCount) {
					initList(shipyard);
					lastUnlockedShipsCount = unlockedShipsCount;
				}
			}
		}

		public void Update () {
			// Closes deltaTime*10 of the remaining gap each frame; at 60 fps that is about a sixth
			// per frame, so the fade settles within about half a second.
			inactiveBg.alpha = Mathf.Lerp(inactiveBg.alpha, targetInactiveBgAlpha, Time.deltaTime * 10f);
		}

		void OnDestroy () {
			Service<SupervisorService>.GetInstance().events.BuildQueueChange -= buildQueueChangeHandler;
		}

		public void buildQueueChangeHandler (object sender, JALNERO.Core.Events.Args.GameEventArgs e) {
			// Queue changes for other shipyards are ignored.
			if (e.ss == shipyard) {
				rebuildQueue(e.ss);
			}
		}

		//Currently sets up the build interface with shipyard selected and initiaises the dynamic list of buildable items.
		public void setupForShipyard (ShipStock newShipyard) {
			if (newShipyard != null) {
				initList(newShipyard);
			}
		}

		/// <summary>
		/// Destroys and recreates one option for each loadout of every ship type that is unlocked
		/// for the local player faction and whose weight class the build manager reports as
		/// buildable, then redraws the queue. With no build data, the no-shipyards message replaces
		/// the interface and the queue rows are left as they were.
		/// </summary>
		public void initList (ShipStock newShipyard) {
			List<BuildData> availableBuildData = buildManager.shipYardData;
			
			clearBuildableList();

			if (availableBuildData != null && availableBuildData.Count > 0) {
				noShipyardsMessage.SetActive(false);
				interfaceContainer.SetActive(true);

				List<WeightClass> buildableWeightClasses = buildManager.getWeightClasses(availableBuildData);

				Match match = Service<SupervisorService>.GetInstance().match;

				foreach (var item in ShipData.list) {
					if (match.state.tech.isUnlocked(match.state.factionStates.localPlayerFaction, item.Value) &&
						buildableWeightClasses.Contains(item.Value.weightClass)) {
						List<LoadoutData> loadouts = Service<SupervisorService>.GetInstance().match.state.loadoutManager.getLoadouts(item.Value.prefabName);
						for (var i = 0; i < loadouts.Count; i++) {
							BuildOptionUI listedBuildOption = UIController.createFromTemplate(buildItemTemplate.gameObject, true, true).GetComponent<BuildOptionUI>();
							listedBuildOption.init(loadouts[i], buildManager.buildQueue);       //This is essentially getting the build queue list
							listedBuildableItems.Add(listedBuildOption);
						}
					}
				}

				rebuildQueue(newShipyard);
			} else {
				noShipyardsMessage.SetActive(true);
				interfaceContainer.SetActive(false);
			}

		}

		/// <summary>
		/// Redraws queue rows from the build manager's queue. The head item gets the current-item
		/// row, reused while it still shows that same item and has not completed. The head also
		/// gets a plain row when it builds more than one unit, and each later item gets one, until
		/// maxQueueItems rows exist; blanks fill the rest. Example: three items with a head count
		/// of 1 give a current row, two plain rows and two blanks.
		/// </summary>
		public void rebuildQueue (ShipStock newShipyard) {
			clearQueueList();

			BuildQueue activeQueue = buildManager.buildQueue;

			for (int i = 0; i < activeQueue.buildQueueItems.Count; i++) {
				if (i == 0) {
					if (currentItem != null) {
						// A completed current row, or one showing a different head item, is
						// dropped so a fresh one is made below.
						if (currentItem.isInCompletedState || currentItem.buildQueueItem != activeQueue.buildQueueItems[i]) {
							currentItem = null;
						}
					}

					if (currentItem == null) {
						currentItem = UIController.createFromTemplate<BuildQueueUIItem>(currentItemTemplate.gameObject, true, true);
						currentItem.gameObject.SetActive(true);
						currentItem.init(activeQueue.buildQueueItems[i]);
					}
				}

				// Parsed as (i == 0 && buildCount > 1) || i > 0.
				if (i == 0 && activeQueue.buildQueueItems[i].buildCount > 1 || i > 0) {
					if (listedBuildQueueItems.Count < maxQueueItems) {
						BuildQueueUIItem listedBuildQueueItem = UIController.createFromTemplate<BuildQueueUIItem>(buildQueueItemTemplate.gameObject, true, true);

						listedBuildQueueItem.init(activeQueue.buildQueueItems[i]);
						listedBuildQueueItems.Add(listedBuildQueueItem);
					}
				}
			}
			//This deals with empty slots.
			updateBlanks(Mathf.Max(0, Mathf.Abs(maxQueueItems - listedBuildQueueItems.Count)));

			if (listedBuildQueueItemsToDestroy.Count > 0) {
				for (int i = 0; i < listedBuildQueueItemsToDestroy.Count; i++) {
					// Hidden old rows are moved to the end of the sibling order until the delayed
					// destroy one second later.
					listedBuildQueueItemsToDestroy[i].transform.SetAsLastSibling();
				}
				// Each rebuild schedules its own call; the first call to fire destroys every row
				// pending at that moment, and later calls find less or nothing left.
				LeanTween.delayedCall(1f, clearQueueListAfterDelay);
			}

			if (buildManager.buildQueue.buildQueueItems.Count > 0) {
				targetInactiveBgAlpha = 0f;
			} else {
				targetInactiveBgAlpha = 1f;
			}
		}

		/// <summary>
		/// Option objects are destroyed at once, unlike queue rows, which are destroyed after a
		/// delay.
		/// </summary>
		public void clearBuildableList () {
			for (int i = 0; i < listedBuildableItems.Count; i++) {
				Destroy(listedBuildableItems[i].gameObject);
			}
			listedBuildableItems.Clear();
		}

		void updateBlanks (int required) {
			// Keeps blanks with an index below required and destroys the rest; example: three
			// blanks with required 1 removes indices 1 and 2.
			if (required < blankItems.Count) {
				blankItemsToDestroy.Clear();
				for (int i = 0; i < blankItems.Count; i++) {
					if (i + 1 > required) {
						blankItemsToDestroy.Add(blankItems[i]);
					}
				}
				// Removal happens in a second pass so blankItems is not changed while the first
				// loop walks it.
				for (int i = 0; i < blankItemsToDestroy.Count; i++) {
					blankItems.Remove(blankItemsToDestroy[i]);
					Destroy(blankItemsToDestroy[i]);
				}
			} else if (required > blankItems.Count) {
				int totalToCreate = required - blankItems.Count;
				for (int i = 0; i < totalToCreate; i++) {
					blankItems.Add(UIController.createFromTemplate(blankTemplate, true, true));
				}
			}

			// Every blank is pushed to the end of the sibling order so the blanks follow the queue
			// rows.
			for (int i = 0; i < blankItems.Count; i++) {
				blankItems[i].transform.SetAsLastSibling();
			}
		}

		/// <summary>
		/// Hides each listed row and hands it to the pending-destroy list instead of destroying it
		/// now; rebuildQueue schedules the actual destroy.
		/// </summary>
		public void clearQueueList () {
			for (int i = 0; i < listedBuildQueueItems.Count; i++) {
				listedBuildQueueItems[i].gameObject.SetActive(false);
				listedBuildQueueItemsToDestroy.Add(listedBuildQueueItems[i]);
			}
			listedBuildQueueItems.Clear();
		}

		/// <summary>
		/// Destroys every pending row and empties the list.
		/// </summary>
		public void clearQueueListAfterDelay () {
			for (int i = 0; i < listedBuildQueueItemsToDestroy.Count; i++) {
				Destroy(listedBuildQueueItemsToDestroy[i].gameObject);
			}
		
			listedBuildQueueItemsToDestroy.Clear();
		}
	}
}
