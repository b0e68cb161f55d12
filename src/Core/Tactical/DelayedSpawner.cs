/*
 * Spawns pooled prefabs at scheduled game times while limiting the spawning work done per frame.
 * add queues an item with the absolute Time.time at which it becomes due. update, called every
 * frame, takes due items from the object pool within a 4 ms real-time budget and leaves the rest
 * for later frames.
 */
using JALNERO.Core.Common;
using JALNERO.Core.Supervisor;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical
{
    public class DelayedSpawner
    {
        private List<DelayedSpawnerItem> delayedItems;
        Core.Common.ObjectPool oPool;
        private List<DelayedSpawnerItem> toRemove;
        public DelayedSpawner()
        {
            delayedItems = new List<DelayedSpawnerItem>();
            oPool = Service<Core.Common.ObjectPool>.GetInstance();
            toRemove = new List<DelayedSpawnerItem>();
        }

        public void add(float at, string prefabName, Vector3 pos, Quaternion rot)
        {
            delayedItems.Add(new DelayedSpawnerItem(at, prefabName, pos, rot));
        }

        public void update()
        {
            float startTimeInFrame =  Time.realtimeSinceStartup;
            // The budget is 0.004 s of real time, measured from the start of update; due items
            // reached after it is spent stay queued.
            float maxTimeInFrame = 0.004f;

            // Removals are collected and applied after the loop so that the list does not change
            // while it is being indexed.
            toRemove.Clear();

            for (int i = 0; i < delayedItems.Count; i++)
            {
                // An item is due when spawnAt is strictly below the current scaled Time.time.
                if(delayedItems[i].spawnAt < Time.time && startTimeInFrame + maxTimeInFrame > Time.realtimeSinceStartup)
                {
                    oPool.get(delayedItems[i].prefabName, delayedItems[i].pos, delayedItems[i].rot);
                    toRemove.Add(delayedItems[i]);
                }
            }

            for (int i = 0; i < toRemove.Count; i++)
            {
                delayedItems.Remove(toRemove[i]);
            }
        }
    }

    /// <summary>
    /// A plain record of one scheduled spawn: the due time, the pool prefab name and the pose.
    /// </summary>
    public class DelayedSpawnerItem
    {
        public float spawnAt;
        public string prefabName;
        public Vector3 pos;
        public Quaternion rot;

        public DelayedSpawnerItem(float at, string name, Vector3 pos, Quaternion rot)
        {
            spawnAt = at;
            prefabName = name;
            this.pos = pos;
            this.rot = rot;
        }
    }

}
