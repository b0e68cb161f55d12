// The prefabs' builders: each builds, for a path Resources.Load asks for, the game's own components
// that its code reads and the child objects it looks up; a unit comes from its ShipData, a turret from
// its TurretData. Nothing is drawn: art is a blank object.
using JALNERO.Core;
using JALNERO.Core.Tactical.Drops;
using JALNERO.Core.Tactical.Effects;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Weapons;
using JALNERO.Data;
using JALNERO.Export.UnitPrefab;
using UnityEngine;
using UnityEngine.StandIn;
using DropRarity = JALNERO.Core.Common.ItemDrops.ItemDropFactory.Rarity;

namespace Player
{
    public static partial class Scenes
    {
        static void registerPrefabs()
        {
            Host.RegisterPrefab("Prefabs/Units/", unit);
            Host.RegisterPrefab("Turrets/", turret);
            Host.RegisterPrefab("Weapons/", shot);
            Host.RegisterPrefab("Prefabs/Weapons/", shot);
            Host.RegisterPrefab("Prefabs/MiscFX/", art);
            Host.RegisterPrefab("Prefabs/MiscFX/ProjectileFire", path => effect<ProjectileFire>(path));
            Host.RegisterPrefab("Prefabs/MiscFX/ProjectileFireFighter", path => effect<ProjectileFire>(path));
            Host.RegisterPrefab("Prefabs/MiscFX/LaserSource", path => effect<LaserFire>(path));
            Host.RegisterPrefab("Prefabs/MiscFX/BlastRadius", blastRadius);
            Host.RegisterPrefab("Prefabs/Explosions/", art);
            Host.RegisterPrefab("Prefabs/Explosions/Fire", path => effect<HullFire>(path));
            Host.RegisterPrefab("Prefabs/Drops/salvagebox_", dropBox);
            Host.RegisterPrefab("Skyboxes/", path => Resources.Load<Material>("Materials/" + lastPart(path)));
            Host.RegisterPrefab("Materials/Outline", outlineMaterial);
        }

        static string lastPart(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// A ship, asteroid or wormhole from its ShipData: UnitPrefabInfo with the model (a box mesh of
        /// the unit's radius, its renderer and its collider on the ships' layer, flat on a wormhole), the pathfinding
        /// collider on its own layer (sized to the model when the ship is assembled; none on a wormhole), a target point, a
        /// port per slot, the dock points its abilities use, hangar points on a carrier, an Animator
        /// on a jump gate, a fighter's fixed weapon.
        static GameObject unit(string path)
        {
            ShipData data;
            if (!ShipData.list.TryGetValue(path, out data)) return null;
            float radius = Mathf.Max(data.radius, 10f);
            GameObject root = new GameObject(lastPart(path));
            UnitPrefabInfo info = root.AddComponent<UnitPrefabInfo>();
            info.prefabName = path;
            info.shipModel = child(root, "Model");
            info.shipModel.AddComponent<MeshFilter>().sharedMesh = box(radius / Mathf.Sqrt(3f));
            info.shipModel.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/" + root.name);
            // A jump gate's collider is flat, as its ring is, across the way ships come through it, so the
            // ships it lets through stay outside it.
            float side = 2 * radius / Mathf.Sqrt(3f);
            info.shipModel.AddComponent<BoxCollider>().size = data.isJumpGate ? new Vector3(side, side, 1f) : Vector3.one * side;
            info.shipModel.layer = LayerMask.NameToLayer("Default");
            // A jump gate is flown into, not round: it has no pathfinding collider.
            if (!data.isJumpGate)
            {
                GameObject pathfinding = child(root, "Pathfinding Collider");
                pathfinding.layer = LayerMask.NameToLayer("PathfindingCollider");
                info.pathfindingCollider = pathfinding.AddComponent<BoxCollider>();
            }
            child(root, "Target Point").AddComponent<TargetPoint>();
            for (int i = 0; i < data.slots.Count; i++)
            {
                ShipData.Slot slot = data.slots[i];
                ReplaceMe port = child(root, "Port " + slot.slotId).AddComponent<ReplaceMe>();
                port.transform.localPosition = new Vector3(0, radius / 2, radius * (0.5f - (float)i / data.slots.Count));
                port.portNumber = slot.slotId;
                port.subsystemType = slot.subsystemType;
                port.portSize = slot.portSize;
                port.portModuleType = slot.portModuleType;
            }
            if (data.flightMode == FlightModes.CapitalShip && !data.canBeMined && !data.isJumpGate) dockPoint(root, SurfaceDockPoint.PointType.Pad, radius);
            if (data.canCapture) dockPoint(root, SurfaceDockPoint.PointType.Airlock, radius);
            if (data.canMine)
            {
                dockPoint(root, SurfaceDockPoint.PointType.Drill, radius);
                dockPoint(root, SurfaceDockPoint.PointType.ResourceExit, radius);
            }
            if (data.canBeMined) dockPoint(root, SurfaceDockPoint.PointType.DrillSite, radius);
            if (data.canProcessOre) dockPoint(root, SurfaceDockPoint.PointType.ResourceReceive, radius);
            if (data.hangerCapacity > 0)
            {
                child(root, "Hangar Launch").AddComponent<HangarPoint>().pointType = HangarPoint.PointType.Launch;
                HangarPoint dock = child(root, "Hangar Dock").AddComponent<HangarPoint>();
                dock.pointType = HangarPoint.PointType.Dock;
                dock.hangarId = 1;
            }
            if (data.isJumpGate) root.AddComponent<Animator>();
            if (data.hasFixedWeapon) fixedWeapon(root, "Turrets/" + root.name);
            return root;
        }

        /// A fighter's fixed weapon (its TurretData is named after the unit): FixedWeaponController
        /// with its Gunner child and a fire point.
        static void fixedWeapon(GameObject unit, string path)
        {
            GameObject go = child(unit, "Fixed Weapon");
            go.AddComponent<FixedWeaponController>().prefabName = path;
            GameObject gunner = child(go, "Gunner");
            gunner.AddComponent<Gunner>();
            child(gunner, "barrel-firepoint").transform.localPosition = new Vector3(0, 0, 2);
        }

        static void dockPoint(GameObject unit, SurfaceDockPoint.PointType type, float radius)
        {
            SurfaceDockPoint point = child(unit, type + " Point").AddComponent<SurfaceDockPoint>();
            point.transform.localPosition = new Vector3(0, radius / 2, 0);
            point.pointType = new System.Collections.Generic.List<SurfaceDockPoint.PointType> { type };
            point.dockPointId = unit.GetComponentsInChildren<SurfaceDockPoint>().Length - 1;
        }

        /// A box mesh of that half size: its eight corners, each with its outward normal.
        static Mesh box(float half)
        {
            Mesh mesh = new Mesh();
            Vector3[] corners = new Vector3[8];
            Vector3[] normals = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                normals[i] = new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1).normalized;
                corners[i] = normals[i] * (half * Mathf.Sqrt(3f));
            }
            mesh.vertices = corners;
            mesh.normals = normals;
            mesh.bounds = new Bounds(Vector3.zero, Vector3.one * (2 * half));
            return mesh;
        }

