/*
 * Tracks map time as the scaled Time.time elapsed since a start point, which can be set to now or
 * shifted back to resume a saved clock value.
 */
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship;
using UnityEngine;

namespace JALNERO.Core.Tactical
{
    public class MapClockService : Service<MapClockService>
    {
        float startedAt;

        public void start()
        {
            startedAt = Time.time;
        }

        public void startFromClockTime(float loadedClockTime)
        {
            // Loading 300 at Time.time 50 sets startedAt to -250, so getMapTime returns 300 at
            // once.
            startedAt = Time.time - loadedClockTime;
        }

        public float getMapTime()
        {
            return Time.time - startedAt;
        }

    }
}
