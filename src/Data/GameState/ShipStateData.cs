/*
 * Defines the data tree that records one ship's saved state. It covers identity and fleet links,
 * hull, orders and docking settings, and stock and build-order counts, plus per-turret and
 * per-module lists, tactical runtime state and a shipyard block. Every class here holds only
 * public fields and no methods, so all reading and writing happens in other code. Other ships and
 * data are mostly named by strings, while hangar contents nest whole ShipStateData objects, which
 * makes the tree recursive. Most strings start empty and most lists and sub-objects are created up
 * front, but a few reference fields start null.
 */
namespace JALNERO.Data.GameState
{
    using System.Collections.Generic;
    using UnityEngine;
    using JALNERO.Core.Attributes;

    using Missions = JALNERO.Core.DFScript.Missions;
    using Tactical = JALNERO.Core.Tactical;
    using Ship = JALNERO.Core.Tactical.Ship;
    using Stock = JALNERO.Core.GameState.Stock;

    [System.Serializable]
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class ShipStateData : GameData
    {
        /// <summary>
        /// String fields that name other data, such as shipData, loadoutRefName, location and
        /// fleetGuid, hold names rather than object references, so resolving them is left to the
        /// code that reads this record; an empty string is the unset default.
        /// </summary>
        public string refName = "";
        public string shipData = "";
        /// <summary>
        /// tacticalStateData has its own arrivedFrom field; the two are separate values and nothing
        /// in this file keeps them in step.
        /// </summary>
        public string arrivedFrom = "";
        public string squadronGuid = "";
        /// <summary>
        /// Starts at 1, as upgradeLevel does further down, so a new record begins at level 1 rather
        /// than 0.
        /// </summary>
        public int reactorLevel = 1;
        public float hull;
        public float minhull;
        public float ore;
        public bool jumpQueued = false;
        public bool temporary = false;
        public bool missionTemporary = false;
        public Missions.CommandDockingModes commandDockingMode;
        public string specificName = "";
        public string fleetGuid = "";
        public bool allowNewOrders = true;
        /// <summary>
        /// Unlike the string fields around it, this holds a ShipData object and has no initializer,
        /// so it is null on a new record and readers must check it.
        /// </summary>
        public ShipData commandDockingShipType;
        public float commandDockingTime = 0;
        public bool showHudSprite = true;
        public string commandDockingItemGroup = "";
        public string commandDockingAddToItemGroup = "";
        public Missions.PassiveTargetAcquisitionRange passiveTargetAcquisitionRange;
        public float passiveTargetAcquisitionRangeCustomValue = 0;
        /// <summary>
        /// A second movementOverride lives on tacticalStateData; the two are independent fields.
        /// </summary>
        public Missions.CommandMovementOverride movementOverride;
        /// <summary>
        /// Defaults to Hold, while enum fields with no initializer, such as commandDockingMode and
        /// passiveTargetAcquisitionRange, take their enum's zero value.
        /// </summary>
        public Missions.HangarLaunchMode hangarLaunchMode = Missions.HangarLaunchMode.Hold;
        /// <summary>
        /// aiStateData carries its own AIWeaponBehaviour, which is separate from this one.
        /// </summary>
        public Ship.AI.WeaponBehaviours AIWeaponBehaviour;
        public string location = "";
        public int factionId;
        public Stock.StockItemStatus status;
        public float xp;
        public int upgradeLevel = 1;
        public Vector3 position = Vector3.zero;
        public Vector3 rotation = Vector3.zero;
        /// <summary>
        /// Built with two empty strings and two nulls, and the two counts beside it start at 0.
        /// ShipyardStateData holds its own copy of these three fields plus factionId, and nothing
        /// here links the two sets.
        /// </summary>
        public Stock.StockBuildOrder stockBuildOrder = new Stock.StockBuildOrder("", "", null, null);
        public int stockBuildOrderCount;
        public int stockBuildOrderInitialCount;
        public string loadoutRefName = "";
        public bool isDemoItem;
        public bool destroyed;
        /// <summary>
        /// Each turret and module entry records its port in portNumber, which starts at -1 rather
        /// than 0 until a port is set.
        /// </summary>
        public List<ShipTurretStateData> shipTurretStateData = new List<ShipTurretStateData>();
        public List<ShipModuleStateData> shipModuleStateData = new List<ShipModuleStateData>();
        public ShipTacticalStateData tacticalStateData = new ShipTacticalStateData();
        public ShipyardStateData shipyardStateData = new ShipyardStateData();
        public string uiLabel = "";

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipTurretStateData : GameData
        {
            public string turretData = "";
            public int portNumber = -1;
            public float hull;
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipModuleStateData : GameData
        {
            public string moduleData = "";
            public int portNumber = -1;
            public bool activating;
            public float activateTime;
            public float chargeStartTime;
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class ShipTacticalStateData : GameData
        {
            public string launchedFrom = "";
            public string arrivedFrom = "";
            public string jumpsTo = "";
            public bool preDestroyComplete;
            public bool isInDisplayMode = false;
            public Missions.CommandMovementOverride movementOverride;
            public List<DamageLogItemData> damageLogItemData = new List<DamageLogItemData>();
            public HangarStateData hangarStateData = new HangarStateData();
            public FormationNodeStateData formationNodeStateData = new FormationNodeStateData();
            public ShipControlStateData shipControlStateData = new ShipControlStateData();
            public HullStateData hullStateData = new HullStateData();
            public SurfaceDockStateData surfaceDockStateData = new SurfaceDockStateData();
            public MarinesStateData marinesStateData = new MarinesStateData();
            public BankStateData bankStateData = new BankStateData();
            public AIStateData aiStateData = new AIStateData();
            public JumpControllerStateData jumpControllerStateData = new JumpControllerStateData();
            /// <summary>
            /// This is the only sub-object field here with no initializer, so it is null on a new
            /// record, unlike the siblings above it.
            /// </summary>
            public WeaponCollisionCheckStateData weaponCollisionCheckStateData;

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class DamageLogItemData : GameData
            {
                public string shipRefName = "";
                public float damageDealt;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class HangarStateData : GameData
            {
                public float hangarLastLaunch;
                /// <summary>
                /// This list holds full ShipStateData objects, so a carrier's record nests the
                /// whole state of its hangar ships. The launched, docked and queue lists below hold
                /// only strings.
                /// </summary>
                public List<ShipStateData> hangarGroupAll = new List<ShipStateData>();
                public List<string> hangarGroupLaunched = new List<string>();
                public List<string> hangarGroupDocked = new List<string>();
                public List<string> hangerLaunchQueue = new List<string>();
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class FormationNodeStateData : GameData
            {
                /// <summary>
                /// Squadron, formation and formation group each get their own FormationStateData,
                /// whose ships list holds strings. The assigned strings below are stored separately
                /// from these objects.
                /// </summary>
                public FormationStateData mySquadron = new FormationStateData();
                public FormationStateData myFormation = new FormationStateData();
                public FormationStateData myFormationGroup = new FormationStateData();
                public string assignedSquadron = "";
                public string assignedFormation = "";
                public string assignedFormationGroup = "";

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class FormationStateData : GameData
                {
                    /// <summary>
                    /// With no initializer, shape takes FormationShapes' zero value, while
                    /// formationType defaults to Formation.
                    /// </summary>
                    public FormationShapes shape;
                    public List<string> ships = new List<string>();
                    public string owner = "";
                    public Ship.Formations.FormationType formationType = Ship.Formations.FormationType.Formation;
                }
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class ShipControlStateData : GameData
            {
                public float helmSpeed;
                public float helmSpeedNormalised;
                public float angleToMarker;
                public float rotationRate;
                public Vector3 targetMotionVector = Vector3.zero;
                public Vector3 movementRateVector = Vector3.zero;
                public float movementRate = 0;
                public float lastDistanceMoved = 0;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class HullStateData : GameData
            {
                public bool markedForDeath;
                public bool hasExploded;
                /// <summary>
                /// Null on a new record. AutoDestructStateData is declared further down inside
                /// ShipTacticalStateData, and the simple name resolves here because both classes
                /// are nested in that same class.
                /// </summary>
                public AutoDestructStateData ad;
                public bool showDamage = true;
                public float destroyAt;
                /// <summary>
                /// ShipTacticalStateData has its own preDestroyComplete field, and the two are
                /// separate values.
                /// </summary>
                public bool preDestroyComplete;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class SurfaceDockStateData : GameData
            {
                /// <summary>
                /// Each dock point records its current user in inUseBy, which is empty when unset,
                /// and any waiting users in order in queuedUsers.
                /// </summary>
                public List<SurfaceDockPointStateData> surfaceDockPointStateData = new List<SurfaceDockPointStateData>();

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class SurfaceDockPointStateData : GameData
                {
                    public bool fxOn;
                    public string inUseBy = "";
                    public List<string> queuedUsers = new List<string>();
                }
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class MarinesStateData : GameData
            {
                /// <summary>
                /// A new record starts with 100 tickets, both force counts at 0 and opposingFaction
                /// at 0.
                /// </summary>
                public int tickets = 100;
                public int friendlyForce = 0;
                public int opposingForce = 0;
                public int opposingFaction = 0;
                public float nonCaptureDockingStarted;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class BankStateData : GameData
            {
                public float bankAmount = 0;
                public float bankRate = 0;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class AIStateData : GameData
            {
                public Ship.AI.WeaponBehaviours AIWeaponBehaviour;

                public AIStateStateData aiState = new AIStateStateData();
                public JobQueueStateData jobQueueStateData = new JobQueueStateData();
                public GoalCollectionStateData goalCollectionStateData = new GoalCollectionStateData();

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class AIStateStateData : GameData
                {
                    public Ship.AI.Job job;

                    public Ship.AI.AttackActions attackAction;
                    public Ship.AI.MoveActions moveAction;

                    /// <summary>
                    /// No initializer, so null on a new record; GoalCollectionStateData's
                    /// jobQueueItem and activeGoal are null too.
                    /// </summary>
                    public GoalStateData goal;

                    public Ship.AI.ManeouverBehaviours maneouverBehaviourOverride = Ship.AI.ManeouverBehaviours.Unset;
                }

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class JobQueueStateData : GameData
                {
                    public List<JobQueueItemStateData> jobQueueItemStateData = new List<JobQueueItemStateData>();

                    /// <summary>
                    /// Describes one queued order. Target lists start empty, the position is zero,
                    /// rotation is identity, shape is Wall and avoidance is on. actionTeamStateData
                    /// stays null until it is set.
                    /// </summary>
                    public class JobQueueItemStateData : GameData
                    {
                        public Ship.AI.Job job;
                        public List<string> targetOps = new List<string>();
                        public List<string> targettedParts = new List<string>();
                        public Vector3 targetPosition = Vector3.zero;
                        public float targetPositionRadius = 0;
                        public Quaternion targetRotation = Quaternion.identity;
                        public Ship.Formations.FormationType formationType = Ship.Formations.FormationType.Formation;
                        public string formation = "";
                        public FormationShapes formationShape = FormationShapes.Wall;
                        public string jumpDestination = "";
                        public bool avoidance = true;
                        public bool undeletable = false;
                        public bool isMissionOrder = false;
                        public Ship.AI.MoveActions aiMoveAction;
                        public Ship.AI.AttackActions aiAttackAction;
                        public Ship.AI.ManeouverBehaviours maneouverBehaviourOverride = Ship.AI.ManeouverBehaviours.Unset;

                        public ActionTeamStateData actionTeamStateData;

                        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                        public class ActionTeamStateData : GameData
                        {
                            public List<string> members = new List<string>();
                            public string leader = "";
                        }
                    }
                }

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class GoalCollectionStateData : GameData
                {
                    /// <summary>
                    /// The type is written with its outer class because JobQueueItemStateData is
                    /// nested inside JobQueueStateData rather than in this class.
                    /// </summary>
                    public JobQueueStateData.JobQueueItemStateData jobQueueItem;

                    public GoalStateData activeGoal;
                    public List<GoalStateData> goals = new List<GoalStateData>();
                }

                [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
                public class GoalStateData : GameData
                {
                    public string singleTargetOps = "";
                    public string targettedPart = "";
                }
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class JumpControllerStateData : GameData
            {
                public bool jumpOutConfirmed;
                public bool jumpInConfirmed;
                public float jumpStartTime;
                public float jumpEndTime;
                public float jumpRate;
                public float jumpOffset;
                public float oldJumpOffset;
                public string jumpingTo = "";
            }

            public class WeaponCollisionCheckStateData : GameData
            {
                /// <summary>
                /// This class holds object references (WeaponData, Modifier, ScaleTurret, Faction)
                /// rather than names. Its ops and firedBy strings have no initializer, so they
                /// start null rather than empty, unlike the other strings in this file.
                /// </summary>
                public WeaponData weaponData;
                public Modifier modifier;
                public ScaleTurret turretScale;
                public int turretLevel;
                public Faction owner;
                public string ops;
                public string firedBy;
                public bool poolMode;
            }

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class AutoDestructStateData : GameData
            {
                /// <summary>
                /// ops starts empty, and lifespan, start and end start at 0.
                /// </summary>
                public string ops = "";
                public float lifespan;
                public float start;
                public float end;
                public bool poolMode;
            }
        }
    }

    /// <summary>
    /// Declared at namespace level rather than nested; ShipStateData creates one eagerly in its
    /// shipyardStateData field.
    /// </summary>
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class ShipyardStateData : GameData
    {
        public Stock.StockBuildOrder stockBuildOrder = new Stock.StockBuildOrder("", "", null, null);
        public int stockBuildOrderCount;
        public int stockBuildOrderInitialCount;
        public int factionId;
    }
}
