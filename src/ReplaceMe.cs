using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core;


/// <summary>
/// Placeholder carrying port settings for a prefab that takes its place.
/// </summary>
public class ReplaceMe : MonoBehaviour
{
	public string replaceWithPrefab = "";
	public SubsystemTypes subsystemType;
	public List<PortModuleTypes> portModuleType = new List<PortModuleTypes>();
	public PortSizes portSize;
	public string portName = "Gun Port";
	public int portNumber = 0;

	/// <summary>
	/// Default of -1 is used as a marker value when the arc is not set.
	/// </summary>
	public float horizontalArc = -1f;

	// you can't change gameobjects from non-main
	// threads, so we have to do this stuff
	public ReplaceMe bindToNewObject(GameObject newObject)
	{
		// portModuleType, portName and the other public fields are copied onto the new
		// component.
		var newReplaceMe = newObject.AddComponent<ReplaceMe>();
		newReplaceMe.replaceWithPrefab = replaceWithPrefab;
		newReplaceMe.portModuleType = new List<PortModuleTypes>(portModuleType);
		newReplaceMe.portName = portName;
		newReplaceMe.subsystemType = subsystemType;
		newReplaceMe.portSize = portSize;
		newReplaceMe.portNumber = portNumber;
		newReplaceMe.horizontalArc = horizontalArc;

		return newReplaceMe;
	}
}
