/*
 * Drives flickerValue between random targets and eases sharedAlpha toward sharedAlphaTarget each
 * frame, both only while flickerMin and flickerMax differ.
 */
using UnityEngine;
using UE = UnityEngine;
using JALNERO.Export;

/**
 * This script creates interesting movement in flickers and lens flares.
 *  */

public class Flicker : MonoBehaviour
{
    [Header("Configuration (might be overwritten at runtime)")]
    public FlickerInfo flickerInfo = new FlickerInfo();
    [HideInInspector]
    public float sharedAlpha;
    public float sharedAlphaTarget;
    [Header("Output")]
    public float flickerValue = 1;

    private float flickerTarget = 1;
    private float nextFlickerChange;
    private float flickerChangeStart;

    public void init(FlickerInfo flickerInfo)
    {
        this.flickerInfo = flickerInfo;
    }

    // Update is called once per frame
    void Update()
    {
        if (flickerInfo.flickerMax != flickerInfo.flickerMin)
        {
            if (nextFlickerChange <= Time.time)
            {
                // The next change is scheduled from the previous one rather than from now, so if
                // updates fall behind, a new target is picked each frame until the schedule
                // catches up.
                nextFlickerChange += flickerInfo.flickerRate;
                flickerChangeStart = Time.time;
                flickerInfo.flickerStart = flickerTarget;
                flickerTarget = UE.Random.Range(flickerInfo.flickerMin, flickerInfo.flickerMax);
            }

            // With flickerRate 0.2 and a change at 1.0, the value is about halfway at 1.1; Lerp
            // clamps once past the end.
            flickerValue = Mathf.Lerp(flickerInfo.flickerStart, flickerTarget, ((Time.time - flickerChangeStart) + 0.0001f) / ((nextFlickerChange - flickerChangeStart)));

            sharedAlpha = Mathf.Lerp(sharedAlpha, sharedAlphaTarget, flickerInfo.sharedAlphaRate);
        }
    }
}
