/*
 * A ship fit: ship preset data plus a lazily resolved link to the ShipData it belongs to.
 * CreateBlank builds an empty loadout bound to a ship, and getShipData looks the ship up by the
 * preset's prefab name when no link is set. The capability checks either scan the preset's turrets
 * or read flags from the resolved ship.
 */
using System;
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Data
{
    [JSONOutputSkip("tradeCost")]
    public class LoadoutData : GameData
    {
        public bool deleteable = false;
        public ShipPresetData shipPresetData= new ShipPresetData();
        /// <summary>
        /// Each new instance, clones included, gets its own random GUID, because Clone does not
        /// copy this field.
        /// </summary>
        public string refName = System.Guid.NewGuid().ToString();
        private bool expandedReferences = false;
        private ShipData forShipData;

        /// <summary>
        /// Copies the preset through its own Clone but shares the same ShipData reference;
        /// prefabName and refName are not carried over.
        /// </summary>
        public LoadoutData Clone()
        {
            return new LoadoutData
            {
                deleteable = deleteable,
                shipPresetData = shipPresetData.Clone(),
                forShipData = forShipData,
                displayName = displayName
            };
        }

        public static LoadoutData CreateBlank(ShipData forShipData)
        {
            LoadoutData blankLoadout = new LoadoutData();
            blankLoadout.deleteable = false;
            blankLoadout.shipPresetData = new ShipPresetData();
            // forShipData must not be null here; the preset is tied to the ship only by its prefab
            // name.
            blankLoadout.shipPresetData.shipPrefabName = forShipData.getPrefabName();
            blankLoadout.forShipData = forShipData;
            blankLoadout.displayName = "";
            return blankLoadout;
        }

        public ShipData getShipData()
        {
            if (forShipData == null)
            {
                // Once a ship is found it is cached, and later calls return it even if
                // shipPrefabName changes afterwards.
                forShipData = GameDataGlobal.find<ShipData>(shipPresetData.shipPrefabName);
            }

            return forShipData;
        }

        public bool canRepair()
        {
            // A turret whose weapon does negative damage to others counts as a repair tool; the
            // first one found ends the scan with true.
            for (int i = 0; i < shipPresetData.turrets.Count; i++)
            {
                if (GameDataGlobal.find<WeaponData>(shipPresetData.turrets[i].getTurretData().weaponIntName).effectToOther.damage < 0)
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool hasHangar()
        {
            return getShipData().hangerCapacity > 0;
        }

        public bool hasAA()
        {
            for (int i = 0; i < shipPresetData.turrets.Count; i++)
            {
                // True as soon as any turret lists Fighter among its targets; hasAM below does the
                // same for Missile.
                if (shipPresetData.turrets[i].getTurretData().willTarget.Contains(FlightModes.Fighter))
                {
                    return true;
                }
            }
            return false;
        }
        
        public bool hasAM()
        {
            for (int i = 0; i < shipPresetData.turrets.Count; i++)
            {
                if (shipPresetData.turrets[i].getTurretData().willTarget.Contains(FlightModes.Missile))
                {
                    return true;
                }
            }
            return false;
        }

        public bool canHarvest()
        {
            return getShipData().canMine;
        }
        
        public bool canCapture()
        {
            return getShipData().canCapture;
        }
        
    }
}
