/*
 * Runs one turret each frame. Start finds the weapon controller in the parents, gathers child
 * transforms whose names contain "-firepoint", and attaches a pooled launch effect to each one.
 * LateUpdate then aims, checks the reload and fire-rate timers, the facing angle and a friendly
 * line-of-fire raycast, and calls fire to spawn pooled weapon objects. Start must run before
 * LateUpdate, because it sets ops, aiTick, oPool and firePoints. LateUpdate, reload and fire all
 * share the magazine count, the timestamps and the round-robin barrel index.
 */
using System;
using System.Collections.Generic;
using JALNERO;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Common; using JALNERO.Core.Tactical.Effects; using UnityEngine; using JALNERO.Core.Tactical.Ship.Formations; using JALNERO.Data;
namespace JALNERO.Core.Tactical.Ship
{
  public class Gunner : MonoBehaviour
  {
    public float angleToTarget;
    /// <summary>
    /// Sets the length of the line-of-fire raycast and must be below the cached weapon range before
    /// a shot. Timer fuses also divide it by projectile speed.
    /// </summary>
    public float distanceToTargetAfterTravel;
    public float lastFire;
    public IShipWeaponController turretController;
    public string weaponPrefabName;
    public OperationsControl ops;
    public IFF iff;
    public float leftInMagazine;
    public UnityEngine.Vector3 startingLocalRotation = UnityEngine.Vector3.zero;
    [HideInInspector]
    public float reloadStartedAt;
    public Transform[] firePoints;

    /// <summary>
    /// A negative value means not yet computed. getWeaponRange fills it in once and keeps it.
    /// </summary>
    private float weaponRange = -1f;
    public bool reloadAllowed = true;
    public IEffectObject[] firePointEffects;
    [HideInInspector]
    public int nextFirePoint; private Ticker aiTick;
    /// <summary>
    /// Set true on each AI tick while a target exists, and cleared after one raycast. This limits
    /// line picking to at most once per tick.
    /// </summary>
    [HideInInspector] private bool allowPick = true;
    public FiringDetection targetLinePicked;
    public Collider myCollider;
    public float colliderSize;
    public bool onlyFireWhenFacingTarget = true;
    private ObjectPool oPool;
    private List<Transform> tempFirePoints;

    /// <summary>
    /// Classifies what lies straight ahead along the barrel. The result is Target if the hit's root
    /// object is the target's root, Friendly if it carries an OperationsControl of our faction, and
    /// otherwise None. Only Friendly stops LateUpdate from firing, so a miss still allows a shot.
    /// </summary>
    private void linePickTarget()
    {
      targetLinePicked = FiringDetection.None;
      // The ray starts one collider depth ahead of the gunner and is skipped entirely when the
      // target is 90 degrees or more off the barrel.
      if (angleToTarget < 90 && Physics.Raycast(new Ray(transform.position + (transform.forward * colliderSize), transform.forward), out RaycastHit hit, distanceToTargetAfterTravel, GameManager.layers.ships))
      {
        var go = hit.collider.transform.root.gameObject;
        var otherOps = go.GetComponent<OperationsControl>();

        // getTarget is dereferenced without a check. This is only reached from LateUpdate after
        // confirming a target exists.
        if (go == getController().getTarget().transform.root.gameObject)
        {
          targetLinePicked = FiringDetection.Target;
        }
        else if (otherOps != null && otherOps.iff.faction == iff.faction)
        {
          targetLinePicked = FiringDetection.Friendly;
        }
      }
      allowPick = false;
    }

    /// <summary>
    /// Lazily finds and caches the first IShipWeaponController on this object or its parents.
    /// </summary>
    public IShipWeaponController getController()
    {
      if (turretController == null)
      {
        turretController = gameObject.GetComponentInParent<IShipWeaponController>();
      }
      return turretController;
    }

    /// <summary>
    ///   This method is used for determining if a ship should open fire on an enemy in range.
    /// </summary>
    public float getWeaponRange()
    {
      // An explicit range above zero wins. Otherwise range is speed times lifespan for bullets:
      // speed 10 and lifespan 5 give 50. Missiles subtract an inertia term: with inertia 2,
      // 10*(5-2.6)+10*0.1*2 gives 26. Without flight characteristics the speed is 0, so the range
      // is 0.
      if (weaponRange < 0f)
      {

        var turretControl = getController();
        var weaponLifetime = turretControl.getWeaponData().lifespan;
        if (turretControl.getWeaponData().range > 0)
        {
          weaponRange = turretControl.getWeaponData().range;
        }
        else
        {
          float fMovementSpeed = 0, fMovementInertia = 0;
          if (turretControl.getWeaponData().flightCharacteristics != null)
          {
            fMovementSpeed = turretControl.getWeaponData().flightCharacteristics.movementSpeed;
            fMovementInertia = turretControl.getWeaponData().flightCharacteristics.movementInertia;
          }

          if (turretControl.getWeaponData().isMissile)
          {
            weaponRange = fMovementSpeed * (weaponLifetime - (fMovementInertia * 1.3f)) + fMovementSpeed * 0.1f * fMovementInertia;
          }
          else
          {
            weaponRange = fMovementSpeed * (weaponLifetime);
          }
        }
      }
      return weaponRange;
    }

