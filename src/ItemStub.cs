using System.Xml.Serialization;
using UnityEngine;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Core;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship.Weapons;
using System.Xml.XPath;


/// <summary>
/// Records the prefab path for an item placeholder in the scene.
/// </summary>
public class ItemStub : MonoBehaviour {

	public string prefabPath;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
