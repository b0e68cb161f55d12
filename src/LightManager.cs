/*
 * On each activation, one roll from 0 to 99 switches all child lights on together when it is above
 * 90 (9 values in 100), or all off otherwise.
 */
using UnityEngine;
using System;
using JALNERO.Core.Common;

public class LightManager : MonoBehaviour, IPoolable
{
    // Use this for initialization
    void Start()
    {
        activate();
    }

    public void poolActivate()
    {
        activate();
    }

    void activate()
    {
        var rand = UnityEngine.Random.Range(0, 100);

        foreach (var r in this.gameObject.GetComponentsInChildren<Light>())
        {
            if (rand > 90)
            {
                r.enabled = true;
            } else
            {
                r.enabled = false;
            }
        }
    }

    public void poolDestroy()
    {
    }
}
