/*
 * Runs one ship in a tactical battle as a Unity component. init builds the helper objects
 * (movement, AI, friend-or-foe, hangar, marines, formation, jump, shader) and measures the model.
 * Start, or an explicit createFromStock, then attaches the ship's stock record and builds hull,
 * fire and ability controllers. Update drives all of these every frame in a fixed order and keeps
 * the stock position, collider size and engine flames in step. The remaining methods cover save
 * and load, selection and highlight, collider and raycast layers, destruction and leaving play,
 * and the explosion effects.
 */
using UnityEngine;
using System.Collections.Generic;
using JALNERO;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Export.UnitPrefab;
using JALNERO.Database;
using JALNERO.Utility;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.Core.Tactical.Ship.Movement;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Core.Common;
using JALNERO.Core.Starmap;
using Object = UnityEngine.Object;
using JALNERO.Core.Tactical.Weapons;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Tactical.Drops;
namespace JALNERO.Core.Tactical.Ship
{
    /// <summary>
    /// The helpers share this component as their owner. init must run before Start, because Start
    /// reads flightCharacteristicsCache and hangar, which only init creates.
    /// </summary>
    public class OperationsControl : MonoBehaviour, IHighlightable, IExplodes, IHasHull, IGameState<JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData>
    {
        /// <summary>
        /// Component that can take over movement and engine state. It is set or created by
        /// activateAnimationOverride and only counts while animationOverridesActive is true.
        /// </summary>
        public AnimationOverrides animationOverrides;
        public bool animationOverridesActive = false;
        public UnitPrefabInfo unitPrefabInfo;
        public UnitSettings unitSettings;
        /// <summary>
        /// Set by init only when a UnitSettings component is found. Every read of unitSettings in
        /// this class checks this flag first.
        /// </summary>
        private bool unitSettingsLoaded = false;
        /// <summary>
        /// Set when setDemoItem runs before a ship record exists. Start then passes it to
        /// createFromNothing so the ship is created as a demo item.
        /// </summary>
        private bool setAsDemoItemWhenCreated = false;
        /// <summary>
        /// Each collider's layer from before affectedByRaycast(false) moved it to "Ignore Raycast",
        /// so affectedByRaycast(true) can restore it.
        /// </summary>
        private Dictionary<Collider, int> layerCache = new Dictionary<Collider, int>();
        /// <summary>
        /// Distinct AI subsystem priorities of this carrier's launched craft, rebuilt whole by
        /// carrierFighterModes.
        /// </summary>
        private List<AIControl.SubsystemPriorities> CarrierAIAttackSubsystem = new List<AIControl.SubsystemPriorities>();

        SupervisorService supervisor;
        /// <summary>
        /// Cached once in init from the supervisor service.
        /// </summary>
        public Match match; //Faster than calling supervisor.match

        /// <summary>
        /// Camera used for this ship's billboards. getCamera falls back to Camera.main when this is
        /// still null.
        /// </summary>
        private Camera viewedFrom;
        /// <summary>
        /// Lazily filled list of child colliders. getAllColliders rebuilds it when it is null or
        /// empty, and affectedByRaycast nulls it when it meets a destroyed entry.
        /// </summary>
        private Collider[] colliderCache = null;

        //Inspector:
        public Assembler assembler;
        public HullFireController hullFireController;
        public WormholeTraffic wormholeTraffic;
        public MissionInfo missionInfo;
        public FlightCharacteristicsCache flightCharacteristicsCache;
        [HideInInspector]
        public WeaponCollisionCheck weaponCollisionCheck;
        [HideInInspector]
        public GunneryControl gunneryControl;
        public Hull hull;
        public ShaderController surface;
        public Mining mining;
        public Hangar hangar;
        public SurfaceDock surfaceDock;
        public Marines marines;
        public Movement.Bank bank;
        public Movement.ShipControl shipControl;
        public AIControl aiControl;
        public JumpController jumpController;
        public AbilityController abilityController;
        [HideInInspector]
        public FormationNode formationNode = null;
        [HideInInspector]
        public TargetPoint[] targetPoints;
        /// <summary>
        /// A quarter of the movement inertia from the flight characteristics cache, set in Start.
        /// </summary>
        [HideInInspector]
        public float movementPositionBlur;
        /// <summary>
        /// The largest mesh-bounds extent magnitude found among child mesh filters in init, used as
        /// this ship's size for spacing, pathfinding casts and gizmos.
        /// </summary>
        [HideInInspector]
        public float radius;
        /// <summary>
        /// Half of bounds, set by updateBounds and used to place the eight extent markers at the
        /// box corners.
        /// </summary>
        [HideInInspector]
        public Vector3 extents = Vector3.zero;
        /// <summary>
        /// Full width, height and depth of the whole model as computed by updateBounds.
        /// </summary>
        [HideInInspector]
        public Vector3 bounds = Vector3.zero;
        Vector3 center;
        BoxCollider boxCollider;
        /// <summary>
        /// Size of the first child box collider at init. Update stretches the live collider from
        /// this base and restores it when movement slows.
        /// </summary>
        Vector3 boxColliderSize;
        Vector3 boxColliderPosition;
        [HideInInspector]
        public Renderer r;
        /// <summary>
        /// The largest child mesh by bounds volume, chosen in updateBounds. explode takes its
        /// vertices as explosion points.
        /// </summary>
        [HideInInspector]
        public Mesh mesh;
        [HideInInspector]
        public GameObject meshGO;
        /// <summary>
        /// Eight child transforms placed at the corners of the bounding box by updateBounds. The
        /// array is empty when init runs in dumb mode.
        /// </summary>
        [HideInInspector]
        public Transform[] extentMarkers;
        [HideInInspector]
        public ShipData shipData;
        [HideInInspector]
        public Transform myTransform;
        [HideInInspector]
        public bool createdFromSavedGame = false;
        [HideInInspector]
        public int detectionRange = 2000;
        [HideInInspector]
        public AutoDestruct ad;
        Renderer[] rList;
        [HideInInspector]
        public Billboard[] engineBillboards;
        public DatabaseShip databaseShip;
        public IFF iff;
        public IShipWeaponController[] turretControllers;
        bool highlightState = false;
        [HideInInspector]
        public bool preDestroyComplete = false;
        /// <summary>
        /// Carrier that launched this craft. leaveGameArea removes it from that carrier's hangar
        /// groups, and save data stores it by ref name.
        /// </summary>
        [HideInInspector]
        public OperationsControl launchedFrom;
        public SelectionGroup selectionGroup;
        public StarSystem arrivedFrom;
        [HideInInspector]
        public StarSystem jumpsTo;
        /// <summary>
        /// Cell centres already tested by findBestDirection. They stay skipped on later calls until
        /// clearPathfindingList empties the list.
        /// </summary>
        [HideInInspector]
        public List<Vector3> discardedCells=new List<Vector3>();
        /// <summary>
        /// Only changed through setDisplayMode, which switches the weapon controllers to match.
        /// </summary>
        bool _isInDisplayMode = false;

