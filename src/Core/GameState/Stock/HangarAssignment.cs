/*
 * Tracks which fighter type sits in each hangar slot of one ship and prices changes to those
 * slots. The slot array is sized to the ship's hangar capacity. One constructor fills it from a
 * saved preset, the other with the cheapest fighter the ship's faction has unlocked. setSlot uses
 * getCost and charges the faction through the match State, which is obtained from the supervisor
 * service. setSlotFree writes a slot without any charge.
 */
using System.Linq;
using System.Collections.Generic;

using JALNERO.Data;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;

using UnityEngine;

namespace JALNERO.Core.GameState.Stock
{
    public class HangarAssignment
	{
        /// <summary>
        /// Indexed by hangar slot, with null for an empty slot; the array itself stays null when
        /// hangar capacity is 0.
        /// </summary>
        private ShipData[] slots;
        private ShipStock ship;
        /// <summary>
        /// Taken from the supervisor's current match and left null when no match exists; setSlot
        /// reads and changes funds through it.
        /// </summary>
        private State state;
        /// <summary>
        /// Share of the old fighter's price credited back when a slot is replaced, used by getCost.
        /// </summary>
        private float refundAmount = 0.5f;

		public HangarAssignment(ShipStock ship, ShipPresetData shipPresetData)
		{
            this.ship = ship;
            if (Service<SupervisorService>.GetInstance().match != null)
			{
                state = Service<SupervisorService>.GetInstance().match.state;
            }

            if (ship.getGameData<ShipData>().hangerCapacity > 0)
			{
                slots = new ShipData[ship.getGameData<ShipData>().hangerCapacity];
                
                // Preset entries whose hangarSlot is not below capacity are skipped; an empty
                // prefab name leaves the slot null, otherwise the name is looked up in global ship
                // data.
                for (int i = 0; i < shipPresetData.fighters.Count; i++)
                {
                    if (slots.Length > shipPresetData.fighters[i].hangarSlot)
                    {
                        if (shipPresetData.fighters[i].fighterPrefabName != "")
                        {
                            slots[shipPresetData.fighters[i].hangarSlot] = GameDataGlobal.find<ShipData>(shipPresetData.fighters[i].fighterPrefabName);
                        }
                        else
                        {
                            slots[shipPresetData.fighters[i].hangarSlot] = null;
                        }
                    }
                }
            }
        }

        public HangarAssignment(ShipStock ship, Tech tech)
		{
            this.ship = ship;
            if (Service<SupervisorService>.GetInstance().match != null)
			{
                state = Service<SupervisorService>.GetInstance().match.state;
            }
            if (ship.getGameData<ShipData>().hangerCapacity > 0)
            {
                slots = new ShipData[ship.getGameData<ShipData>().hangerCapacity];

                Faction f = ship.getFaction();
                List<ShipData> sd = tech.getAllUnlockedShips(f);
                ShipData cheapest = null;

                // Picks the lowest tradeCost among unlocked Fighter-class ships; the strict
                // comparison keeps the first one found when two costs tie.
                for (int i = 0; i < sd.Count; i++)
                {
                    if (sd[i].weightClass == WeightClass.Fighter)
                    {
                        if (cheapest == null)
                        {
                            cheapest = sd[i];
                        } else
                        {
                            if (cheapest.tradeCost > sd[i].tradeCost)
                            {
                                cheapest = sd[i];
                            }
                        }
                    }
                }

                // Every slot gets the same cheapest fighter, or all slots stay empty when the
                // faction has no unlocked fighter.
                if (cheapest != null)
                {
                    for (int i = 0; i < ship.getGameData<ShipData>().hangerCapacity; i++)
                    {
                        slots[i] = cheapest;
                    }
                }
                else
                {
                    for (int i = 0; i < ship.getGameData<ShipData>().hangerCapacity; i++)
                    {
                        slots[i] = null;
                    }
                }
            }
        }

        public float getRefundAmount()
        {
            return refundAmount;
        }

        public void setSlotFree(int slotId, ShipData shipData)
        {
            slots[slotId] = shipData;
        }

        /// <summary>
        /// Pays and writes the slot only when the faction's funds cover getCost; otherwise nothing
        /// changes and the caller gets no signal.
        /// </summary>
        public void setSlot(int slotId, ShipData shipData)
        {
            int cost = getCost(slotId, shipData);
            if(cost <= state.factionStates.getFunds(ship.getFaction().factionId))
            {
                state.factionStates.addToFunds(ship.getFaction().factionId, 0 - cost);
                slots[slotId] = shipData;
            }
        }

        /// <summary>
        /// Returns 0 when the slot is empty, or when it already holds newShipData and
        /// ignoreContents is false. Otherwise the price is new tradeCost times squadronSize, minus
        /// the refund on the old type. Example: old tradeCost 10, new tradeCost 20, squadronSize 3
        /// gives 60 minus round(10*3*0.5)=15, so 45. With withRefund false it is 60.
        /// </summary>
        public int getCost(int slotId, ShipData newShipData, bool withRefund = true, bool ignoreContents = false)
        {
            if (slots[slotId] != null && (newShipData != slots[slotId] || ignoreContents))
            {
                if (withRefund)
                {
                    return (newShipData.tradeCost * newShipData.squadronSize) - Mathf.RoundToInt((slots[slotId].tradeCost * newShipData.squadronSize) * refundAmount);
                }
                return (newShipData.tradeCost * newShipData.squadronSize);
            }
            return 0;
        }

        public ShipData getSlot(int slotId)
        {
            return slots[slotId];
        }

        public ShipData[] getSlots()
        {
            // A ship without hangar capacity gets an empty array stored here; ToArray hands
            // callers a new array, so changing it does not change the slots.
            if (slots == null)
                slots = new ShipData[0];
            return slots.ToArray();
        }
	}
}
