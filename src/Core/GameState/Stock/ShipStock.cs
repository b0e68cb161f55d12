/*
 * Represents one ship or station in the strategic game state: its hull, ore, experience and rank,
 * faction and fleet membership, turrets and modules keyed by port, docking and AI orders, and its
 * save record. A static cache holds every live ShipStock. The constructors add to it, destroy and
 * erase remove from it, and each change to the list, status, faction or demo flag is followed by
 * cache.purge; getStock stores its search results in that same cache. Attaching or detaching a
 * part recomputes the cached capability flags and clears the Systems buff cache. Systems supplies
 * the maximum hull that setHull clamps to. getData writes the save record that configureFromState
 * reads back field for field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.GameState.Stock.Shipyards;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Map;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState.Stock.Item.Ship;
using JALNERO.Database.Localization;

namespace JALNERO.Core.GameState.Stock {
    public class ShipStock : StockItem, IStock<ShipStock>, IStockHull {
        /// <summary>
        /// Shared by every ShipStock. Its list holds each live ship in the order it was added: the
        /// constructor appends, and destroy and erase remove. findByRefName and getStock both read
        /// from it.
        /// </summary>
        public static Cache<ShipStock> cache = new Cache<ShipStock>();
        /// <summary>
        /// Identity used by findByRefName and by save records. The constructor fills it with a new
        /// GUID string when no name is passed, and configureFromState overwrites it with the saved
        /// name.
        /// </summary>
        public string refName = "";

        public int reactorLevel = 1;
        
        public string specificName = "";
        public bool allowNewOrders = true;
        
        private float hull;
        /// <summary>
        /// Floor for hull. setHull never leaves hull below it, even when it exceeds the maximum. It
        /// is set in hull points by setMinHullByFraction and restored from saves.
        /// </summary>
        private float minHull;
        private float ore;
        public StarSystem arrivedFrom;
        public bool jumpQueued;
        
        public Squadron squadron;
        public OperationsControl ops;
        private JALNERO.Database.Systems systems;
        public StarFleet fleet;
        public bool temporary;
        public bool missionTemporary;
        public bool showHudSprite = true;

        /// <summary>
        /// Accumulated experience. Each write is followed by updateVeterancy, except the direct
        /// assignment in configureFromState, which calls updateVeterancy itself once the parts are
        /// attached.
        /// </summary>
        private float xp;

        public CommandDockingModes commandDockingMode = CommandDockingModes.None;
        public ShipData commandDockingShipType;
        public string commandDockingItemGroup = "";
        public float commandDockingTime = 0;
        public string commandDockingAddToItemGroup = "";
        public HangarLaunchMode hangarLaunchMode = HangarLaunchMode.Hold;

        public PassiveTargetAcquisitionRange passiveTargetAcquisitionRange = PassiveTargetAcquisitionRange.Unlimited;
        public float passiveTargetAcquisitionRangeCustomValue = 0;

        public CommandMovementOverride movementOverride = CommandMovementOverride.Default;

        public WeaponBehaviours AIWeaponBehaviour;
        public LoadoutData loadoutData;
        public List<JobQueueItem> firstJobs;

        /// <summary>
        /// Parts attached to this ship, keyed by the port (slot id) they occupy. A key whose value
        /// is null makes isClearPort report the port as occupied, while slotOccupied reports it as
        /// free.
        /// </summary>
        private Dictionary<int, IStockAttachment> attachedItems;
        public HangarAssignment hangarAssignment;

        /// <summary>
        /// Capability flags computed by updateAttackAndRepairFlags. That runs once in the
        /// constructor and again whenever a part is attached or detached; the getters below only
        /// read the flags.
        /// </summary>
        private bool _canAttack = false;
        private bool _canRepair = false;
        private bool _hasAA = false;
        private bool _hasAM = false;
        private bool _canHarvest = false;
        private bool _canCapture = false;

        public bool createdFromStateData = false;

        public SpawnController spawnController;
        public Positioner positioner;
        public IShipyard shipyard;

        public enum SpawnReason
        {
            Unset,
            Ability
        };

        private State state;

        public SpawnReason spawnReason = SpawnReason.Unset;
        public PointOfInterest spawnPointOfInterest;

        private VeterancyData oldVeterancyData;
        public VeterancyData veterancyData;

        public DamageLog damageLog;

        /// <summary>
        /// Holds the supervisor counter's value at construction, and the constructor then
        /// increments the counter, so ships created later get larger numbers.
        /// </summary>
        public int creationIndex;

        /// <summary>
        /// The cast of gameData is kept once so that the scale getters do not have to recast it.
        /// </summary>
        private ShipData gameDataAsShipData;

        public string uiLabel = "";

        /// <summary>
        /// Builds a ship from the type named by newPrefabName and places it in location's fleet for
        /// its faction; stations with ownership priority go to the main station fleet instead. It
        /// then registers the ship in the cache. A demo item joins a hidden fleet of its own
        /// through setDemoItem and is not added at location, and a null location only logs.
        /// </summary>
        public ShipStock(string newPrefabName, Faction faction, StarSystem location, State state, string refName = "", bool isDemoItem = false) {
            this.creationIndex = Service<SupervisorService>.GetInstance().creationIndex++;
            this._prefabName = newPrefabName;

            this.gameData = GameDataGlobal.find<ShipData>(newPrefabName);
            this.gameDataAsShipData = (ShipData)gameData;

            this.state    = state;

            this.spawnController = new SpawnController(this);
            this.positioner      = new Positioner(this);
            this.shipyard        = new StationShipyard(this, state);

            this.damageLog = new DamageLog(this, WeightClassData.getFromEnum(((ShipData)this.gameData).weightClass).xpValue, state, ((ShipData)this.gameData).awardsXp);

            // Created before setFaction below, because setFaction enumerates the attachments.
            this.attachedItems = new Dictionary<int, IStockAttachment>();
            
            if (refName == "") {
                this.refName = System.Guid.NewGuid().ToString();
            } else {
                this.refName = refName;
            }

            this.setFaction(faction);
            // The upgrade level is the faction's tech level for this ship type at creation time.
            // The scale getters further down read the live tech level instead.
            this.setUpgradeLevel(state.tech.getLevel(this.getFaction(), ((ShipData)gameData)));
            // systems is still null here, so setHull cannot clamp to a maximum yet and only the
            // minHull floor applies. The hull is set again to the real maximum once Systems and
            // the rank exist.
            this.setHull(((ShipData)gameData).hull);
            this.setCost(((ShipData)gameData).tradeCost);
            this.setOre(((ShipData)gameData).ore);
            this.setPosition(Vector3.zero, Quaternion.identity);
            this.systems = new JALNERO.Database.Systems(this, state);
            
            // First rank lookup. veterancyData is null beforehand, so no rank-change event can
            // fire from this call.
            this.updateVeterancy();
            // Starts the ship at full hull against the maximum that Systems now reports, including
            // the rank's effect.
            this.setHull(this.getMaxHull());

            // Built from the tech state. configureFromPreset replaces it only when a preset lists
            // fighters.
            this.hangarAssignment = new HangarAssignment(this, state.tech);

            this.setDemoItem(isDemoItem);

            if (location != null && !isDemoItem) {
                if (((ShipData)gameData).isStation && ((ShipData)gameData).hasOwnershipPriority) {
                    location.getMainStationFleet(faction).add(this);
                } else {
                    location.getFleet(this.getFaction()).add(this);
                }
            } else {
                if (!isDemoItem) {
                    Debug.Log("Location is null??");
                }
            }


            // temporary comes from the ship type. getData saves it, but configureFromState does
            // not read it back, so a loaded ship takes the type's value.
            this.temporary = ((ShipData)gameData).isTemporary;

            // Runs before any parts are attached, so at this point only the type-level flags can
            // be set: fighter class, canMine, canCapture and fixed weapon.
            this.updateAttackAndRepairFlags();
            ShipStock.cache.list.Add(this);
            ShipStock.cache.purge();
        }
        
        /// <summary>
        /// Chains to the prefab constructor using the preset's ship name. It then attaches the
        /// preset's parts and records the loadout, so getLoadout and getName use it.
        /// </summary>
        public ShipStock(LoadoutData loadoutData, Faction f, StarSystem location, State state, string refName = "", bool isDemoItem = false) : this(loadoutData.shipPresetData.shipPrefabName, f, location, state, refName, isDemoItem) {
            
            if (loadoutData != null)
            {
                this.loadoutData = loadoutData;
                this.configureFromPreset(loadoutData.shipPresetData, f, location);
            }
            
            
        }

        /// <summary>
        /// Sums, over attached turrets only, one magazine's damage divided by the time to fire it
        /// and reload. Example: fireRate 0.5, magazineSize 10 and reloadTime 5 give a time of
        /// 0.5*10+5 = 10. With 20 damage per shot, that turret adds 20*10/10 = 20. Fixed weapons
        /// and modules add nothing.
        /// </summary>
        public float getDps() {
            List<TurretStock> turrets = this.getAllAttached<TurretStock>().Values.ToList();
            float total = 0;
            for (int i = 0; i < turrets.Count; i++)
            {
                TurretData td = turrets[i].getGameData<TurretData>();
                WeaponData wd = JALNERO.Data.GameDataGlobal.find<JALNERO.Data.WeaponData>(td.weaponIntName);
                float time = td.fireRate * td.magazineSize + td.reloadTime;
                total += wd.effectToOther.damage * td.magazineSize / time;
            }
            return total;
        }


        /// <summary>
        /// Recomputes the rank from xp and clears the Systems buff cache, since the rank feeds
        /// buffed values. A ship that was at full hull, or had no previous rank, and now holds a
        /// rank above zero is refilled to the maximum. For example, 200 of 200 is refilled, while
        /// 150 of 200 stays at 150.
        /// </summary>
        private void updateVeterancy() {
            oldVeterancyData = veterancyData;
            float previousAge;
            if (oldVeterancyData != null) {
                // The value named age here is the hull fraction. It is taken before clearBuffCache
                // below runs.
                previousAge = this.getHullAsFraction();
            } else {
                previousAge = 1f;
            }
            this.veterancyData = VeterancyData.getRankFromXp(xp);
            systems.clearBuffCache();

            if (previousAge == 1f && veterancyData.rankIndex > 0) {
                this.setHullByFraction(1f);
            }

            // fire an event when the rank changes
            if (oldVeterancyData != null && veterancyData.rankIndex != oldVeterancyData.rankIndex) {
                Service<SupervisorService>.GetInstance().events.FireRankChange(this);
            }
        }

        /// <summary>
        /// Adds to this ship's xp. Then, when ops is set, it copies the new total to every member
        /// of each squadron led from this ship's hangar through setXpForSquadron. Those members end
        /// with exactly this ship's xp rather than adding to their own.
        /// </summary>
        public void addXp(float newValue) {
            this.xp += newValue;
            
            updateVeterancy();
            if (this.ops != null) {
                List<ShipStock> leaders = this.ops.hangar.getSquadronLeaders();
                for (int i = 0; i < leaders.Count; i++) {
                    leaders[i].setXpForSquadron(this.getXp());
                }
            }
        }

        /// <summary>
        /// Each member of this ship's squadron gets newValue added through its own addXp. squadron
        /// must not be null.
        /// </summary>
        public void addXpToSquadron(float newValue)
        {
            for (int i = 0; i < squadron.members.Count; i++) {
                squadron.members[i].addXp(newValue);
            }
        }
        
        /// <summary>
        /// Replaces xp and recomputes the rank. A lower value can lower the rank, and that also
        /// fires the rank-change event.
        /// </summary>
        public void setXp(float newValue) {
            this.xp = newValue;
            updateVeterancy();
        }

        /// <summary>
        /// Every member of this ship's squadron is given the same absolute xp. squadron must not be
        /// null.
        /// </summary>
        public void setXpForSquadron(float newValue) {
            for (int i = 0; i < squadron.members.Count; i++) {
                squadron.members[i].setXp(newValue);
            }
        }

        public float getXp() {
            return this.xp;
        }

        /// <summary>
        /// Like the loadout constructor, but no loadout is recorded, so getLoadout falls back to
        /// the default for the ship type.
        /// </summary>
        public ShipStock(ShipPresetData shipPresetData, Faction f, StarSystem location, State state, string refName = "", bool isDemoItem = false) : this(shipPresetData.shipPrefabName, f, location, state, refName, isDemoItem) {
            this.configureFromPreset(shipPresetData, f, location);
        }
        
        /// <summary>
        /// Chains with the saved type name and then overwrites fields from the record. The saved
        /// refName replaces the refName parameter.
        /// </summary>
        public ShipStock(JALNERO.Data.GameState.ShipStateData shipStateData, Faction f, StarSystem location, State state, string refName = "", bool isDemoItem = false) : this(shipStateData.shipData, f, location, state, refName, isDemoItem) {
            this.configureFromState(shipStateData);
        }

        /// <summary>
        /// Linear scan of the shared list. It returns the first ship with that refName, or null
        /// when there is none.
        /// </summary>
        public static ShipStock findByRefName(string refName) {
            for (int i = 0; i < ShipStock.cache.list.Count; i++) {
                if (ShipStock.cache.list[i].refName == refName) {
                    return ShipStock.cache.list[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites this ship's fields from a save record. Attachments are added on top of any
        /// already attached, and attachItem rejects a port that is already taken. xp is assigned
        /// directly and then updateVeterancy runs after the attachments, so the rank is rebuilt
        /// only once everything is attached.
        /// </summary>
        public void configureFromState(JALNERO.Data.GameState.ShipStateData shipStateData) {
            TurretStock ts = null;
            ModuleStock ms = null;

            this.createdFromStateData = true;

            // A duplicate refName held by another ship only logs an error. The assignment below
            // still goes ahead, and findByRefName then returns whichever of the two ships comes
            // first in the list.
            if (ShipStock.findByRefName(shipStateData.refName) != null && ShipStock.findByRefName(shipStateData.refName) != this) {

                Debug.LogError("Refname " + shipStateData.refName + " already exists!");
            }
            this.refName = shipStateData.refName;

            this.setStatus(shipStateData.status);
            this.arrivedFrom                    = state.starMap.findByRefName(shipStateData.arrivedFrom);
            this.setOre(shipStateData.ore);
            this.setPosition(shipStateData.position, Quaternion.Euler(shipStateData.rotation));
            this.allowNewOrders = shipStateData.allowNewOrders;
            // minHull is restored before the final setHull, so the floor applies to the saved
            // hull.
            this.minHull                        = shipStateData.minhull;
            this.jumpQueued                     = shipStateData.jumpQueued;
            this.missionTemporary               = shipStateData.missionTemporary;
            this.showHudSprite                  = shipStateData.showHudSprite;
            this.xp                             = shipStateData.xp;

            this.commandDockingMode             = shipStateData.commandDockingMode;
            this.commandDockingShipType         = shipStateData.commandDockingShipType;
            this.commandDockingItemGroup        = shipStateData.commandDockingItemGroup;
            this.commandDockingTime             = shipStateData.commandDockingTime;
            this.commandDockingAddToItemGroup   = shipStateData.commandDockingAddToItemGroup;
            this.hangarLaunchMode = shipStateData.hangarLaunchMode;

            this.passiveTargetAcquisitionRange  = shipStateData.passiveTargetAcquisitionRange;
            this.passiveTargetAcquisitionRangeCustomValue = shipStateData.passiveTargetAcquisitionRangeCustomValue;

            this.movementOverride               = shipStateData.movementOverride;

            this.AIWeaponBehaviour              = shipStateData.AIWeaponBehaviour;

            this.reactorLevel                   = shipStateData.reactorLevel;
            this.specificName                   = shipStateData.specificName;

            // The loadout is resolved by refName through the loadout manager. getData writes an
            // empty string when the ship had no loadout.
            this.loadoutData = state.loadoutManager.get(shipStateData.loadoutRefName);

            this.shipyard.configureFromState(shipStateData.shipyardStateData);

            // An empty squadronGuid means no squadron. Otherwise the ship joins the existing
            // squadron with that refName, or a new squadron is created under the saved name. The
            // first ship loaded for a squadron creates it, and later ships join it.
            if (shipStateData.squadronGuid != "") {
                Squadron squad = Squadron.findByRefName(shipStateData.squadronGuid);
                if (squad == null) {
                    squad = new Squadron();
                    squad.setRefName(shipStateData.squadronGuid);
                }
                squad.addShip(this);
            }

            // The fleet is searched among the fleets at the ship's current location. That location
            // exists because the constructor already placed the ship in a fleet. A fleet that is
            // not found is recreated there with the saved guid and this ship's faction.
            if (shipStateData.fleetGuid != "") {
                StarFleet fleet = StarFleet.findByRefName(getLocation().getFleets(null, true, true), shipStateData.fleetGuid);
                if (fleet == null) {
                    fleet = new StarFleet(shipStateData.fleetGuid, getLocation(), getFaction());
                }
                fleet.add(this);
            }

            // Each saved turret is built, given its saved hull, and attached to its saved port.
            for (int i = 0; i < shipStateData.shipTurretStateData.Count; i++) {
                ts = new TurretStock(shipStateData.shipTurretStateData[i].turretData, getFaction(), state);
                ts.setHull(shipStateData.shipTurretStateData[i].hull);
                attachItem(ts, shipStateData.shipTurretStateData[i].portNumber);
            }

            for (int i = 0; i < shipStateData.shipModuleStateData.Count; i++) {
                ms = new ModuleStock(shipStateData.shipModuleStateData[i].moduleData, getFaction(), state);

                // The module's activation and charge timing fields are restored exactly as getData
                // wrote them.
                ms.activateTime = shipStateData.shipModuleStateData[i].activateTime;
                ms.activating = shipStateData.shipModuleStateData[i].activating;
                ms.chargeStartTime = shipStateData.shipModuleStateData[i].chargeStartTime;
                
                attachItem(ms, shipStateData.shipModuleStateData[i].portNumber);
            }

            this.uiLabel = shipStateData.uiLabel;

            updateVeterancy();
            // The hull is set last, so it is clamped against the max of the saved attachments and
            // rank, and raised to the saved minHull.
            this.setHull(shipStateData.hull);
        }

        /// <summary>
        /// Attaches the preset's parts first and then records the loadout, so getLoadout returns it
        /// afterwards.
        /// </summary>
        public void configureFromLoadout(LoadoutData loadoutData)
        {
            this.configureFromPreset(loadoutData.shipPresetData, getFaction(), getLocation());
            this.loadoutData = loadoutData;
        }

        /// <summary>
        /// Removes and erases every current turret and module, then attaches the preset's parts to
        /// the ports it names, using faction f. If a port is listed twice, it keeps its first part,
        /// because attachItem refuses an occupied port. The hangar assignment is rebuilt only when
        /// the preset lists fighters; otherwise the existing one is kept.
        /// </summary>
        public void configureFromPreset(ShipPresetData shipPresetData, Faction f, StarSystem location) {
            this.removeAllAttachments();
            TurretStock ts;
            ModuleStock ms;
            for (int i = 0; i < shipPresetData.turrets.Count; i++) {
                ts = new TurretStock(shipPresetData.turrets[i].turretPrefabName, f, this.state);
                this.attachItem(ts, shipPresetData.turrets[i].port);
            }
            for (int i = 0; i < shipPresetData.modules.Count; i++) {
                ms = new ModuleStock(shipPresetData.modules[i].modulePrefabName, f, this.state);
                this.attachItem(ms, shipPresetData.modules[i].port);
            }
            if (shipPresetData.fighters.Count > 0) {
                this.hangarAssignment = new HangarAssignment(this, shipPresetData);
            }
        }

        /// <summary>
        /// Builds a preset that describes the ship as it is now: each module and turret with its
        /// port, and one fighter entry per hangar slot. An empty slot is written with an empty
        /// prefab name, so slot indices stay aligned.
        /// </summary>
        public ShipPresetData getShipPreset() {
            ShipPresetData spd = new ShipPresetData();
            spd.shipPrefabName = getPrefabName();
            Dictionary<int, ModuleStock> ms = this.getAllAttached<ModuleStock>();
            Dictionary<int, TurretStock> ts = this.getAllAttached<TurretStock>();
            foreach(KeyValuePair<int, ModuleStock> entry in ms) {
                ShipPresetData.ShipPresetModule spm = new ShipPresetData.ShipPresetModule();
                spm.port = entry.Key;
                spm.modulePrefabName = entry.Value.getPrefabName();
                spd.modules.Add(spm);
            }
            foreach(KeyValuePair<int, TurretStock> entry in ts) {
                ShipPresetData.ShipPresetTurret spt = new ShipPresetData.ShipPresetTurret();
                spt.port = entry.Key;
                spt.turretPrefabName = entry.Value.getPrefabName();
                spd.turrets.Add(spt);
            }
            ShipData[] fighters = this.hangarAssignment.getSlots();
            for (int i = 0; i < fighters.Length; i++) {
                ShipPresetData.ShipPresetFighter spf = new ShipPresetData.ShipPresetFighter();
                spf.hangarSlot = i;
                if (fighters[i] != null) {
                    spf.fighterPrefabName = fighters[i].getPrefabName();
                } else {
                    spf.fighterPrefabName = "";
                }
                spd.fighters.Add(spf);
            }
            return spd;
        }

        /// <summary>
        /// A demo item is put into a new fleet of its own at the ship's current location, hidden
        /// from fleet lists. Setting the flag to false does not move the ship out of that fleet.
        /// </summary>
        public override void setDemoItem(bool isDemoItemValue) {
            this._isDemoItem = isDemoItemValue;
            if (this._isDemoItem) {
                StarFleet demoFleet = new StarFleet(this.getLocation(), this.getFaction());
                demoFleet.setName("Demo item fleet");
                demoFleet.add(this);
                demoFleet.setShowInList(false);
            }
            ShipStock.cache.purge();
        }

        public bool canAttack() {
            return this._canAttack;
        }
        public bool canRepair() {
            return this._canRepair;
        }
        public bool hasHangar() {
            // Read directly from the ship type rather than cached with the other flags.
            return ((ShipData)this.gameData).hangerCapacity > 0;
        }
        public bool hasAA() {
            return this._hasAA;
        }
        public bool hasAM() {
            return this._hasAM;
        }
        public bool canHarvest() {
            return this._canHarvest;
        }
        public bool canCapture() {
            return this._canCapture;
        }

        /// <summary>
        /// Fighters are always treated as attackers with no repair, anti-air or anti-missile role,
        /// whatever they carry. Other ships take the flags from their turrets: positive weapon
        /// damage means attack, and negative damage means repair. A turret that targets missiles
        /// counts as anti-missile; otherwise, one that targets fighters counts as anti-air.
        /// canMine, canCapture and a fixed weapon on the type set the remaining flags.
        /// </summary>
        private void updateAttackAndRepairFlags() {
            if (((ShipData)this.gameData).weightClass == WeightClass.Fighter) {
                this._canAttack = true;
                this._canRepair = false;
                this._hasAA = false;
                this._hasAM = false;
                return;
            }
            Dictionary<int, TurretStock> ts = this.getAllAttached<TurretStock>();
            this._canAttack = false;
            this._canRepair = false;
            foreach (KeyValuePair<int, TurretStock> entry in ts) {
                float amnt = GameDataGlobal.find<WeaponData>(entry.Value.getGameData<TurretData>().weaponIntName).effectToOther.damage;
                if (amnt > 0) this._canAttack = true;
                if (amnt < 0) this._canRepair = true;
                // Because of the else, a turret that targets both missiles and fighters sets only
                // _hasAM.
                if (entry.Value.getGameData<TurretData>().willTarget.Contains(FlightModes.Missile)) {
                    this._hasAM = true;
                } else if (entry.Value.getGameData<TurretData>().willTarget.Contains(FlightModes.Fighter)) {
                    this._hasAA = true;
                }
            }

            if (((ShipData)this.gameData).canMine) {
                this._canHarvest = true;
            }

            if (((ShipData)this.gameData).canCapture) {
                this._canCapture = true;
            }

            if (((ShipData)this.gameData).hasFixedWeapon) {
                this._canAttack = true;
            }
        }

        /// <summary>
        /// Detaches and returns whatever is registered on the port, or returns null when the port
        /// has no entry.
        /// </summary>
        public IStockAttachment clearPort(int port) {
            if (this.attachedItems.ContainsKey(port)) {
                return this.detachItem(port);
            }
            return null;
        }
        public bool isClearPort(int port) {
            return !(this.attachedItems.ContainsKey(port));
        }

        public JALNERO.Database.Systems getSystems() {
            return this.systems;
        }

        /// <summary>
        /// Counts attachments by the type of slot their port belongs to, not by the attachment's
        /// class.
        /// </summary>
        public int countAttachedTurrets() {
            int result = 0;
            ShipData sd = (ShipData)this.gameData;
            foreach (KeyValuePair<int, IStockAttachment> entry in this.attachedItems) {
                if (sd.getSlot(entry.Key).subsystemType == SubsystemTypes.Turret) {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Falls back to the loadout manager's default for this ship type when no loadout was set.
        /// </summary>
        public LoadoutData getLoadout() {
            if (this.loadoutData != null) {
                return this.loadoutData;
            } else {
                return this.state.loadoutManager.getDefaultLoadout(this.getPrefabName());
            }
        }

        /// <summary>
        /// Returns a new dictionary of the attachments that are of type T, keyed by port. Callers
        /// can therefore attach or detach while iterating it.
        /// </summary>
        public Dictionary<int, T> getAllAttached<T>() where T : class, IStockAttachment {
            Dictionary<int, T> result = new Dictionary<int, T>();
            foreach (KeyValuePair<int, IStockAttachment> entry in this.attachedItems) {
                T thing = entry.Value as T;
                if (thing != null) {
                    result.Add(entry.Key, thing);
                }
            }
            return result;
        }

        /// <summary>
        /// For ordinary parts, a port fits when its slot type matches the part (module or turret)
        /// and its size enum value is at least the part's. For example, a part of size value 1 fits
        /// slots of value 1 and above. Station parts fit only on station types, in module slots
        /// whose allowed module types include the part's, and size is ignored. emptyOnly drops
        /// occupied ports as judged by slotOccupied.
        /// </summary>
        public List<int> getSuitablePorts(IGameDataAttachable itemData, bool emptyOnly = false) {
            List<int> result = new List<int>();
            ShipData sd = (ShipData)this.gameData;
            if (!itemData.forStation()) {
                List<PortSizes> portSizes = new List<PortSizes>();
                int val = (int)itemData.getPortSize();
                foreach(PortSizes ps in System.Enum.GetValues(typeof(PortSizes))) {
                    if ((int)ps >= val) {
                        portSizes.Add(ps);
                    }
                }
                for (int i = 0; i < sd.slots.Count; i++) {
                    if ((itemData is ModuleData && sd.slots[i].subsystemType == SubsystemTypes.Module) || (itemData is TurretData && sd.slots[i].subsystemType == SubsystemTypes.Turret)) {
                        if (portSizes.Contains(sd.slots[i].portSize)) {
                            if (!(emptyOnly && this.slotOccupied(sd.slots[i].slotId))) {
                                result.Add(sd.slots[i].slotId);
                            }
                        }
                    }
                }
            } else {
                if (((ShipData)this.gameData).isStation) {
                    for (int i = 0; i < sd.slots.Count; i++) {
                        if ((sd.slots[i].subsystemType == SubsystemTypes.Module) && sd.slots[i].portModuleType.Contains(itemData.getModuleType())) {
                            if (!(emptyOnly && this.slotOccupied(sd.slots[i].slotId))) {
                                result.Add(sd.slots[i].slotId);
                            }
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Matches by reference to the part's game data. A TurretData is looked for among the
        /// turrets; anything else is looked for among the modules.
        /// </summary>
        public bool hasModule(IGameDataAttachable itemData) {
            
            if (itemData is TurretData) {
                List<KeyValuePair<int, TurretStock>> turrets = this.getAllAttached<TurretStock>().ToList();
                for (int i = 0; i < turrets.Count; i++) {
                    if (turrets[i].Value.getGameData<TurretData>() == itemData) {
                        return true;
                    }
                }
            } else
            {
                List<KeyValuePair<int, ModuleStock>> modules = this.getAllAttached<ModuleStock>().ToList();
                for (int i = 0; i < modules.Count; i++)
                {
                    if (modules[i].Value.getGameData<ModuleData>() == itemData)
                    {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Returns null both when the port is empty and when its attachment is not a T.
        /// </summary>
        public T getAttachment<T>(int portNumber) where T : class, IStockAttachment {
            T result = null;
            if (this.attachedItems.ContainsKey(portNumber)) {
                result = this.attachedItems[portNumber] as T;
            }
            return result;
        }
        /// <summary>
        /// Unlike isClearPort, this treats a port whose entry is null as free.
        /// </summary>
        public bool slotOccupied(int portNumber) {
            if (this.attachedItems.ContainsKey(portNumber)) {
                if (this.attachedItems[portNumber] == null) {
                    // attachment manager will clean these out eventually
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// If the port holds a StockItemAttachable, it is cleared, and its cost times
        /// costMultiplier, rounded, is paid back to the owning faction. For example, cost 150 at
        /// 0.5 refunds 75. If the port holds any other kind of attachment, nothing is cleared and
        /// attachItem returns false.
        /// </summary>
        public bool attachItemWithRefund(IStockAttachment attachment, int portNumber, float costMultiplier = 1f) {
            StockItemAttachable sia = this.getAttachment<StockItemAttachable>(portNumber);
            if (sia != null) {
                this.clearPort(portNumber);

                int refund = 0;    
                refund = Mathf.RoundToInt(sia.getCost() * costMultiplier);
                this.state.factionStates.addToFunds(this.getFaction().factionId, refund, false);
            }
            return this.attachItem(attachment, portNumber);
        }

        /// <summary>
        /// Attaches only to a port with no dictionary entry, and returns false otherwise. A null
        /// attachment on a clear port changes nothing but still returns true. A ship at exactly
        /// full hull beforehand is reset to getMaxHull after the part is added, while a damaged
        /// ship keeps its hull value.
        /// </summary>
        public bool attachItem(IStockAttachment attachment, int portNumber) {
            if (this.isClearPort(portNumber)) {
                if (attachment != null) {
                    // The fraction is taken before the part is registered, so it reflects the hull
                    // as it was.
                    float hullFraction = getHullAsFraction();
                    this.attachedItems.Add(portNumber, attachment);
                    attachment.setAttachedShip(this, portNumber);
                    if (hullFraction == 1f) {
                        this.setHull(getMaxHull());
                    }
                    updateAttackAndRepairFlags();
                    systems.clearBuffCache();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removes the part from its port and tells it that it is no longer attached. It then
        /// refreshes the capability flags and the buff cache. Returns null for a clear port.
        /// </summary>
        public IStockAttachment detachItem(int portNumber) {
            if (!this.isClearPort(portNumber)) {
                IStockAttachment thing = this.attachedItems[portNumber];
                this.attachedItems.Remove(portNumber);
                thing.unsetAttachedShip();
                updateAttackAndRepairFlags();
                this.systems.clearBuffCache();
                return thing;
            }
            return null;
        }

        public float getHull() {
            return this.hull;
        }
        public float getMaxHull() {
            return this.systems.getMaxHull();
        }
        public float getHullAsFraction() {
            return this.getHull() / this.systems.getMaxHull();
        }
        /// <summary>
        /// Clamps to the maximum only once systems exists, then raises the hull to minHull. The
        /// floor wins when minHull exceeds the maximum: a maximum of 100 with minHull 120 gives
        /// 120.
        /// </summary>
        public void setHull(float newHull) {
            this.hull = newHull;
            if (this.systems != null && this.hull > this.getMaxHull()) {
                this.hull = this.getMaxHull();
            }
            if (this.hull < this.minHull) {
                this.hull = this.minHull;
            }
        }
        /// <summary>
        /// Sets hull to that fraction of the maximum, capped at the maximum; for example, 0.5 of
        /// 400 gives 200. Unlike setHull, it applies no minHull floor, and it does nothing while
        /// systems is null.
        /// </summary>
        public void setHullByFraction(float newHull) {
            if (this.systems != null) {
                this.hull = (this.getMaxHull() * newHull);
                if (this.hull > this.getMaxHull()) {
                    this.hull = this.getMaxHull();
                }
            }
        }
        /// <summary>
        /// The floor is fixed in hull points from the current maximum: 0.25 with a maximum of 400
        /// sets it to 100. It does not follow later changes to the maximum.
        /// </summary>
        public void setMinHullByFraction(float minHullFraction) {
            this.minHull = this.getMaxHull() * minHullFraction;
        }

        /// <summary>
        /// Each turret gets the fraction of its own maximum as its floor.
        /// </summary>
        public void setMinTurretHullByFraction(float minHullFraction) {
            foreach(KeyValuePair<int, TurretStock> entry in this.getAllAttached<TurretStock>()) {
                entry.Value.setMinimumHull(entry.Value.getMaxHull() * minHullFraction);
            }
        }

        public void SetPassiveTargetAcquisitionRange(PassiveTargetAcquisitionRange newMode, float customValue)
        {
            this.passiveTargetAcquisitionRange = newMode;
            this.passiveTargetAcquisitionRangeCustomValue = customValue;
        }

        /// <summary>
        /// Each turret's hull is set to the fraction of its own maximum.
        /// </summary>
        public void setTurretsHullByFraction(float newHull) {
            foreach (KeyValuePair<int, TurretStock> entry in this.getAllAttached<TurretStock>()) {
                entry.Value.setHull(entry.Value.getMaxHull() * newHull);
            }
        }

        public void SetHudSprite(bool visible)
        {
            this.showHudSprite = visible;
        }

        /// <summary>
        /// The hull counts as repaired once it reaches the current maximum.
        /// </summary>
        public bool isHullRepaired() {
            return this.getHull() >= this.getMaxHull();
        }

        /// <summary>
        /// True when every attached turret is at full hull. Modules are not checked, and a ship
        /// with no turrets counts as repaired.
        /// </summary>
        public bool arePartsRepaired() {
            foreach (KeyValuePair<int, TurretStock> entry in this.getAllAttached<TurretStock>()) {
                if (!entry.Value.isHullRepaired()) {
                    return false;
                }
            }
            return true;
        }

        public float getOre() {
            return this.ore;
        }

        public void setOre(float newOre) {
            this.ore = newOre;
        }

        /// <summary>
        /// Adds amount through setHull, so the result is capped at the maximum and kept at or above
        /// minHull.
        /// </summary>
        public void repairHull(float amount) {
            float oldTotal = this.getHull();
            this.setHull(oldTotal + amount);
            if (oldTotal > this.getMaxHull()) {
                oldTotal = this.getMaxHull();
            }
        }

        /// <summary>
        /// A loadout with a non-empty display name takes precedence. Otherwise the localized type
        /// name is used, with the type's displayName as fallback text.
        /// </summary>
        public string getName()
        {
            if (this.loadoutData != null && this.loadoutData.displayName != "")
            {
                return this.loadoutData.displayName;
            }

            return Localize.GetText(this.gameData.getTranslationKey("displayName"), this.gameData.displayName);
        }

        public void setName(string newName)
        {
            this.specificName = newName;
        }

        /// <summary>
        /// Groups ships by faction and skips ships with no faction. With excludeNeutral, ships
        /// whose faction's uniqueType is WorldFaction are skipped as well. Factions with no ships
        /// get no key.
        /// </summary>
        public static Dictionary<Faction, List<ShipStock>> organiseByFaction(IList<ShipStock> items, bool excludeNeutral = true) {
            Dictionary<Faction, List<ShipStock>> result = new Dictionary<Faction, List<ShipStock>>();

            for (int i = 0; i < items.Count; i++) {
                Faction f = items[i].getFaction();
                if (f != null) {
                    if (!excludeNeutral || (excludeNeutral && f.uniqueType != FactionUniqueType.WorldFaction)) {
                        if (!result.ContainsKey(f)) {
                            result[f] = new List<ShipStock>();
                        }
                        result[f].Add(items[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts ships per type, considering only ships whose status is in status. Types with no
        /// matching ship get no key.
        /// </summary>
        public static Dictionary<ShipData, int> organiseByCount(List<ShipStock> items, List<StockItemStatus> status) {
            Dictionary<ShipData, int> result = new Dictionary<ShipData, int>();
            for (int i = 0; i < items.Count; i++) {
                if (status.Contains(items[i].getStatus())) {
                    if (!result.ContainsKey((ShipData)items[i].gameData)) {
                        result.Add((ShipData)items[i].gameData, 0);
                    }
                    result[(ShipData)items[i].gameData]++;
                }
            }
            return result;
        }

        /// <summary>
        /// Scratch holder for the latest search result before it is stored in the cache.
        /// </summary>
        private static IList<ShipStock> getStockFoundItems;
        /// <summary>
        /// Runs the search over every cached ship only when nothing is stored under its index
        /// string. It saves the result as a read-only list, then returns whatever the cache holds
        /// under that key.
        /// </summary>
        public static IList<ShipStock> getStock(ShipStockSearch search) {
            if (!ShipStock.cache.isCached(search.getIndexString())) {
                ShipStock.getStockFoundItems = search.run(ShipStock.cache.list).AsReadOnly();
                ShipStock.cache.save(search.getIndexString(), ShipStock.getStockFoundItems);
            }
            return ShipStock.cache.fetch(search.getIndexString());
        }

        /// <summary>
        /// Destroys through the base class, then destroys each attachment. The ship then leaves its
        /// fleet and drops out of the shared list.
        /// </summary>
        public override void destroy() {
            base.destroy();
            List<IStockAttachment> attachments = this.getAllAttached<IStockAttachment>().Values.ToList();
            for (int i = 0; i < attachments.Count; i++) {
                attachments[i].destroy();
            }
            if (this.fleet != null) {
                this.fleet.remove(this);
            }
            ShipStock.cache.list.Remove(this);
            ShipStock.cache.purge();
            
        }

        /// <summary>
        /// Removes the ship without calling base.destroy. Its attachments are erased rather than
        /// destroyed, and then the ship leaves its fleet and the shared list.
        /// </summary>
        public void erase() {
            List<IStockAttachment> attachments = this.getAllAttached<IStockAttachment>().Values.ToList();
            for (int i = 0; i < attachments.Count; i++) {
                attachments[i].erase();
            }
            if (this.fleet != null) {
                this.fleet.remove(this);
            }
            ShipStock.cache.list.Remove(this);
            ShipStock.cache.purge();
        }

        public void setHangarLaunchMode(HangarLaunchMode newMode) {
            this.hangarLaunchMode = newMode;
        }

        /// <summary>
        /// Clears the add-to-group name, but keeps the item group, ship type and time from earlier
        /// calls.
        /// </summary>
        public void setDockingMode(CommandDockingModes newMode) {
            this.commandDockingMode = newMode;
            this.commandDockingAddToItemGroup = "";
        }

        /// <summary>
        /// Sets the mode, time and add-to-group name directly. The item group and ship type stay as
        /// they were.
        /// </summary>
        public void setDockingMode(CommandDockingModes newMode, float dockingTime, string addToItemGroup) 
            {
            this.commandDockingMode = newMode;
            this.commandDockingTime = dockingTime;
            this.commandDockingAddToItemGroup = addToItemGroup;
        }

        /// <summary>
        /// Records the item group and time and clears the add-to-group name. The ship type from
        /// earlier calls is kept.
        /// </summary>
        public void setDockingMode(CommandDockingModes newMode, string itemGroupRefName, float dockingTime) 
        {
            this.setDockingMode(newMode);
            this.commandDockingItemGroup = itemGroupRefName;
            this.commandDockingTime = dockingTime;
            this.commandDockingAddToItemGroup = "";
        }

        /// <summary>
        /// Records the ship type, time and add-to-group name. The item group from earlier calls is
        /// kept.
        /// </summary>
        public void setDockingMode(CommandDockingModes newMode, ShipData shipType, float dockingTime, string addToItemGroup) 
        {
            this.setDockingMode(newMode);
            this.commandDockingShipType = shipType;
            this.commandDockingTime = dockingTime;
            this.commandDockingAddToItemGroup = addToItemGroup;
        }


        public void setMovementOverride(CommandMovementOverride newMode) {
            this.movementOverride = newMode;
        }

        public WeaponBehaviours getWeaponBehaviour() {
            return this.AIWeaponBehaviour;
        }

        /// <summary>
        /// Only while ops is set: HoldFire clears each turret controller's target at once. Any
        /// change made while the AI job is Attack or AttackPart marks the current goal for forced
        /// completion.
        /// </summary>
        public void setWeaponBehaviour(WeaponBehaviours wb) {
            this.AIWeaponBehaviour = wb;
            if (this.ops != null) {
                if (wb == WeaponBehaviours.HoldFire) {
                    for (int i = 0; i < this.ops.turretControllers.Length; i++) {
                        this.ops.turretControllers[i].clearTarget();
                    }
                }
                if (this.ops.aiControl.state.job == Job.Attack || this.ops.aiControl.state.job == Job.AttackPart) {
                    this.ops.aiControl.state.goal.setForceCompletion();
                }
            }
        }

        /// <summary>
        /// A station sent to hyperspace is logged as an error, but the status is still set.
        /// </summary>
        public override void setStatus(StockItemStatus newStatus) {
            if (((ShipData)this.gameData).isStation && newStatus == StockItemStatus.Hyperspace) {
                Debug.LogError("Station has been sent to hyperspace");
            }

            base.setStatus(newStatus);
            ShipStock.cache.purge();
        }

        /// <summary>
        /// Passes the new faction to every attachment, and to each ship docked in this ship's
        /// hangar, which also takes this ship's fleet. It then asks the fleet to check its
        /// factions. When called from the constructor, fleet and ops are still null, so neither the
        /// fleet nor the hangar is touched.
        /// </summary>
        public override void setFaction(Faction newFaction) {
            base.setFaction(newFaction);
            List<IStockAttachment> attachments = this.getAllAttached<IStockAttachment>().Values.ToList();
            for (int i = 0; i < attachments.Count; i++) {
                attachments[i].setFaction(newFaction);
            }
            if(this.fleet != null)
            {
                this.fleet.checkFactions();
            }
            if (this.ops != null) {
                for (int i = 0; i < this.ops.hangar.hangarGroupDocked.Count; i++) {
                    this.ops.hangar.hangarGroupDocked[i].setFaction(newFaction);
                    this.ops.hangar.hangarGroupDocked[i].fleet = this.fleet;
                }
            }
            ShipStock.cache.purge();
        }

        /// <summary>
        /// A ship knows its system only through its fleet, so a ship outside any fleet has no
        /// location.
        /// </summary>
        public StarSystem getLocation() {
            if (this.fleet != null) {
                return this.fleet.location;
            }
            return null;
        }

        /// <summary>
        /// Lists modules first and then turrets, each in dictionary order.
        /// </summary>
        public List<StockItemAttachable> getLoadoutList() {
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            List<TurretStock> turrets = this.getAllAttached<TurretStock>().Values.ToList();
            
            List<StockItemAttachable> itemsInLoadoutStock = new List<StockItemAttachable>();
            
            for (int i = 0; i < modules.Count; i++)
            {
                itemsInLoadoutStock.Add(modules[i]);
            }
            for (int i = 0; i < turrets.Count; i++)
            {
                itemsInLoadoutStock.Add(turrets[i]);
            }

            return itemsInLoadoutStock;
        }

        public static int getCreditValue(List<ShipStock> ships) {
            int total = 0;
            for (int i = 0; i < ships.Count; i++) {
                total += ShipStock.getCreditValue(ships[i]);
            }
            return total;
        }
        /// <summary>
        /// Adds the trade cost of the ship type to that of each attached module and turret type;
        /// hull damage and rank are not counted. For example, cost 500 with one module at 50 and
        /// two turrets at 100 gives 750.
        /// </summary>
        public static int getCreditValue(ShipStock ship) {
            int total = ship.getGameData<ShipData>().tradeCost;
            List<ModuleStock> modules = ship.getAllAttached<ModuleStock>().Values.ToList();
            List<TurretStock> turrets = ship.getAllAttached<TurretStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++) {
                total += modules[i].getGameData<ModuleData>().tradeCost;
            }
            for (int i = 0; i < turrets.Count; i++) {
                total += turrets[i].getGameData<TurretData>().tradeCost;
            }
            return total;
        }

        /// <summary>
        /// The per-type scale is multiplied by the faction's current tech level for this ship type;
        /// for example, hullScale 0.1 at level 3 gives 0.3. The four getters below follow the same
        /// pattern.
        /// </summary>
        public float getScaledHullBuff() {
            return gameDataAsShipData.scaleShip.hullScale * state.tech.getLevel(getFaction(), this.gameData);
        }

        public float getTurnInertiaScale() {
            return gameDataAsShipData.scaleShip.turnInertiaScale * state.tech.getLevel(getFaction(), this.gameData);
        }

        public float getMovementInertiaScale() {
            return gameDataAsShipData.scaleShip.movementInertiaScale * state.tech.getLevel(getFaction(), this.gameData);
        }

        public float getMovementSpeedScale() {
            return gameDataAsShipData.scaleShip.movementSpeedScale * state.tech.getLevel(getFaction(), this.gameData);
        }

        public float getTurnSpeedScale() {
            return gameDataAsShipData.scaleShip.turnSpeedScale * state.tech.getLevel(getFaction(), this.gameData);
        }
       
        /// <summary>
        /// Returns a new list sorted by absolute hull points, highest first, and leaves the input
        /// unchanged.
        /// </summary>
        public static List<ShipStock> orderByStrongestHullFirst(List<ShipStock> ships) {
            return ships.OrderByDescending(o => o.getHull()).ToList();
        }

        /// <summary>
        /// Only powered modules count, and the ship type adds nothing here, unlike in
        /// getResourceExtraction.
        /// </summary>
        public int getResourceBonus() {
            int result = 0;
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++) {
                if (modules[i].isPowered) {
                    ModuleData md = modules[i].getGameData<ModuleData>();
                    result += md.ability.strategicEffect.resourceBonus;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the ship type's own extraction to that of the powered modules. When the location's
        /// unmined value is used up, the total is scaled down and rounded: 40 becomes 2, and 100
        /// becomes 5. A ship with no location keeps the full amount.
        /// </summary>
        public int getResourceExtraction()
        {
            int result = 0;
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++)
            {
                if (modules[i].isPowered)
                {
                    ModuleData md = modules[i].getGameData<ModuleData>();
                    result += md.ability.strategicEffect.resourceExtract;
                }
            }
            result += this.getGameData<ShipData>().strategicEffect.resourceExtract;
            if (getLocation() != null && getLocation().getUnminedValue() <= 0f) // you can never drain an asteroid
            {
                result = Mathf.RoundToInt(result * 0.05f); // mining cannot fall below 5% so the empire can still receive some level of resources every turn
            }
            return result;
        }

        public int getResearchBonus() {
            int result = 0;
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++) {
                if (modules[i].isPowered) {
                    ModuleData md = modules[i].getGameData<ModuleData>();
                    result += md.ability.strategicEffect.researchBonus;
                }
            }

            return result;
        }

        public int getProtomatterBonus() {
            int result = 0;
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++) {
                if (modules[i].isPowered) {
                    ModuleData md = modules[i].getGameData<ModuleData>();
                    result += md.ability.strategicEffect.protomatterBonus;
                }
            }

            return result;
        }

        /// <summary>
        /// Writes every persisted field for configureFromState and the constructors to read back.
        /// The ship must be in a fleet, because the location refName is read through getLocation.
        /// arrivedFrom, squadronGuid and fleetGuid keep the record's defaults when unset.
        /// loadoutRefName is written as empty when there is no loadout, and tacticalStateData is
        /// included only while ops exists.
        /// </summary>
        public JALNERO.Data.GameState.ShipStateData getData() {
            JALNERO.Data.GameState.ShipStateData shipStateData = new JALNERO.Data.GameState.ShipStateData();
            shipStateData.refName = this.refName;

            shipStateData.shipData = this.getGameData<ShipData>().prefabName;

            shipStateData.hull                      = this.getHull();
            shipStateData.minhull                   = this.minHull;
            shipStateData.ore                       = this.ore;
            if (this.arrivedFrom != null) {
                shipStateData.arrivedFrom           = this.arrivedFrom.refName;
            }
            shipStateData.jumpQueued                = this.jumpQueued;
            if (this.squadron != null) {
                shipStateData.squadronGuid          = this.squadron.getRefName();
            }
            shipStateData.reactorLevel              = this.reactorLevel;
            shipStateData.specificName              = this.specificName;

            if (this.fleet != null) {
                shipStateData.fleetGuid             = this.fleet.getRefName();
            }

            shipStateData.allowNewOrders = this.allowNewOrders;

            shipStateData.temporary                 = this.temporary;
            shipStateData.missionTemporary          = this.missionTemporary;
            shipStateData.showHudSprite             = this.showHudSprite;
            shipStateData.xp                        = this.xp;

            shipStateData.commandDockingMode        = this.commandDockingMode;
            shipStateData.commandDockingShipType    = this.commandDockingShipType;
            shipStateData.commandDockingItemGroup   = this.commandDockingItemGroup;
            shipStateData.commandDockingTime        = this.commandDockingTime;
            shipStateData.commandDockingAddToItemGroup = this.commandDockingAddToItemGroup;
            shipStateData.hangarLaunchMode          = this.hangarLaunchMode;
            
            shipStateData.passiveTargetAcquisitionRange = this.passiveTargetAcquisitionRange;
            shipStateData.passiveTargetAcquisitionRangeCustomValue = this.passiveTargetAcquisitionRangeCustomValue;

            shipStateData.movementOverride          = this.movementOverride;
            shipStateData.AIWeaponBehaviour         = this.AIWeaponBehaviour;
            
            shipStateData.location = this.getLocation().refName;
            shipStateData.factionId = this.getFaction().factionId;
            
            shipStateData.status = this.getStatus();
            shipStateData.upgradeLevel = this.getUpgradeLevel();
            shipStateData.position = this.position;
            shipStateData.rotation = this.rotation.eulerAngles;

            shipStateData.shipyardStateData = this.shipyard.getData();
            shipStateData.isDemoItem = this.isDemoItem();

            shipStateData.destroyed = this.isDestroyed();

            shipStateData.uiLabel = this.uiLabel;
            
            if (loadoutData != null) {
                shipStateData.loadoutRefName = loadoutData.refName;
            } else {
                shipStateData.loadoutRefName = "";
            }

            Dictionary<int, TurretStock> turrets        = this.getAllAttached<TurretStock>();
            Dictionary<int, ModuleStock> modules        = this.getAllAttached<ModuleStock>();

            foreach (KeyValuePair<int, TurretStock> entry in turrets) {
                JALNERO.Data.GameState.ShipStateData.ShipTurretStateData stsd = new JALNERO.Data.GameState.ShipStateData.ShipTurretStateData();
                stsd.turretData              = entry.Value.getGameData<TurretData>().prefabName;
                stsd.hull                    = entry.Value.getHull();
                stsd.portNumber              = entry.Key;
                shipStateData.shipTurretStateData.Add(stsd);
            }

            foreach (KeyValuePair<int, ModuleStock> entry in modules) {
                JALNERO.Data.GameState.ShipStateData.ShipModuleStateData shipModuleStateData = new JALNERO.Data.GameState.ShipStateData.ShipModuleStateData();
                shipModuleStateData.moduleData = entry.Value.getGameData<ModuleData>().prefabName;
                shipModuleStateData.portNumber = entry.Key;
                shipModuleStateData.activating = entry.Value.activating;
                shipModuleStateData.activateTime = entry.Value.activateTime;
                shipModuleStateData.chargeStartTime = entry.Value.chargeStartTime;
                shipStateData.shipModuleStateData.Add(shipModuleStateData);
            }

            if (this.ops != null) {
                shipStateData.tacticalStateData = this.ops.exportStateData();
            }

            return shipStateData;
        }
        /// <summary>
        /// getAllAttached returns copies, so detaching inside the loops does not alter the
        /// dictionaries being iterated. Each part is detached through the ship it reports being
        /// attached to, and then erased.
        /// </summary>
        public void removeAllAttachments() {
            Dictionary<int, TurretStock> turrets = this.getAllAttached<TurretStock>();
            Dictionary<int, ModuleStock> modules = this.getAllAttached<ModuleStock>();
            foreach (KeyValuePair<int, TurretStock> entry in turrets) {
                entry.Value.getAttachedShip().detachItem(entry.Key);
                entry.Value.erase();
            }
            foreach (KeyValuePair<int, ModuleStock> entry in modules) {
                entry.Value.getAttachedShip().detachItem(entry.Key);
                entry.Value.erase();
            }
        }

        /// <summary>
        /// Spawning is handled entirely by the SpawnController built in the constructor.
        /// </summary>
        public GameObject addToScene(SceneAddMethod method) {
            return this.spawnController.addToScene(method);
        }

        /// <summary>
        /// Hands the refName-keyed ship dictionary to the damage log's own hydrate.
        /// </summary>
        public void hydrate(Dictionary<string, ShipStock> ships) {
            this.damageLog.hydrate(ships);
        }

        public DamageLog getDamageLog() {
            return this.damageLog;
        }

        /// <summary>
        /// Compares the number of turrets in the loadout or default preset with the turrets
        /// attached, counted by slot type. It also reports true when the hull is below full.
        /// </summary>
        public bool hasHullDamageOrIsMissingTurrets() {
            return this.getLoadout().shipPresetData.turrets.Count > this.countAttachedTurrets() || this.getHullAsFraction() < 1f;
        }

        public bool isMissingTurrets() {
            return this.getLoadout().shipPresetData.turrets.Count > this.countAttachedTurrets();
        }

        /// <summary>
        /// Sums the ship type's effect with every module's effect, powered or not. The bonus
        /// getters above, by contrast, count only powered modules.
        /// </summary>
        public StrategicEffect getStrategicEffects() {
            StrategicEffect se = new StrategicEffect();
            se.Add(this.getGameData<ShipData>().strategicEffect);
            List<ModuleStock> modules = this.getAllAttached<ModuleStock>().Values.ToList();
            for (int i = 0; i < modules.Count; i++) {
                se.Add(modules[i].getGameData<ModuleData>().ability.strategicEffect);
            }
            return se;
        }

        /// <summary>
        /// True when no attached module is unpowered, including when there are no modules at all.
        /// </summary>
        public bool hasEnoughPower() {
            var modules = getAllAttached<ModuleStock>();
            return modules.Count == 0 || modules.Count(x => !x.Value.isPowered) == 0;
        }

        /// <summary>
        /// Seeds a zero for every known ship type, so absent types still appear, and then counts. A
        /// ship whose type is not a value in ShipData.list makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<ShipData, int> GetCountsByType(List<ShipStock> shipStock) {
            Dictionary<ShipData, int> counts = new Dictionary<ShipData, int>();
            foreach (KeyValuePair<string, ShipData> sd in ShipData.list) {
                counts.Add(sd.Value, 0);
            }
            for (int i = 0; i < shipStock.Count; i++) {
                counts[shipStock[i].getGameData<ShipData>()]++;
            }
            return counts;
        }

        /// <summary>
        /// repairRate is the fraction of maximum hull restored per call: 0.1 on a maximum of 500
        /// adds 50 through repairHull. Missing turrets are then rebuilt within a budget of turret
        /// slots times repairRate, rounded, with a minimum of one. For example, 6 slots at 0.25
        /// give round(1.5) = 2, and 4 slots at 0.1 give 1. Turrets that are present but damaged are
        /// restored to full regardless of the budget.
        /// </summary>
        public void doRepairs(float repairRate) {
            // start with hull
            float amount = repairRate * getMaxHull();
            this.repairHull(amount);

            // repair a fraction of turrets
            ShipData gd = this.getGameData<ShipData>();
            // Only turret-type slots are walked, in the type's slot order, and that order decides
            // which missing turrets are rebuilt first.
            List<ShipData.Slot> turretSlots = gd.slots.Where(x => x.subsystemType == SubsystemTypes.Turret).ToList();
            if (turretSlots.Count > 0) {
                int turretsToRepair = Mathf.Max(1, Mathf.RoundToInt(turretSlots.Count * repairRate));
                LoadoutData lod = this.loadoutData;
                // Same fallback as getLoadout uses.
                if (lod == null) {
                    lod = this.state.loadoutManager.getDefaultLoadout(gd.getPrefabName());
                }

                TurretStock ts;
                for (int i = 0; i < turretSlots.Count; i++) {
                    ts = this.getAttachment<TurretStock>(turretSlots[i].slotId);
                    if (ts == null) {
                        if (turretsToRepair > 0) {
                            Debug.Log(this.getGameData<ShipData>().displayName);
                            // The replacement is the turret the preset lists for this slot id,
                            // created with the ship's current faction.
                            this.attachItem(new TurretStock(lod.shipPresetData.getTurretById(turretSlots[i].slotId), this.getFaction(), this.state), turretSlots[i].slotId);
                            turretsToRepair--;
                        }
                    } else {
                        if (!ts.isHullRepaired()) {
                            ts.setHull(ts.getMaxHull());
                        }
                    }
                }
            }
        }
    }
}