    private void Awake()
    {
      // Starts with a full magazine. Timestamps of -10 make the reload and fire-rate gates pass at
      // once: with a reload time of 3, -10+3 < 0 at game start.
      leftInMagazine = getController().getTurretData().magazineSize;
      lastFire = -10;
      reloadStartedAt = -10;
    }

    private void Start()
    {
      oPool = Service<ObjectPool>.GetInstance();
      var turretControl = getController();
      // Quarter-second ticker that re-enables line picking in LateUpdate.
      aiTick = new Ticker(0.25f);
      startingLocalRotation = new UnityEngine.Vector3(
      transform.localRotation.eulerAngles.x,
      transform.localRotation.eulerAngles.y,
      transform.localRotation.eulerAngles.z
      );
      myCollider = gameObject.GetComponent<Collider>();
      // Collider depth along z, used as the raycast start offset.
      if (myCollider) { colliderSize = myCollider.bounds.size.z; }
      ops = transform.root.gameObject.GetComponent<OperationsControl>();
      if (ops != null) { iff = ops.iff; }
      tempFirePoints = new List<Transform>();

      // The true argument includes inactive children, so disabled barrels are still registered as
      // fire points.
      foreach (var fp in gameObject.GetComponentsInChildren<Transform>(true))
      {
        if (fp.name.Contains("-firepoint"))
        {
          tempFirePoints.Add(fp);
        }
      }
      firePoints = tempFirePoints.ToArray();
      // Creates one pooled launch effect per fire point, at the same index. Each is parented to
      // the fire point's parent so it follows the barrel. Its duration is the weapon duration
      // minus warm-up.
      firePointEffects = new IEffectObject[tempFirePoints.Count];
      for (int i = 0; i < firePoints.Length; i++)
      {
        var firePointEffect = oPool.get(turretControl.getTurretData().launchFXIntName, firePoints[i].position, firePoints[i].rotation);
        firePointEffect.transform.parent = firePoints[i].parent;
        firePointEffects[i] = firePointEffect.GetComponent<IEffectObject>();
        firePointEffects[i].setDuration(turretControl.getWeaponData().duration - turretControl.getWeaponData().warmUp);
      }

      // calculate the middle of the turret's pitch
      turretControl.getTurretData().pitchLimitMiddle = ((turretControl.getTurretData().pitchMax - turretControl.getTurretData().pitchMin) * 0.5F) + (turretControl.getTurretData().pitchMin);
    }

    /// <summary>
    /// Refills the magazine instantly. Stamping reloadStartedAt makes LateUpdate's timing gate
    /// block shots until getReloadTime has passed.
    /// </summary>
    private void reload()
    {
      var turretControl = getController();
      reloadStartedAt = Time.time;
      leftInMagazine = turretControl.getTurretData().magazineSize;
    }

