/*
 * Detects a projectile's hits, applies damage and removes the projectile. check raycasts ahead by
 * the distance about to be travelled; ProjectileFlight calls it each frame. The first hit that is
 * not ignored and passes suitabilityCheck damages its nearest hull, alerts the struck ship's AI
 * and may apply splash damage. The projectile then explodes and is returned to the pool or
 * destroyed. A timer fuse detonates it in place, and the state export and import name ships by
 * their stock refName.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship.Weapons;
using JALNERO.Data;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Weapons;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Effects;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using System;


public class WeaponCollisionCheck : MonoBehaviour, IWeapon, IPoolable, IGameState<WeaponCollisionCheckStateData>
{

	/// <summary>
	/// Chooses which explosion prefab path selectExplosion returns.
	/// </summary>
	public enum ExplosionTypes
	{
		Nuclear,
		MediumCapitalWeapons,
		LightCapitalWeapons,
		FighterWeapons,
		NuclearSmall
	}
	public ExplosionTypes explosionType = ExplosionTypes.MediumCapitalWeapons;

	public Fuse fuse;
	/// <summary>
	/// When fuse is Fuse.Timer this deadline is compared with Time.time, not map time.
	/// </summary>
	public float fuseExpires;
	/// <summary>
	/// Sets the ray origin and direction, and Awake falls back to this transform.
	/// </summary>
	public Transform transformToCheck;

	public AudioClip[] replacementExplosionSFX;

	public LayerMask collsionLayers;
	public LayerMask blastRadiusCollision;

	public string selfPopulateWeaponData = "";

	WeaponData weaponData;
	Modifier modifier;

	ScaleTurret turretScale;
	int turretLevel;

	/// <summary>
	/// Missiles of this faction are never hit, and fighters of this faction are hit only in the
	/// case described in suitabilityCheck.
	/// </summary>
	public Faction owner;

	/// <summary>
	/// This is the projectile's own OperationsControl, when one exists; it comes from Start or
	/// setOps. firedBy is the launching ship.
	/// </summary>
	OperationsControl ops;

	OperationsControl firedBy;

	public List<Collider> collidersToIgnore = new List<Collider>();

	/// <summary>
	/// Set by poolActivate. poolDestroy uses it to choose between returning the object to the pool
	/// and destroying it outright.
	/// </summary>
	public bool poolMode = false;

	// Use this for initialization
	void Awake()
	{
		if (selfPopulateWeaponData != "")
		{
			setWeaponData(GameDataGlobal.find<WeaponData>(selfPopulateWeaponData));
		}

		if (transformToCheck == null)
		{
			transformToCheck = transform;
		}
	}
	void Start()
	{
		ops = gameObject.GetComponent<OperationsControl>();
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void poolActivate()
	{
		poolMode = true;
	}

	/// <summary>
	/// Rejects a null ops, jump gates and same-faction missiles. A same-faction fighter counts only
	/// when it is this projectile's own AI single target.
	/// </summary>
	public bool suitabilityCheck(OperationsControl otherOps)
	{
		if (otherOps != null)
		{
			if (otherOps.shipData.weightClass == WeightClass.Missile && otherOps.iff.faction == owner)
			{
				return false;
			}
			else if (otherOps.shipData.weightClass == WeightClass.Fighter && otherOps.iff.faction == owner)
			{
				if (ops != null)
				{
					if (ops.aiControl.getSingleTargetOps() != null)
					{
						if (ops.aiControl.getSingleTargetOps() == otherOps)
						{
							return true;
						}
					}
				}
				return false;
			}
			else if (otherOps.shipData.isJumpGate)
			{
				return false;
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	public void check(float distanceToCheck)
	{
		if (distanceToCheck > 0)
		{
			// RaycastAll returns hits in no set order. The first valid hit destroys the
			// projectile and ends the loop.
			RaycastHit[] hit = Physics.RaycastAll(transformToCheck.position, transformToCheck.forward, distanceToCheck, collsionLayers);

			for (int i = 0; i < hit.Length; i++)
			{
				Quaternion rot = Quaternion.FromToRotation(hit[i].transform.up, hit[i].normal);
				Vector3 pos = hit[i].point;
				GameObject go = hit[i].collider.gameObject;
				// The ship is taken from the root of the hit hierarchy, so striking any child part
				// counts as striking that ship.
				OperationsControl otherops = go.transform.root.gameObject.GetComponent<OperationsControl>();
				if (!collidersToIgnore.Contains(hit[i].collider) && suitabilityCheck(otherops))
				{
					IHasHull ihh;
					// Climbs parents until an IHasHull is found or the root is passed, in which
					// case ihh stays null.
					while (true)
					{
						ihh = go.GetComponent<IHasHull>();
						if (ihh == null)
						{
							if (go != null)
							{
								if (go.transform.parent != null)
								{
									go = go.transform.parent.gameObject;
									continue;
								}
								else
								{
									go = null;
								}
							}
						}
						else
						{
							if (turretScale != null)
							{
								// Turret scaling multiplies damage by 1 + damageScale × level. For
								// example, 50 × (1 + 0.2 × 3) = 80.
								ihh.getHullObject().takeHit(weaponData.effectToOther.damage * (1 + (turretScale.damageScale * turretLevel)), modifier, hit[i], firedBy.databaseShip.shipStock);
							}
							else
							{
								if (ihh.getHullObject() == null)
								{
									Debug.Log(go.name);
								}
								if (weaponData == null)
								{
									Debug.Log(go.name);
								}
								if (firedBy != null)
								{
									ihh.getHullObject().takeHit(weaponData.effectToOther.damage, getModifier(), hit[i], firedBy.databaseShip.shipStock);
								}
								else
								{
									ihh.getHullObject().takeHit(weaponData.effectToOther.damage, getModifier(), hit[i], null);
								}
							}
						}
						if (ihh != null || go == null)
						{
							break;
						}
					}

					if (firedBy != null)
					{
						otherops.aiControl.takeFireFrom(firedBy);
					}

					// A positive blastRadiusTime hands splash damage to a spawned BlastRadius
					// object. Otherwise applyBlastRadius applies it at once and skips the hull
					// already hit.
					if (weaponData.blastRadius > 0)
					{
						if (weaponData.blastRadiusTime > 0)
						{
							spawnMovingBlastRadius(ihh, pos, rot);
						}
						else
						{
							applyBlastRadius(ihh);
						}
					}
					// Only the first accepted hit is processed before the projectile is removed.
					destroy(pos, rot);
					break;
				}
				else
				{
					// Rejected colliders are remembered, so later calls do not test them again.
					collidersToIgnore.Add(hit[i].collider);
				}
			}
		}

		// This runs even when distanceToCheck is zero or less, and the detonation has no direct
		// target.
		if (fuse == Fuse.Timer && fuseExpires < Time.time)
		{
			if (weaponData.blastRadiusTime > 0)
			{
				spawnMovingBlastRadius(null, transformToCheck.position, Quaternion.identity);
			}
			else
			{
				applyBlastRadius();
			}
			destroy(transformToCheck.position, transformToCheck.rotation);
		}
	}

	private void spawnMovingBlastRadius(IHasHull excludeHullComponent, Vector3 pos, Quaternion rot)
	{
		// Takes a BlastRadius from the pool at the impact and passes it the weapon data, the
		// modifier and the firer's stock.
		Service<ObjectPool>.GetInstance().get("Prefabs/MiscFX/BlastRadius", pos, rot).GetComponent<BlastRadius>().init(weaponData, modifier, (firedBy == null ? null : firedBy.databaseShip.shipStock));
	}

	private void applyBlastRadius(IHasHull excludeHullComponent = null)
	{
		// Centred on this object, the nearby colliders are reduced to one OperationsControl per
		// root, so each ship is processed once.
		Collider[] splashHit = Physics.OverlapSphere(transform.position, weaponData.blastRadius, blastRadiusCollision);

		List<OperationsControl> applyToOps = new List<OperationsControl>();
		for (int j = 0; j < splashHit.Length; j++)
		{
			OperationsControl ops = splashHit[j].transform.root.gameObject.GetComponent<OperationsControl>();
			if (!applyToOps.Contains(ops))
			{
				applyToOps.Add(ops);
			}
		}

		for (int j = 0; j < applyToOps.Count; j++)
		{
			IHasHull[] ihhs = applyToOps[j].gameObject.GetComponentsInChildren<IHasHull>();
			for (int k = 0; k < ihhs.Length; k++)
			{
				if (ihhs[k] != excludeHullComponent)
				{
					// Falloff is linear in the distance to the hull object. With radius 10, a hull
					// at distance 4 takes 60% of the damage, and a hull at or beyond the radius
					// takes none.
					float dist = Vector3.Distance(ihhs[k].getHullObject().gameObject.transform.position, transform.position);
					if (dist < weaponData.blastRadius)
					{
						ihhs[k].getHullObject().takeHit(weaponData.effectToOther.damage * (1 - dist / weaponData.blastRadius), modifier, (firedBy == null ? null : firedBy.databaseShip.shipStock));
					}
				}
			}
		}
	}

	private void destroy(Vector3 pos, Quaternion rot)
	{
		GameObject go;
		ObjectPool pool = Service<ObjectPool>.GetInstance();
		// A random clip from replacementExplosionSFX replaces the explosion's own sound when any
		// are set.
		if (replacementExplosionSFX.Length > 0)
		{
			go = pool.get(selectExplosion(), pos, rot);
			AudioSource source = go.GetComponent<AudioSource>();
			source.Stop();
			source.clip = replacementExplosionSFX[UnityEngine.Random.Range(0, replacementExplosionSFX.Length)];
			source.Play();
		}
		else
		{
			go = pool.get(selectExplosion(), pos, rot);
		}

		// The projectile's own ship, if it has one, is destroyed along with it.
		if (ops != null)
		{
			ops.doDestroy();
		}

		poolDestroy();
	}

	/// <summary>
	/// Unparents enabled trails and every particle system, so destroying the projectile's hierarchy
	/// no longer takes them with it. Looping is turned off so the particles run out.
	/// </summary>
	public void removeTrails()
	{
		foreach (TrailRenderer tr in gameObject.GetComponentsInChildren<TrailRenderer>())
		{
			if (tr.enabled)
			{
				tr.transform.parent = null;
			}
		}

		foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			ps.transform.parent = null;
			var m = ps.main;
			m.loop = false;
		}
	}

	private string selectExplosion()
	{
		if (explosionType == ExplosionTypes.LightCapitalWeapons)
		{
			// Integer Random.Range gives 0 to 99, so values 0 to 97 choose the plain hit and 98 to
			// 99 choose fragments, 2 times in 100.
			int i = UnityEngine.Random.Range(0, 100);
			if (i < 98)
			{
				return "Prefabs/Explosions/Particles-Hit";
			}
			else
			{
				return "Prefabs/Explosions/Particles-Hit-Fragments";
			}
		}
		else if (explosionType == ExplosionTypes.MediumCapitalWeapons)
		{
			return "Prefabs/Explosions/Particles-Hit-Big";
		}
		else if (explosionType == ExplosionTypes.Nuclear)
		{
			return "Prefabs/Explosions/Particles-Nuclear";
		}
		else if (explosionType == ExplosionTypes.NuclearSmall)
		{
			return "Prefabs/Explosions/Particles-NuclearSmall";
		}
		else if (explosionType == ExplosionTypes.FighterWeapons)
		{
			return "Prefabs/Explosions/Particles-Hit-Small";
		}
		// Every enum value is handled above, so this is reached only for values outside the enum.
		return "Prefabs/Explosions/Particles-Hit";
	}

	#region Implementation of IWeapon

	public void setOps(OperationsControl ops)
	{
		this.ops = ops;
	}

	public void setWeaponData(WeaponData data)
	{
		weaponData = data;
	}

	public WeaponData getWeaponData()
	{
		return weaponData;
	}

	public void setModifier(Modifier modifier)
	{
		this.modifier=modifier;
	}

	/// <summary>
	/// A default Modifier is created on first request, but code here that reads the field directly
	/// still passes it as it is.
	/// </summary>
	public Modifier getModifier()
	{
		if (modifier == null)
		{
			modifier = new Modifier();
		}
		return modifier;
	}

	#endregion

	public void setTurretScale(ScaleTurret scaleTurret, int level)
	{
		turretLevel = level;
		turretScale = scaleTurret;
	}

	/// <summary>
	/// Pool mode deactivates the object, removes its AutoDestruct components and hands it back to
	/// the pool. Otherwise the whole root is destroyed and the trails are detached.
	/// </summary>
	public void poolDestroy()
	{
		if (poolMode)
		{
			gameObject.SetActive(false);
			AutoDestruct[] ads = gameObject.GetComponents<AutoDestruct>();
			for (int i = 0; i < ads.Length; i++)
			{
				Destroy(ads[i]);
			}
			Service<ObjectPool>.GetInstance().deactivate(gameObject);
		}
		else
		{
			Service<ObjectPool>.GetInstance().destroyUnpooled(transform.root.gameObject);
			removeTrails();
		}
	}

	public void setFiredBy(OperationsControl ops)
	{
		firedBy = ops;
	}

	public OperationsControl getFiredBy()
	{
		return firedBy;
	}

    public WeaponCollisionCheckStateData exportStateData()
    {
        WeaponCollisionCheckStateData stateData = new WeaponCollisionCheckStateData();
        stateData.weaponData = weaponData;
        stateData.modifier = modifier;
        stateData.turretScale = turretScale;
        stateData.turretLevel = turretLevel;
        stateData.owner = owner;
        // Ships are stored by stock refName rather than by reference, and this line needs ops and
        // its database ship to be set.
        stateData.ops = ops.databaseShip.shipStock.refName;
        if(firedBy != null)
        {
            stateData.firedBy = firedBy.databaseShip.shipStock.refName;
        }
        stateData.poolMode = poolMode;
        return stateData;
    }

    public void importStateData(WeaponCollisionCheckStateData wccsd)
    {
        weaponData = wccsd.weaponData;
        modifier = wccsd.modifier;
        turretScale = wccsd.turretScale;
        turretLevel = wccsd.turretLevel;
        owner = wccsd.owner;
        // The refNames are resolved back through ShipStock.findByRefName. If the firedBy ship is
        // not found, firedBy keeps its previous value.
        ops = ShipStock.findByRefName(wccsd.ops).ops;
        if(wccsd.firedBy != null)
        {
            ShipStock firedByShip = ShipStock.findByRefName(wccsd.firedBy);
            if (firedByShip != null)
            {
                firedBy = firedByShip.ops;    
            }     
        }
        poolMode = wccsd.poolMode;
    }
}
