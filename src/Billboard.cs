using UnityEngine;
using JALNERO.Export;

/**
 * This script is responsible for updating an object's position and alpha based on 
 * the player camera's location in the world, if there is one.
 * 
 * It is also responsible for turning on/off and updating alpha for a lensflare, if
 * there is one.
 */

public class Billboard : MonoBehaviour
{
    [Header("Configuration")]
    public BillboardInfo billboardInfo = new BillboardInfo();
    [Header("Public reference")]
    public Flicker flicker;
    public float alpha;
    public float alphaTarget;

    private float lastFrameAlpha = 0.1f;

    private Renderer renderer;
    private MaterialPropertyBlock prop;

    private bool lensFlareFound;

    private Vector3 viewportPos = Vector3.zero;

    public Camera cam;

    private Ticker sleepTicker; 
    private Transform trans;
    private Transform parentTrans;
    private Transform camTrans;
    private bool camExists;

    private Material foundMaterial;

    private Ticker alphaUpdateRate;
    private Ticker positionCheckRate;

    private float lensFlareBrightnessThreshold = 0.15f;
    private float lensFlareBrightnessThresholdScale;

    private bool initialised = false;

    //Will print debug information when true.
    public bool output = false;

    /**
     * This relies on flicker being passed in initialisation.
     */
    public void init(BillboardInfo billboardInfo = null, Flicker flicker = null)
    {
        if(billboardInfo == null)
        {
            billboardInfo = new BillboardInfo();
        }
        this.billboardInfo = billboardInfo;
        this.flicker = flicker;

        // Maps intensities between the 0.15 threshold and 1 onto the range 0 to 1 in brightness: 1
        // / (1 - 0.15) ≈ 1.176, so 0.15 gives 0 and 1 gives 1.
        lensFlareBrightnessThresholdScale = 1 / (1 - lensFlareBrightnessThreshold);

        if (billboardInfo.useBillboard)
        {
            if (renderer == null)
            {
                renderer = GetComponent<Renderer>();
            }

            prop = new MaterialPropertyBlock();
            prop.SetFloat("_Scale", billboardInfo.scale);

            renderer.SetPropertyBlock(prop);
        }

        if (cam == null)
        {
            setCamera(Camera.main);
        }
        trans = gameObject.transform;
        parentTrans = trans.parent;

        if (billboardInfo.lensFlare != null)
        {
            lensFlareFound = true;
        }

        sleepTicker = new Ticker(0.5f);
        alphaUpdateRate = new Ticker(0.05f);
        positionCheckRate = new Ticker(2);

        if(flicker == null && billboardInfo.useBillboard)
        {
            // Starts fully transparent. lastFrameAlpha starts at 0.1, so the first alpha update
            // always differs from it and is written.
            setColor(new Color(billboardInfo.color.r, billboardInfo.color.g, billboardInfo.color.b, 0));
        }
        if(billboardInfo.lensFlare != null)
        {
            billboardInfo.lensFlare.enabled = true;
        }

        initialised = true;
    }

    /// <summary>
    /// Writes only to the property block; the renderer picks the colour up at the next
    /// SetPropertyBlock in Update. Calls made before init are ignored.
    /// </summary>
    public void setColor(Color color)
    {
        if (initialised)
        {
            prop.SetColor("_Color", new Color(color.r, color.g, color.b, color.a));
        }
    }

    public void setCamera(Camera c)
    {
        cam = c;

        if(cam != null)
        {
            camTrans = cam.transform;
            camExists = true;
        } else
        {
            camExists = false;
        }
    }

