/*
 * Holds one stored list entry: its position, a squadron and a fighter type.
 */
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;

namespace JALNERO.UI.Tactical.CarrierManager {
    public class StoredListStateItem {
        public int position;
        
        public Squadron squadron;
        public ShipData fighterType;
    }
}