        //IGameState functions
        public JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData exportStateData()
        {
            // Builds save data from each helper's own export. Links to other objects are stored as
            // ref names, with an empty string for none, so that importStateData can resolve them
            // again. The helpers from init must exist, and weapon-collision data is written only
            // when that component is present.
            var result = new JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData();
            result.hangarStateData = hangar.exportStateData();
            result.formationNodeStateData = formationNode.exportStateData();
            result.shipControlStateData = shipControl.exportStateData();
            result.hullStateData = hull.exportStateData();
            result.surfaceDockStateData = surfaceDock.exportStateData();
            result.marinesStateData = marines.exportStateData();
            result.bankStateData = bank.exportStateData();
            result.aiStateData = aiControl.exportStateData();
            result.jumpControllerStateData = jumpController.exportStateData();
            if (weaponCollisionCheck != null)
            {
                result.weaponCollisionCheckStateData = weaponCollisionCheck.exportStateData();
            }
            result.preDestroyComplete = preDestroyComplete;
            result.launchedFrom = (launchedFrom != null) ? launchedFrom.databaseShip.shipStock.refName : "";
            result.arrivedFrom = (arrivedFrom != null) ? arrivedFrom.refName : "";
            result.isInDisplayMode = _isInDisplayMode;
            result.jumpsTo = (jumpsTo != null) ? jumpsTo.refName : "";
            result.damageLogItemData = databaseShip.shipStock.damageLog.exportStateData();
            return result;
        }

        /// <summary>
        /// Restores each helper from save data in the same order exportStateData writes them. Empty
        /// ref names become null links. A non-empty launchedFrom is resolved through
        /// ShipStock.findByRefName, and star systems through the match's star map. Display mode
        /// goes through setDisplayMode so the weapon controllers follow the loaded flag.
        /// </summary>
        public void importStateData(JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData stsd)
        {
            hangar.importStateData(stsd.hangarStateData);
            formationNode.importStateData(stsd.formationNodeStateData);
            shipControl.importStateData(stsd.shipControlStateData);
            hull.importStateData(stsd.hullStateData);
            surfaceDock.importStateData(stsd.surfaceDockStateData);
            marines.importStateData(stsd.marinesStateData);
            bank.importStateData(stsd.bankStateData);
            aiControl.importStateData(stsd.aiStateData);
            jumpController.importStateData(stsd.jumpControllerStateData);
            if (stsd.weaponCollisionCheckStateData != null && weaponCollisionCheck != null)
            {
                weaponCollisionCheck.importStateData(stsd.weaponCollisionCheckStateData);
            }
            preDestroyComplete = stsd.preDestroyComplete;
            launchedFrom = stsd.launchedFrom != "" ? ShipStock.findByRefName(stsd.launchedFrom).ops : null;
            arrivedFrom = stsd.arrivedFrom != "" ? match.state.starMap.findByRefName(stsd.arrivedFrom) : null;
            setDisplayMode(stsd.isInDisplayMode);
            jumpsTo = stsd.jumpsTo != "" ? match.state.starMap.findByRefName(stsd.jumpsTo) : null;
            databaseShip.shipStock.damageLog.importStateData(stsd.damageLogItemData);
        }

        /// <summary>
        /// Runs one AI update with true as its argument once loading is done, so the AI works from
        /// the restored state.
        /// </summary>
        public void postImportTasks()
        {
            aiControl.update(true);
        }

        /// <summary>
        /// The first call adopts the given component, or adds a new AnimationOverrides, and makes
        /// sure an Animator exists. Later calls keep the component already held. Each call then
        /// passes false to setRigidbodyActive and sets the active flag, which Update and
        /// updateEngines check before movement and engine flames.
        /// </summary>
        public void activateAnimationOverride(AnimationOverrides existingComponent=null)
        {
            if (animationOverrides == null)
            {
                if (existingComponent != null)
                {
                    animationOverrides = existingComponent;
                } else
                {
                    animationOverrides = this.gameObject.AddComponent<AnimationOverrides>();
                }

                if (this.gameObject.GetComponent<Animator>() == null)
                {
                    this.gameObject.AddComponent<Animator>();
                }
            }

            setRigidbodyActive(false);
            animationOverridesActive = true;
        }

        /// <summary>
        /// Hands movement and engine control back: it passes true to setRigidbodyActive and clears
        /// the flag so Update resumes manouever and updateEngines uses speed rules.
        /// </summary>
        public void deactivateAnimationOverride()
        {
            setRigidbodyActive(true);
            animationOverridesActive = false;
        }

        /// <summary>
        /// Collects every Rigidbody in this object and its children. The loop body is empty, so the
        /// collected bodies are left as they are.
        /// </summary>
        public void setRigidbodyActive(bool active)
        {
            var rigidbodies = this.gameObject.GetComponentsInChildren<Rigidbody>();
            foreach (var r in rigidbodies)
            {
            }
        }

        /// <summary>
        /// Reports false until init has found a UnitSettings component. After that it passes on
        /// that component's debugOutput setting.
        /// </summary>
        public bool hasDebugOutput()
        {
            if (!unitSettingsLoaded)
            {
                return false;
            }
            return unitSettings.debugOutput;
        }

        /// <summary>
        /// Reads the AI metrics' minimum weapons range. The three range getters read
        /// aiControl.metrics, so they need init to have run.
        /// </summary>
        public float getMinWeaponsRange()
        {
            return aiControl.metrics.minWeaponsRange;
        }

        public float getMaxWeaponsRange()
        {
            return aiControl.metrics.maxWeaponsRange;
        }

        public float getMaxEngagementRange()
        {
            return aiControl.metrics.maxEngagementRange;
        }

        /// <summary>
        /// Turns the stock record's passive acquisition setting into a distance. Unlimited and any
        /// unlisted value give infinity, WeaponsRange gives the AI's maximum weapons range, and
        /// Custom gives the stock's custom value.
        /// </summary>
        public float getTargetAcquisitionRange()
        {
            switch(databaseShip.shipStock.passiveTargetAcquisitionRange)
            {
                case PassiveTargetAcquisitionRange.Unlimited:
                    return Mathf.Infinity;
                case PassiveTargetAcquisitionRange.WeaponsRange:
                    return getMaxWeaponsRange();
                case PassiveTargetAcquisitionRange.Custom:
                    return databaseShip.shipStock.passiveTargetAcquisitionRangeCustomValue;
                default:
                    return Mathf.Infinity;
            }
        }

        /// <summary>
        /// With a ship record, the demo flag goes to the stock and the hangar at once. Without one,
        /// the flag is recorded so that Start creates the ship as a demo item. A true status also
        /// puts the ship into display mode, which switches its weapons off.
        /// </summary>
        public void setDemoItem(bool status)
        {
            if (databaseShip != null)
            {
                databaseShip.shipStock.setDemoItem(status);
                hangar.setDemoItems(status);
            } else
            {
                setAsDemoItemWhenCreated = true;
            }
            if (status)
            {
                setDisplayMode(true);
            }
        }

        /// <summary>
        /// Acts only when the mode actually changes, so repeated calls do not toggle the turrets
        /// again. Entering display mode switches every child weapon controller off, and leaving it
        /// switches them back on.
        /// </summary>
        public void setDisplayMode(bool status)
        {
            if (status != _isInDisplayMode)
            {
                _isInDisplayMode = status;
                if (_isInDisplayMode)
                {
                    deactivateTurrets();
                } else
                {
                    activateTurrets();
                }
            }
        }

        public bool isInDisplayMode()
        {
            return _isInDisplayMode;
        }

        public bool isDemoItem()
        {
            // Needs databaseShip, so this only works after createFromStock. Update calls it every
            // frame.
            return databaseShip.shipStock.isDemoItem();
        }

        public void deactivateTurrets()
        {
            // Searches the children again on each call rather than using turretControllers, so
            // weapons added later are included too.
            var weaponControllers = this.GetComponentsInChildren<IShipWeaponController>();
            foreach (var w in weaponControllers)
            {
                w.setOn(false);
            }
        }

