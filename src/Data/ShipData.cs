/*
 * Defines a ship type: its costs, hull, sensors, hangar, behaviour flags, slots, explosion and
 * blast-radius data, drops and builds. init loads every ship into the static list keyed by prefab
 * name, and PostLoadProcess replaces a default loadout that does not belong to the ship. The first
 * ShipData constructed fills three static lookups, which getStatTableAsText uses to turn selected
 * fields into display rows that combine the base value with buffs, installed modules and a pending
 * module swap. Static queries filter list by flight mode or tradeability, and the remaining
 * getters serve the tech-tree and blast-radius interfaces.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.UI;
using JALNERO.UI.Common.BarStats;
using UnityEngine;

namespace JALNERO.Data
{
    [Serializable]
    public class ShipData : GameDataLootable, IGameDataTechUnlock, IHasBlastRadius
    {
        
        public int crewCost = 0;
        public int commandPointCost = 0;
        public bool tradeable = false;
        
        /// <summary>
        /// getStatTableAsText does not read these StatInfo arguments; it picks fields from
        /// fieldToNameRef instead.
        /// </summary>
        [StatInfo("upkeepCost", "", null, "resources-upkeep", StatData.StatType.Item)]
        public int upkeepResourceCost = 0;

        [StatInfo("upkeepCost", "", null, "protomatter", StatData.StatType.Item)]
        public int upkeepProtomatterCost = 0; 

        public Sprite sprite;
        public Sprite renderedSprite;
        public float radius = 0;
        public float menuRadius = 0;
        
        [LocalizedTextField]
        [StatInfo("description", "", null, "", StatData.StatType.ItemWithText, new string[]{"backgroundInfo"})]
        public string description = "";

        [StatInfo("manufacturer", "", null, "", StatData.StatType.ItemWithText, new string[]{"backgroundInfo"})]
        public string manufacturer = "";
        
        [StatInfo("enteredService", "", null, "", StatData.StatType.ItemWithText, new string[]{"backgroundInfo"})]
        public string inServiceYear = "";
        
        [StatInfo("weightClass", "", null, "", StatData.StatType.ItemWithText, new string[]{"backgroundInfo"})]
        public WeightClass weightClass;
        public String weightClassIconOverride = "";
        
        [StatInfo("hull", "", null, "armour", StatData.StatType.Item)]
        public float hull;
        
        public float ore = 0;
        
        [StatInfo("oreCapacity", "t", null, "cargo", StatData.StatType.Item)]
        public int oreStorage = 0;
        
        [StatInfo("starmapScanRange", "tAU", null, "sensors", StatData.StatType.Item)]
        public float starmapScanRange = 0;
        public bool hasFixedWeapon = false;
        
        [StatInfo("hangarCapacity", "", null, "launches", StatData.StatType.Item)]
        public int hangerCapacity;
        
        public float hangerConsumed = 0;
        public int marineForce = 0;
        public int squadronSize = 0;

        [StatInfo("deployLimit", "", null, "launches", StatData.StatType.Item)]
        public int deployLimit =0;

        public bool showOnTechTree = true;

        /// <summary>
        /// Ships default to the capital-ship mode, which is what getCapitalShips selects on.
        /// </summary>
        public FlightModes flightMode = FlightModes.CapitalShip;

        public bool canChangeWeaponTarget = false;
        
        public List<FlightModes> canTarget = new List<FlightModes>();
        
        public bool AIObstacleDetectionEnabled;
        public MoveActions defaultAttackMethod;
        public bool attackBroadside = false;
        
        public bool obstructsJump = false;

        //Stuff for ship selection bar.
        public bool GUIButton = false;
        public bool isSelectable = false;

        public bool isJumpGate = false;
        public bool isStation = false;
        public bool isUndercover = false;

        public bool hasFitting = false;

        //Attempt to allow player to sit on central faction for factions with no capital ships.
        public bool hasOwnershipPriority = false;

        //Addition for campaign work.
        public bool isControlPoint = false;

        //Ship is temporary. Better version of shipExpires
        public bool isTemporary = false;

        //Ship can capture
        public bool canCapture = false;

        public bool canBeMined = false;

        public bool canMine = false;

        public bool canDetonate = false;

        public bool canProcessOre = false;

        public bool awardsXp = true;
        
        public bool canBePassivelyTargetted = true;
        public bool canBeTargeted = true;
        
        
        /// <summary>
        /// Replaced in PostLoadProcess unless its preset names this ship's prefab.
        /// </summary>
        public LoadoutData defaultLoadout = new LoadoutData();

        //For certain ships such as carriers and stations.
        public List<Slot> slots = new List<Slot>();
        public int buildTime;

        
        //Explosion stuff.
        public enum ExplodeTypes
        {
            Capital,
            Small,
        }
        
        public ExplodeTypes explodeType;
        public bool subExplosions = false;
        public bool disintegrateExplosion = false;

        public float blastRadius;
        public float blastRadiusTime = 0;
        public Effect blastRadiusEffect = new Effect();
        public Modifier blastRadiusModifier = new Modifier();
        
        [StatUnpack("")]
        public FlightCharacteristics flightCharacteristics = new FlightCharacteristics();
        
        [StatUnpack("eachTurn")]
        public StrategicEffect strategicEffect = new StrategicEffect();
        
        public ScaleShip scaleShip = new ScaleShip();

        public List<DropData> DropData = new List<DropData>();
        
        public List<BuildData> BuildData = new List<BuildData>();

        // The Voiceover Set is the label we use to find which voices to play for this ship gamedata.
        public string voiceoverSet = "";

        /// <summary>
        /// Filled by init and keyed by prefabName; the static queries below read from it.
        /// </summary>
        public static Dictionary<String, ShipData> list = new Dictionary<string, ShipData>();

        #region field-stuff
        /// <summary>
        /// Shared by all ships: field name to display label, unit suffix and bar maximum. Only
        /// fields listed in fieldToNameRef appear in the stat table.
        /// </summary>
        public static Dictionary<String, String> fieldToNameRef = new Dictionary<string, string>();
        public static Dictionary<String, String> fieldUnitRef = new Dictionary<string, string>();
        public static Dictionary<String, float> fieldMaximumRef = new Dictionary<string, float>();

        #endregion
        
        public ShipData()
        {
            // Only the first construction fills the lookups. After that fieldToNameRef is
            // non-empty and defineNames is skipped, which keeps its Add calls from throwing on
            // duplicate keys.
            if (fieldToNameRef.Count == 0)
            {
                defineNames();
            }
        }

        public override void PostLoadProcess()
        {
            // A loadout made for another ship, or naming no ship, is swapped for a blank one bound
            // to this ship; for example, a ship with prefab name A whose loadout names B gets a
            // fresh blank loadout naming A.
            if (defaultLoadout.shipPresetData.shipPrefabName != prefabName)
            {
                Debug.Log("Invalid or missing default loadout for "+prefabName+". Creating blank default...");
                defaultLoadout = LoadoutData.CreateBlank(this);
            }
        }

        public static List<ShipData> getCapitalShips()
        {
            List<ShipData> temp = new List<ShipData>();

            // Works on a copy of the values and keeps capital ships in the dictionary's
            // enumeration order.
            List<ShipData> ships = new List<ShipData>(list.Values);

            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].flightMode == FlightModes.CapitalShip)
                {
                    temp.Add(ships[i]);
                }
            }

            return temp;
        }
        
        public static List<ShipData> getTradeableShips()
        {
            List<ShipData> temp = new List<ShipData>();

            List<ShipData> ships = new List<ShipData>(list.Values);

            for (int i = 0; i < ships.Count; i++)
            {
                if (ships[i].tradeable)
                {
                    temp.Add(ships[i]);
                }
            }

            return temp;
        }


        public static void init()
        {
            List<ShipData> allData = (List<ShipData>)loadAll<ShipData>();

            for (int i = 0; i < allData.Count; i++)
            {
                // Dictionary.Add throws on a duplicate prefabName, so list can be filled only once
                // unless it is cleared first.
                list.Add(allData[i].prefabName, allData[i]);
            }
        }

        /// <summary>
        /// Returns one row per stat field named in fieldToNameRef. The optional lists default to
        /// empty. msl holds installed modules whose effects add to the value, while moduleToAdd and
        /// moduleToRemove appear only as a pending change.
        /// </summary>
        public List<StatData> getStatTableAsText(bool excludeZero = true, List<ModuleStock> msl = null,
            ModuleStock moduleToAdd = null, ModuleStock moduleToRemove = null, List<Effect> buffs = null)
        {
            List<StatData> temp = new List<StatData>();

            if (msl == null)
            {
                msl = new List<ModuleStock>();
            }
            
            if (buffs == null)
            {
                buffs = new List<Effect>();
            }
            
            // GetFields returns public fields including static ones, so the IsStatic check below
            // drops static fields such as list.
            FieldInfo[] fieldsArray = GetType().GetFields();

            for (int i = 0; i < fieldsArray.Length; i++)
            {
                if (fieldToNameRef.ContainsKey(fieldsArray[i].Name) && !fieldsArray[i].IsStatic && fieldsArray[i].GetValue(this)  != null)
                {
                    // With excludeZero set, a stat whose value prints as 0 is left out.
                    if (float.Parse(fieldsArray[i].GetValue(this).ToString()) != 0 || !excludeZero)
                    {

                        string statName = fieldToName(fieldsArray[i]);

                        StatData hbData = new StatData();

                        hbData.name = statName;
                        hbData.icon = getIcon(fieldsArray[i].Name);

                        // Unboxing requires the field to be a float; both hull and
                        // starmapScanRange are, and any field added to the lookups must be one
                        // too.
                        float baseValue = (float)fieldsArray[i].GetValue(this);

                        float buffTotal = 0f;

                        float addedModuleChange = 0f;

                        float removedModuleChange = 0f;

                        for (int j = 0; j < buffs.Count; j++)
                        {
                            // Each buff is given the base value, so bonuses add up rather than
                            // compound. Example: hull 1000 with two +10% buffs gives 1200, not
                            // 1210.
                            buffTotal += buffs[j].getBuff(fieldsArray[i], baseValue);
                        }
                        
                        // Installed modules add their ability effect's buff, computed on the same
                        // base value as the buffs above.
                        for (int j = 0; j < msl.Count; j++)
                        {
                            buffTotal += msl[j].getGameData<ModuleData>().ability.effect.getBuff(fieldsArray[i], baseValue);
                        }

                        if (moduleToAdd != null)
                        {
                            addedModuleChange += moduleToAdd.getGameData<ModuleData>().ability.effect.getBuff(fieldsArray[i], baseValue);
                        }

                        if (moduleToRemove != null)
                        {
                            // The removed module's buff is subtracted, so change shows the net
                            // effect of the swap.
                            removedModuleChange -= moduleToRemove.getGameData<ModuleData>().ability.effect.getBuff(fieldsArray[i], baseValue);
                        }

                        // value leaves out the pending swap and stringValue includes it. For
                        // example, hull 1000 with installed buffs of 200, adding a module worth 50
                        // and removing one worth 30 gives value 1200, change 20 and the text 1220.
                        float max = baseValue + buffTotal;
                        
                        hbData.value = max;

                        hbData.maximum = fieldMaximum(fieldsArray[i]);
                        
                        hbData.change = addedModuleChange + removedModuleChange;
                        
                        // The unit is appended directly, so a scan range of 5 reads 5km.
                        hbData.stringValue = (max + hbData.change) + fieldUnit(fieldsArray[i]);
                        
                        temp.Add(hbData);
                    }
                }
            }

            return temp;
        }

        public string fieldToName(FieldInfo field)
        {
            // Falls back to the raw field name when no label is registered.
            string statName = field.Name;
            
            if (fieldToNameRef.ContainsKey(field.Name))
            {
                statName = fieldToNameRef[field.Name];
            }

            return statName;
        }

        public string fieldUnit(FieldInfo field)
        {
            string tt = "";

            if (fieldUnitRef.ContainsKey(field.Name))
            {
                tt = fieldUnitRef[field.Name];
            }
            
            return tt;
        }

        public float fieldMaximum(FieldInfo field)
        {
            // Fields with no registered maximum use 100.
            float f = 100f;

            if (fieldMaximumRef.ContainsKey(field.Name))
            {
                f = fieldMaximumRef[field.Name];
            }
            
            return f;
        }

        public Sprite getIcon(string attributeName)
        {
            // Reads UIController.effectIcons by field name, so each listed stat needs an icon
            // stored under its field name there.
            return UIController.effectIcons[attributeName];
        }

        /// <summary>
        /// Uses Add, so a second call throws on the existing keys; the constructor guards against
        /// that.
        /// </summary>
        public void defineNames()
        {
            fieldToNameRef.Add("hull", "Hull");
            fieldToNameRef.Add("starmapScanRange", "Starmap sensor range");
            
            fieldUnitRef.Add("hull", "");
            fieldUnitRef.Add("starmapScanRange", "km");
            
            fieldMaximumRef.Add("hull", 20000);
            fieldMaximumRef.Add("starmapScanRange", 100);
        }

        public string getPrefabName()
        {
            return prefabName;
        }

        /// <summary>
        /// Returns the first slot with this id, or null when none matches.
        /// </summary>
        public Slot getSlot(int slotId)
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].slotId == slotId)
                {
                    return slots[i];
                }
            }

            return null;
        }

        public Sprite getIcon()
        {
            // Returns renderedSprite as the icon, not sprite.
            return renderedSprite;
        }

        public string getDisplayName()
        {
            return Database.Localization.Localize.GetText(getTranslationKey("displayName"), displayName);
        }

        public bool getVisibleOnTechTree()
        {
            // Unlike modules, ships can be hidden from the tech tree through showOnTechTree.
            return showOnTechTree;
        }

        public string getDescription()
        {
            return Database.Localization.Localize.GetText(getTranslationKey("description"), description);
        }

        /// <summary>
        /// True if at least one slot takes modules; other subsystem types do not count.
        /// </summary>
        public bool hasModuleSlots()
        {
            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i].subsystemType == SubsystemTypes.Module)
                {
                    return true;
                }
            }

            return false;
        }
        
        
        /// <summary>
        /// These three getters return the blast-radius fields unchanged for IHasBlastRadius.
        /// </summary>
        public float GetRadiusTime()
        {
            return blastRadiusTime;
        }

        public float GetRadius()
        {
            return blastRadius;
        }

        public Effect GetEffect()
        {
            return blastRadiusEffect;
        }

        //Internal Slot class for Carriers and Stations
        public class Slot : GameData
        {
            /// <summary>
            /// getSlot matches on this id and returns the first slot that has it.
            /// </summary>
            public int slotId;
            public SubsystemTypes subsystemType;
            public PortSizes portSize;
            public List<PortModuleTypes> portModuleType = new List<PortModuleTypes>();
        }
    }
}
