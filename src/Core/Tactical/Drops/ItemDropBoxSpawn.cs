/*
 * Rolls each drop entry of a ship's data independently and, for each success, instantiates the
 * prefab for that type and rarity at the ship and starts its emission.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;
using ItemFactory = JALNERO.Core.Common.ItemDrops.ItemDropFactory;

namespace JALNERO.Core.Tactical.Drops
{
    public class ItemDropBoxSpawn : Service<ItemDropBoxSpawn>
    {
        public void spawn(OperationsControl ops)
        {
            // No boxes at all when the match's tech state allows no drop types.
            if (Service<SupervisorService>.GetInstance().match.state.tech.getAllowedDropTypes().Count <= 0)
                return;
            
            for (int i = 0; i < ops.shipData.DropData.Count; i++)
            {
                // Inclusive compare: chance 0.3 succeeds about 30% of the time and chance 1 always
                // succeeds. Several entries can each spawn a box in one call.
                if (Random.Range(0f,1f) <= ops.shipData.DropData[i].chance)
                {
                    (Object.Instantiate(
                        Resources.Load(
                            getByType(ops.shipData.DropData[i].type, ops.shipData.DropData[i].rarity)
                            ), 
                        ops.transform.position, ops.transform.rotation
                        ) as GameObject
                    ).GetComponent<ItemDropBox>().emitFromShip(ops);
                }
            }
        }

        /// <summary>
        /// Only loot boxes of Common, Uncommon or Rare rarity map to a prefab path; any other
        /// combination returns null.
        /// </summary>
        public string getByType(ItemFactory.Type type, ItemFactory.Rarity rarity)
        {
            if (type == ItemFactory.Type.LootBox)
            {
                switch (rarity)
                {
                    case ItemFactory.Rarity.Common:    return "Prefabs/Drops/salvagebox_green";
                    case ItemFactory.Rarity.Uncommon:  return "Prefabs/Drops/salvagebox_blue";
                    case ItemFactory.Rarity.Rare:      return "Prefabs/Drops/salvagebox_purple";
                }
            }

            return null;
        }
    }
}
