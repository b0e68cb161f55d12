/*
 * Caches one ship's combat stat buffs, built from its always-on modules, timed tactical buffs and
 * veterancy. Each cached value holds -1 until a getter computes it, and clearBuffCache resets them
 * all. Timed buffs are stored with their end time in map time. tacticalUpdate drops the expired
 * ones, clears the cache and rebuilds the summed timed Effect. refresh rebuilds the module, turret
 * and static-buff lists from the ship stock; the constructor calls it so the getters never loop
 * over a null module array.
 */
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using UnityEngine;
using System.Collections.Generic;
 using System.Linq;

namespace JALNERO.Database
{

#region Cached SystemsController

	[System.Serializable]
	public class Systems
	{
		public JALNERO.Core.GameState.Stock.ShipStock   shipStock;
		private int cached_modulePortCount;
		private Dictionary<PortSizes, int> cached_modulePortCounts = new Dictionary<PortSizes, int>();

		/// <summary>
		/// Each float from here to accuracyBuff uses -1 to mean not yet computed, and its getter
		/// fills it on the next call.
		/// </summary>
		private float magazineBuff;
		private float ammoStorageBuff;
		private float capacitorBuff;
		private float maxHullBuff;
		private float sensorRangeBuff;
		private float fireRateBuff;
		private float reloadRateBuff;
		private float hullRegenPerSec;
		private float maxSpeedBuff;
		private float maxTurnSpeedBuff;
		private float negatedDamageValue;
		private float damageBuff;
		private float accuracyBuff;

		public JALNERO.Core.Tactical.Ship.ModuleController[] modules;
		public List<TurretStock> turrets;

		public List<Effect> staticBuffs;
		public Dictionary<Effect, float> temporaryBuffs = new Dictionary<Effect, float>(); //stores the effect paired with
		// its end time in map time.
		private List<Effect> temporaryBuffEffectKeysToRemove = new List<Effect>();
		/// <summary>
		/// Set by clearBuffCache and reset by recalculateTemporaryBuffTotal.
		/// </summary>
		public bool temporaryBuffTotalNeedsRecalc = false;
		public Effect temporaryBuffTotal = new Effect();

		public Ticker ticker = new Ticker(0.25f);
		public JALNERO.Core.GameState.GameOptions gameOptions;
		private JALNERO.Core.Tactical.MapClockService mapClockService;

		public Systems(JALNERO.Core.GameState.Stock.ShipStock shipStock,
					   JALNERO.Core.GameState.State    state)
		{
			this.shipStock   = shipStock;
			this.gameOptions = state.gameOptions;
			this.mapClockService = Service<MapClockService>.GetInstance();
			// clearBuffCache runs before refresh, so the first getter call computes from the
			// freshly built module list.
			this.clearBuffCache();
			this.temporaryBuffTotal = new Effect();

			this.refresh();
		}

		public void clearBuffCache()
		{
			this.magazineBuff      = -1f;
			this.ammoStorageBuff   = -1f;
			this.capacitorBuff     = -1f;
			this.maxHullBuff       = -1f;
			this.sensorRangeBuff   = -1f;
			this.fireRateBuff      = -1f;
			this.reloadRateBuff    = -1f;
			this.hullRegenPerSec   = -1f;
			this.maxSpeedBuff      = -1f;
			this.maxTurnSpeedBuff  = -1f;
			this.negatedDamageValue = -1f;
			this.damageBuff = -1f;
			this.accuracyBuff = -1f;
			this.temporaryBuffTotalNeedsRecalc = true;
		}

		/// <summary>
		/// Re-adding an effect resets its end to now plus duration and does not add to the time
		/// left: a buff ending at 10, re-added at 8 for 5, now ends at 13. Only a new effect clears
		/// the cache and forces the total to be rebuilt.
		/// </summary>
		public void tacticalAddTempBuff(Effect effect, float duration)
		{
			if (this.temporaryBuffs.ContainsKey(effect)) {
				this.temporaryBuffs[effect] = duration + this.mapClockService.getMapTime(); //extend the existing buff
			} else {
				this.temporaryBuffs.Add(effect, duration + this.mapClockService.getMapTime());
				this.clearBuffCache();
			}

			if (this.temporaryBuffTotalNeedsRecalc) {
				this.recalculateTemporaryBuffTotal();
			}

		}

		/// <summary>
		/// An expired buff still counts as active until the next tacticalUpdate removes it.
		/// </summary>
		public bool effectActive(Effect effect) {
			return this.temporaryBuffs.ContainsKey(effect);
		}

		//Clean up the temporary buffs
		public void tacticalinit()
		{
			// Drops every timed buff, so no buff carries over into a new tactical session.
			temporaryBuffs.Clear();
			this.clearBuffCache();
			this.recalculateTemporaryBuffTotal();
		}

