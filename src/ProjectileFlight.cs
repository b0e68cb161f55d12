/*
 * Moves a projectile along its local forward axis every frame at the weapon's speed plus
 * additionalMovementRate. Before each step it asks its WeaponCollisionCheck to raycast the path
 * ahead.
 */
using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical;


public class ProjectileFlight : MonoBehaviour
{
	[HideInInspector]
	public float movementSpeed;
	[HideInInspector]
	public WeaponCollisionCheck weaponCollisionCheck;

	public float lastDistanceMoved;
	public float additionalMovementRate;
	public WeaponData weaponData;

	// Use this for initialization
	void Start()
	{
		if (weaponData != null)
		{
			var fc = weaponData.flightCharacteristics;
			weaponCollisionCheck = gameObject.GetComponent<WeaponCollisionCheck>();
			movementSpeed = fc.movementSpeed;
		}
	}

	// Update is called once per frame
	void Update()
	{
		lastDistanceMoved = Time.deltaTime * (movementSpeed + additionalMovementRate);

		if (weaponCollisionCheck)
		{
			// The check reaches 10% past this frame's step before the move is applied. A 5-unit
			// step checks 5.5 units.
			weaponCollisionCheck.check(lastDistanceMoved * 1.1f);
		}

		transform.Translate(0, 0, lastDistanceMoved);
	}
}
