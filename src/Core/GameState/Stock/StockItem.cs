/*
 * Base for a faction's stock items: prefab name, cost, upgrade level, status, faction, scene
 * position and backing game data. destroy and removeFromScene change status through the virtual
 * setStatus, so subclasses see those changes. The destroyed and demo flags are what
 * ShipStockSearch.run excludes first.
 */
using System.Collections.Generic;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock
{
    public abstract class StockItem
    {
        protected string _prefabName;
        protected int _cost;
        protected int _upgradeLevel = 1;
        protected StockItemStatus _status;
        protected Faction _faction;

        public GameObject createdGameObject;
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;

        protected GameDataGlobal gameData;

        protected bool _isDemoItem = false;
        protected bool _destroyed = false;


        /// <summary>
        /// Returns null whatever search is passed.
        /// </summary>
        public static List<IStock<StockItem>> getStock(ShipStockSearch s)
        {
            return null;
        }

        /// <summary>
        /// A plain cast, so a wrong type throws InvalidCastException and null data returns null.
        /// </summary>
        public U getGameData<U>() where U : GameDataGlobal
        {
            return (U) gameData;
        }

        public string getPrefabName()
        {
            return this._prefabName;
        }

        public int getCost()
        {
            return this._cost;
        }

        public void setCost(int cost)
        {
            _cost = cost;
        }

        public virtual StockItemStatus getStatus()
        {
            return _status;
        }

        public virtual void setStatus(StockItemStatus newStatus)
        {
            _status = newStatus;
        }

        public Faction getFaction()
        {
            return this._faction;
        }

        public virtual void setFaction(Faction newFaction)
        {
            this._faction = newFaction;
        }

        public bool isDestroyed()
        {
            return _destroyed;
        }

        public virtual void setDemoItem(bool isDemoItemValue)
        {
            _isDemoItem = isDemoItemValue;
        }

        public bool isDemoItem()
        {
            return _isDemoItem;
        }
        
        public void setUpgradeLevel(int newLevel)
        {
            _upgradeLevel = newLevel;
        }

        public int getUpgradeLevel()
        {
            return _upgradeLevel;
        }

        /// <summary>
        /// The flag is set before the status, so isDestroyed already reads true when a setStatus
        /// override runs.
        /// </summary>
        public virtual void destroy()
        {
            _destroyed = true;
            setStatus(StockItemStatus.Destroyed);
        }

        /// <summary>
        /// Dock and hyperspace only change status; Destroyed goes through destroy so the flag is
        /// set too. Any other value does nothing.
        /// </summary>
        public void removeFromScene(SceneRemoveMethod method)
        {
            switch (method)
            {
                case SceneRemoveMethod.Dock:
                    setStatus(StockItemStatus.Docked);
                    break;
                case SceneRemoveMethod.ToHyperspace:
                    setStatus(StockItemStatus.Hyperspace);
                    break;
                case SceneRemoveMethod.Destroyed:
                    destroy();
                    break;
            }
        }

        public void setPosition(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        /// <summary>
        /// Distinct factions in first-seen order; a null faction is kept once like any other value.
        /// </summary>
        public static List<Faction> getFactions(List<StockItem> stockItems)
        {
            List<Faction> factions = new List<Faction>();
            for (int i = 0; i < stockItems.Count; i++)
            {
                if (!factions.Contains(stockItems[i].getFaction()))
                {
                    factions.Add(stockItems[i].getFaction());
                }
            }

            return factions;
        }
    }
}
