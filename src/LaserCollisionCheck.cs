/*
 * Runs a beam weapon each LateUpdate. A raycast along the forward axis, limited to the weapon's
 * range, finds what the beam touches. The beam spawns throttled impact effects there and applies
 * damage each frame to the nearest hull up the hit object's parent chain. The beam length is then
 * eased in during warm-up, shrunk near the end of its lifespan, and written into the z scale.
 * Nothing happens until setWeaponData supplies data.
 */
using UnityEngine;
using JALNERO;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship.Weapons;
using JALNERO.Data;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical;


public class LaserCollisionCheck : MonoBehaviour, IWeapon
{
	WeaponData weaponData;
	Modifier modifier;
	public AutoDestruct autoDestruct;

	public float effectFrequency;
	public float effectFrequencyRandom;
	public float lastEffectUse = 0;

	public float flickerValue = 1f;
	public Flicker flicker;

	ScaleTurret turretScale;
	int turretLevel;

	ObjectPool oPool;

	OperationsControl firedBy;

	MapClockService mapClockService;

	public AudioClip[] replacementExplosionSFX;
	public LayerMask collsionLayers;

	public string explosionType;
	public string rareExplosionType;
	// Use this for initialization
	void Start()
	{
		mapClockService = Service<MapClockService>.GetInstance();
		autoDestruct = gameObject.GetComponent<AutoDestruct>();
		lastEffectUse = mapClockService.getMapTime();
		flicker = gameObject.GetComponent<Flicker>();
		oPool = Service<ObjectPool>.GetInstance();
	}

	// Update is called once per frame
	void LateUpdate()
	{
		if (weaponData != null)
		{

			float distance = 0;
			RaycastHit hit;
			if (Physics.Raycast(transform.position, transform.forward, out hit, weaponData.range, collsionLayers))
			{
				distance = hit.distance;

				// A new impact effect spawns only after effectFrequency seconds of map time have
				// passed since the last one.
				if ((lastEffectUse + effectFrequency) < mapClockService.getMapTime())
				{
					if (replacementExplosionSFX.Length > 0)
					{
						GameObject go = oPool.get(selectExplosion(), hit.point, Quaternion.FromToRotation(hit.transform.up, hit.normal));
						AudioSource source = go.GetComponent<AudioSource>();
						source.Stop();
						source.clip = replacementExplosionSFX[UnityEngine.Random.Range(0, replacementExplosionSFX.Length)];
						source.Play();
					}
					else
					{
						oPool.get(selectExplosion(), hit.point, Quaternion.FromToRotation(hit.transform.up, hit.normal));
					}
					// Backdating the timestamp by a random amount shortens the next gap. For
					// example, a frequency of 0.5 with a random value of 0.2 gives gaps of 0.3 to
					// 0.5.
					lastEffectUse = mapClockService.getMapTime() - UnityEngine.Random.Range(0, effectFrequencyRandom);
				}

				GameObject go2 = hit.collider.gameObject;

				// Climbs from the hit collider through its parents to the first object with an
				// IHasHull, and stops after the root if there is none.
				while (true)
				{
					IHasHull ihh = go2.GetComponent<IHasHull>();
					if (ihh == null)
					{
						if (go2.transform.parent != null)
						{
							go2 = go2.transform.parent.gameObject;
							continue;
						}
						else
						{
							go2 = null;
						}
					}
					else
					{
						if (ihh.getHullObject() != null)
						{
							// Multiplying by deltaTime makes this a per-second rate. For example,
							// damage 10 with damageScale 0.1 at level 2 gives 10 × 1.2 = 12 per
							// second.
							ihh.getHullObject().takeHit(weaponData.effectToOther.damage * (1 + (turretScale.damageScale * turretLevel)) * Time.deltaTime, modifier, hit, firedBy != null ? firedBy.databaseShip.shipStock : null);
							ihh.getHullObject().ops.aiControl.takeFireFrom(firedBy);
						}
					}
					if (ihh != null || go2 == null)
					{
						break;
					}
				}

			}
			else
			{
				// With nothing hit, the beam spans the full range less its local forward offset.
				distance = weaponData.range - transform.localPosition.z;
			}

			float age = (mapClockService.getMapTime() - autoDestruct.start);
			// In the first half of warm-up the length grows linearly. With a warm-up of 1 s, an
			// age of 0.25 s gives half the distance.
			if (age < weaponData.warmUp / 2)
			{
				float ageRemainder = age / (weaponData.warmUp / 2);
				distance = distance * ageRemainder;
			}
			else
			{
				if (age > (autoDestruct.lifespan - weaponData.warmUp))
				{
					float lastDistance = distance;
					// In the last warm-up period of its lifespan, the beam shrinks linearly to
					// zero, capped at 1. The object is pushed forward by the shortened amount each
					// frame.
					float ageRemainder = (age - (autoDestruct.lifespan - weaponData.warmUp)) / weaponData.warmUp;
					if (ageRemainder > 1) ageRemainder = 1;

					distance = distance * (1 - ageRemainder);
					transform.Translate(0, 0, (lastDistance - distance));
				}
			}

			if (flicker)
			{
				flickerValue = flicker.flickerValue;
			}

			transform.localScale = new Vector3(flickerValue, flickerValue, distance);
		}
	}

	string selectExplosion()
	{
		if (rareExplosionType != "")
		{
			// Integer Random.Range excludes 100, so the rare type is returned for 0 to 97, which
			// is 98 times in 100, whenever it is non-empty.
			int i = UnityEngine.Random.Range(0, 100);
			if (i < 98)
			{
				return rareExplosionType;
			}
		}

		return explosionType;
	}

	#region Implementation of IWeapon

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
		this.modifier = modifier;
	}

	public Modifier getModifier()
	{
		return modifier;
	}

	#endregion

	/// <summary>
	/// The level and scale feed the damage multiplier 1 + damageScale × level.
	/// </summary>
	public void setTurretScale(ScaleTurret scaleTurret, int level)
	{
		turretLevel = level;
		turretScale = scaleTurret;
	}

	public void setFiredBy(OperationsControl ops)
	{
		firedBy = ops;
	}

	public OperationsControl getFiredBy()
	{
		return firedBy;
	}
}
