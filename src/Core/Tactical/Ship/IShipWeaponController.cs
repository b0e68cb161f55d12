/*
 * Contract for a ship weapon controller: target checks for availability, hittability and
 * permission, optionally for one part; setting a target by GameObject or OperationsControl plus an
 * aim point; target queries and clearing; on and off state; and turret, weapon, gunner and reload
 * data.
 */
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
	public interface IShipWeaponController
	{
		bool isAvailableToTarget(OperationsControl potentialTarget);

		bool targetHittable(GameObject potentialTargetPoint);
		
		bool targetAllowed(OperationsControl potentialTarget, ITargettablePart targettedPart = null);

		bool isUsingOrderTarget();

		GameObject getGameObject();

		OperationsControl getOps();

		TurretData getTurretData();

		WeaponData getWeaponData();

		void setTarget(GameObject gameObject, GameObject targetPoint);

		void setTarget(OperationsControl ops, GameObject targetPoint);

		GameObject getTarget();
		
		GameObject getTargetPoint();

		OperationsControl getTargetOps();

		int getUpgradeLevel();

		float getReloadTime();

		float getFireRate();

		Vector3 getWeaponTargetPosition();

		bool isOn();

		Gunner getGunner();

		void setOn(bool setOn);

		void clearTarget();

	}
}
