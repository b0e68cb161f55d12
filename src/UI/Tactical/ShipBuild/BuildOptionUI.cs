/*
 * Shows one buildable loadout in the shipyard build panel, with its icon, name, optional hull name
 * and cost, and adds that loadout to the given build queue when clicked. init must run before any
 * pointer event, since the click and hover handlers use the loadout and queue it stores. Hovering
 * opens a delayed tooltip and leaving cancels it.
 */
using JALNERO.Core;
using JALNERO.UI.Buttons;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.ShipBuild;
using JALNERO.Data;
using JALNERO.Database.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipBuild {
	public class BuildOptionUI : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {
		public Image shipIcon;
		public TextMeshProUGUI shipName;
		public TextMeshProUGUI shipHullName;
		public TextMeshProUGUI shipCost;

		ShipData shipData;
		LoadoutData loadoutData;
		BuildQueue buildQueue;

		public ConfigurableAdvancedTooltip toolTip;
		private State state;

		void Start () {
		}

		void Update () {
		}

		public void init (LoadoutData loadout, BuildQueue buildQueue) {
			state = Service<SupervisorService>.GetInstance().match.state;
			// The ship type is resolved from the loadout's preset prefab name and supplies the
			// icon and hull name.
			shipData = GameDataGlobal.find<ShipData>(loadout.shipPresetData.shipPrefabName);

			shipIcon.sprite = shipData.renderedSprite;

			shipName.text = state.loadoutManager.getName(loadout, shipData);

            if (shipHullName != null) {
				// The hull label is shown only for non-default loadouts, whose own name comes from
				// the loadout manager.
				if (!state.loadoutManager.isDefault(loadout)) {
					shipHullName.gameObject.SetActive(true);
					shipHullName.text = Localize.GetText(shipData.getTranslationKey("displayName"), shipData.displayName);
				}  else {
					shipHullName.gameObject.SetActive(false);
				}
			}

			shipCost.text = state.loadoutManager.getPresetCost(loadout.shipPresetData).ToString();
			this.buildQueue = buildQueue;

			loadoutData = loadout;
		}

		public void OnPointerClick (PointerEventData data) {
			buildQueue.addItem(loadoutData);
		}

		public void OnPointerEnter(PointerEventData eventData) {
			toolTip.init((RectTransform)transform, loadoutData);
			toolTip.showWithDelay();
		}

		public void OnPointerExit(PointerEventData eventData) {
			toolTip.cancelShow();
		}
	}
}
