/*
 * A serializable navigation target that holds a position and rotation plus speed, docking,
 * approach and avoidance settings. getPosition follows the object given to setOffsetStickTo, and
 * getRotation follows the object given to setCopyRotationFrom, when those are set. The two speed
 * methods extrapolate the stored raw position along movementRateVector to predict where a moving
 * target will be.
 */
using System;
using UnityEngine;
using JALNERO.Core.Common;
using JALNERO.Data;

[Serializable]
public class Waypoint
{
	public bool isObstacle = false;

	public float speedLimit = 1.0f;
	public float speedLimitDistance = 0;
	public float approachDistance = 0;
	public bool dock = false;
	public float approachAngle = 0;
	public float outsideApproachAngleSpeedLimit = 0;
	public GameObject toAvoid;
	public float minimumSpeed;

	public bool disableAvoidance = false;
	public bool matchRotation = false;
	public float matchRotationDistance;

	Vector3 position = Vector3.zero;
	public Vector3 movementRateVector = Vector3.zero;
	Quaternion rotation = Quaternion.identity;

	GameObject offsetStickTo = null;
	Vector3 offsetStickAmount = Vector3.zero;

	GameObject copyRotationFrom = null;

	public bool snapPosition = false;
	public bool snapRotation = false;

	/// <summary>
	/// Treats straight distance over speed as the travel time, then measures to the position
	/// advanced by movementRateVector over that time. For example, a target 100 away at speed 10
	/// with a rate of (0,0,2) is measured 20 further along z.
	/// </summary>
	public float distanceWithSpeedFactor(Vector3 otherPosition, float speed)
	{
		var directDistance = Vector3.Distance(otherPosition, position);
		return Vector3.Distance(otherPosition, position + (movementRateVector * (directDistance / speed)));
	}

	public Vector3 positionFactoringSpeed(float distance, float speed)
	{
		if (distance > 0 && speed > 0)
		{
			return position + (movementRateVector * (distance / speed));
		}
		else
		{
			return position;
		}
	}

	public void setOffsetStickTo(GameObject target)
	{
		// Stores the current position in the target's local space, so getPosition then moves and
		// turns with the target and ignores later setPosition calls.
		offsetStickAmount = target.transform.InverseTransformPoint(position);
		offsetStickTo = target;
	}

	public void setPosition(Vector3 position)
	{
		this.position = position;
	}

	public Vector3 getPosition()
	{
		if (offsetStickTo != null)
		{
			return offsetStickTo.transform.TransformPoint(offsetStickAmount);
		}
		else
		{
			return position;
		}
	}

	public void setCopyRotationFrom(GameObject go)
	{
		copyRotationFrom = go;
	}

	public void setRotation(Quaternion rotation)
	{
		this.rotation = rotation;
	}

	public Quaternion getRotation()
	{
		if (copyRotationFrom != null)
		{
			return copyRotationFrom.transform.rotation;
		}
		else
		{
			return rotation;
		}
	}

}
