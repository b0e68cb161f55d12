/*
 * Unity component that pairs a carrier's ship stock with the Image that displays it.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.GameState.Stock;

namespace JALNERO.Core.Tactical.UI.CarrierManager {
    public class CarrierItem : MonoBehaviour {
        public Image carrierImage;
        public ShipStock carrier;
    }
}