    private void LateUpdate()
    {
      var turretControl = getController();
      // Does nothing while the controller is off or the ship has no location.
      if (turretControl.isOn() && ops.databaseShip.shipStock.getLocation() != null)
      {
        if (aiTick.tick() && turretControl.getTarget() != null)
        {
          allowPick = true;
        }
        if (turretControl.getTarget() != null)
        {
          // Engages only under FireAtWill or when the controller uses an ordered target.
          if (ops.databaseShip.shipStock.getWeaponBehaviour() == WeaponBehaviours.FireAtWill || turretControl.isUsingOrderTarget())
          {
            var weaponTargetPosition = Vector3.zero;
            // When animation overrides take over the turret, weaponTargetPosition stays at the
            // world origin, and the angle is measured toward it.
            if (!ops.animationOverridesActive || ops.animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.GameControlled)
            {
              weaponTargetPosition = ops.aiControl.metrics.findWeaponTargetPosition(
                  turretControl.getTargetPoint()
                , turretControl.getTargetOps()
                , transform
                , turretControl.getWeaponData()
                );
            }
            Vector3 vecPosToTarget = weaponTargetPosition - this.transform.position;
            angleToTarget = Vector3.Angle(vecPosToTarget, transform.forward);
            // Both timers must have expired. For example, a reload started at 10 with a reload
            // time of 3 allows shots after 13. A fire rate of 0.5 with lastFire at 12 allows the
            // next shot after 12.5.
            if ((reloadStartedAt + turretControl.getReloadTime() < Time.time) && Time.time > (turretControl.getFireRate() + lastFire))
            {
              if (allowPick)
              {
                linePickTarget();
              }
              if (ops.hasDebugOutput()) { Debug.Log("Trying to fire..." + distanceToTargetAfterTravel.ToString() + " " + weaponRange.ToString()); }

              if (!ops.animationOverridesActive || ops.animationOverrides.turretsFire != AnimationOverrides.TurretFireMode.HoldFire)
              {
                // Fires if facing within 10 degrees, if facing is not required, or if an override
                // forces fire.
                if (angleToTarget < 10 || !onlyFireWhenFacingTarget || (ops.animationOverridesActive && ops.animationOverrides.turretsFire == AnimationOverrides.TurretFireMode.ForceFire))
                {
                  if (targetLinePicked != FiringDetection.Friendly && distanceToTargetAfterTravel < weaponRange)
                  {

                    // lastFire is stamped even when no round leaves, for example with no fire
                    // points or an empty magazine.
                    if (firePoints.Length != 0)
                    {
                      // In AllBarrels mode every barrel fires in one volley, and each shot uses one
                      // round. If the magazine empties partway, the remaining barrels stay silent.
                      if (turretControl.getTurretData().fireMode == FireModes.AllBarrels)
                      {
                        for (int i = 0; i < firePoints.Length; i++)
                        {
                          if (leftInMagazine > 0)
                          {
                            fire(i, weaponTargetPosition);
                            leftInMagazine--;
                          }
                        }
                      }
                      else
                      {
                        if (leftInMagazine > 0)
                        {
                          // With three fire points, successive shots use barrels 0, 1, 2, then 0
                          // again.
                          fire(nextFirePoint++, weaponTargetPosition);
                          if (nextFirePoint >= firePoints.Length) { nextFirePoint = 0; }
                          leftInMagazine--;
                        }

                      }
                    }
                    lastFire = Time.time;
                  }
                }
              }

              // With reloadAllowed false, an empty magazine stays empty and the turret stops
              // firing.
              if (leftInMagazine <= 0 && reloadAllowed)
              {
                reload();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Spawns one pooled weapon at the given fire point and aims and scatters it. It then
    /// configures whichever AI, projectile, laser and collision components the weapon has, adds a
    /// lifespan, and stops it from hitting its own ship or squadron.
    /// </summary>
    private void fire(int firePointId, Vector3 weaponTargetPosition)
    {
      var turretControl = getController();
      firePointEffects[firePointId].activate();
      var newWeapon = oPool.get(
        turretControl.getTurretData().weaponIntName,
        firePoints[firePointId].position,
        firePoints[firePointId].rotation
        );
      // Outside the gimbal angle the shot keeps the fire point's own rotation.
      if (angleToTarget < turretControl.getTurretData().gimbalAngle)
      {
        newWeapon.transform.LookAt(weaponTargetPosition);
      }

      // Adjust for accuracy
      var accuracyModifier = (turretControl.getWeaponData().inaccuracy / ops.databaseShip.shipStock.getSystems().getAccuracyBuff());
      // Applies random pitch and yaw within plus or minus the modifier, with no roll. Inaccuracy 4
      // with an accuracy buff of 2 gives up to 2 degrees each way.
      newWeapon.transform.Rotate(
        new Vector3(UnityEngine.Random.Range(-accuracyModifier, accuracyModifier), UnityEngine.Random.Range(-accuracyModifier, accuracyModifier), 0)
      );

      // Assign parent that changes based on direction.
      if (turretControl.getWeaponData().parentToBarrel)
      {
        // A weapon parented to the barrel moves with it after launch.
        newWeapon.transform.parent = firePoints[firePointId];
      }

      // Set the weapon's ai to behave in the same way the ship it was fired from does.
      var bAI = newWeapon.GetComponent<OperationsControl>();
      // A guided weapon takes the ship's faction and one attack job on the current target, and
      // copies the ship's rotation and movement vector.
      if (bAI != null)
      {
        var root = gameObject.transform.root;
        var parentIFF = ops.iff;
        bAI.iff.setFaction(parentIFF.faction, true);
        JobQueueItem jqi;

        // If the target exposes a targettable part, the job attacks that part; otherwise it
        // attacks the whole object.
        var parts = turretControl.getTarget().GetComponent<ITargettablePart>();
        if (parts != null)
        {
          jqi = new JobQueueItem(Job.AttackPart, null);
          jqi.setTargettedParts(new List<ITargettablePart>{parts});
        }
        else
        {
          jqi = new JobQueueItem(Job.Attack, null);
          jqi.setTargets(new List<GameObject>{turretControl.getTarget()});
        }
        bAI.aiControl.jobQueue.add(jqi, true);
        bAI.aiControl.rotation = ops.aiControl.rotation;
        bAI.shipControl.setMovementRateVector(ops.shipControl.movementRateVector);
      }

      // Determine whether to display projectile or laser effects (others do nothing for now)
      var projFlight = newWeapon.GetComponent<ProjectileFlight>();
      if (projFlight)
      {
        // Projectiles add the ship's own movement rate to their flight speed.
        projFlight.additionalMovementRate = ops.shipControl.movementRate;
        projFlight.weaponData = turretControl.getWeaponData();
      }
      else
      {
        var laserCollisionCheck = newWeapon.GetComponent<LaserCollisionCheck>();
        if (laserCollisionCheck)
        {
          laserCollisionCheck.setWeaponData(turretControl.getWeaponData());
          laserCollisionCheck.setModifier(turretControl.getTurretData().modifier);
          laserCollisionCheck.setTurretScale(turretControl.getTurretData().scaleTurret,turretControl.getUpgradeLevel());
          laserCollisionCheck.setFiredBy(ops);
        }
      }

      // Move the weapon according to rotation
      newWeapon.transform.Translate(0, 0, Time.deltaTime * ops.shipControl.movementRate);

      var newWeaponMissileCollisionCheck = newWeapon.GetComponent<WeaponCollisionCheck>();
      if (newWeaponMissileCollisionCheck)
      {
        newWeaponMissileCollisionCheck.setWeaponData(turretControl.getWeaponData());
        newWeaponMissileCollisionCheck.setModifier(turretControl.getTurretData().modifier);
        newWeaponMissileCollisionCheck.setTurretScale(turretControl.getTurretData().scaleTurret,turretControl.getUpgradeLevel());
        if (newWeaponMissileCollisionCheck.getWeaponData().fuse == Fuse.Timer)
        {
          newWeaponMissileCollisionCheck.fuse = Fuse.Timer;
          // Timer fuses are set to burst near the target distance. A ship rate of 20 plus
          // projectile speed 80 gives 100; over a distance of 500, the fuse expires 5 seconds
          // after firing.
          float projectileSpeed = ops.shipControl.movementRate + turretControl.getWeaponData().flightCharacteristics.movementSpeed;
          float timeToTravelDistance = distanceToTargetAfterTravel / projectileSpeed;
          newWeaponMissileCollisionCheck.fuseExpires = timeToTravelDistance + Time.time;
        }
        newWeaponMissileCollisionCheck.owner = ops.iff.faction;
        newWeaponMissileCollisionCheck.setFiredBy(ops);
      }

      // add ability to destroy automatically after a timer
      var autoD = newWeapon.AddComponent<AutoDestruct>();
      // Lifespan comes from weapon data. On destruction, any collision check also removes its
      // trails.
      autoD.setLifespan(turretControl.getWeaponData().lifespan);
      if (newWeaponMissileCollisionCheck)
      {
        autoD.destroyCallbacks.Add(newWeaponMissileCollisionCheck.removeTrails);
      }
      if (bAI != null)
      {
        autoD.setOperationsControl(bAI);
      }
      List<Collider> collidersToIgnore;
      // When the squadron has ships, all their colliders are ignored; otherwise only the firing
      // ship's own colliders, this turret included. Every weapon collider is paired with every
      // ignored collider.
      if (ops.formationNode.getAssignedFormation(FormationType.Squadron).ships.Count > 0)
      {
        collidersToIgnore = ops.formationNode.getAssignedFormation(FormationType.Squadron).getColliders();
      }
      else
      {
        collidersToIgnore = new List<Collider>(gameObject.transform.root.GetComponentsInChildren<Collider>());
      }
      var weaponColliders = newWeapon.GetComponentsInChildren<Collider>();
      for (int i = 0; i < collidersToIgnore.Count; i++)
      {
        for (int j = 0; j < weaponColliders.Length; j++)
        {
          Physics.IgnoreCollision(weaponColliders[j], collidersToIgnore[i]);
        }
      }
      // Keeps the ignore list on the collision check so it has the same exclusions.
      if (newWeaponMissileCollisionCheck) { newWeaponMissileCollisionCheck.collidersToIgnore = collidersToIgnore; }
    }

    private void ignoreColliders()
    {

    }
  }
}
