/*
 * Describes a ship loadout: the ship prefab name plus turret and module entries keyed by port
 * number and fighter entries keyed by hangar slot, each naming an equipment prefab. Clone yields a
 * copy whose lists and entries are all new objects. overlay builds on Clone, so laying one
 * preset's equipment over another never edits the source. The setEquipmentById overloads write an
 * equipment prefab name into a port or slot and add an entry when none exists, while the get
 * methods read names back and return null for empty ports. Matches compares two presets entry by
 * entry in list order.
 */
using JALNERO.Core.Attributes;
using System.Collections.Generic;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class ShipPresetData : GameData
    {
        public string shipPrefabName = "";
        public List<ShipPresetTurret> turrets = new List<ShipPresetTurret>();
        public List<ShipPresetModule> modules = new List<ShipPresetModule>();
        public List<ShipPresetFighter> fighters = new List<ShipPresetFighter>();

        public ShipPresetData Clone()
        {
            // MemberwiseClone copies fields shallowly, so the copy would still share the three
            // lists with this preset; they are replaced below before anything is added.
            ShipPresetData output = (ShipPresetData)MemberwiseClone();
            output.turrets = new List<ShipPresetTurret>();
            output.modules = new List<ShipPresetModule>();
            output.fighters = new List<ShipPresetFighter>();
            // Entries are cloned too, because setEquipmentById renames existing entries in place
            // and would otherwise change this preset's entries through the copy.
            for (int i = 0; i < turrets.Count; i++)
                output.turrets.Add(turrets[i].Clone());
            for (int i = 0; i < modules.Count; i++)
                output.modules.Add(modules[i].Clone());
            for (int i = 0; i < fighters.Count; i++)
                output.fighters.Add(fighters[i].Clone());
            return output;
        }

        /// <summary>
        /// Returns a new preset and leaves source and overlay unchanged. Each overlay entry is
        /// resolved to its data object and then written by prefab name into the same port or slot
        /// of the copy, so source entries the overlay does not name remain. Example: source turrets
        /// {port 2: A} with overlay turrets {port 2: B, port 5: C} gives {port 2: B, port 5: C},
        /// with C appended last.
        /// </summary>
        public static ShipPresetData overlay(ShipPresetData source, ShipPresetData overlay)
        {
            // We assume that an overlay's prefabName points an upgradable orientation of the source prefabName so we don't bother clearing hardpoints.
            ShipPresetData output = source.Clone();
            for (int i = 0; i < overlay.turrets.Count; i++)
                output.setEquipmentById(GameDataGlobal.find<TurretData>(overlay.turrets[i].turretPrefabName), overlay.turrets[i].port);
            for (int i = 0; i < overlay.modules.Count; i++)
                output.setEquipmentById(GameDataGlobal.find<ModuleData>(overlay.modules[i].modulePrefabName), overlay.modules[i].port);
            for (int i = 0; i < overlay.fighters.Count; i++)
                output.setEquipmentById(GameDataGlobal.find<ShipData>(overlay.fighters[i].fighterPrefabName), overlay.fighters[i].hangarSlot);

            return output;
        }

        /// <summary>
        /// Returns the prefab name of the first turret entry on that port, or null when the port is
        /// empty; the module and fighter lookups below work the same way.
        /// </summary>
        public string getTurretById(int portId)
        {
            for (int i = 0; i < turrets.Count; i++)
                if (turrets[i].port == portId)
                    return turrets[i].turretPrefabName;
            return null;
        }
        public string getModuleById(int portId)
        {
            for (int i = 0; i < modules.Count; i++)
                if (modules[i].port == portId)
                    return modules[i].modulePrefabName;
            return null;
        }
        public string getFighterBySlot(int slotId)
        {
            for (int i = 0; i < fighters.Count; i++)
                if (fighters[i].hangarSlot == slotId)
                    return fighters[i].fighterPrefabName;
            return null;
        }
        /// <summary>
        /// The loop does not stop at the first match, so every entry sharing the port gets the new
        /// name. Only moduleData.prefabName is stored, not the object.
        /// </summary>
        public void setEquipmentById(ModuleData moduleData, int portId)
        {
            bool found = false;
            for (int i = 0; i < modules.Count; i++)
                if (modules[i].port == portId)
                {
                    modules[i].modulePrefabName = moduleData.prefabName;
                    found = true;
                }
            // A new port is appended at the end of the list, which changes entry order and
            // therefore what Matches reports against a preset listing the same ports in another
            // order.
            if (!found)
            {
                ShipPresetModule module = new ShipPresetModule();
                module.modulePrefabName = moduleData.prefabName;
                module.port = portId;
                modules.Add(module);
            }
        }
        public void setEquipmentById(TurretData turretData, int portId)
        {
            bool found = false;
            for (int i = 0; i < turrets.Count; i++)
                if (turrets[i].port == portId)
                {
                    turrets[i].turretPrefabName = turretData.prefabName;
                    found = true;
                }
            if (!found)
            {
                ShipPresetTurret turret = new ShipPresetTurret();
                turret.turretPrefabName = turretData.prefabName;
                turret.port = portId;
                turrets.Add(turret);
            }
        }
        /// <summary>
        /// Same replace-or-append rule as the module overload, keyed by hangar slot instead of
        /// port.
        /// </summary>
        public void setEquipmentById(ShipData shipData, int hangarSlot)
        {
            bool found = false;
            for (int i = 0; i < fighters.Count; i++)
                if (fighters[i].hangarSlot == hangarSlot)
                {
                    fighters[i].fighterPrefabName = shipData.prefabName;
                    found = true;
                }
            if (!found)
            {
                ShipPresetFighter fighter = new ShipPresetFighter();
                fighter.fighterPrefabName = shipData.prefabName;
                fighter.hangarSlot = hangarSlot;
                fighters.Add(fighter);
            }
        }
        /// <summary>
        /// Removes one entry on the port and checks turrets first: if any turret uses the port, the
        /// last such turret is removed and modules are not searched. Otherwise the last module on
        /// that port is removed. Fighters are never touched. Example: turrets on ports [3, 3] and a
        /// module on port 3 leave one turret and the module on port 3.
        /// </summary>
        public void clearFromPortId(int portId)
        {
            int foundIndex = -1;
            for (int i = 0; i < turrets.Count; i++)
                if (turrets[i].port == portId)
                    foundIndex = i;
            if (foundIndex != -1)
            {
                turrets.RemoveAt(foundIndex);
                return;
            }
            for (int i = 0; i < modules.Count; i++)
                if (modules[i].port == portId)
                    foundIndex = i;
            if (foundIndex != -1)
                modules.RemoveAt(foundIndex);
        }

        /// <summary>
        /// Equality is positional: once the names and the three counts agree, entry j is compared
        /// only with the other preset's entry j. Example: turrets [port 1: A, port 2: B] against
        /// [port 2: B, port 1: A] returns false.
        /// </summary>
        public bool Matches(ShipPresetData other)
        {
            bool output = true;
            if (shipPrefabName != other.shipPrefabName ||
                turrets.Count != other.turrets.Count ||
                modules.Count != other.modules.Count ||
                fighters.Count != other.fighters.Count)
            {
                output = false;
                return output;
            }
            // Once output is false, the remaining entries are not compared.
            for (int j = 0; j < turrets.Count; j++)
                if (output == true && !turrets[j].Matches(other.turrets[j]))
                    output = false;
            for (int j = 0; j < modules.Count; j++)
                if (output == true && !modules[j].Matches(other.modules[j]))
                    output = false;
            for (int j = 0; j < fighters.Count; j++)
                if (output == true && !fighters[j].Matches(other.fighters[j]))
                    output = false;
            return output;
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipPresetTurret : GameData
        {
            public int port;
            public string turretPrefabName = "";

            public ShipPresetTurret Clone()
            {
                return (ShipPresetTurret)MemberwiseClone();
            }

            /// <summary>
            /// Compares only the prefab name and the port; inherited GameData fields play no part.
            /// </summary>
            public bool Matches(ShipPresetTurret other)
            {
                bool output = true;
                if (turretPrefabName != other.turretPrefabName)
                    output = false;
                if (port != other.port)
                    output = false;

                return output;
            }

            /// <summary>
            /// getTurretData resolves this lazily and then returns it as is. It is not looked up
            /// again when turretPrefabName changes, and MemberwiseClone copies it into clones. A
            /// null result is retried on the next call.
            /// </summary>
            TurretData td;
            public TurretData getTurretData()
            {
                if (td == null)
                {
                    td = GameDataGlobal.find<TurretData>(this.turretPrefabName);
                }

                return td;
            }
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipPresetModule : GameData
        {
            public int port;
            public string modulePrefabName = "";

            public ShipPresetModule Clone()
            {
                return (ShipPresetModule)MemberwiseClone();
            }

            public bool Matches(ShipPresetModule other)
            {
                bool output = true;
                if (modulePrefabName != other.modulePrefabName)
                    output = false;
                if (port != other.port)
                    output = false;

                return output;
            }

            /// <summary>
            /// Cached the same way as td in the turret entry.
            /// </summary>
            ModuleData md;
            public ModuleData getModuleData()
            {
                if (md == null)
                    md = GameDataGlobal.find<ModuleData>(modulePrefabName);

                return md;
            }
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipPresetFighter : GameData
        {
            public int hangarSlot;
            public string fighterPrefabName = "";

            public ShipPresetFighter Clone()
            {
                return (ShipPresetFighter)MemberwiseClone();
            }

            public bool Matches(ShipPresetFighter other)
            {
                bool output = true;
                if (fighterPrefabName != other.fighterPrefabName)
                    output = false;
                if (hangarSlot != other.hangarSlot)
                    output = false;

                return output;
            }
        }
    }
}
