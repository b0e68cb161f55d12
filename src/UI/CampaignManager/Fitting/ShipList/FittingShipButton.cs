/*
 * Shows one ship in a fitting ship list with its localized name, icon and a live hull bar. It can
 * be bound to a ShipStock alone, or to an OperationsControl whose hull it then tracks each frame.
 * updateForArrivedShip is an event handler that moves a stock-bound button to the arriving ship's
 * OperationsControl and detaches itself from the NewShip event. Highlighting compares against the
 * selected ship held by FittingUIService.
 */
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting.ShipList
{
    class FittingShipButton : MonoBehaviour, IPointerClickHandler, ISelectable
    {
        public OperationsControl ops;

        public ShipStock ss;

        public Text text;
        public Image icon;

        public Image healthBar;
        public Image healthBarBG;
        public Image spinner;
        public Image buttonImage;
        public Button button;

        public Image selectedImage;
        public GameObject go;
        

        public Hull h;
        
        public void init(ShipStock ss)
        {
            // Binds to stock only. ops and h stay unset, so Update leaves the hull bar alone.
            ShipData sd = ss.getGameData<ShipData>();
            this.text.text = Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName);
            this.icon.sprite = ss.getGameData<ShipData>().sprite;
            this.ss = ss;
        }

        public void init(OperationsControl ops)
        {
            this.ops = ops;
            // The name and icon come from the database ship's ShipData. Keeping the hull object
            // here is what lets Update draw the bar.
            ShipData sd = ops.databaseShip.shipData;
            this.text.text = Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName);
            this.icon.sprite = ops.databaseShip.shipData.sprite;
            this.h = this.ops.getHullObject();
            go = ops.gameObject;
        }
        
        public void updateForArrivedShip(object sender, GameEventArgs e)
        {
            // It only reacts to the event for its own stock. It unsubscribes before rebinding, so
            // later NewShip events no longer reach this button.
            if (e.ss == this.ss)
            {
                SupervisorService.GetInstance().events.NewShip -= updateForArrivedShip;
                this.init(e.ops);
            }
        }

        public void Update()
        {
            if (ops != null && this.h != null)
            {
                // The fill is current over maximum hull as a float, for example 30 of 120 gives
                // 0.25. The bar colour is chosen from that ratio for the Hull bar type.
                float ratio = (float) this.h.getHull() / (float) this.h.getMaxHull();
                this.healthBar.fillAmount = ratio;
                healthBar.color = Colors.getBarColor(ratio, Bars.Hull);
            }
        }

        public void OnPointerClick(PointerEventData data)
        {
        }
        

        public void updateHighlightState()
        {
            // The match is by reference to the ShipStock inside FittingUIService.selectedShip.
            if (FittingUIService.selectedShip.shipStock == this.ss)
            {
                selectedImage.gameObject.SetActive(true);
            }
            else
            {
                selectedImage.gameObject.SetActive(false);
            }
        }
    }
}