        public void activateTurrets()
        {
            var weaponControllers = this.GetComponentsInChildren<IShipWeaponController>();
            foreach (var w in weaponControllers)
            {
                w.setOn(true);
            }
        }

        /// <summary>
        /// Destroys every child turret by dealing its hull object one hit of twice that hull's
        /// maximum, with a default Modifier and no source.
        /// </summary>
        public void destroyTurrets()
        {
            var turretControllers = this.GetComponentsInChildren<TurretController>();
            for(var i=0; i<turretControllers.Length; i++)
            {
                turretControllers[i].getHullObject().takeHit(turretControllers[i].getHullObject().getMaxHull() * 2, new Modifier(), null);
            }
        }

        /// <summary>
        /// Outlines the ship through the shader controller in one colour. The highlight flag is
        /// kept here because the shader state is not queried back.
        /// </summary>
        public void highlightOn(Color c)
        {
            surface.outline(c);
            highlightState = true;
        }

        public void highlightOnPulse(Color c, Color c2, float rate)
        {
            // Like highlightOn, but the outline pulses between the two colours at the given rate.
            surface.outlinePulse(c, c2, rate);
            highlightState = true;
        }


        public void highlightOff()
        {
            surface.normal();
            highlightState = false;
        }

        public bool isHighlighted()
        {
            return highlightState;
        }

        /// <summary>
        /// A ship counts as a carrier when its hangar has at least one dock point.
        /// </summary>
        public bool isCarrier()
        {
            return hangar.dockPoints.Count > 0;
        }

        /// <summary>
        /// Only ships whose flight mode is Fighter can dock.
        /// </summary>
        public bool isDockable()
        {
            return shipData.flightMode == FlightModes.Fighter;
        }

        public Camera getCamera()
        {
            // Falls back to Camera.main on first use and passes it to the billboards through
            // setCamera.
            if (viewedFrom == null)
            {
                setCamera(Camera.main);
            }
            return viewedFrom;
        }

        public void setCamera(Camera c)
        {
            // Each child Billboard gets the camera too, so engine flames and other billboards face
            // the viewer.
            viewedFrom = c;
            var billboards = this.gameObject.GetComponentsInChildren<Billboard>();
            foreach (var x in billboards)
            {
                x.setCamera(c);
            }
        }

        /// <summary>
        /// Dumb mode skips the box-collider lookup and the extent markers, which leaves
        /// extentMarkers empty so updateBounds places no markers. The order matters: unitSettings
        /// and the match are read before the helpers are built, and the IFF exists before the
        /// inspector faction override is applied.
        /// </summary>
        public void init(UnitPrefabInfo unitPrefabInfo, bool dumbMode = false)
        {
            this.unitPrefabInfo = unitPrefabInfo;
            unitSettings = this.gameObject.GetComponent<UnitSettings>();
            if (unitSettings != null)
            {
                unitSettingsLoaded = true;
            }
            if (unitSettingsLoaded && unitSettings.startWithAnimationOverrides)
            {
                activateAnimationOverride(unitSettings.getAnimationOverridesObject());
            }

            this.myTransform = this.transform;

            this.supervisor = Service<SupervisorService>.GetInstance();
            match = supervisor.match;

            // ShipData is looked up by the prefab name. createFromStock later overwrites
            // prefabName with the stock item's name.
            shipData = GameDataGlobal.find<ShipData>(unitPrefabInfo.prefabName);
            assembler = new Assembler(this, match.state);
            flightCharacteristicsCache = new FlightCharacteristicsCache(shipData);

            shipControl = new Movement.ShipControl(this);

            targetPoints = this.gameObject.GetComponentsInChildren<TargetPoint>();

            aiControl = new AIControl(this, Service<SupervisorService>.GetInstance().events);

            iff = new IFF(this);
            if (unitSettingsLoaded && unitSettings.useInspectorFaction)
            {
                Debug.LogWarning("Using inspector faction id for " + unitPrefabInfo.prefabName);
                // With useInspectorFaction set, the faction from the inspector replaces whatever
                // the IFF would otherwise start with. The warning marks that this happened.
                iff.setFaction(unitSettings.overrideFactionId, true, false);
            }

            surface = new ShaderController(unitPrefabInfo.shipModel, this);

            formationNode = new FormationNode(this);
            formationNode.init();
            hangar = new Hangar(this);
            surfaceDock = new SurfaceDock(this);
            marines = new Marines(this, match.state.factionStates.factionDataCollection);
            mining = new Mining(this);
            bank = new Movement.Bank(this);
            jumpController = new JumpController(this);

            // Only jump gates get wormhole traffic handling. Update checks for null before using
            // it.
            if (shipData.isJumpGate)
            {
                wormholeTraffic = new WormholeTraffic(this);
            }

            // GunneryControl is added as a new component each time init runs, and is told which
            // ship owns it.
            gunneryControl = this.gameObject.AddComponent<GunneryControl>();
            gunneryControl.ops = this;
            weaponCollisionCheck = this.gameObject.GetComponent<WeaponCollisionCheck>();

            radius = 0;

            // radius ends up as the largest local bounds-extent magnitude among child meshes. For
            // example, meshes with extents of length 3 and 8 give a radius of 8. r is only
            // replaced when that mesh also has a Renderer.
            var meshfilters = this.gameObject.GetComponentsInChildren<MeshFilter>();

            foreach (var mf in meshfilters)
            {
                if (mf.sharedMesh != null)
                {
                    if (mf.sharedMesh.bounds.extents.magnitude > this.radius)
                    {
                        this.radius = mf.sharedMesh.bounds.extents.magnitude;
                        var _r = mf.GetComponent<Renderer>();
                        if (_r != null)
                        {
                            r = _r;
                        }
                    }
                }
            }

            if (!dumbMode)
            {
                // Only the first box collider found is used. Its size and centre are kept as the
                // base for the per-frame stretching in Update.
                BoxCollider[] bc = this.gameObject.GetComponentsInChildren<BoxCollider>();
                if (bc.Length != 0)
                {
                    this.boxCollider = bc[0];
                    boxColliderSize = boxCollider.size;
                    boxColliderPosition = boxCollider.center;
                }
            }

            if (!dumbMode)
            {
                //Init the child transform objects
                this.extentMarkers = new Transform[8];
                // The eight markers start at the ship's pose and become its children, so
                // updateBounds can later set their local positions.
                for (int i = 0; i < 8; i++)
                {
                    extentMarkers[i] = new GameObject("Extent marker").transform;
                    extentMarkers[i].position = myTransform.position;
                    extentMarkers[i].rotation = myTransform.rotation;
                    //Parent the transform objects
                    extentMarkers[i].parent = this.myTransform;
                }
            }
            else
            {
                extentMarkers = new Transform[0];
            }
        }