    void Update()
    {
        if (!initialised) init(billboardInfo);

        if (camExists)
        {
            // Every 2 seconds this forces the alpha branch below to recompute the viewport
            // position even when zOffset is 0.
            if(positionCheckRate.tick())
            {
                viewportPos = Vector3.zero;
            }

            if (billboardInfo.zOffset != 0)
            {
                viewportPos = cam.WorldToViewportPoint(parentTrans.position);
                if (output)
                {
                    Debug.Log(viewportPos);
                }

                //If in range, move us towards the camera. Team Fortress 2's rocket decals come to mind.
                if (viewportPos.x > 0 && viewportPos.x < 1 &&
                    viewportPos.y > 0 && viewportPos.y < 1 &&
                    viewportPos.z > 0)
                {
                    if (viewportPos.z < billboardInfo.zOffsetRange)
                    {
                        trans.position = Vector3.MoveTowards(parentTrans.position, camTrans.position, billboardInfo.zOffset);
                    } else
                    {
                        trans.position = parentTrans.position;
                    }
                } else if(trans.localPosition != Vector3.zero)
                {
                    trans.localPosition = Vector3.zero;
                }
            }

            if (billboardInfo.useBillboard && alphaUpdateRate.tick())
            {
                // A zero vector is used as the "not yet computed" marker.
                if (viewportPos == Vector3.zero && parentTrans != null)
                {
                    viewportPos = cam.WorldToViewportPoint(parentTrans.position);
                }

                //Fake it!
                if (viewportPos.x > 0 && viewportPos.x < 1 &&
                    viewportPos.y > 0 && viewportPos.y < 1 &&
                    viewportPos.z > 0 && viewportPos.z < 2000)
                {
                    // The lerp runs once per 0.05 s tick, so alpha approaches its target by a
                    // fixed fraction per tick. Example: alphaRate 0.2 from 0 toward 1 gives 0.2,
                    // 0.36, 0.488.
                    alpha = Mathf.Lerp(alpha, alphaTarget, billboardInfo.alphaRate);
                } else
                {
                    alpha = 0;
                }

                //Only set alpha when we have to
                if (alpha != lastFrameAlpha)
                {
                    prop.SetColor("_Color", new Color(billboardInfo.color.r, billboardInfo.color.g, billboardInfo.color.b, alpha));
                    renderer.SetPropertyBlock(prop);

                    lastFrameAlpha = alpha;
                }
            }

            float targetIntensity = 0;
            //If we have a lensFlare component and its deactivated, only check every now and again.
            if (lensFlareFound)
            {
                // A disabled flare is re-evaluated only when sleepTicker ticks, every 0.5 s.
                if (billboardInfo.lensFlare.enabled || (!billboardInfo.lensFlare.enabled && sleepTicker.tick(true)))
                {
                    // Example: flareNominalDistance 100 at a distance of 200 gives 0.5, so
                    // brightness is (0.5 - 0.15) × 1.176 ≈ 0.41.
                    targetIntensity = billboardInfo.flareNominalDistance / Vector3.Distance(camTrans.position, trans.position);
                    if (billboardInfo.setFlareFromAlpha)
                    {
                        targetIntensity *= alphaTarget * 10;
                    }

                    //Turning the lens flare on and off is more involved than setting the bool, it actually does it instantaneously.
                    //This is a problem since we do it once per frame if we are close, causing it to trigger more or less instantly.
                    //To get around this, set a minimum intensity at which the flare will instantly deactivate instead of depending on alpha.
                    if (billboardInfo.useBillboard)
                    {
                        // This 0.15 matches lensFlareBrightnessThreshold, so a flare is switched
                        // off at the point where its brightness would reach 0.
                        if (targetIntensity < 0.15 && billboardInfo.lensFlare.enabled)
                        {
                            billboardInfo.lensFlare.enabled = false;
                        }
                        else if (!billboardInfo.lensFlare.enabled)
                        {
                            billboardInfo.lensFlare.enabled = true;
                        }
                    }

                    if (flicker)
                    {
                        targetIntensity *= flicker.sharedAlpha;
                    }

                    billboardInfo.lensFlare.brightness = (targetIntensity - lensFlareBrightnessThreshold) * lensFlareBrightnessThresholdScale;
                }
            }
        }
    }
}
