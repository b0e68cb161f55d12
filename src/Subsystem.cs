/*
 * A plain data component with no behaviour. Its fields describe a ship part's subsystem kind, the
 * port module types and port size it fits, and a prefab path.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Core;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship.Weapons;
using System.Xml.XPath;


public class Subsystem : MonoBehaviour
{
	public string name;
	public SubsystemTypes type = SubsystemTypes.Turret;
	public List<PortModuleTypes> portModuleType = new List<PortModuleTypes>();
	public PortSizes portSize;
	public string prefabPath;
}
