using UnityEngine;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical;


/// <summary>
/// Only the "projectile" control type moves; any other value leaves the object still.
/// </summary>
public class FlightControl : MonoBehaviour
{

	public string controlType = "";

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if(controlType == "projectile")
		{
			// Fixed speed of 400 units per second along local forward.
			transform.Translate(0, 0, Time.deltaTime * 400);
		}
	}
}
