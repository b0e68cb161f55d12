/*
 * Holds one game snapshot for saving and loading: a root record whose fields each own a nested
 * record for tech, factions, fleets, starmap, turns, notifications, loadouts, campaign, tactical
 * and manager state, plus game options. Almost every list and sub-record starts out created and
 * empty, so a new instance is complete enough to fill piece by piece. Records point at ships,
 * objectives, triggers, conditions, timers and prefabs by string name, and at factions by integer
 * id, rather than by object reference. Restoring a save therefore depends on those names and ids
 * matching objects that already exist. The nested types are plain fields with no behaviour of
 * their own.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core;
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.DFScript;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Attributes;
using JALNERO.Data.DFScript;

namespace JALNERO.Data.GameState
{
    /// <summary>
    /// Stores campaign, mission or manager state for save/load purposes.
    /// </summary>
    [JSONOutputSkip("prefabName",
        "tradeCost"
        )]
    public class StateData : GameData
    {
        /// <summary>
        /// Static, so one value is shared by every instance rather than stored in any single save.
        /// </summary>
        public static string extension = "save";

        public GameType gameType;
        /// <summary>
        /// A new save starts at turn 0. The turn is separate from TurnStateData.movesMade, which
        /// counts moves within a turn.
        /// </summary>
        public int turn = 0;
        public string campaignId = "";

        public TechStateData techData = new TechStateData();
        public FactionStateDataCollection factionData = new FactionStateDataCollection();
        public StarFleetStateData starFleetStateData = new StarFleetStateData();
        public StarmapData starmapData = new StarmapData();

        public TurnStateData turnData = new TurnStateData();
        public NotificationStateData notificationData = new NotificationStateData();
        public LoadoutStateData loadoutData = new LoadoutStateData();
        public CampaignStateData campaignStateData = new CampaignStateData();
        /// <summary>
        /// Defaults to Manager, so a state built without setting the mode is treated as manager
        /// state.
        /// </summary>
        public SupervisorService.GameMode gameMode = SupervisorService.GameMode.Manager;

        /// <summary>
        /// Mission-mode state. It sits beside the manager and campaign records, so one save can
        /// hold both.
        /// </summary>
        public TacticalStateData tacticalStateData = new TacticalStateData();
        public ManagerStateData managerStateData = new ManagerStateData();
        public GameOptions gameOptions = new GameOptions();
        public MiscGameStateData miscGameStateData = new MiscGameStateData();

        #region Campaign Mode and Skirmish Mode state data

        /// <summary>
        /// Objective and trigger progress for campaign and skirmish play. It uses the same list
        /// layout as MissionStateData, but only for the campaign layer.
        /// </summary>
        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class CampaignStateData : GameData
        {
            public List<string> activeObjectives = new List<string>();
            public List<string> activeTriggers = new List<string>();
            /// <summary>
            /// These two lists hold objective names. They are kept apart from activeObjectives, so
            /// an objective can be active without appearing in either list.
            /// </summary>
            public List<string> mustCompleteObjectives = new List<string>();
            public List<string> mustNotFailObjectives = new List<string>();
            /// <summary>
            /// Threat starts at 1, not 0.
            /// </summary>
            public int threatLevel = 1;

            /// <summary>
            /// Each entry holds one condition's saved progress, found by its conditionRefName.
            /// </summary>
            public List<CampaignConditionStateData> campaignConditionStateData = new List<CampaignConditionStateData>();

            /// <summary>
            /// The state is split into a list of strings and a list of floats, so any condition can
            /// store its progress without a type of its own. How each list is read depends on the
            /// condition named in conditionRefName.
            /// </summary>
            public class CampaignConditionStateData : GameData
            {
                public string conditionRefName = "";
                public List<string> stateDataStr = new List<string>();
                public List<float> stateDataFloat = new List<float>();
            }
        }

        public class ManagerStateData : GameData
        {
            /// <summary>
            /// Campaign messages that are showing when the save is made, stored as script command
            /// data so they can be shown again on load.
            /// </summary>
            public List<DFScriptController.CommandData> activeCampaignMessages = new List<DFScriptController.CommandData>();
        }

        #endregion

        #region Mission Mode state data

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TacticalStateData : GameData
        {
            public string missionId = "";
            /// <summary>
            /// This field holds a whole StateData inside the tactical record, so one save can carry
            /// another snapshot to restart the mission from. It is not created by default and stays
            /// null until it is assigned.
            /// </summary>
            public StateData restartState;
            public MissionStateData missionStateData = new MissionStateData();
            public string location = "";

            /// <summary>
            /// Ship names rather than ship objects, so they must match names present on load.
            /// </summary>
            public List<string> startingShips = new List<string>();
            /// <summary>
            /// Each group pairs a numeric id with the names of the ships in it.
            /// </summary>
            public List<SelectionGroupStateData> selectionGroupStateData = new List<SelectionGroupStateData>();
            public CameraStateData cameraStateData = new CameraStateData();
            /// <summary>
            /// No default is given, so it starts at 0f.
            /// </summary>
            public float mapTime;
            /// <summary>
            /// One entry per shipyard. Each entry's buildQueue is not created by default.
            /// </summary>
            public List<BuildManagerStateData> buildManagerStateData = new List<BuildManagerStateData>();

            [JSONOutputSkip("prefabName",
            "displayName",
            "tradeCost")]
            public class SelectionGroupStateData : GameData
            {
                public int id;
                public List<string> ships = new List<string>();
            }

            [JSONOutputSkip("prefabName",
            "displayName",
            "tradeCost")]
            public class MissionStateData : GameData
            {
                public List<string> activeObjectives = new List<string>();
                public List<string> activeTriggers = new List<string>();
                /// <summary>
                /// Timers are saved by refName. startedAt and timeLeft let a timer resume mid-count
                /// instead of restarting.
                /// </summary>
                public List<TimerStateData> timers = new List<TimerStateData>();
                /// <summary>
                /// Tracked apart from TacticalStateData.mapTime, so the two clocks can differ.
                /// </summary>
                public float missionTime = 0f;
                public List<string> mustCompleteObjectives = new List<string>();
                public List<string> mustNotFailObjectives = new List<string>();
                public List<MissionItemGroupStateData> missionItemGroups = new List<MissionItemGroupStateData>();
                public List<MissionConditionStateData> missionConditionStateData = new List<MissionConditionStateData>();
                /// <summary>
                /// No default is given, so this takes the enum's zero value until it is set.
                /// </summary>
                public ConditionCompletionState missionState;
                /// <summary>
                /// Each entry pairs a command's refName with the time it was scheduled for, so
                /// pending commands can be queued again on load.
                /// </summary>
                public List<ScheduledCommandStateData> scheduledCommands = new List<ScheduledCommandStateData>();
                /// <summary>
                /// Wormholes are listed by name.
                /// </summary>
                public List<string> enterableWormholes = new List<string>();

                /// <summary>
                /// Mission messages showing at save time, kept apart from the campaign messages in
                /// ManagerStateData.
                /// </summary>
                public List<DFScriptController.CommandData> activeMissionMessages = new List<DFScriptController.CommandData>();

                [JSONOutputSkip("prefabName",
                "displayName",
                "tradeCost")]
                public class TimerStateData : GameData
                {
                    public string refName = "";
                    public bool active = false;
                    /// <summary>
                    /// activatedOnce is separate from active, so a timer that has since stopped is
                    /// still known to have run.
                    /// </summary>
                    public bool activatedOnce = false;
                    public float startedAt = 0f;
                    public float timeLeft = 0f;
                    public bool finished = false;
                }

                [JSONOutputSkip("prefabName",
                "displayName",
                "tradeCost")]
                public class ScheduledCommandStateData : GameData
                {
                    /// <summary>
                    /// The command is saved by name only. Its full definition has to be looked up
                    /// again from the mission script.
                    /// </summary>
                    public string commandRefName = "";
                    public float startTime = 0f;
                }

                [JSONOutputSkip("prefabName",
                "displayName",
                "tradeCost")]
                public class MissionItemGroupStateData : GameData
                {
                    public string refName = "";
                    /// <summary>
                    /// Names of ships this group has spawned, so the group can find its members
                    /// again after loading.
                    /// </summary>
                    public List<string> createdShips = new List<string>();
                    public float minHull = 0f;
                    /// <summary>
                    /// Both floors default to 0f.
                    /// </summary>
                    public float minTurretHull = 0f;

                    public bool weaponBehaviourOverridden = false;
                    /// <summary>
                    /// The weapon mode defaults to FireAtWill; when weaponBehaviourOverridden is
                    /// false, this stored mode is still saved with the group.
                    /// </summary>
                    public WeaponBehaviours weaponMode = WeaponBehaviours.FireAtWill;

                    /// <summary>
                    /// No default is given, so this takes the enum's zero value. The custom value
                    /// below starts at 0.
                    /// </summary>
                    public PassiveTargetAcquisitionRange passiveTargetAcquisitionRange;
                    public float passiveTargetAcquisitionRangeCustomValue = 0;


                    /// <summary>
                    /// The full type path reaches into the ship AI's job-queue records. The order
                    /// is created empty by default, so it is never null on a new group.
                    /// </summary>
                    public ShipStateData.ShipTacticalStateData.AIStateData.JobQueueStateData.JobQueueItemStateData standingOrder = new ShipStateData.ShipTacticalStateData.AIStateData.JobQueueStateData.JobQueueItemStateData();
                }

                [JSONOutputSkip("prefabName",
                    "displayName",
                    "tradeCost")]
                public class MissionConditionStateData : GameData
                {
                    /// <summary>
                    /// Same shape as the campaign condition record, but used for mission
                    /// conditions.
                    /// </summary>
                    public string conditionRefName = "";
                    public List<string> stateDataStr = new List<string>();
                    public List<float> stateDataFloat = new List<float>();
                }
            }

            [JSONOutputSkip("prefabName",
            "displayName",
            "tradeCost")]
            public class CameraStateData : GameData
            {
                public bool isTravelling = false;
                /// <summary>
                /// A list of names, not a single object. The camera can travel toward it when
                /// isTravelling is set.
                /// </summary>
                public List<string> targetObject = new List<string>();
                public Vector3 cameraFocusPosition = Vector3.zero;
                public Vector3 cameraFocusPointRotation = Vector3.zero;
                /// <summary>
                /// The starting distance of 100 lies between the default minimum of 10 and maximum
                /// of 1000.
                /// </summary>
                public float cameraDistance = 100f;
                public float minimumCameraDistance = 10f;
                public float maximumCameraDistance = 1000f;
                public bool moveOnWorldAxis = true;
                public bool zoomCamera = false;
                /// <summary>
                /// A field of view of 60, in degrees.
                /// </summary>
                public float cameraFov = 60f;
            }

            [JSONOutputSkip("prefabName",
            "displayName",
            "tradeCost")]
            public class BuildManagerStateData : GameData
            {
                /// <summary>
                /// The shipyard is found by name.
                /// </summary>
                public string shipyard = "";

                /// <summary>
                /// Unlike most sub-records, this is not created by default, so it may be null until
                /// it is assigned.
                /// </summary>
                public BuildQueueStateData buildQueue;

                public class BuildQueueStateData : GameData
                {
                    public List<BuildQueueItemStateData> buildQueueItemStateData = new List<BuildQueueItemStateData>();
                    /// <summary>
                    /// Fleet name for the queue's output.
                    /// </summary>
                    public string buildQueueFleet = "";

                    public class BuildQueueItemStateData : GameData
                    {
                        /// <summary>
                        /// The hull is saved as a string, while the loadout is saved as a full
                        /// object.
                        /// </summary>
                        public string shipData;
                        public LoadoutData loadoutData;
                        /// <summary>
                        /// Money already put into this item, so a partly built order keeps its
                        /// progress.
                        /// </summary>
                        public float cashSpent;
                        public int buildCount;
                    }
                }
            }
        }

        #endregion
        
        /// Tech State
        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TechStateData : GameData
        {
            /// <summary>
            /// Per-faction tech levels. Each entry is matched to a faction by factionId.
            /// </summary>
            public List<TechFactionData> techFactionData = new List<TechFactionData>();
            /// <summary>
            /// All four loot-drop flags default to true.
            /// </summary>
            public bool lootDropHulls = true;
            public bool lootDropTurrets = true;
            public bool lootDropModules = true;
            public bool lootDropResources = true;
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TechFactionData : GameData
        {
            /// <summary>
            /// The same integer id that FactionStateData uses, which is how tech and faction
            /// records line up.
            /// </summary>
            public int factionId;
            public List<TechLevelData> levelData = new List<TechLevelData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TechLevelData : GameData
        {
            public string techPrefabName = "";
            /// <summary>
            /// Levels start at 1.
            /// </summary>
            public int level = 1;
        }

        /// Faction States
        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class FactionStateDataCollection : GameData
        {
            public List<FactionStateData> factionStateData = new List<FactionStateData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class FactionStateData : GameData
        {
            /// <summary>
            /// Resources are stored as whole numbers.
            /// </summary>
            public int factionId;
            public int funds;
            public int research;
            public int protomatter;
            /// <summary>
            /// All three AI chances default to 1f.
            /// </summary>
            public float aiMovementChance = 1f;
            public float aiStationBuildChance = 1f;
            public float aiShipBuildChance = 1f;
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TechTreeStateData : GameData
        {
            /// <summary>
            /// Tree items are saved by refName with an unlocked flag.
            /// </summary>
            public List<TechTreeItemStateData> techTreeItemData = new List<TechTreeItemStateData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TechTreeItemStateData : GameData
        {
            public string refName = "";
            public bool unlocked;
        }

        /// Game States
        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class TurnStateData : GameData
        {
            /// <summary>
            /// The number of moves made in the current turn, starting at 0.
            /// </summary>
            public int movesMade;
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class NotificationStateData : GameData
        {
            public List<NotificationData> notificationData = new List<NotificationData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class NotificationData : GameData
        {
            /// <summary>
            /// turnCreated can be compared with StateData.turn to tell how old a notification is.
            /// </summary>
            public NotificationController.NotificationType notificationType;
            public int factionId;
            public int turnCreated;
            public string location = "";
            /// <summary>
            /// A binned notification is kept in the save rather than removed.
            /// </summary>
            public bool binned;
            public string missionData = "";
            public string outputTitle = "";
            public string outputDesc = "";
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class StarFleetStateData : GameData
        {
            /// <summary>
            /// Every fleet on the star map, stored as whole fleet records.
            /// </summary>
            public List<StarFleetData> starFleetData = new List<StarFleetData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class LoadoutStateData : GameData
        {
            /// <summary>
            /// Saved loadouts, together with default choices that link a ship prefab to a loadout
            /// by name.
            /// </summary>
            public List<LoadoutData> loadoutData = new List<LoadoutData>();
            public List<LoadoutDefaultData> loadoutDefaultData = new List<LoadoutDefaultData>();
        }

        [JSONOutputSkip("prefabName",
        "displayName",
        "tradeCost")]
        public class LoadoutDefaultData : GameData
        {
            /// <summary>
            /// Both sides of the link are names, so a default only applies if both the prefab and
            /// the loadout exist on load.
            /// </summary>
            public string shipPrefabName = "";
            public string loadoutRefName = "";
        }
    }
}
