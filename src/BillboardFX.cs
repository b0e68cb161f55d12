/*
 * Fades a renderer's material alpha linearly from 1 to 0 over lifeSpan seconds of Time.time,
 * restarting the fade whenever the object is started or taken from the pool.
 */
using UnityEngine;
using JALNERO.Core.Common;

public class BillboardFX : MonoBehaviour, IPoolable
{
    public float zOffset;

    public float lifeSpan;

    [HideInInspector]
    public float createdAt;
    [HideInInspector]
    public float dieAt;

    [HideInInspector]
    public Vector3 originalScale = new Vector3(0, 0, 0);
    [HideInInspector]
    public Color colorStart;
    public float alpha;

    void Start()
    {
        activate();
    }

    public void poolActivate()
    {
        activate();
    }

    public void activate()
    {
        originalScale = this.transform.localScale;
        createdAt = Time.time;
        dieAt = createdAt + lifeSpan;
        colorStart = GetComponent<Renderer>().material.color;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time < dieAt)
        {
            // For lifeSpan 2 created at time 10, alpha is 0.5 at time 11; a lifeSpan of 0 skips
            // this branch, so no division by zero occurs.
            alpha = 1 - ((Time.time - createdAt) / lifeSpan);
        } else
        {
            alpha = 0;
        }
        GetComponent<Renderer>().material.color = new Color(colorStart.r, colorStart.g, colorStart.b, alpha);
    }

    public void poolDestroy()
    {
    }
}