		public void tacticalUpdate()
		{
			temporaryBuffEffectKeysToRemove.Clear();
			
			foreach (var buff in this.temporaryBuffs) {
				// The strict less-than keeps a buff whose end time equals the current time for one
				// more pass.
				if (buff.Value < this.mapClockService.getMapTime()) {
					this.temporaryBuffEffectKeysToRemove.Add(buff.Key);
				}
			}

			// The cache is cleared and the total rebuilt only when at least one buff has expired,
			// which keeps ticks with no expiry cheap.
			if (this.temporaryBuffEffectKeysToRemove.Count > 0) {
				for (int i = 0; i < this.temporaryBuffEffectKeysToRemove.Count; i++) {

					this.temporaryBuffs.Remove(this.temporaryBuffEffectKeysToRemove[i]);
				}

				this.clearBuffCache();
				this.recalculateTemporaryBuffTotal();
			}
		}

		public void recalculateTemporaryBuffTotal() {
			this.temporaryBuffTotal = new Effect();
			foreach (var buff in this.temporaryBuffs) {
				// Each buff is added for this ship's weight class, so the same Effect can sum to
				// different values on ships of different classes.
				this.temporaryBuffTotal.Add(buff.Key, this.shipStock.getGameData<JALNERO.Data.ShipData>().weightClass);
			}
			this.temporaryBuffTotalNeedsRecalc = false;

			// Flight characteristics are refreshed only when the ship has ops, which picks up the
			// new speed and turn buffs.
			if (this.shipStock.ops != null) {
				this.shipStock.ops.flightCharacteristicsCache.updateWithFullInfo(this.shipStock.ops);
			}
		}

		public void refresh()
		{
			updateModuleList();
			updateTurretList();
			updateStaticBuffsList();

		}