        /// <summary>
        /// Measures the assembled model; createFromStock calls it after assembly. For each child
        /// mesh, a per-axis size is bounds size + 2 × |world offset from the root| + bounds centre.
        /// For example, a mesh 10 wide sitting 3 to the side gives 10 + 6 + 0 = 16. The largest
        /// value on each axis wins.
        /// </summary>
        public void updateBounds()
        {
            Mesh m = null;
            float x = 0.0f;
            float y = 0.0f;
            float z = 0.0f;
            Vector3 b = Vector3.zero;

            MeshFilter[] meshFilters = this.gameObject.GetComponentsInChildren<MeshFilter>();

            foreach (MeshFilter mf in meshFilters)
            {

                // This also picks the child mesh with the largest bounds volume (x·y·z) as mesh
                // and meshGO. The first non-null mesh seeds the comparison.
                if (m != null)
                {
                    //If this mesh is larger than the last
                    if (mf.sharedMesh != null && mf.sharedMesh.bounds.size.x * mf.sharedMesh.bounds.size.y * mf.sharedMesh.bounds.size.z > m.bounds.size.x * m.bounds.size.y * m.bounds.size.z)
                    {
                        m = mf.sharedMesh;
                        meshGO = mf.gameObject;
                    }
                }
                else
                {
                    //there are no meshes attached do not compare yet, assign to the largest mesh
                    if (mf.sharedMesh != null)
                    {
                        m = mf.sharedMesh;
                        meshGO = mf.gameObject;
                    }
                }

                if (mf.sharedMesh != null)
                {
                    b = new Vector3(mf.sharedMesh.bounds.size.x + Mathf.Abs(mf.transform.position.x - myTransform.position.x) * 2 + mf.sharedMesh.bounds.center.x, mf.sharedMesh.bounds.size.y + Mathf.Abs(mf.transform.position.y - myTransform.position.y) * 2 + mf.sharedMesh.bounds.center.y, mf.sharedMesh.bounds.size.z + Mathf.Abs(mf.transform.position.z - myTransform.position.z) * 2 + mf.sharedMesh.bounds.center.z);

                    if (x < b.x) { x = b.x; }
                    if (y < b.y) { y = b.y; }
                    if (z < b.z) { z = b.z; }
                }
            }

            // The prefab model's own mesh centre is added on each axis. When that model has no
            // MeshFilter, no centre is added and the pathfinding collider is left alone.
            MeshFilter unitPrefabMF = null;
            if (unitPrefabInfo.shipModel != null)
            {
                unitPrefabMF = unitPrefabInfo.shipModel.GetComponent<MeshFilter>();
                if (unitPrefabMF != null)
                {
                    x += unitPrefabMF.sharedMesh.bounds.center.x;
                    y += unitPrefabMF.sharedMesh.bounds.center.y;
                    z += unitPrefabMF.sharedMesh.bounds.center.z;
                }
            }

            //If there is a pathfinding collider defined, update it
            BoxCollider pathfindingColliderBC = null;
            // A pathfinding box collider takes the model mesh's centre and the full measured size.
            if (this.unitPrefabInfo.pathfindingCollider != null && unitPrefabMF != null)
            {
                pathfindingColliderBC = this.unitPrefabInfo.pathfindingCollider.GetComponent<BoxCollider>();
                if (pathfindingColliderBC != null)
                {
                    pathfindingColliderBC.center = unitPrefabMF.sharedMesh.bounds.center;
                    pathfindingColliderBC.size = new Vector3(x, y, z);
                }
            }

            //Set the extents
            extents = new Vector3(x / 2, y / 2, z / 2);
            bounds = new Vector3(x, y, z);

            // Corner layout: indices 0–3 sit on −z and 4–7 on +z. Even indices are on +x and odd
            // ones on −x. Indices 0, 1, 4 and 5 are on +y, and 2, 3, 6 and 7 on −y.
            for (int i = 0; i < this.extentMarkers.Length; i++)
            {
                Vector3 newPos = Vector3.zero;
                switch (i)
                {
                    case 0:
                        newPos.x += this.extents.x;
                        newPos.y += this.extents.y;
                        newPos.z -= this.extents.z;
                        break;
                    case 1:
                        newPos.x -= this.extents.x;
                        newPos.y += this.extents.y;
                        newPos.z -= this.extents.z;
                        break;
                    case 2:
                        newPos.x += this.extents.x;
                        newPos.y -= this.extents.y;
                        newPos.z -= this.extents.z;
                        break;
                    case 3:
                        newPos.x -= this.extents.x;
                        newPos.y -= this.extents.y;
                        newPos.z -= this.extents.z;
                        break;
                    case 4:
                        newPos.x += this.extents.x;
                        newPos.y += this.extents.y;
                        newPos.z += this.extents.z;
                        break;
                    case 5:
                        newPos.x -= this.extents.x;
                        newPos.y += this.extents.y;
                        newPos.z += this.extents.z;
                        break;
                    case 6:
                        newPos.x += this.extents.x;
                        newPos.y -= this.extents.y;
                        newPos.z += this.extents.z;
                        break;
                    case 7:
                        newPos.x -= this.extents.x;
                        newPos.y -= this.extents.y;
                        newPos.z += this.extents.z;
                        break;
                }

                extentMarkers[i].localPosition = newPos;
            }
            mesh = m;
        }

        public void fixedPartInit()
        {
            // Asks every IFixedPart in the hierarchy to initialise itself.
            var fps = this.gameObject.GetComponentsInChildren<IFixedPart>();
            foreach (var f in fps)
            {
                f.initialiseFixedPart();
            }
        }

        public void turretListInit()
        {
            // Fills the cached controller array that ammoExhausted and createFromStock read.
            turretControllers = this.gameObject.GetComponentsInChildren<IShipWeaponController>();
        }

        /// <summary>
        /// True only when there is at least one controller and no non-null one has rounds left in
        /// its magazine or may reload. With no controllers the answer is false. Null entries are
        /// skipped, so an array holding only nulls gives true. For example, magazines of 0 and 5
        /// give false.
        /// </summary>
        public bool ammoExhausted()
        {
            bool ammoExhausted = true;
            if (turretControllers.Length != 0)
            {
                for (int i = 0; i < turretControllers.Length; i++)
                {
                    if (turretControllers[i] != null)
                    {
                        if (turretControllers[i].getGunner().leftInMagazine > 0 || turretControllers[i].getGunner().reloadAllowed)
                        {
                            ammoExhausted = false;
                        }
                    }
                }
            }
            else
            {
                ammoExhausted = false;
            }
            return ammoExhausted;
        }

        /// <summary>
        /// Linear search for the nearest target point. On equal distances the earlier entry wins. A
        /// ship with no target points returns its model object instead.
        /// </summary>
        public GameObject GetClosestTargetPoint(Vector3 toPosition)
        {
            if (targetPoints.Length != 0)
            {
                float currentDistance = 0.0f;
                float storedDistance = 0.0f;
                TargetPoint finalTP = null;
                for (int i = 0; i < targetPoints.Length; i++)
                {
                    if (finalTP == null)
                    {
                        finalTP = targetPoints[i];
                        storedDistance = Vector3.Distance(targetPoints[i].transform.position, toPosition);
                    }
                    else
                    {
                        currentDistance = Vector3.Distance(targetPoints[i].transform.position, toPosition);
                        if (currentDistance < storedDistance)
                        {
                            storedDistance = currentDistance;
                            finalTP = targetPoints[i];
                        }
                    }
                }

                return finalTP.gameObject;
            }

            return unitPrefabInfo.shipModel;
        }

        public void Start()
        {
            // A ship not built from stock by then gets a record from its settings or default
            // loadout, using any demo request made earlier.
            if (databaseShip == null)
            {
                createFromNothing(false, setAsDemoItemWhenCreated);
            }

            // Runs after the ship record exists so the full flight characteristics can be worked
            // out. movementPositionBlur depends on them.
            flightCharacteristicsCache.updateWithFullInfo(this);

            missionInfo = new MissionInfo(this);
            movementPositionBlur = flightCharacteristicsCache.getMovementInertia() / 4;
            
            hangar.init();

            // Manual-start components go last, after the hangar has been initialised.
            var manualStartableComponents = this.gameObject.GetComponentsInChildren<IManualStart>();
            foreach (var c in manualStartableComponents)
            {
                c.manualStart();
            }
        }


