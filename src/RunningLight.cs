/*
 * Blinks a ship light by toggling between Off and On on a fixed schedule and setting the child
 * Billboard's alphaTarget to 0 or 1. The Billboard eases its alpha toward that target, and the
 * optional point Light copies the eased alpha, so both fade rather than snap.
 */
using UnityEngine;

/**
 * This component controls the flashing light on ships, blinking on and off
 * with the given time ons and timeoffs.
 */

public enum RunningLightActions { Toggle };
public enum RunningLightStates { Off, On };

public class RunningLight : MonoBehaviour
{
    public Color c = Color.white;
    public float timeOn = 1;
    public float timeOff = 1;
    public bool useLight = true;
    public LightRenderMode renderMode = LightRenderMode.ForceVertex;
    public float range = 10;
    public float intensity = 2;

    private Light l;
    public Billboard b;

    public float stateChangeAt;
    public float initialOffset;

    public RunningLightActions action = RunningLightActions.Toggle;
    public RunningLightStates state = RunningLightStates.Off;

    // Use this for initialization
    void Start()
    {
        // The Light starts at intensity 0 because Update drives it from the billboard's alpha.
        if (useLight)
        {
            l = this.gameObject.AddComponent<Light>();
            l.color = c;
            l.range = range;
            l.intensity = 0;
            l.renderMode = renderMode;
        }

        // A child Billboard is required; without one, the next line throws.
        b = this.gameObject.GetComponentInChildren<Billboard>();
        b.billboardInfo.color = c;
        b.setColor(c);

        // The state starts Off, so the first toggle comes after timeOff plus initialOffset. With
        // timeOff 1 and initialOffset 0.5 at time 0, it turns On at 1.5 and, with timeOn 1, Off
        // again at 2.5.
        stateChangeAt = Time.time + timeOff + initialOffset;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > stateChangeAt)
        {
            doStateChange();
        }

        if (useLight)
        {
            l.intensity = b.alpha * intensity;
        }
    }

    void doStateChange()
    {
        if (action == RunningLightActions.Toggle)
        {
            if (state == RunningLightStates.Off)
            {
                state = RunningLightStates.On;
            }
            else
            {
                state = RunningLightStates.Off;
            }
        }

        setStateChangeTime();
        updateFromState();
    }

    /// <summary>
    /// The next change is added to the scheduled time, not the current one, so blinking keeps its
    /// period even when frames arrive late.
    /// </summary>
    void setStateChangeTime()
    {
        if (state == RunningLightStates.Off)
        {
            stateChangeAt += timeOff;
        }
        else
        {
            stateChangeAt += timeOn;
        }
    }

    void updateFromState()
    {
        if (state == RunningLightStates.Off)
        {
            b.alphaTarget = 0;
        }
        else
        {
            b.alphaTarget = 1;
        }
    }
}
