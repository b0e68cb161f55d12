/*
 * Controls a fixed weapon part on a ship. It looks up its turret and weapon data by prefab name,
 * finds its owning ship at the root of its hierarchy, and keeps a target and aim point for its
 * Gunner. On AI ticks while switched on, it replaces a lost or out-of-range target, first from the
 * ship AI's attack order and then from the AI's general target search. Every frame it turns the
 * target into a predicted aim position. Parts with exclusive target sharing register their target
 * with a shared service so other parts can avoid it.
 */
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using JALNERO.UI.Tactical;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class FixedWeaponController : MonoBehaviour, IShipWeaponController, IFixedPart
    {
        public string prefabName;

        private OperationsControl ops;

        /// <summary>
        /// Set once getOps has looked, so a missing OperationsControl is not searched for again.
        /// </summary>
        private bool opsFetched;

        public Gunner gunner;
        public Vector3 weaponTargetPosition = Vector3.zero;

        private WeaponData _weaponData;
        private TurretData _turretData;

        public GameObject target;
        
        public OperationsControl targetOps;
        
        public GameObject targetPoint;

        private Ticker aiTick;
        
        public bool on = true;

        /// <summary>
        /// True when the last retarget came from the AI's orders rather than a free search.
        /// </summary>
        private bool usingOrderTarget;

        /// <summary>
        /// Written by targetHittable: the distance of the last point checked.
        /// </summary>
        private float targetDistance;

        /// <summary>
        /// Lazy lookup by prefab name; weapon data is found through this data's weaponIntName, so
        /// prefabName must be set before either getter is called.
        /// </summary>
        public TurretData getTurretData()
        {
            if (_turretData == null)
            {
                _turretData = GameDataGlobal.find<TurretData>(prefabName);
            }

            return _turretData;
        }
        
        public WeaponData getWeaponData()
        {
            if (_weaponData == null)
            {
                TurretData turretData = getTurretData();
                _weaponData = GameDataGlobal.find<WeaponData>(turretData.weaponIntName);
            }

            return _weaponData;
        }

        private ExclusiveTargetService _exclusiveTargetService;
        
        public ExclusiveTargetService exclusiveTargetService
        {
            get
            {
                if (_exclusiveTargetService == null)
                {
                    _exclusiveTargetService = Service<ExclusiveTargetService>.GetInstance();
                }

                return _exclusiveTargetService;
            }
        }

        public bool isUsingOrderTarget() => usingOrderTarget;
        
        public int getUpgradeLevel()
        {
            return 1;
        }
        
        public OperationsControl getOps()
        {
            if (!opsFetched)
            {
                ops = transform.root.gameObject.GetComponent<OperationsControl>();
                opsFetched = true;
            }

            return ops;
        }

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public GameData getGameData()
        {
            return _turretData;
        }

        public GameData getData()
        {
            return getTurretData();
        }

        /// <summary>
        /// Takes the first Gunner on this object or its children; with none, the index throws.
        /// Range checks later need gunner set.
        /// </summary>
        public void initialiseFixedPart()
        {   
            gunner = gameObject.GetComponentsInChildren<Gunner>()[0];
        }
        
        void Start()
        {
            aiTick = new Ticker(0.25f);
        }
        
        public Gunner getGunner()
        {
            return gunner;
        }
        
        
        public void clearTarget()
        {
            target = null;
            targetOps = null;
            targetPoint = null;
        }
        
        /// <summary>
        /// Retargeting happens only on ticks and only while on, but the aim position is refreshed
        /// every frame, so a switched-off weapon keeps tracking its current target.
        /// </summary>
        void LateUpdate()
        {
            if (getOps() != null)
            {   
                if (isOn())
                {
                    if (aiTick.tick(true))
                    {
                        // A target is replaced when its ship or point is missing or the point is
                        // beyond weapon range.
                        if (targetOps == null || targetPoint == null || !targetHittable(targetPoint))
                        {
                            findTarget();
                        }
                    }
                }

                
                if (getTarget() != null)
                {
                    weaponTargetPosition = getTarget().transform.position;

                    // Without a ship behind the target, the raw position is used and the gunner's
                    // distance is left as it was.
                    if (targetOps != null)
                    {
                        weaponTargetPosition = ops.aiControl.metrics.findWeaponTargetPosition(
                            getTarget(), targetOps, transform, getWeaponData()
                        );
                            
                        gunner.distanceToTargetAfterTravel = Vector3.Distance(weaponTargetPosition, transform.position);
                    }
                }
            }
        }

        private void findTarget()
        {
            if (!useOrderTarget())
            {
                findNewTarget();
            }
        }

        private bool useOrderTarget()
        {
            var ops = getOps();
            
            // Order targets apply only with an active goal, a single target ship and the Attack
            // action; otherwise the free search runs.
            if (ops.aiControl.activeGC != null && ops.aiControl.activeGC.activeGoal != null)
            {
                var targetOps = ops.aiControl.getSingleTargetOps();
                var targetPoint = ops.aiControl.GetSingleTargetPoint();
                
                if (targetOps != null
                    && ops.aiControl.state.attackAction == AttackActions.Attack)
                {
                    if (targetAllowed(targetOps))
                    {
                       
                        // An out-of-range ordered ship is still accepted when the turret doesn't
                        // look for secondary targets, so such a weapon stays on its order.
                        if (targetHittable(targetPoint)
                            || !getTurretData().lookForSecondaryTargets)
                        {                            
                            if (ops.aiControl.getTargettedPart() != null 
                                && !ops.aiControl.getTargettedPart().Equals(null)
                            )
                            {
                                setTargetPart(ops.aiControl.getTargettedPart().getGameObject(), targetOps);
                            }
                            else
                            {
                                setTarget(targetOps, targetPoint);
                            }
                            
                            usingOrderTarget = true;
                            return true;
                        }
                    }

                    // Fallback within the same order: the first job target that is allowed and
                    // whose closest point is in range.
                    foreach (var opsTest in ops.aiControl.activeGC.jobQueueItem.targetOps)
                    {
                        if (opsTest != null)
                        {
                            GameObject activeTargetPoint = opsTest.GetClosestTargetPoint(ops.myTransform.position);

                            if (targetAllowed(opsTest) && targetHittable(activeTargetPoint))
                            {
                                setTarget(opsTest, activeTargetPoint);
                                usingOrderTarget = true;
                                return true;
                            }
                        }
                    }
                }
            }

            usingOrderTarget = false;
            return false;
        }

        private bool findNewTarget()
        {
            var ops = getOps();
            TurretData turretData = getTurretData();
            OperationsControl newTarget = ops.aiControl.findTarget(
                turretData.willTarget,
                this,
                true,
                ops.getTargetAcquisitionRange()
            );

            if (newTarget != null)
            {
                // The AI search picks the ship; the point aimed at is its target point closest to
                // our ship, which must also pass the range check.
                GameObject activeTargetPoint = newTarget.GetClosestTargetPoint(ops.myTransform.position);

                if (ops.hasDebugOutput())
                {
                    Debug.Log("Target found: " + newTarget);
                }

                if (targetAllowed(newTarget) && targetHittable(activeTargetPoint))
                {
                    setTarget(newTarget, activeTargetPoint);
                    return true;
                }
            }

            return false;
        }
        
        public GameObject getTarget()
        {
            return target;
        }

        public GameObject getTargetPoint()
        {
            return targetPoint;
        }
        
        public OperationsControl getTargetOps()  
        {
            return targetOps;
        }
        
        public void setTarget(GameObject go, GameObject targetPoint)
        {
            OperationsControl prevTargetOps = targetOps;
            
            target = go;
            // Read from this object itself, not its root, so this is null when the object is a
            // child part.
            targetOps = go.GetComponent<OperationsControl>();
            this.targetPoint = targetPoint;


            // Registration changes only when the target ship changes; the previous ship is null on
            // the first target.
            if (getTurretData().targetShare == TargetShare.Exclusive && prevTargetOps != targetOps)
            {
                exclusiveTargetService.deRegister(this, prevTargetOps);
                exclusiveTargetService.register(this, targetOps);
            }
        }
        
        public void setTarget(OperationsControl ops, GameObject targetPoint)
        {
            OperationsControl prevTargetOps = targetOps;
            
            target = ops.gameObject;
            // Taken from the root, which differs from ops when ops is not on the root object.
            targetOps = target.transform.root.GetComponent<OperationsControl>();
            this.targetPoint = targetPoint;


            if (getTurretData().targetShare == TargetShare.Exclusive && prevTargetOps != targetOps)
            {
                exclusiveTargetService.deRegister(this, prevTargetOps);
                exclusiveTargetService.register(this, targetOps);
            }
        }

        public void setTargetPart(GameObject go, OperationsControl tOps)
        {
            OperationsControl prevTargetOps = targetOps;
            
            target = go;
            targetOps = tOps;
            // A part target is both the object and the aim point.
            this.targetPoint = go;


            if (getTurretData().targetShare == TargetShare.Exclusive && prevTargetOps != targetOps)
            {
                exclusiveTargetService.deRegister(this, prevTargetOps);
                exclusiveTargetService.register(this, targetOps);
            }
        }
        
        private bool targetHittable(GameObject potentialTarget)
        {
            bool isHittable = true;
            targetDistance = Vector3.Distance(potentialTarget.transform.position, transform.position);
                
            // Range only: with weapon range 800, a point 850 away fails. No line of sight is
            // checked.
            if (targetDistance > gunner.getWeaponRange())
            {
                isHittable = false;
                return isHittable;
            }

            return isHittable;
        }

        public bool isAvailableToTarget(OperationsControl potentialTarget)
        {
            // Available when targets aren't exclusive, when it is already our target, or when the
            // service reports it free.
            return getTurretData().targetShare != TargetShare.Exclusive
                || potentialTarget == targetOps
                || exclusiveTargetService.isAvailable(this, potentialTarget);
        }
        
        public float getTurnRate()
        {
            return getTurretData().turnRate;
        }

        public float getReloadTime()
        {
            return getTurretData().reloadTime;
        }

        public float getFireRate()
        {
            return getTurretData().fireRate;
        }
        
        private void OnDestroy()
        {
            if (getOps() != null)
            {
                // Rebuilds the ship's list so this part drops out, then frees its exclusive claim.
                getOps().turretListInit();

                if (getTurretData().targetShare == TargetShare.Exclusive && targetOps != null)
                {
                    exclusiveTargetService.deRegister(this, targetOps);
                }
            }
        }

        public Vector3 getWeaponTargetPosition()
        {
            return weaponTargetPosition;
        }

        public bool isOn()
        {
            return on;
        }

        public void setOn(bool isOn)
        {
            on = isOn;
        }

        /// <summary>
        /// Callers through the interface always get true; the range check applies only to this
        /// class's own targeting.
        /// </summary>
        bool IShipWeaponController.targetHittable(GameObject potentialTargetPoint)
        {
            return true;
        }

        public bool targetAllowed(OperationsControl potentialTarget, ITargettablePart targettablePart = null)
        {
            // Only the target ship's flight mode is checked against the turret's willTarget list.
            if (!getTurretData().willTarget.Contains(potentialTarget.shipData.flightMode))
            {
                return false;
            }
            return true;
        }
    }
}