        //Only valid for carriers
        public void carrierFighterModes()
        {
            // Collects each distinct AI subsystem priority among launched craft, in the order they
            // are first met, then replaces the stored list.
            var tempList = new List<AIControl.SubsystemPriorities>();
            foreach (var f in hangar.hangarGroupLaunched)
            {
                if (!tempList.Contains(f.aiControl.AISubsystemPriority))
                {
                    tempList.Add(f.aiControl.AISubsystemPriority);
                }
            }
            CarrierAIAttackSubsystem = tempList;
        }

        public void OnDrawGizmosSelected()
        {
            // Draws the radius sphere and the bounding box. The box comes from the pathfinding
            // collider's bounds when there is one, otherwise from the renderer's centre and the
            // computed bounds. Nothing is drawn before init has found a renderer.
            if (r != null)
            {
                if (this.unitPrefabInfo.pathfindingCollider != null)
                {
                    center = unitPrefabInfo.pathfindingCollider.bounds.center;
                    Gizmos.color = Color.white;
                    Gizmos.DrawWireSphere(center, radius);
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireCube(center, unitPrefabInfo.pathfindingCollider.bounds.size);
                }
                else
                {
                    center = r.bounds.center;
                    Gizmos.color = Color.white;
                    Gizmos.DrawWireSphere(center, radius);
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireCube(center, bounds);
                }
            }
        }

        private void Update()
        {
            // Demo items get no AI updates, so they do not act on their own.
            if (!isDemoItem())
            {
                aiControl.update();
            }

            // The centre follows the main renderer's bounds when one was found, otherwise the
            // transform pivot.
            if (r != null)
            {
                center = r.bounds.center;
            }
            else
            {
                center = myTransform.position;
            }

            if (weaponCollisionCheck)
            {
                // Weapon collision is checked over the distance moved last frame plus 10%.
                weaponCollisionCheck.check(shipControl.lastDistanceMoved * 1.1f);
            }

            // Normal steering is skipped only while an active animation override also takes over
            // movement.
            if (!animationOverridesActive || !animationOverrides.animationOverrideMovement)
            {
                this.manouever();
            }
            bank.update();
            hangar.update();
            marines.update();
            mining.update();
            jumpController.update();
            surface.update();
            hull.update();
            hullFireController.update();
            // Subsystem and ability updates need the hull and ability controller that
            // createFromStock builds, so Update relies on a ship record existing.
            databaseShip.shipStock.getSystems().tacticalUpdate();
            abilityController.update();

            if (unitPrefabInfo.pathfindingDestinationCollider != null)
            {
                // The pathfinding destination collider is moved each frame to the AI's current
                // destination point.
                unitPrefabInfo.pathfindingDestinationCollider.transform.position = aiControl.getDestinationPoint();
            }

            //Side effect, make ship stock position updated
            databaseShip.shipStock.setPosition(myTransform.position, myTransform.rotation);

            if (wormholeTraffic != null)
            {
                wormholeTraffic.update();
            }

            //Update the big collider for things that need to know if this item is near something, for collision checking for example
            if (boxCollider)
            {
                // If the ship moved farther in a frame than the collider is deep, the collider's z
                // size is stretched by three times the excess. For example, with a base depth of
                // 20 and a move of 30, the excess is 10 and the depth becomes 50. Otherwise the
                // base size is put back, and only when it differs.
                if (shipControl.lastDistanceMoved > boxColliderSize.z)
                {
                    float diff = shipControl.lastDistanceMoved - boxColliderSize.z;
                    boxCollider.size = boxColliderSize + new Vector3(0, 0, diff * 3);
                }
                else
                {
                    if (boxColliderSize != boxCollider.size)
                    {
                        boxCollider.size = boxColliderSize;
                    }

                }
            }

            // Disintegration is driven by the shader controller and receives the AutoDestruct
            // reference.
            surface.updateDisintegrate(ad);
            updateEngines();
        }

        public void updateEngines()
        {
            //First override any update the animation overrides want to make
            if (animationOverridesActive)
            {
                // An active animation override's engines flag decides the flames outright and
                // skips all speed rules.
                if (animationOverrides.engines)
                {
                    enginesOn();
                }
                else
                {
                    enginesOff();
                }
                return;
            }

            //Now do normal updates
            if (shipData.flightMode == FlightModes.Fighter)
            {
                //Special version for fighter squadrons
                if (aiControl.state.moveAction == MoveActions.Formation)
                {

                    // A fighter still catching up with a formation it is not leading lights its
                    // engines in two cases. One is when it is within four radii of its target at
                    // under 20% speed while that formation's owner is at 50% speed or more. The
                    // other is when it is at 40% speed or more. In both cases it must be turned
                    // less than 140° from its marker. For example, with a radius of 5 the
                    // close-range test is a distance below 20. The local formationNode shadows the
                    // field.
                    if (!formationNode.isAssignedToOwnFormations())
                    {
                        var formationNode = this.formationNode.getLowestFormationAssignment();
                        //If we are near our position or the lead is nearly in position (to prevent lag)
                        if (((aiControl.metrics.distanceToTarget < radius * 4 && shipControl.getHelmSpeedNormalised() < 0.2f) && (formationNode.getOwner().shipControl.getHelmSpeedNormalised() >= 0.5f)) ||
                            shipControl.getHelmSpeedNormalised() >= 0.4f)
                        {
                            //If we are not facing away from our destination too much
                            if (shipControl.angleToMarker < 140)
                            {
                                enginesOn();
                            }
                            else
                            {
                                enginesOff();
                            }
                        }
                        else
                        {
                            enginesOff();
                        }
                    }
                    else
                    {
                        //We are not in a hurry because we have found our position in the formations we cared about, make them look efficient!
                        if ((shipControl.getHelmSpeedNormalised() >= 0.4f) && (shipControl.angleToMarker < 140))
                        {
                            enginesOn();
                        }
                        else
                        {
                            enginesOff();
                        }
                    }
                }
                else
                {
                    //We are not in formation at all, my best guess is an intercept, so make them look efficient
                    if ((shipControl.getHelmSpeedNormalised() >= 0.4f) && (shipControl.angleToMarker < 140))
                    {
                        enginesOn();
                    }
                    else
                    {
                        enginesOff();
                    }
                }
            }
            else
            {
                //Update ships such as destroyers, assaults, dreadnaughts etc

                //If we are moving over 40% speed and we are going towards our destination (not facing backwards)
                if ((shipControl.getHelmSpeedNormalised() >= 0.4f) && (shipControl.angleToMarker < 140) && (aiControl.state.moveAction != MoveActions.DockedSurface))
                {
                    enginesOn();
                }
                else
                {
                    enginesOff();
                }
            }
        }

        


        //when this item has been created in mission editor/ demo fleet it should be removed again
        public void convertToStock()
        {
            // Puts the stock record back into hyperspace with no jump queued, then announces
            // through the supervisor events that the ship has left.
            if (databaseShip.shipStock != null)
            {
                databaseShip.shipStock.setStatus(StockItemStatus.Hyperspace);
                databaseShip.shipStock.jumpQueued = false;
            }
            Service<SupervisorService>.GetInstance().events.FireShipLeave(this);
        }

