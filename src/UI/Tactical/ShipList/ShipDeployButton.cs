/*
 * List entry for one ship waiting in hyperspace. init fills in the name, sprite and hull from the
 * ShipStock, and Update draws the hull bar. A click marks the ship as queued to jump and asks the
 * supervisor to add it to the deploy queue.
 */
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using JALNERO.UI.Tactical.ShipUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
namespace JALNERO.UI.Tactical.ShipList
{

    class ShipDeployButton : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler {
        public ShipStock ss;

        public Text text;
        public Image icon;
        public Image healthBar;

        public float hull;
        public void init(ShipStock ss) {
            this.ss = ss;

            ShipData sd = ss.getGameData<ShipData>();

            text.text = Database.Localization.Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName);
            icon.sprite = sd.sprite;

            // Hull is read once here. Update divides this stored value by the live max hull, so
            // 300 of 400 gives a 0.75 fill.
            hull = ss.getHull();
        }

        public void Update() {
            // Update can run before init, so the bar is left alone until a stock has been
            // assigned.
            if (ss != null) {
                float percent = hull / ss.getMaxHull();
                healthBar.fillAmount = percent;
                healthBar.color = Colors.getBarColor(percent, Bars.Hull);
            }
        }

        void UnityEngine.EventSystems.IPointerClickHandler.OnPointerClick(UnityEngine.EventSystems.PointerEventData data) {
            ss.jumpQueued = true;
            Service<SupervisorService>.GetInstance().events.FireDeployQueueAddRequest(ss);
        }
    }
}
