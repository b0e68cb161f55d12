/*
 * Runs one ship turret: it picks targets, turns the turret and its barrel toward the aim point,
 * and exposes the turret as a part that can be targeted and highlighted. initialisePart must run
 * first, because it sets the hull, the gunner, the barrel, the yaw limits and the part id. Every
 * LateUpdate then does two things: on an aiTick it checks the target and may search again, and
 * every frame it aligns the weapons. The sign of the weapon's damage sets the mode: positive
 * damage attacks other ships, negative damage repairs friendly hulls. With an exclusive target
 * share, every target change is registered with the shared ExclusiveTargetService.
 */
using System;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
	public class TurretController : MonoBehaviour, ITargettablePart, IHighlightable, IVisiblePart
	{
		public string prefabName;
		public Hull hull;
		public Vector3 startingLocalRotation = Vector3.zero;
		public Vector3 startingUp;
		private OperationsControl ops;
		private bool opsFetched;
		public GameObject barrel;
		public Gunner gunner;
		private JALNERO.Data.WeaponData _weaponData;
		private JALNERO.Data.TurretData _turretData;
		/// <summary>
		/// Total yaw arc in degrees; a negative value means the turret can turn all the way round,
		/// and zero locks the turret's local yaw to 0.
		/// </summary>
		public float horizontalArc = -1f;
		/// <summary>
		/// Yaw limits are in local Euler degrees; the allowed range wraps through 0, from
		/// minLocalYaw up through 360 to maxLocalYaw.
		/// </summary>
		public float maxLocalYaw;
		public float minLocalYaw;
		public float localYawMiddle;
		public GameObject target;
		public OperationsControl targetOps;
		public GameObject targetPoint;
		private Ticker aiTick;
		public ShaderController shaderController;
		public bool debugData;
		public JALNERO.Core.GameState.Stock.TurretStock createdFrom;

		private bool highlightState;

		private JALNERO.UI.Tactical.ExclusiveTargetService _exclusiveTargetService;
		public bool usingOrderTarget;
		public Vector3 weaponTargetPosition = Vector3.zero;
		public bool on = true;

		/// <summary>
		/// Cached in LateUpdate while the turret is on, so every range and arc check in the same
		/// frame uses one position.
		/// </summary>
		private Vector3 ourPositionThisFrame = Vector3.zero;
		private string targettablePartId = "";

		public JALNERO.Data.TurretData getTurretData()
		{
			if (_turretData == null)
			{
				_turretData = JALNERO.Data.GameDataGlobal.find<JALNERO.Data.TurretData>(prefabName);
			}
			return _turretData;
		}

		public JALNERO.Data.WeaponData getWeaponData()
		{
			if (_weaponData == null)
			{
				JALNERO.Data.TurretData myTurretData = getTurretData();
				_weaponData = JALNERO.Data.GameDataGlobal.find<JALNERO.Data.WeaponData>(myTurretData.weaponIntName);
			}
			return _weaponData;
		}

		public JALNERO.UI.Tactical.ExclusiveTargetService exclusiveTargetService
		{
			get
			{
				if (_exclusiveTargetService == null)
				{
					_exclusiveTargetService = Service<JALNERO.UI.Tactical.ExclusiveTargetService>.GetInstance();
				}
				return _exclusiveTargetService;
			}
		}

		public int getUpgradeLevel()
		{
			return createdFrom.getUpgradeLevel();
		}

		private ShaderController getShaderController()
		{
			if (shaderController == null)
			{
				shaderController = new ShaderController(gameObject, getOps());
			}
			return shaderController;
		}

		/// <summary>
		/// True only while the current target came from the AI's orders rather than from the
		/// turret's own search.
		/// </summary>
		public bool isUsingOrderTarget()
		{
			return usingOrderTarget;
		}

		/// <summary>
		/// The root lookup runs once; a missing OperationsControl is cached as null too, so it is
		/// not looked up again each frame.
		/// </summary>
		public OperationsControl getOps()
		{
			if (!opsFetched)
			{
				ops = transform.root.gameObject.GetComponent<OperationsControl>();
				opsFetched = true;
			}
			return ops;
		}

		private GameObject myGameObject;
		public GameObject getGameObject()
		{
			return myGameObject;
		}

		public JALNERO.Data.GameData getGameData()
		{
			return _turretData;
		}

		public void highlightOn(Color c)
		{
			getShaderController().outline(c);
			highlightState = true;
		}

		public void highlightOnPulse(Color c, Color c2, float rate)
		{
			getShaderController().outlinePulse(c, c2, rate);
			highlightState = true;
		}

		public void highlightOff()
		{
			getShaderController().normal();
			highlightState = false;
		}

		public bool isHighlighted()
		{
			return highlightState;
		}

		/// <summary>
		/// Must run before the turret updates. The rotation captured here is the base whose x and z
		/// doRotation restores on every turn.
		/// </summary>
		public void initialisePart(JALNERO.Core.GameState.Stock.StockItemAttachable sourceItem)
		{
			myGameObject = gameObject;
			createdFrom = (JALNERO.Core.GameState.Stock.TurretStock)sourceItem;
			if (getOps() != null)
			{
				// The id is the ship's refName, then "|turret", then the port, which ties the id
				// to the ship's port.
				targettablePartId = getOps().databaseShip.shipStock.refName + "|" + "turret" + createdFrom.getAttachedShipPort();
			}
			else
			{
				// A GUID makes the id unique when there is no ship to name it after.
				targettablePartId = "orphanedPart" + Guid.NewGuid().ToString() + "|" + "turret" + createdFrom.getAttachedShipPort();
			}
			hull = new Hull(getOps(), (JALNERO.Core.GameState.Stock.TurretStock)sourceItem, gameObject, this);
			startingLocalRotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z);
			// Takes the first Gunner found in this object or its children; its object is the
			// barrel that doRotation pitches.
			gunner = gameObject.GetComponentsInChildren<Gunner>()[0];
			barrel = gunner.gameObject;
			ReplaceMe replace = transform.gameObject.GetComponentInParent<ReplaceMe>();
			if (replace != null)
			{
				horizontalArc = replace.horizontalArc;
				// Example: an arc of 90 gives maxLocalYaw 45, minLocalYaw 315 and localYawMiddle
				// 135. Any local yaw inside (45, 315) then counts as out of arc.
				maxLocalYaw = horizontalArc / 2f;
				minLocalYaw = ((float)360 - maxLocalYaw);
				localYawMiddle = ((float)360 - horizontalArc) * 0.5f;
			}
			startingUp = transform.up;
		}

		public JALNERO.Data.GameData getData()
		{
			return getTurretData();
		}

		private void Start()
		{
			aiTick = new Ticker(1f);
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

		private void LateUpdate()
		{
			if (getOps() != null)
			{
				if (isOn())
				{
					ourPositionThisFrame = transform.position;

					//
					// Handling for animation overrides.
					//
					if (!ops.animationOverridesActive ||
					    ops.animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.GameControlled)
					{
						// Target checks run only when the ticker fires; aiming below still runs
						// every frame.
						if (aiTick.tick())
						{
							// A zero-damage weapon matches neither branch and never searches for a
							// target.
							if (getWeaponData().effectToOther.damage > 0)
							{
								//
								// If the target is no longer valid then search for a new one.
								//
								if (targetOps == null || targetPoint == null || !targetHittable(targetPoint))
								{
									findTarget();
								}
							}
							else if (getWeaponData().effectToOther.damage < 0)
							{
								// A repair turret drops its target once that hull is fully
								// repaired, so it can move on to another one.
								if (targetOps != null && targetOps.getHullObject().stockHull.isHullRepaired())
								{
									clearTarget();
								}

								//
								// If notarget then find a hull that needs repair.
								//
								if (targetOps == null || targetPoint == null || !targetHittable(targetPoint) ||
								    targetOps.getHullObject().stockHull.isHullRepaired())
								{
									findTarget();
								}
							}
						}
					}

					//
					// Handling for animation overrides.
					//
					if (!ops.animationOverridesActive ||
					    ops.animationOverrides.turretAnimation != AnimationOverrides.TurretAnimationMode.KeyFramed)
					{
						//
						// Always want to attempt to face the target.
						//
						alignWeaponsOnTarget();
					}
				}

				// The shader and hull update even when the turret is off.
				getShaderController().update();

				if (hull != null)
				{
					hull.update();
				}
			}
		}

		private void findTarget()
		{
			//
			// First try to use the AIDirector target if available.
			//
			if (!useOrderTarget())
			{
				findNewTarget();
			}
		}

		/// <summary>
		/// Uses the ship's AI orders, in this order: the primary target ship or part, then each
		/// ship in the active job's target list. Returns false, and clears usingOrderTarget, when
		/// no order applies, so findTarget falls back to a free search.
		/// </summary>
		private bool useOrderTarget()
		{
			OperationsControl myOps = getOps();
			if (myOps.aiControl.activeGC.activeGoal != null)
			{
				/* Primary Target Selection and Attack Action */
				OperationsControl primaryTargetOps = myOps.aiControl.getSingleTargetOps();
				GameObject primaryTargetPoint = myOps.aiControl.GetSingleTargetPoint();

				if (primaryTargetOps != null)
				{
					// This is (Attack order with a damaging weapon) or (a repair job with a
					// repairing weapon).
					if (
						    (myOps.aiControl.state.attackAction == JALNERO.Core.Tactical.Ship.AI.AttackActions.Attack &&
						     getWeaponData().effectToOther.damage > 0)
						    ||
						    (myOps.aiControl.state.job == JALNERO.Core.Tactical.Ship.AI.Job.RepairHull ||
						     myOps.aiControl.state.job == JALNERO.Core.Tactical.Ship.AI.Job.RepairPart) &&
						    getWeaponData().effectToOther.damage < 0
					    )
					{
						if (targetAllowed(primaryTargetOps, myOps.aiControl.getTargettedPart()))
						{
							// A turret that does not look for secondary targets keeps the primary
							// target even when it is out of range or arc.
							if (targetHittable(primaryTargetPoint) || !getTurretData().lookForSecondaryTargets)
							{
								if (myOps.aiControl.getTargettedPart() != null)
								{
									setTargetPart(myOps.aiControl.getTargettedPart().getGameObject(), primaryTargetOps);
									usingOrderTarget = true;
									return true;
								}
								else if (!(myOps.aiControl.activeGC.jobQueueItem.job == JALNERO.Core.Tactical.Ship.AI.Job.AttackPart ||
								           myOps.aiControl.activeGC.jobQueueItem.job == JALNERO.Core.Tactical.Ship.AI.Job.RepairPart))
								{
									setTarget(primaryTargetOps, primaryTargetPoint);
									usingOrderTarget = true;
									return true;
								}

								// The job is about a part but no part is set, so the turret
								// neither aims at the ship nor tries secondary targets.
								usingOrderTarget = false;
								return false;
							}
						}

						/* Secondary Target Selection */
						foreach (OperationsControl targetOps in myOps.aiControl.activeGC.jobQueueItem.targetOps)
						{
							if (targetOps != null)
							{
								GameObject closestTargetPoint = targetOps.GetClosestTargetPoint(ourPositionThisFrame);
								if (targetAllowed(targetOps) && targetHittable(closestTargetPoint) &&
								    !(myOps.aiControl.activeGC.jobQueueItem.job == JALNERO.Core.Tactical.Ship.AI.Job.AttackPart ||
								      myOps.aiControl.activeGC.jobQueueItem.job == JALNERO.Core.Tactical.Ship.AI.Job.RepairPart))
								{
									setTarget(targetOps, closestTargetPoint);
									usingOrderTarget = true;
									return true;
								}
							}
						}
					}
				}
			}

			usingOrderTarget = false;
			return false;
		}

		/// <summary>
		/// Asks the AI for the best ship that this turret's willTarget flight modes allow: hostile
		/// ships for damaging weapons, friendly ones for repair. That ship is accepted only if its
		/// closest target point is allowed and hittable. Otherwise the old target stays.
		/// </summary>
		private bool findNewTarget()
		{
			OperationsControl myOps = getOps();
			GameObject closestTargetPoint;
			if (getWeaponData().effectToOther.damage > 0)
			{
				OperationsControl potentialEnemy =
					myOps.aiControl.findTarget(getTurretData().willTarget, this, true, float.PositiveInfinity);
				if (potentialEnemy != null)
				{
					closestTargetPoint = potentialEnemy.GetClosestTargetPoint(ourPositionThisFrame);
					if (myOps.hasDebugOutput())
					{
						Debug.Log("Target found: " + potentialEnemy);
					}

					if (targetAllowed(potentialEnemy) && targetHittable(closestTargetPoint))
					{
						setTarget(potentialEnemy, closestTargetPoint);
						return true;
					}
				}
			}
			else if (getWeaponData().effectToOther.damage < 0)
			{
				OperationsControl potentialFriendly =
					myOps.aiControl.findTarget(getTurretData().willTarget, this, false, float.PositiveInfinity);
				if (potentialFriendly != null)
				{
					closestTargetPoint = potentialFriendly.GetClosestTargetPoint(ourPositionThisFrame);
					if (myOps.hasDebugOutput())
					{
						Debug.Log("Target found: " + potentialFriendly);
					}

					if (targetAllowed(potentialFriendly) && targetHittable(closestTargetPoint))
					{
						setTarget(potentialFriendly, closestTargetPoint);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// With the UseFollower override, this and the next two getters report the scenario's
		/// follower object instead of the real target.
		/// </summary>
		public GameObject getTarget()
		{
			if (getOps().animationOverridesActive &&
			    getOps().animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.UseFollower)
			{
				//
				// If the turret animation override is UseFollower then return the turret follower
				// object handed in from the Scenario Unit Prefab automatically.
				//
				return ops.unitPrefabInfo.turretFollower;
			}

			return target;
		}

		public GameObject getTargetPoint()
		{
			if (getOps().animationOverridesActive &&
			    getOps().animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.UseFollower)
			{
				//
				// If the turret animation override is UseFollower then return the turret follower
				// object handed in from the Scenario Unit Prefab automatically.
				//
				return ops.unitPrefabInfo.turretFollower;
			}

			return targetPoint;
		}

		public OperationsControl getTargetOps()
		{
			if (ops.animationOverridesActive &&
			    ops.animationOverrides.turretAnimation == AnimationOverrides.TurretAnimationMode.UseFollower)
			{
				//
				// If the turret animation override is UseFollower then return the turret follower
				// object handed in from the Scenario Unit Prefab automatically.
				// In this case there are no ops or target so return null
				//
				return null;
			}

			return targetOps;
		}

		/// <summary>
		/// Takes targetOps from the given object itself; the OperationsControl overload below looks
		/// it up on the root instead.
		/// </summary>
		public void setTarget(GameObject go, GameObject targetPoint)
		{
			OperationsControl oldTargetOps = this.targetOps;
			target = go;
			targetOps = go.GetComponent<OperationsControl>();
			this.targetPoint = targetPoint;
			// The exclusive registration moves only when the target ship changes. Retargeting
			// another point on the same ship leaves it as it is.
			if (getTurretData().targetShare == TargetShare.Exclusive && oldTargetOps != this.targetOps)
			{
				exclusiveTargetService.deRegister(this, oldTargetOps);
				exclusiveTargetService.register(this, this.targetOps);
			}
		}

		public void setTarget(OperationsControl ops, GameObject targetPoint)
		{
			OperationsControl oldTargetOps = this.targetOps;
			target = ops.gameObject;
			targetOps = target.transform.root.GetComponent<OperationsControl>();
			this.targetPoint = targetPoint;
			if (getTurretData().targetShare == TargetShare.Exclusive && oldTargetOps != this.targetOps)
			{
				exclusiveTargetService.deRegister(this, oldTargetOps);
				exclusiveTargetService.register(this, this.targetOps);
			}
		}

		/// <summary>
		/// Aims straight at the part object, so the target point is the part itself.
		/// </summary>
		public void setTargetPart(GameObject go, OperationsControl tOps)
		{
			OperationsControl oldTargetOps = this.targetOps;
			target = go;
			targetOps = tOps;
			targetPoint = go;
			if (getTurretData().targetShare == TargetShare.Exclusive && oldTargetOps != this.targetOps)
			{
				exclusiveTargetService.deRegister(this, oldTargetOps);
				exclusiveTargetService.register(this, this.targetOps);
			}
		}

		/// <summary>
		/// Rejects this ship itself, ships that cannot be targeted, and flight modes the turret
		/// won't engage. For repair weapons it also rejects ships outside the faction and its
		/// allies, and hulls that are already repaired. The hull checked is the targeted part's
		/// hull if there is one, else the ship's.
		/// </summary>
		public bool targetAllowed(OperationsControl potentialTarget, ITargettablePart targettedPart = null)
		{
			if (potentialTarget == ops)
			{
				return false;
			}

			if (!potentialTarget.shipData.canBeTargeted)
			{
				return false;
			}

			if (!getTurretData().willTarget.Contains(potentialTarget.shipData.flightMode))
			{
				return false;
			}

			if (getWeaponData().effectToOther.damage < 0)
			{
				if (ops.iff.getFaction() != potentialTarget.iff.getFaction() &&
				    !ops.iff.getFaction().hasAlly(potentialTarget.iff.getFaction().factionId))
				{
					return false;
				}

				Hull targetedHull = null;
				if (targettedPart != null)
				{
					targetedHull = targettedPart.getHullObject();
				}

				//
				// If not found use the ops.
				//
				if (targetedHull == null)
				{
					targetedHull = potentialTarget.getHullObject();
				}

				if (targetedHull.stockHull.isHullRepaired())
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Range is measured from ourPositionThisFrame to the point's position and compared with
		/// the gunner's weapon range.
		/// </summary>
		public bool targetHittable(GameObject potentialTarget)
		{
			bool hittable = true;

			if (Vector3.Distance(potentialTarget.transform.position, ourPositionThisFrame) > gunner.getWeaponRange())
			{
				hittable = false;
				return hittable;
			}


			//
			// For turrets with an arc check they can face the direction of their target.
			//
			if (horizontalArc > 0) // < 0 means 360 degree
			{
				Transform sourceC = transform;
				Quaternion currentRotation = sourceC.rotation;
				// To read the local yaw needed, the transform is turned to face the target for a
				// moment and then turned back, so the turret is left as it was.
				Quaternion lookRotation =
					Quaternion.LookRotation(potentialTarget.transform.position - ourPositionThisFrame, sourceC.up);
				sourceC.rotation = lookRotation;
				Quaternion localRotation = sourceC.localRotation;
				sourceC.rotation = currentRotation;

				Vector3 euler = localRotation.eulerAngles;
				// Same regions as doRotation. With arc 90, a yaw of 200 fails here and a yaw of
				// 100 fails in the next branch.
				if (euler.y > localYawMiddle && euler.y < minLocalYaw)
				{
					hittable = false;
					return hittable;
				}
				else if (euler.y <= localYawMiddle && euler.y > maxLocalYaw)
				{
					hittable = false;
					return hittable;
				}
			}

			return hittable;
		}

		/// <summary>
		/// The current target is always available; other ships with an exclusive share need the
		/// service to report them free.
		/// </summary>
		public bool isAvailableToTarget(OperationsControl potentialTarget)
		{
			if (getTurretData().targetShare == TargetShare.Exclusive && potentialTarget != targetOps &&
			    !exclusiveTargetService.isAvailable(this, potentialTarget))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs in two passes: it yaws the turret toward an aim point worked out from the turret's
		/// own transform, then pitches the barrel toward an aim point worked out from the barrel's
		/// transform. When the target has no OperationsControl, the raw point position is used.
		/// After this runs, weaponTargetPosition holds the barrel's aim point.
		/// </summary>
		private void alignWeaponsOnTarget()
		{
			GameObject useTargetPoint = getTargetPoint();
			if (useTargetPoint != null)
			{
				GameObject targetShip = useTargetPoint.transform.root.gameObject;
				weaponTargetPosition = useTargetPoint.transform.position;
				OperationsControl targetedOps = targetShip.GetComponent<OperationsControl>();
				if (targetedOps != null)
				{
					weaponTargetPosition =
						ops.aiControl.metrics.findWeaponTargetPosition(useTargetPoint, targetedOps, transform,
							getWeaponData());
					gunner.distanceToTargetAfterTravel = Vector3.Distance(weaponTargetPosition, ourPositionThisFrame);
				}

				doRotation(transform, weaponTargetPosition, getTurnRate(), "turret");
				weaponTargetPosition = useTargetPoint.transform.position;
				if (targetedOps != null)
				{
					weaponTargetPosition =
						ops.aiControl.metrics.findWeaponTargetPosition(useTargetPoint, targetedOps, barrel.transform,
							getWeaponData());
				}

				doRotation(barrel.transform, weaponTargetPosition, getTurnRate(), "barrel");
				float angle = Vector3.Angle(barrel.transform.forward, weaponTargetPosition - barrel.transform.position);
				// The gunner gets the angle left between the barrel's facing and its aim point
				// after this frame's turn.
				gunner.angleToTarget = angle;
			}
		}

		private void doRotation(Transform sourceC, Vector3 targetPos, float strength, string type)
		{
			if (!getTurretData().fixedToHull)
			{
				Transform targetC = sourceC;
				Quaternion lookRotation = Quaternion.LookRotation(targetPos - targetC.position, targetC.up);
				// RotateTowards takes degrees, so strength is degrees per second. Example: 90 at
				// 0.02 s per frame gives 1.8 degrees.
				float turnStrength = strength * Time.deltaTime;
				targetC.rotation = Quaternion.RotateTowards(targetC.rotation, lookRotation, turnStrength);
				Vector3 euler = targetC.localEulerAngles;
				if (type == "turret")
				{
					float fixedY = euler.y;

					if (horizontalArc > 0)
					{
						// Clamps to the nearer limit. With arc 90, a yaw of 100 becomes 45 and a
						// yaw of 200 becomes 315.
						if (euler.y > localYawMiddle && euler.y < minLocalYaw)
						{
							fixedY = minLocalYaw;
						}
						else if (euler.y <= localYawMiddle && euler.y > maxLocalYaw)
						{
							fixedY = maxLocalYaw;
						}
					}
					else if (horizontalArc == 0)
					{
						fixedY = 0;
					}

					// Only yaw is kept. Pitch and roll go back to their starting values, so the
					// base never tilts.
					targetC.localEulerAngles = new Vector3(startingLocalRotation.x, fixedY, startingLocalRotation.z);
					return;
				}
				else if (type == "barrel")
				{
					float fixedX = euler.x;
					JALNERO.Data.TurretData td = getTurretData();
					// pitchMin greater than pitchMax means the allowed range wraps through 0, for
					// example 350 up to 30. A value in the gap between is moved to one limit,
					// chosen against pitchLimitMiddle.
					if (td.pitchMin > td.pitchMax)
					{
						if (euler.x > td.pitchMax && euler.x < td.pitchMin)
						{
							if (euler.x < td.pitchLimitMiddle)
							{
								fixedX = td.pitchMax;
							}
							else
							{
								fixedX = td.pitchMin;
							}
						}
					}
					else
					{
						if (euler.x > td.pitchMax)
						{
							fixedX = td.pitchMax;
						}
						else if (euler.x < td.pitchMin)
						{
							fixedX = td.pitchMin;
						}
					}

					// Only pitch is kept; the barrel's yaw and roll go back to the gunner's
					// starting values.
					targetC.localEulerAngles =
						new Vector3(fixedX, gunner.startingLocalRotation.y, gunner.startingLocalRotation.z);
				}
			}
			else
			{
				// Do nothing as it's fixed to the hull.
			}
		}

		public float getMaxHull()
		{
			return createdFrom.getMaxHull();
		}

		public float getTurnRate()
		{
			float t = getTurretData().turnRate;
			if (createdFrom != null)
			{
				// The scale is additive: a turnRate of 60 with a scale of 0.25 gives 75.
				t = t * (1f + createdFrom.getTurnRateScale());
			}
							
			return t;
		}

		public float getReloadTime()
		{
			float r = getTurretData().reloadTime;
			if (createdFrom != null)
			{
				// The scale and the ship buff multiply: 2 s × (1 + 0.5) × 0.8 gives 2.4 s.
				r = r * (1f + createdFrom.getReloadTimeScale());
				r = r * ops.databaseShip.shipStock.getSystems().getReloadTimeBuff();
			}
							
			return r;
		}

		public float getFireRate()
		{
			float f = getTurretData().fireRate;
			if (createdFrom != null)
			{
				f = f * (1f + createdFrom.getRateOfFireScaleScale());
				f = f * ops.databaseShip.shipStock.getSystems().getFireRateBuff();
			}
			
			return f;
		}

		/// <summary>
		/// Makes the ship rebuild its turret list and frees any exclusive claim this turret held.
		/// </summary>
		private void OnDestroy()
		{
			if (getOps() != null)
			{
				//
				// Renew the turret list.
				//
				getOps().turretListInit();

				if (getTurretData().targetShare == TargetShare.Exclusive && targetOps != null)
				{
					exclusiveTargetService.deRegister(this, targetOps);
				}
			}
		}

		public bool hasSubExplosions()
		{
			return false;
		}

		public bool hasDisintegrate()
		{
			return false;
		}

		public void explode(bool subExplosion = false)
		{
			Instantiate(Resources.Load("Prefabs/Explosions/Subsystem Explode"), transform.position,
				transform.rotation);
		}

		public Hull getHullObject()
		{
			return hull;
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
			this.on = isOn;
		}

		public string getId()
		{
			return targettablePartId;
		}
	}
}