        /// <summary>
        /// Builds a stock record when none was supplied. UseInspector starts from the prefab name,
        /// UseInspectorAsOverlay starts from the default loadout, and any other mode, or no
        /// settings, uses the default loadout. In both inspector modes the listed modules and
        /// turrets are added on top.
        /// </summary>
        public void createFromNothing(bool dontAssemble = false, bool asDemoItem = false)
        {
            ShipStock ss = null;
            if (unitSettingsLoaded && (unitSettings.loadoutMode == UnitSettings.LoadoutMode.UseInspector || unitSettings.loadoutMode == UnitSettings.LoadoutMode.UseInspectorAsOverlay))
            {
                if (unitSettings.loadoutMode == UnitSettings.LoadoutMode.UseInspector)
                {
                    ss = new ShipStock(unitPrefabInfo.prefabName, iff.getFaction(), match.state.getTacticalSystem(), match.state, "", asDemoItem);
                } else if (unitSettings.loadoutMode== UnitSettings.LoadoutMode.UseInspectorAsOverlay)
                {
                    ss = new ShipStock(match.state.loadoutManager.getDefaultLoadout(shipData.getPrefabName()), iff.getFaction(), match.state.getTacticalSystem(), match.state, "", asDemoItem);
                }
                for (var i = 0; i < unitSettings.modules.Length; i++)
                {
                    // Empty names are skipped. Each part is attached to the first suitable port
                    // found, and only when its data resolved and such a port exists.
                    if (unitSettings.modules[i] != "")
                    {
                        var moduleData = GameDataGlobal.find<ModuleData>(unitSettings.modules[i]);
                        var ports = ss.getSuitablePorts(moduleData, false);
                        if (moduleData != null && ports.Count > 0)
                        {
                            var m = new ModuleStock(moduleData.prefabName, iff.getFaction(), match.state);
                            ss.attachItem(m, ports[0]);
                        }
                    }
                }

                for (var i=0; i<unitSettings.turrets.Length; i++)
                {
                    if (unitSettings.turrets[i] != "")
                    {
                        var turretData = GameDataGlobal.find<TurretData>(unitSettings.turrets[i]);
                        var ports = ss.getSuitablePorts(turretData, false);
                        if (turretData != null && ports.Count > 0)
                        {
                            var t = new TurretStock(turretData.prefabName, iff.getFaction(), match.state);
                            ss.attachItem(t, ports[0]);
                        }
                    }
                }

            } else
            {
                var data = GameDataGlobal.find<ShipData>(unitPrefabInfo.prefabName);

                ss = new ShipStock(match.state.loadoutManager.getDefaultLoadout(data.getPrefabName()), iff.getFaction(), match.state.getTacticalSystem(), match.state, "", asDemoItem);
            }

            // Inspector XP and hangar launch mode apply only when UnitSettings is present.
            if (unitSettingsLoaded && unitSettings.useInspectorXp)
            {
                ss.setXp(unitSettings.startingXp);
            }

            if(unitSettingsLoaded)
            {
                ss.hangarLaunchMode = unitSettings.hangarLaunchMode;
            }

            // The stock record is linked back to this object before createFromStock, which passes
            // it on.
            ss.createdGameObject = this.gameObject;
            ss.ops = this;

            createFromStock(ss, dontAssemble);
        }

        /// <summary>
        /// Wraps the stock record, takes its faction, and assembles the model unless dontAssemble
        /// is set. Bounds are measured after assembly so the attached parts are counted. The hull,
        /// fire controller and ability controller are built only here, and Update needs them.
        /// </summary>
        public void createFromStock(ShipStock item, bool dontAssemble = false)
        {
            databaseShip = new DatabaseShip(item);
            iff.setFaction(item.getFaction(), true, false);

            if (!dontAssemble)
            {
                assembler.assemble(item);
            }
            updateBounds();

            unitPrefabInfo.prefabName = item.getPrefabName();
            hull = new Hull(this, databaseShip.shipStock, this.gameObject, this);
            hullFireController = new HullFireController(this);

            databaseShip.shipStock.getSystems().updateModuleList(); //Cache this

            abilityController = new AbilityController(this);
            if (isDemoItem())
            {
                setDemoItem(true);
                hangar.setDemoItems(true);
            }

            // If any turret's data defaults to hold fire, the whole ship's weapon behaviour is set
            // to HoldFire.
            for (int i=0; i<turretControllers.Length; i++)
            {
                if (turretControllers[i].getTurretData().holdFireDefault)
                {
                    databaseShip.shipStock.setWeaponBehaviour(WeaponBehaviours.HoldFire);
                }
            }
        }

        /// <summary>
        /// Tests each surrounding direction: it sphere-casts the ship's radius out to three radii,
        /// and accepts the cell two radii away only when nothing is hit and the cell is not already
        /// in discardedCells. Each accepted cell is scored by its rounded distance to finalTarget
        /// and then added to discardedCells, so later calls do not offer it again. The lowest score
        /// wins. Vector3.zero comes back when no cell is free.
        /// </summary>
        public Vector3 findBestDirection(Vector3 from, Vector3 finalTarget)
        {
            List<Vector3> surroundingVectors = PathCell.getSurroundingVectors();
            Dictionary<Vector3, int> distances = new Dictionary<Vector3, int>();

            RaycastHit hit;

            //Phase 1, check each cell to see if there is anything there already
            for (int i = 0; i < surroundingVectors.Count; i++)
            {
                if (!Physics.SphereCast(from, radius, surroundingVectors[i], out hit, radius * 3) && !discardedCells.Contains(from + surroundingVectors[i] * (radius * 2)))
                {
                    distances.Add(surroundingVectors[i], Mathf.RoundToInt(Vector3.Distance(from + radius * surroundingVectors[i] * 2, finalTarget)));
                    discardedCells.Add(from + surroundingVectors[i] * (radius * 2));

                }
            }

            //Now find the best one
            int nearestDistance = -1;
            Vector3 bestMove = Vector3.zero;
            if (distances.Count == 8)
            {
                return bestMove;
            }
            // The lowest distance so far replaces the best move only when strictly smaller. A
            // nearestDistance of −1 means nothing has been chosen yet.
            foreach (KeyValuePair<Vector3, int> entry in distances)
            {
                if (nearestDistance == -1 || entry.Value < nearestDistance)
                {
                    nearestDistance = entry.Value;
                    bestMove = entry.Key;
                }
            }

            return bestMove;
        }

        private void clearPathfindingList()
        {
            this.discardedCells.Clear();
        }

        private void manouever()
        {
            // With the Default override the ship both turns and moves toward its target.
            // RotateOnly only turns it, and any other override leaves it in place.
            if (databaseShip.shipStock.movementOverride == CommandMovementOverride.Default || databaseShip.shipStock.movementOverride == CommandMovementOverride.RotateOnly)
            {
                shipControl.rotateToTarget();
            }

            if (databaseShip.shipStock.movementOverride == CommandMovementOverride.Default)
            {
                shipControl.approachTarget();
            }
        }


        void OnDrawGizmos()
        {
            // Draws the path as red rays from the ship through each waypoint in turn, and a green
            // ray to the nearest obstacle when obstacles are known.
            if (aiControl.pather != null)
            {
                Gizmos.color = Color.red;
                for (int i = 0; i < aiControl.pather.waypoints.Count; i++)
                {
                    if (i == 0)
                    {
                        Gizmos.DrawRay(myTransform.position, aiControl.pather.waypoints[i].getPosition() - myTransform.position);
                    }
                    else
                    {
                        Gizmos.DrawRay(aiControl.pather.waypoints[i - 1].getPosition(), aiControl.pather.waypoints[i].getPosition() - aiControl.pather.waypoints[i - 1].getPosition());
                    }
                }

                Gizmos.color = Color.green;
                if (aiControl.pather.obstacleFinder.obstaclesInfo.getObstacles().Count > 0)
                {
                    OperationsControl o = aiControl.pather.obstacleFinder.obstaclesInfo.getNearestObstacle();
                    if (o != null)
                    {
                        Gizmos.DrawRay(myTransform.position, o.transform.position - myTransform.position);
                    }
                }
            }
        }

