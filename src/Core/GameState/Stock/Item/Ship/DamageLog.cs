using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Tactical.Ship;
using static JALNERO.Data.GameState.ShipStateData;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Item.Ship
{
    /// <summary>
    /// Per-unit record of damage by attacking ships, turned into xp shares when the unit is
    /// destroyed.
    /// </summary>
    public class DamageLog
    {
        /// <summary>
        /// Example: a fighter that dealt half the hull earns 0.5 of the kill for its carrier, and
        /// the carrier gets 0.5 * maxXp * rate * 0.25.
        /// </summary>
        public static float carrierAwardFraction = 0.25f; // 25% goes to the carrier so it can regain lost xp
        // stores damage dealt (for this encounter) by individual ships
        // needed to work out the kill credit of xp awards
        public Dictionary<string, float> dehydratedDamageDealtBy = new Dictionary<string, float>();
        /// <summary>
        /// Live log keyed by ship; filled from the dehydrated string-keyed log by hydrate after
        /// loading.
        /// </summary>
        public Dictionary<ShipStock, float> damageDealtBy = new Dictionary<ShipStock, float>();
        private IStockHull itemWithHull;
        private float maxXp;
        private GameOptions gameOptions;
        private bool awardsXp;
        private float calculatedHullFraction;
        private Dictionary<OperationsControl, float> gatheredCarrierXp = new Dictionary<OperationsControl, float>();

        public DamageLog(IStockHull itemWithHull, float maxXp, State state, bool awardsXp)
        {
            this.itemWithHull = itemWithHull;
            this.maxXp = maxXp;
            this.gameOptions = state.gameOptions;
            this.awardsXp = awardsXp;
        }

        /// <summary>
        /// Clears list of attacker items in preparation of next encounter
        /// </summary>
        public void reset()
        {
            damageDealtBy.Clear();
        }

        /// <summary>
        /// Adds damage attribution to items that caused damage
        /// </summary>
        /// <param name="source">Ship that caused the damage</param>
        /// <param name="amount">Amount of damage to be assigned. Can be negative to reduce damage by</param>
        public void logDamageDealt(ShipStock source, float amount)
        {
            if (amount > 0)
            {
                // A single hit is capped at the max hull so one overkill shot cannot claim more
                // than a whole kill.
                if (amount > itemWithHull.getMaxHull())
                {
                    amount = itemWithHull.getMaxHull();
                }

                // A null source still passes the cap but is never recorded, so damage from unknown
                // sources earns no credit.
                if (source != null && !damageDealtBy.TryAdd(source, amount))
                {
                    damageDealtBy[source] += amount;
                }
            }
            else
            {
                if (amount < -itemWithHull.getMaxHull())
                {
                    amount = -itemWithHull.getMaxHull();
                }

                // When the log is empty Count is zero, so this divides by zero, but the loop below
                // then has nothing to touch. Repair is split evenly, e.g. 30 repaired over 3
                // attackers takes 10 from each.
                float repairPerShip = Mathf.Abs(amount) / damageDealtBy.Count;

                // Keys are copied to a list because the loop writes to the dictionary while
                // walking it.
                foreach (ShipStock item in damageDealtBy.Keys.ToList())
                {
                    damageDealtBy[item] -= repairPerShip;
                }

                tidyLog();
            }
        }

        /// <summary>
        /// Keeps only the entries with a positive damage dealt total
        /// </summary>
        private void tidyLog()
        {
            // Rebuilds the dictionary so attackers whose credit has been repaired to zero or below
            // drop out of the split.
            damageDealtBy = damageDealtBy.Where(x => x.Value > 0).ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        public void hydrate(Dictionary<string, ShipStock> ships)
        {
            reset();

            foreach (KeyValuePair<string, float> dehydratedDamage in dehydratedDamageDealtBy)
            {
                // Every saved ref name must be in the supplied ships, or the indexer throws; a ref
                // name appearing twice makes Add throw.
                damageDealtBy.Add(ships[dehydratedDamage.Key], dehydratedDamage.Value);
            }

            dehydratedDamageDealtBy.Clear();
        }
        
        public List<ShipTacticalStateData.DamageLogItemData> exportStateData()
        {
            List<ShipTacticalStateData.DamageLogItemData> dehydrated = new List<ShipTacticalStateData.DamageLogItemData>();

            foreach (KeyValuePair<ShipStock,float> keyValuePair in damageDealtBy)
            {
                dehydrated.Add(new ShipTacticalStateData.DamageLogItemData
                {
                    shipRefName = keyValuePair.Key.refName,
                    damageDealt = keyValuePair.Value
                });
            }

            return dehydrated;
        }
        
        public void importStateData(List<ShipTacticalStateData.DamageLogItemData> importedData)
        {
            reset();
            // Data stays string keyed until hydrate, because the ships may not exist yet during
            // import.
            dehydratedDamageDealtBy.Clear();

            for (int i = 0; i < importedData.Count; i++)
            {
                dehydratedDamageDealtBy.Add(importedData[i].shipRefName, importedData[i].damageDealt);
            }
        }

        public void awardXp()
        {
            if (awardsXp)
            {
                // compare individual contribution vs the whole
                float myMaxHull = itemWithHull.getMaxHull();
                // Reused across calls, so it is cleared before each kill's carrier totals are
                // gathered.
                gatheredCarrierXp.Clear();

                foreach (KeyValuePair<ShipStock, float> damageAmount in damageDealtBy)
                {
                    // put together a comparable fraction of the kill credit, as a factor of the destroyed item hull value
                    calculatedHullFraction = Mathf.Min(damageAmount.Value / myMaxHull, 1);

                    // Launched craft give up their whole share: it is summed per carrier and only
                    // the carrier fraction of it is paid out, nothing to the craft.
                    if (damageAmount.Key.ops != null && damageAmount.Key.ops.launchedFrom != null)
                    {
                        // gather the kill credit for the carrier that launched this ship
                        if (!gatheredCarrierXp.TryAdd(damageAmount.Key.ops.launchedFrom, calculatedHullFraction))
                        {
                            gatheredCarrierXp[damageAmount.Key.ops.launchedFrom] += calculatedHullFraction;
                        }
                    }
                    else
                    {
                        // xp goes to the ship itself, or to its squadron
                        if (damageAmount.Key.squadron == null)
                        {
                            damageAmount.Key.addXp(calculatedHullFraction * maxXp * gameOptions.xpRateGainModifier);
                        }
                        else
                        {
                            damageAmount.Key.addXpToSquadron(calculatedHullFraction * maxXp * gameOptions.xpRateGainModifier);
                        }
                    }
                }

                foreach (KeyValuePair<OperationsControl, float> carrierXp in gatheredCarrierXp)
                {
                    // Example: two craft from one carrier at 0.4 and 0.3 give 0.7 * maxXp * rate *
                    // 0.25 to that carrier.
                    float awardableOverflowAmount = carrierXp.Value * maxXp * gameOptions.xpRateGainModifier * carrierAwardFraction;
                    carrierXp.Key.databaseShip.shipStock.addXp(awardableOverflowAmount);
                }
            }
        }
    }
}