		public float getHullRegenPerSec()
		{
			// The total starts from the timed buffs, then adds every module whose trigger is
			// Unset (always on), scaled by the effect's modifier for this ship's weight class.
			if (hullRegenPerSec == -1)
			{
				hullRegenPerSec = temporaryBuffTotal.hullRegenPerSec;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						hullRegenPerSec += modules[i].moduleData.ability.effect.hullRegenPerSec *
										   modules[i].moduleData.ability.effect.modifier
												   .getModifier(shipStock.getGameData<ShipData>().weightClass);
					}
				}
			}
			return hullRegenPerSec;
		}

		/// <summary>
		/// Negation takes the largest value instead of a sum: with a timed total of 0.2 and modules
		/// of 0.1 and 0.3, the result is 0.3.
		/// </summary>
		public float getDamageNegationValue()
		{
			if (negatedDamageValue == -1)
			{
				negatedDamageValue = temporaryBuffTotal.negateDamage;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						negatedDamageValue = Mathf.Max(modules[i].moduleData.ability.effect.negateDamage, negatedDamageValue);
					}
				}
			}
			return negatedDamageValue;
		}

		/// <summary>
		/// Multiplier values near 1 are summed as bonuses. If the timed total is 1.0, modules give
		/// 1.1 and 1.2, and veterancy gives 1.05, the result is 1.0 + 0.1 + 0.2 + 0.05 = 1.35.
		/// </summary>
		public float getDamageBuff()
		{
			if (damageBuff == -1)
			{
				damageBuff = temporaryBuffTotal.damageBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						damageBuff += modules[i].moduleData.ability.effect.damageBuff - 1f;
					}
				}
				// Veterancy is added to damage, accuracy, reload, fire rate and max hull, but not
				// to the speed or turn buffs.
				damageBuff += this.shipStock.veterancyData.effect.damageBuff - 1f;
			}
			return damageBuff;
		}
		public float getAccuracyBuff()
		{
			if (accuracyBuff == -1)
			{
				accuracyBuff = temporaryBuffTotal.accuracyBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						accuracyBuff += modules[i].moduleData.ability.effect.accuracyBuff - 1f;
					}
				}
				accuracyBuff += this.shipStock.veterancyData.effect.accuracyBuff - 1f;
			}
			return accuracyBuff;
		}
		public float getMaxSpeedBuff()
		{
			if (maxSpeedBuff == -1)
			{
				maxSpeedBuff = temporaryBuffTotal.maxSpeedBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						maxSpeedBuff += modules[i].moduleData.ability.effect.maxSpeedBuff - 1f;
					}
				}
			}
			return maxSpeedBuff;
		}
		public float getMaxTurnSpeedBuff()
		{
			if (maxTurnSpeedBuff == -1)
			{
				maxTurnSpeedBuff = temporaryBuffTotal.maxTurnSpeedBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						maxTurnSpeedBuff += modules[i].moduleData.ability.effect.maxTurnSpeedBuff - 1f;
					}
				}
			}
			return maxTurnSpeedBuff;
		}

		public float getReloadTimeBuff()
		{
			if (reloadRateBuff == -1)
			{
				reloadRateBuff = temporaryBuffTotal.reloadTimeBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						reloadRateBuff += modules[i].moduleData.ability.effect.reloadTimeBuff - 1f;
					}
				}
				reloadRateBuff += this.shipStock.veterancyData.effect.reloadTimeBuff - 1f;
			}
			return reloadRateBuff;
		}
		public float getFireRateBuff()
		{
			if (fireRateBuff == -1)
			{
				fireRateBuff = temporaryBuffTotal.rateOfFireBuff;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						fireRateBuff += modules[i].moduleData.ability.effect.rateOfFireBuff - 1f;
					}
				}
				fireRateBuff += this.shipStock.veterancyData.effect.rateOfFireBuff - 1f;
			}
			return fireRateBuff;
		}

		/// <summary>
		/// Magazine, ammo storage, capacitor and sensor buffs start at 0 and leave out timed buffs
		/// and veterancy; module values are summed as-is.
		/// </summary>
		public float getMagazineBuff()
		{
			if (magazineBuff == -1)
			{
				magazineBuff = 0;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						magazineBuff += modules[i].moduleData.ability.effect.magazineBuffPercent;
					}
				}
			}
			return magazineBuff;
		}

		public float getMagazine()
		{
			// A summed magazine buff of 0.25 gives a multiplier of 1.25.
			return (1f) * (1f + getMagazineBuff());
		}

		public float getAmmoStorageBuff()
		{
			if (ammoStorageBuff == -1)
			{
				ammoStorageBuff = 0;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						ammoStorageBuff += modules[i].moduleData.ability.effect.ammoStorageBuffPoints;
					}
				}
			}
			return ammoStorageBuff;
		}

		public float getAmmoStorage()
		{
			return (0) + getAmmoStorageBuff();
		}

		public float getCapacitorBuff()
		{
			if (capacitorBuff == -1)
			{
				capacitorBuff = 0;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null &&
						modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						capacitorBuff += modules[i].moduleData.ability.effect.capacitorBuffPercent;
					}
				}
			}
			return capacitorBuff;
		}

		public float getMaxHullBuff()
		{
			if (maxHullBuff == -1)
			{
				// Summed as timed total, plus module bonuses, plus veterancy bonus.
				// getHullBuffFromLevel is not part of this sum.
				maxHullBuff = temporaryBuffTotal.hullBuff;
				maxHullBuff += getHullBuffFromModules();

				maxHullBuff += this.shipStock.veterancyData.effect.hullBuff - 1f;
			}
			return maxHullBuff;
		}

		/// <summary>
		/// Not cached, so this loop runs on every call, including each recompute of getMaxHullBuff.
		/// </summary>
		public float getHullBuffFromModules()
		{
			float buffTotal = 0f;
			for (int i = 0; i < modules.Length; i++)
			{
				if (modules[i].moduleData != null &&
					modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
				{
					buffTotal += modules[i].moduleData.ability.effect.hullBuff - 1f;
				}
			}

			return buffTotal;
		}

		public float getHullBuffFromLevel()
		{
			return shipStock.getScaledHullBuff();
		}

		public float getMaxHull()
		{
			// A base hull of 1000 with a buff of 1.2 gives 1200.
			return shipStock.getGameData<ShipData>().hull *
				   getMaxHullBuff();
		}

		public float getSensorRangeBuff()
		{
			if (sensorRangeBuff == -1)
			{
				sensorRangeBuff = 0;
				for (int i = 0; i < modules.Length; i++)
				{
					if (modules[i].moduleData != null && modules[i].moduleData.trigger == ModuleData.Trigger.Unset)
					{
						sensorRangeBuff += modules[i].moduleData.ability.effect.sensorBuffPercent;
					}
				}
			}
			return sensorRangeBuff;
		}

		public float getSensorRange()
		{
			// The summed sensor buff is added to the base scan range rather than multiplied into
			// it.
			return shipStock.getGameData<ShipData>().starmapScanRange +
				   getSensorRangeBuff();
		}

		public int getModulePortCount(PortSizes size)
		{
			// The indexer throws KeyNotFoundException when no count is stored for that size.
			return cached_modulePortCounts[size];
		}

		public int getModulePortCountTotal()
		{
			return cached_modulePortCount;
		}

		/// <summary>
		/// Rebuilds the controllers in the order of the attached dictionary's values; a null ship
		/// yields an empty array, so the getters loop zero times. Neither this method nor refresh
		/// clears the buff cache, so a caller that changes modules must also call clearBuffCache.
		/// </summary>
		public void updateModuleList()
		{
			if (shipStock != null)
			{
				List<ModuleStock> attachedModules = shipStock.getAllAttached<ModuleStock>().Values.ToList();

				modules = new ModuleController[attachedModules.Count];
				for (int i = 0; i < attachedModules.Count; i++)
				{
					modules[i] = new ModuleController(shipStock,
													  attachedModules[i].getGameData<ModuleData>());
				}
			}
			else
			{
				modules = new ModuleController[]{};
			}
		}

		public void updateTurretList()
		{
			if (shipStock != null)
			{
				turrets = shipStock.getAllAttached<TurretStock>().Values.ToList();
			} else {
				turrets = new List<TurretStock>();
			}
		}

		public void updateStaticBuffsList()
		{
			if (shipStock != null)
			{
				// With a ship present the list holds one fresh Effect; without one it stays empty.
				staticBuffs = new List<Effect>();
				Effect shipStockEffect = new Effect();
				staticBuffs.Add(shipStockEffect);
			}
			else
			{
				staticBuffs = new List<Effect>();
			}
		}
	}

#endregion
}