        public void clearTurretTargets()
        {
            if (this.gameObject != null)
            {
                var weaponControllers = this.gameObject.GetComponentsInChildren<IShipWeaponController>();

                for (int i = 0; i < weaponControllers.Length; i++)
                {
                    weaponControllers[i].clearTarget();
                }
            }
        }

        public void removeFromSquadrons()
        {
            // A ship leaves its squadron only when the squadron exists and is not docked.
            if (databaseShip.shipStock != null && databaseShip.shipStock.squadron != null && !databaseShip.shipStock.squadron.isDocked())
            {
                databaseShip.shipStock.squadron.removeShip(databaseShip.shipStock);
            }
        }

        //Called to do everything EXCEPT remove the GO
        public void preDestroy(bool removeFromStock = false)
        {
            if (removeFromStock)
            {
                assembler.destroyStock();
            }
            removeFromSquadrons();
            Squadron.deactivateDockedSquadrons(this);
            if (removeFromStock)
            {
                Service<SupervisorService>.GetInstance().events.FireShipDestroyed(this);
            }

            preDestroyComplete = true;
        }

        /// <summary>
        /// Final removal from play: it runs preDestroy with stock removal if that has not happened
        /// yet, stops hull fires, takes the ship out of the game area, then spawns a drop box for
        /// it. The GameObject itself is not removed here.
        /// </summary>
        public void doDestroy()
        {
            //If preDestroy hasnt been called yet, do it now.
            if (!preDestroyComplete)
            {
                preDestroy(true);
            }

            hullFireController.destroy();

            leaveGameArea();

            Service<ItemDropBoxSpawn>.GetInstance().spawn(this);
        }

        void OnDestroy()
        {
            // The shader controller is released when Unity destroys the object.
            surface.destroy();
        }

        public bool amVisibleOnCamera(Camera camera)
        {
            // Only the ship's pivot is tested. It must fall strictly inside the viewport (0 to 1
            // on x and y) and in front of the camera (z > 0).
            Vector3 pos = camera.WorldToViewportPoint(myTransform.position);
            if (pos.x > 0 && pos.y > 0 && pos.x < 1 && pos.y < 1 && pos.z > 0)
            {
                return true;
            }
            return false;
        }

        public Rect getSelectionRectangle(GameObject mainCamera)
        {
            // The box size is 32 − distance/6, but never less than 10. For example, a distance of
            // 60 gives 22, which is a 44×44 box, and 300 gives the minimum 10. The y value is
            // flipped so the rectangle is measured from the top of the screen.
            Vector2 viewPort = Camera.main.WorldToScreenPoint(myTransform.position);
            //Get the distance from the screen, used to determine how big this item is on the screen
            float distance = Mathf.Max(32 - (Vector2.Distance(myTransform.position, Camera.main.gameObject.transform.position)) / 6, 10);
            return new Rect(viewPort.x - distance, Screen.height - (viewPort.y + distance), distance * 2, distance * 2);
        }

        public bool IsRenderedFrom(Renderer renderer, Camera camera)
        {
            // True when the renderer's bounding box touches the camera frustum, so a partly
            // visible ship counts.
            var planes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
        }

        //Remove this ship from the game, as if it has been destroyed or docked
        public void leaveGameArea(bool forDocking=false)
        {
            //Remove us from our squadron if we are the lead item
            if (databaseShip.shipStock.squadron != null)
            {
                databaseShip.shipStock.squadron.relinquishLeadIfRequired(databaseShip.shipStock);
                ShipSelection.deselectSquadron(databaseShip.shipStock.squadron);
            }

            // Formation slot, AI state and IFF registration are all dropped.
            formationNode.unregister();
            aiControl.reset();
            iff.destroy();

            //Update our carrier if relevant
            if (launchedFrom != null && !forDocking)
            {
                //Update the launchedFrom carrier
                launchedFrom.hangar.removeFromHangarGroups(this);
            }

            //If this is a carrier, clear the hangar launch group
            if (hangar.hangarGroupLaunched.Count != 0)
            {
                for (int i = 0; i < hangar.hangarGroupLaunched.Count; i++)
                {
                    hangar.hangarGroupLaunched[i].launchedFrom = null;
                }
                hangar.hangarGroupLaunched.Clear();
            }
        }

        /*
         * IExplodes Methods
         */

        public bool hasSubExplosions()
        {
            // Whether sub-explosions are used comes from the ship's data.
            return databaseShip.shipData.subExplosions;
        }

        public bool hasDisintegrate()
        {
            // Whether the ship disintegrates comes from the ship's data. explode uses it to delay
            // capital explosion spawns.
            return databaseShip.shipData.disintegrateExplosion;
        }

