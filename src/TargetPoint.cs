/*
 * An empty component with no fields or behaviour, usable only as a marker.
 */
using UnityEngine;


public class TargetPoint :  MonoBehaviour
{
}
