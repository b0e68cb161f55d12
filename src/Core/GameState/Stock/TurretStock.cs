/*
 * Represents one turret item: its hull points, damage log, tech-scaled combat factors and the
 * prefab it spawns. Construction looks up TurretData by prefab name and takes the faction's
 * current tech level as its upgrade level. It starts hull at the base data value and registers in
 * a static cache. Maximum hull and every scale factor are computed on each call from the attached
 * ship and the faction's tech level, not stored.
 */
using JALNERO.Data;
using JALNERO.Core.GameState.Stock.Item.Ship;

using UnityEngine;

namespace JALNERO.Core.GameState.Stock
{
	public class TurretStock : StockItemAttachable, IStock<TurretStock>, IStockHull
	{
        public static Cache<TurretStock> cache = new Cache<TurretStock>();
        private float hull;
        private float minHull;
        private State state;

        public DamageLog damageLog;

        public TurretStock(string newPrefabName, Faction faction, State state)
        {
            this.state = state;

            _prefabName = newPrefabName;
            setFaction(faction);
            
            gameData = GameDataGlobal.find<TurretData>(newPrefabName);
            setUpgradeLevel(state.tech.getLevel(faction, gameData));
            // Starts at base hull, without the ship buffs that getMaxHull applies.
            hull = ((TurretData)gameData).hull;
            setCost(gameData.tradeCost);
            
            // The damage log's XP value comes from the turret's port size.
            damageLog = new DamageLog(this, PortSizeData.getFromEnum(this.getGameData<TurretData>().portSize).xpValue, state, true);
            
            cache.list.Add(this);
            cache.purge();
        }

        /// <summary>
        /// Base hull times the sum of the attached ship's veterancy hull buff and its module hull
        /// buff; an unattached turret uses base hull. Example: base 100, veterancy buff 1.1, module
        /// buff 0.2 gives 130.
        /// </summary>
        public float getMaxHull()
        {
            float effect = ((TurretData)gameData).hull;
            ShipStock ship = getAttachedShip();
            if (ship != null)
            {
                effect *= ship.veterancyData.effect.hullBuff + ship.getSystems().getHullBuffFromModules();
            }
            return effect;
        }

        public float getHull()
        {
            return hull;
        }

        public bool isHullRepaired()
        {
            return getHull() >= getMaxHull();
        }

        /// <summary>
        /// Clamps to the current max first and then to minHull, so minHull takes precedence if it
        /// is above a max that has since dropped.
        /// </summary>
        public void setHull(float newHull)
        {
            hull = newHull;
            if (hull > getMaxHull()) hull = getMaxHull();
            if (hull < minHull) hull = minHull;
        }
        
        /// <summary>
        /// The cap uses the max hull as computed at this call.
        /// </summary>
        public void setMinimumHull(float newHull)
        {
            minHull = newHull;
            if (minHull > getMaxHull()) minHull = getMaxHull();
        }

        public float getMinimumHull()
        {
            return minHull;
        }

        public override GameObject addToScene(SceneAddMethod method = SceneAddMethod.AtPosition)
        {
            return spawn(rotation, position);
        }
        
        private GameObject spawn(Quaternion jumpInRotation, Vector3 jumpInPos)
        {
            // Loads the prefab named by _prefabName from Resources and instantiates it at the
            // position and rotation passed in from addToScene.
            GameObject newTurret = Resources.Load(_prefabName) as GameObject;
            newTurret = MonoBehaviour.Instantiate(newTurret, jumpInPos, jumpInRotation);
            
            createdGameObject = newTurret;
            
            return newTurret;
        }

        /// <summary>
        /// Each scale getter multiplies a per-level factor from TurretData by the faction's tech
        /// level, which is 1 when nothing is recorded; a damageScale of 0.05 at level 4 gives 0.2.
        /// </summary>
        public float getScaledHullBuff()
        {
            return this.getGameData<TurretData>().scaleTurret.hullScale * state.tech.getLevel(getFaction(), this.getGameData<TurretData>());
        }

        public float getDamageScale()
        {
            return this.getGameData<TurretData>().scaleTurret.damageScale * state.tech.getLevel(getFaction(), this.getGameData<TurretData>());
        }

        public float getReloadTimeScale()
        {
            return this.getGameData<TurretData>().scaleTurret.reloadTimeScale * state.tech.getLevel(getFaction(), this.getGameData<TurretData>());
        }

        public float getRateOfFireScaleScale()
        {
            return this.getGameData<TurretData>().scaleTurret.rateOfFireScale * state.tech.getLevel(getFaction(), this.getGameData<TurretData>());
        }

        public float getTurnRateScale()
        {
            return this.getGameData<TurretData>().scaleTurret.turnRateScale * state.tech.getLevel(getFaction(), this.getGameData<TurretData>());
        }

        /// <summary>
        /// Purges the static cache after the faction changes.
        /// </summary>
        public override void setFaction(Faction newFaction)
        {
            base.setFaction(newFaction);
            cache.purge();
        }

        public override void erase()
        {
            cache.list.Remove(this);
            cache.purge();
        }

        public DamageLog getDamageLog()
        {
            return damageLog;
        }
    }
}
