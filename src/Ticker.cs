using UnityEngine;
using UE = UnityEngine;

/**
 *  This script is used to provide discrete equally-spaced intervals of time during a monobehaviour's Update cycle.
 *  Every call to tick() must be checked against true and false.
 *  Example: Ticker t = new Ticker(1); //will tick at a 1 second interval.
 *      t.tick() will return true every second if the Update() cycle happens at least once every second.
 *      If Update() is delayed for some seconds, tick() will return true until it catches up.
 *      
 *      tick callers should use their own tickers as tick states are not shared between instances.
 */

public class Ticker
{
    private float tickRate;

    private float nextTick;

    private float initialOffset;

    private bool hadFirstTick = false;

    private float time;
    private float lateness;

    public Ticker(float tickRate)
    {
        this.tickRate = tickRate;
    }

    public float getTickRate()
    {
        return tickRate;
    }

    public bool tick(bool catchUp = true)
    {
        time = UE.Time.time;

        if (!hadFirstTick)
        {
            // A random first offset between 0 and tickRate staggers tickers created together, so
            // the first tick comes up to one tickRate after the first call.
            initialOffset = UE.Random.Range(0, tickRate);
            nextTick = time + initialOffset;
            hadFirstTick = true;
        }

        if (nextTick < time)
        {
            lateness = time - nextTick;

            nextTick = time + tickRate;

            //Handle potential solo lateness.
            if (lateness > initialOffset)
            {
                nextTick -= initialOffset;
            }
            else if(catchUp)
            {
                nextTick -= lateness;
            }

            // Each call returns true at most once.
            return true;
        }
        else
        {
            return false;
        }
    }
}
