/*
 * Builds a ship's attached parts from its stock record and then refreshes the ship state that
 * depends on them. assemble walks every ReplaceMe marker under the ship, looks up the turret or
 * module stock for that port, optionally creates a default from the marker's prefab name, and
 * rebuilds the marker's child part. It then sets up engine billboards, running lights, collisions,
 * weapon range, turret bias and the turret and fixed-part lists, in that order. swapAttachable
 * changes one marker and reassembles, and the lookup methods search the ship's current children
 * for targettable parts.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class Assembler
    {
        public Vector3 turretBias = Vector3.zero;
        
        private OperationsControl ops;

        private GameObject ship;

        public ShipStock ss;

        public State state;
        public Assembler(OperationsControl ops, State state)
        {
            this.state = state;
            this.ops = ops;
            ship = ops.gameObject;
        }

        /// <summary>
        /// With a null item no markers are rebuilt, only the follow-up steps run, and ss becomes
        /// null.
        /// </summary>
        public void assemble(ShipStock item = null, bool fillBlanksWithDefaultsFromPrefab = true)
        {   
            foreach (ReplaceMe replaceMe in ship.GetComponentsInChildren<ReplaceMe>())
            {
                StockItemAttachable stockVersion = null;
                
                string newPrefab = replaceMe.replaceWithPrefab;
                
                if (item != null)
                {
                    if (replaceMe.subsystemType == SubsystemTypes.Turret)
                    {
                        stockVersion = item.getAttachment<TurretStock>(replaceMe.portNumber);

                        // A default turret is made only when the port is empty, the marker names a
                        // prefab, the stock was not restored from state data and defaults are
                        // allowed. Attaching it to the stock means the next assemble finds it as a
                        // real attachment.
                        if (stockVersion == null
                            && replaceMe.replaceWithPrefab != ""
                            && !item.createdFromStateData
                            && fillBlanksWithDefaultsFromPrefab)
                        {
                            stockVersion = new TurretStock(replaceMe.replaceWithPrefab, item.getFaction(), state);
                            item.attachItem(stockVersion, replaceMe.portNumber);
                        }
                    }
                    else if (replaceMe.subsystemType == SubsystemTypes.Module)
                    {
                        stockVersion = item.getAttachment<ModuleStock>(replaceMe.portNumber);

                        if (stockVersion == null
                            && replaceMe.replaceWithPrefab != ""
                            && !item.createdFromStateData
                            && fillBlanksWithDefaultsFromPrefab
                        )
                        {
                            stockVersion = new ModuleStock(replaceMe.replaceWithPrefab, item.getFaction(), state);
                            item.attachItem(stockVersion, replaceMe.portNumber);
                        }
                    }

                    // Modules only update the marker's prefab name; no module object is built
                    // under the marker here.
                    if (stockVersion != null)
                    {
                        newPrefab = stockVersion.getPrefabName();
                        replaceMe.replaceWithPrefab = stockVersion.getPrefabName();
                        
                        if (replaceMe.subsystemType != SubsystemTypes.Module)
                        {
                            attachPrefab(newPrefab, replaceMe, stockVersion);
                        }
                    }
                    else
                    {
                        // Empty ports, and markers of any other subsystem type, have their
                        // existing children cleared.
                        attachPrefab("", replaceMe, null);
                    }
                }
            }


            // These run after the parts loop because weapon range, turret bias and the turret
            // lists are read from the parts now under the ship.
            setEnginePoints();
            offsetRunningLights();
            ops.stopInternalCollision();
            
            ops.aiControl.metrics.calculateWeaponRange();

            calculateTurretBias();

            ss = item;
            
            ops.turretListInit();
            ops.fixedPartInit();

            ops.formationNode.setCollidersDirty();

            if (ops.isDemoItem())
            {
                ops.deactivateTurrets();
            }
        }

        public void offsetRunningLights()
        {
            // One offset for all of this ship's lights keeps them in step with each other while
            // each assembled ship draws its own. The offset is added, so reassembling shifts the
            // phase again.
            float offset = Random.Range(-10f, 0f);
            
            foreach (var light in ops.gameObject.GetComponentsInChildren<RunningLight>())
            {
                light.initialOffset += offset;
            }
        }

        public void destroyStock()
        {
            if (ss != null)
            {
                ss.destroy();
            }
            else
            {
                // Logged rather than thrown, so the caller continues when no stock was assembled.
                Debug.LogError("ss was null");
            }
        }

        /// <summary>
        /// Maps port number to prefab name for markers that name a prefab; two markers with the
        /// same port number make Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, string> getLayoutFromOriginal(GameObject copyFrom)
        {
            Dictionary<int, string> layout = new Dictionary<int, string>();
            
            if (copyFrom != null)
            {
                foreach (ReplaceMe replaceMe in copyFrom.GetComponentsInChildren<ReplaceMe>())
                {
                    if (replaceMe.replaceWithPrefab != "")
                    {
                        layout.Add(replaceMe.portNumber, replaceMe.replaceWithPrefab);
                    }
                }
            }
            
            return layout;
        }

        private void attachPrefab(string newPrefab, ReplaceMe replaceMe, StockItemAttachable t)
        {
            // Old children are removed even when the new prefab name is empty, which is how a port
            // is emptied.
            clearReplaceMeChildren(replaceMe.gameObject);

            if (newPrefab != "")
            {
                GameObject part;

                GameObject r = replaceMe.gameObject;
                
                // A stock item places itself at the marker and creates its own scene object;
                // without one, the prefab is loaded from Resources by name.
                if (t != null)
                {
                    if (r != null)
                    {
                        t.setPosition(r.transform.position, r.transform.rotation);
                    }
                    else
                    {
                        t.setPosition(Vector3.zero, Quaternion.identity);
                    }
                    
                    part = t.addToScene(SceneAddMethod.AtPosition);
                }
                else
                {
                    part = Object.Instantiate(Resources.Load(newPrefab), r.transform.position, r.transform.rotation) as GameObject;
                }

                // World pose is kept, so the part stays where it was spawned at the marker while
                // becoming its child.
                part.transform.SetParent(r.transform, true);

                var sys = part.GetComponent<Subsystem>();
                var psys = part.GetComponentInChildren<IPart>();

                if (sys != null)
                {
                    // In assemble this is the stock's prefab name, written to the marker just
                    // before the call.
                    sys.prefabPath = replaceMe.replaceWithPrefab;
                }

                if (psys != null)
                {
                    psys.initialisePart(t);
                }
            }
        }

        private void clearReplaceMeChildren(GameObject replaceMeGo)
        {
            foreach (Transform child in replaceMeGo.transform)
            {
                // Destroy is deferred to the end of the frame, so the child is deactivated first and
                // is no longer found under the ship during the rest of this assemble.
                child.gameObject.SetActive(false);
                Object.Destroy(child.gameObject);
            }
        }

        private void setEnginePoints()
        {
            if (ops.unitPrefabInfo.engineContainer != null)
            {
                // Existing Billboard components are reused, so repeated assembles don't stack
                // duplicates on one engine.
                ops.engineBillboards = new Billboard[ops.unitPrefabInfo.engines.Length];

                for (int i = 0; i < ops.unitPrefabInfo.engines.Length; i++)
                {
                    var billboard = ops.unitPrefabInfo.engines[i].gameObject.GetComponent<Billboard>();
                    if (billboard == null)
                    {
                        billboard = ops.unitPrefabInfo.engines[i].gameObject.AddComponent<Billboard>();
                    }
                    ops.engineBillboards[i] = billboard;

                    ops.engineBillboards[i].init(
                        ops.unitPrefabInfo.engines[i].billboardInfo, null);
                }

                if (ops.unitPrefabInfo.enableEngineFlicker)
                {
                    var flicker = ops.unitPrefabInfo.engineContainer.GetComponent<Flicker>();
                    if (flicker == null)
                    {
                        flicker = ops.unitPrefabInfo.engineContainer.AddComponent<Flicker>();
                    }

                    // One Flicker on the container drives every engine billboard, so all engines
                    // flicker together.
                    flicker.init(ops.unitPrefabInfo.engineFlickerInfo);

                    for (int i = 0; i < ops.engineBillboards.Length; i++)
                    {
                        ops.engineBillboards[i].flicker = flicker;
                    }
                }
            }

            // Ships without an engine container get an empty array when none was set, so loops
            // over the billboards need no null check.
            if (ops.engineBillboards == null)
            {
                ops.engineBillboards = new Billboard[0];
            }
        }

        public void swapAttachable(
            ReplaceMe rm, StockItemAttachable item, ShipStock stockVersion, bool assemble = true
        ) {
            if (item != null)
            {
                rm.replaceWithPrefab = item.getPrefabName();
            }
            else
            {
                rm.replaceWithPrefab = "";
            }
            
            if (assemble)
            {
                // Defaults are off so a port emptied here isn't refilled from a prefab name. The
                // part built for each port still comes from the stock's attachment for it.
                this.assemble(stockVersion, false);
            }
        }

        public ITargettablePart[] getTargettableParts()
        {
            return ops.gameObject.GetComponentsInChildren<ITargettablePart>();
        }
        
        /// <summary>
        /// Linear search over the current children; the first part with the id wins, and null means
        /// none matched.
        /// </summary>
        public ITargettablePart getTargettablePart(string partId)
        {
            ITargettablePart[] targetters = ops.gameObject.GetComponentsInChildren<ITargettablePart>();

            for (int i = 0; i < targetters.Length; i++)
            {
                if (targetters[i].getId() == partId)
                {
                    return targetters[i];
                }
            }
            
            return null;
        }

        public List<ITargettablePart> getTurrets()
        {
            ITargettablePart[] targetters = ops.gameObject.GetComponentsInChildren<ITargettablePart>();
            var all = new List<ITargettablePart>();

            for (int i = 0; i < targetters.Length; i++)
            {
                if (targetters[i] is TurretController)
                {
                    all.Add(targetters[i]);
                }
            }
            
            return all;
        }

        /// <summary>
        /// Sums, in ship-local space, the up directions of turrets pointing mostly up or down;
        /// sideways turrets are ignored. Example: two turrets facing (0,1,0) and one facing
        /// (0,-1,0) give (0,1,0). One facing (0.9,0.3,0) is skipped because its y is within ±0.5.
        /// The sum isn't normalised, so it grows with turret count.
        /// </summary>
        public void calculateTurretBias()
        {
            var turrets = getTurrets();

            var result = Vector3.zero;

            for (int i = 0; i < turrets.Count; i++)
            {
                Vector3 turretDirection = ops.transform.InverseTransformDirection(turrets[i].getGameObject().transform.up);

                if (turretDirection.y > 0.5f || turretDirection.y < -0.5f)
                {
                    result += turretDirection;
                }
            }
            
            turretBias = result;
        }
    }
}
