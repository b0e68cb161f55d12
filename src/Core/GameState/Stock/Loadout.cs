/*
 * Records which module or turret data sits on which ship port, and keeps every Loadout in a static
 * registry grouped by ShipData. The constructor registers the instance, getForShipData reads a
 * group back and remove takes an instance out. set rebuilds the item list by passing each attached
 * stock item through add.
 */
using System.Collections.Generic;
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock
{
    public class Loadout
    {
        public ShipData shipData;
        public string name;
        private static Dictionary<ShipData, List<Loadout>> listByShip = new Dictionary<ShipData, List<Loadout>>();
        private List<LoadoutItem> items = new List<LoadoutItem>();

        public Loadout(ShipData sd)
        {
            shipData = sd;
            if (!listByShip.ContainsKey(sd))
            {
                listByShip.Add(sd, new List<Loadout>());
            }
            listByShip[sd].Add(this);
        }

        public static List<Loadout> getForShipData(ShipData sd)
        {
            // An unknown ShipData gets a new empty list, and that list is not stored in the
            // registry.
            return listByShip.ContainsKey(sd) ? listByShip[sd] : new List<Loadout>();
        }

        public void add(StockItemAttachable sia)
        {
            var item = new LoadoutItem();
            // These are exact type checks, so a subclass or any other type leaves item.item null
            // while the port number is still recorded.
            if (sia.GetType() == typeof(ModuleStock))
            {
                ModuleStock mStock = (ModuleStock) sia;
                item.item = mStock.getGameData<ModuleData>();
            }
            else if (sia.GetType() == typeof(TurretStock))
            {
                TurretStock mStock = (TurretStock) sia;
                item.item = mStock.getGameData<TurretData>();
            }

            item.portNumber = sia.getAttachedShipPort();
            items.Add(item);
        }

        public void set(List<StockItemAttachable> itemList)
        {
            items.Clear();
            for (int i = 0; i < itemList.Count; i++)
            {
                add(itemList[i]);
            }
        }

        public static void remove(Loadout l)
        {
            listByShip[l.shipData].Remove(l);
        }

        public List<LoadoutItem> getItems()
        {
            return items;
        }
    }
}
