using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;


/// <summary>
/// Holds the turret and barrel transforms of a ship, plus per-part weapon data keyed by transform.
/// </summary>
public class GunneryControl :  MonoBehaviour
{

	public OperationsControl ops;

	public List<Transform> turretParts = new List<Transform>();
	public List<Transform> barrelParts = new List<Transform>();

	public Dictionary<Transform, WeaponData> partWeaponData = new Dictionary<Transform, WeaponData>();

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
