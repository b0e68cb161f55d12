using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical;
using JALNERO.Core.Supervisor;
using JALNERO.Data.GameState;
using JALNERO.Core.Tactical.Ship.Weapons;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;

/// <summary>
/// Empty MonoBehaviour with no logic.
/// </summary>
public class RectOutput : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