        /// A turret from its TurretData: TurretController with its Gunner child and a fire point.
        static GameObject turret(string path)
        {
            if (!TurretData.list.ContainsKey(path)) return null;
            GameObject root = new GameObject(lastPart(path));
            root.AddComponent<TurretController>().prefabName = path;
            GameObject gunner = child(root, "Gunner");
            gunner.AddComponent<Gunner>();
            child(gunner, "barrel-firepoint").transform.localPosition = new Vector3(0, 0, 2);
            return root;
        }

        /// A shot: flies and checks for hits against the ships' layer, or a beam's check.
        static GameObject shot(string path)
        {
            WeaponData data;
            WeaponData.list.TryGetValue(path, out data);
            GameObject root = new GameObject(lastPart(path));
            if (data != null && data.isBeam)
            {
                root.AddComponent<LaserCollisionCheck>().collsionLayers = GameManager.layers.ships;
                root.GetComponent<LaserCollisionCheck>().replacementExplosionSFX = new AudioClip[0];
                return root;
            }
            root.AddComponent<ProjectileFlight>();
            WeaponCollisionCheck check = root.AddComponent<WeaponCollisionCheck>();
            check.collsionLayers = GameManager.layers.ships;
            check.blastRadiusCollision = GameManager.layers.ships;
            check.replacementExplosionSFX = new AudioClip[0];
            return root;
        }

        /// An effect whose one component the code reads.
        static GameObject effect<T>(string path) where T : Component
        {
            GameObject root = art(path);
            root.AddComponent<T>();
            return root;
        }

        static GameObject blastRadius(string path)
        {
            BlastRadius blast = effect<BlastRadius>(path).GetComponent<BlastRadius>();
            blast.ps = blast.gameObject.AddComponent<ParticleSystem>();
            blast.waveObject = child(blast.gameObject, "Wave");
            blast.blastWave = blast.waveObject.AddComponent<MeshRenderer>();
            blast.blastWave.sharedMaterial = Resources.Load<Material>("Materials/blastWave");
            return blast.gameObject;
        }

        static GameObject dropBox(string path)
        {
            ItemDropBox box = effect<ItemDropBox>(path).GetComponent<ItemDropBox>();
            box.rarity = path.EndsWith("purple") ? DropRarity.Rare : path.EndsWith("blue") ? DropRarity.Uncommon : DropRarity.Common;
            return box.gameObject;
        }

        /// Pure art (explosions, hit particles, flashes, the starfield): a blank object.
        static GameObject art(string path)
        {
            return new GameObject(lastPart(path));
        }
    }
}
