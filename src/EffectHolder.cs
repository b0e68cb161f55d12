using UnityEngine;
using JALNERO.Data;


/// <summary>
/// Carries an Effect reference on a scene object, with no behaviour of its own.
/// </summary>
public class EffectHolder : MonoBehaviour {
	public Effect effect;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