        //Does a subexplosion (ie, something small for things inside an explosion radius)
        public void explode(bool subExplosion = false)
        {
            //Get a reference to the pooling service, we are going to need it later
            ObjectPool objPool = Service<ObjectPool>.GetInstance();

            //Create a list of points where an explosion can occur
            List<Vector3> allPointsOnTheModel = new List<Vector3>();
            // Explosion points are the mesh vertices in local space. Without a mesh, only the
            // origin is used.
            if (this.mesh)
            {
                allPointsOnTheModel.AddRange(this.mesh.vertices);
            }
            else
            {
                allPointsOnTheModel.Add(new Vector3(0, 0, 0));
            }
            // About 1% of the vertices explode, capped at 240. For example, 10,000 vertices give
            // 100 explosions. With 50,000 vertices, 1% would be 500, so the chance drops to 0.48%
            // and 240 explode.
            int maxExplosions = 240;
            float explosionChance = 1f;
            if (allPointsOnTheModel.Count * (explosionChance / 100f) > maxExplosions)
            {
                explosionChance = ((float)maxExplosions / allPointsOnTheModel.Count) * 100;
            }

            int explosionsToGenerate = Mathf.RoundToInt(allPointsOnTheModel.Count * (explosionChance / 100f));

            // A sub-explosion uses one random vertex and picks either of two prefabs with even
            // odds.
            if (subExplosion)
            {
                Vector3 randomPoint = allPointsOnTheModel[UnityEngine.Random.Range(0, allPointsOnTheModel.Count)];
                float randomVal = UnityEngine.Random.Range(0, 100);
                if (randomVal < 50f)
                {
                    objPool.get("Prefabs/Explosions/Ship Explode", myTransform.TransformPoint(randomPoint), myTransform.rotation);
                }
                else if (randomVal < 100f)
                {
                    objPool.get("Prefabs/Explosions/Subsystem Explode", myTransform.TransformPoint(randomPoint), myTransform.rotation);
                }
            }
            else
            {
                TacticalSceneService tacticalSceneService = Service<TacticalSceneService>.GetInstance();
                if (databaseShip.shipData.explodeType == ShipData.ExplodeTypes.Capital)
                {
                    //Calculate the random points to do an explosion at
                    List<Vector3> pointsToExplodeAt = new List<Vector3>();

                    //Calculate what points to use
                    for (int i = 0; i < explosionsToGenerate; i++)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, allPointsOnTheModel.Count);
                        pointsToExplodeAt.Add(allPointsOnTheModel[randomIndex]);
                        allPointsOnTheModel.RemoveAt(randomIndex);
                    }

                    //Setup the common start time as well as th rotation
                    float startTime = Time.time;
                    Quaternion rotation = myTransform.rotation;
                    //Begin looping through the explosion points and actually doing the explosions
                    for (int i = 0; i < pointsToExplodeAt.Count; i++)
                    {
                        // Disintegrating ships queue each explosion with a random delay of up to
                        // half of the "shipExplosionOverlap" game variable. Other ships spawn them
                        // all at once.
                        if (hasDisintegrate())
                        {
                            tacticalSceneService.delayedSpawner.add(startTime + UnityEngine.Random.Range(0f, Service<SupervisorService>.GetInstance().gameVars.getFloat("shipExplosionOverlap") * 0.5f), "Prefabs/Explosions/Ship Explode No Sound", transform.TransformPoint(pointsToExplodeAt[i]), rotation);
                        }
                        else
                        {
                            objPool.get("Prefabs/Explosions/Ship Explode No Sound", myTransform.TransformPoint(pointsToExplodeAt[i]), rotation);
                        }
                    }

                    //Do a center explosion
                    objPool.get("Prefabs/Explosions/Ship Explode Center", myTransform.position, rotation);

                    // A blast-radius effect is spawned only when the ship's blast radius is above
                    // 0.1, and it is set up with the ship's data, modifier and stock.
                    if (this.databaseShip.shipData.blastRadius > 0.1f)
                    {
                        //Do a blast radius
                        objPool = Service<ObjectPool>.GetInstance();
                        GameObject blastRadiusObj = objPool.get("Prefabs/MiscFX/BlastRadius", myTransform.position, myTransform.rotation);
                        BlastRadius blastRadius = blastRadiusObj.GetComponent<BlastRadius>();
                        blastRadius.init(databaseShip.shipData, databaseShip.shipData.blastRadiusModifier, databaseShip.shipStock);
                    }


                }
                else if (databaseShip.shipData.explodeType == ShipData.ExplodeTypes.Small)
                {
                    float randomVal = UnityEngine.Random.Range(0, 100);
                    if (randomVal < 50f)
                    {
                        objPool.get("Prefabs/Explosions/Ship Explode", myTransform.position, myTransform.rotation);
                    }
                    else if (randomVal < 100f)
                    {
                        objPool.get("Prefabs/Explosions/Subsystem Explode", myTransform.position, myTransform.rotation);
                    }
                }
            }
        }


        public Renderer[] getRendererList(bool refresh = false)
        {
            // Queries the renderers again on every call and keeps the result in rList.
            rList = this.gameObject.GetComponentsInChildren<Renderer>();
            return rList;
        }

        //Move this item from the spawn point, if we are the last ship to leave it uninhabitable for other incoming ships to the zone
        public void clearSpawnPoint(GameObject spawnPoint, float radius)
        {
            // Only a ship with no activity (idle, empty job queue, no goals) is ordered away. It
            // is sent one unit plus 1.1 × (spawn radius + own radius) ahead along its local
            // forward axis. For example, radii of 50 and 10 give 1 + 66 = 67.
            if (this.aiControl.isIdle() && this.aiControl.jobQueue.isEmpty() && this.aiControl.activeGC.goals.Count == 0)
            {
                JALNERO.Core.Tactical.TacticalAI.Orders.givePositionOrders(new List<OperationsControl> { this }, myTransform.TransformPoint(Vector3.forward + new Vector3(0, 0, (radius + this.radius) * 1.1f)), true);
            }
        }

        //For use by the ship control system, turn the "flames" on the ship model on or off.
        public void enginesOn()
        {
            // Sets the target alpha of every engine billboard, and of its flicker effect if it has
            // one, to 1. The fade itself is done by those components.
            for(var i=0; i<engineBillboards.Length; i++)
            {
                engineBillboards[i].alphaTarget = 1;
                //Do engineFX if available
                if (engineBillboards[i].flicker != null)
                {
                    engineBillboards[i].flicker.sharedAlphaTarget = 1;
                }
            }
        }

        public void enginesOff()
        {
            for (var i = 0; i < engineBillboards.Length; i++)
            {
                engineBillboards[i].alphaTarget = 0;
                //Do engineFX if available
                if (engineBillboards[i].flicker != null)
                {
                    engineBillboards[i].flicker.sharedAlphaTarget = 0;
                }
            }
        }

        public void stopInternalCollision()
        {
            // Every pair of colliders under the root object is told to ignore each other, so parts
            // of one ship do not collide among themselves.
            var thisColliders = myTransform.root.GetComponentsInChildren<Collider>();

            for (int i = 0; i < thisColliders.Length; i++)
            {
                for (int x = 0; x < thisColliders.Length; x++)
                {
                    if (thisColliders[x] != thisColliders[i])
                    {
                        Physics.IgnoreCollision(thisColliders[x], thisColliders[i]);
                    }
                }
            }
        }

        //True if item can take damage from attacks by raycast, false if that damage should be ignored
        public void affectedByRaycast(bool affected)
        {
            Collider[] all = getAllColliders();

            bool needRefresh = false;

            // Restoring only touches colliders now on "Ignore Raycast". A collider with no stored
            // layer goes to layer 0, the default value TryGetValue gives on a miss.
            if (affected)
            {
                int originalLayer = 0;

                //Lets go back to the original layer then.
                for(int i=0; i<all.Length; i++)
                {
                    if (all[i] != null)
                    {
                        var tempGO = all[i].gameObject;
                        if (tempGO.layer == LayerMask.NameToLayer("Ignore Raycast"))
                        {
                            layerCache.TryGetValue(all[i], out originalLayer);
                            tempGO.layer = originalLayer;
                        }
                    }
                    else
                    {
                        needRefresh = true;
                    }
                }
            }
            else
            {
                // Clears the cache first, then records each collider's current layer before moving
                // it to "Ignore Raycast".
                layerCache.Clear();
                //Disable all the colliders
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i] != null)
                    {
                        var tempGO = all[i].gameObject;
                        //Store the original layer
                        layerCache.Add(all[i], tempGO.layer);
                        //Disable item as it is an ignore item
                        tempGO.layer = LayerMask.NameToLayer("Ignore Raycast");
                    }
                    else
                    {
                        needRefresh = true;
                    }
                }
            }

            // A destroyed collider was found, so the cache is dropped and rebuilt on the next
            // getAllColliders call.
            if (needRefresh)
            {
                colliderCache = null;
            }
        }

        public Collider[] getAllColliders()
        {
            //Lets see if we have a cache
            if (colliderCache == null || colliderCache.Length == 0)
            {
                //Lets re-calc the cache
                colliderCache = this.gameObject.GetComponentsInChildren<Collider>();
            }

            return colliderCache;
        }

        public Hull getHullObject()
        {
            return hull;
        }

        public void ignoreCollisionsWith(OperationsControl otherShip, bool ignore=true)
        {
            Collider[] myColliders = getAllColliders();
            Collider[] otherColliders = otherShip.getAllColliders();

            // Every collider of this ship is paired with every collider of the other. Passing
            // false for ignore lets those pairs collide again.
            for (int a = 0; a < myColliders.Length; a++)
            {
                for(int b = 0; b < otherColliders.Length; b++)
                {
                    Physics.IgnoreCollision(myColliders[a], otherColliders[b], ignore);
                }
            }
        }
    }
}
