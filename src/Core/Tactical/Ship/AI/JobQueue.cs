/*
 * Holds a ship AI's pending job items in order and snapshots them before each change. add()
 * appends, insert() puts a job at the front, and getNext() dequeues. Both add() and insert() go
 * through aiControl.canAcceptOrder(). clear() keeps undeletable jobs and releases the ship from
 * the action teams of the jobs it drops.
 */
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData;
using JALNERO.Core.GameState;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.Tactical.Ship.AI
{
    public class JobQueue : IGameState<JobQueueStateData>
    {

        Queue<JobQueueItem> jobs;
        /// <summary>
        /// Snapshot from makeBackup(): the active collection's job first, when it has an active
        /// goal, then the queued jobs in order.
        /// </summary>
        List<JobQueueItem> backupJobQueue;

        AIControl aiControl;


        public JobQueue(AIControl aiControl)
        {
            this.aiControl = aiControl;
            jobs = new Queue<JobQueueItem>();
        }
        public bool isEmpty()
        {
            return jobs.Count == 0;
        }
        public void makeBackup()
        {
            backupJobQueue = new List<JobQueueItem>();
            if (aiControl.activeGC.activeGoal != null)
            {
                backupJobQueue.Add(aiControl.activeGC.jobQueueItem);
            }

            JobQueueItem[] jqiArray = getAll().ToArray();
            for (int i = 0; i < jqiArray.Length; i++)
            {
                backupJobQueue.Add(jqiArray[i]);

            }

        }

        public JobQueueItem[] getBackup()
        {
            return backupJobQueue.ToArray();
        }


        /// <summary>
        /// With clear true, aiControl.reset() runs before the acceptance check, even if the job is
        /// then rejected.
        /// </summary>
        public bool add(JobQueueItem job, bool clear = true)
        {
            makeBackup();
            if (clear)
                aiControl.reset();
            if (aiControl.canAcceptOrder(job))
            {
                if (aiControl.outputStateInfo)
                {
                        Debug.Log("ADDED " + job.job.ToString());
                }
                jobs.Enqueue(job);
                return true;
            }
            return false;
        }

        public bool insert(JobQueueItem job)
        {
            makeBackup();
            if (aiControl.canAcceptOrder(job))
            {
                if (aiControl.outputStateInfo)
                {
                    Debug.Log("INSERTED " + job.job.ToString());
                }

                // Rebuilds the queue with the new job ahead of the existing ones, because Queue
                // has no front insert.
                Queue<JobQueueItem> jobInsert = new Queue<JobQueueItem>();
                jobInsert.Enqueue(job);
                JobQueueItem[] jqiArray = getAll().ToArray();
                for (int i = 0; i < jqiArray.Length; i++)
                {
                    jobInsert.Enqueue(jqiArray[i]);
                }
                jobs = jobInsert;
                return true;
            }
            return false;
        }



        /// <summary>
        /// The snapshot is taken before dequeuing, so it still includes the returned job.
        /// </summary>
        public JobQueueItem getNext()
        {
            if (jobs.Count > 0)
            {
                makeBackup();
                return jobs.Dequeue();

            }
            return null;
        }


        public Queue<JobQueueItem> getAll()
        {
            return jobs;
        }

        /// <summary>
        /// Rejoins the ship to each job's action team, since the new jobs take effect without
        /// passing through add().
        /// </summary>
        public void replaceQueue(Queue<JobQueueItem> newQueue)
        {
            jobs = newQueue;
            foreach (JobQueueItem jqi in jobs)
            {
                if (jqi.actionTeam != null)
                {
                    jqi.actionTeam.add(aiControl.ops);
                }
            }
        }

        /// <summary>
        /// Undeletable jobs keep their relative order. The active collection's goals are then
        /// purged under the same undeletable rule.
        /// </summary>
        public void clear()
        {
            Queue<JobQueueItem> undeletables = new Queue<JobQueueItem>();
            while (jobs.Count > 0)
            {
                var job = jobs.Dequeue();
                if (job.undeletable)
                {
                    undeletables.Enqueue(job);
                }
                else if (job.actionTeam != null)
                {
                    job.actionTeam.remove(aiControl.ops);
                }
            }

            jobs = undeletables;
            aiControl.activeGC.purgeEverything();
        }

        public JobQueueStateData exportStateData()
        {
            JobQueueStateData jsd = new JobQueueStateData();
            JobQueueItem[] jqiArray = getAll().ToArray();
            for (int i = 0; i < jqiArray.Length; i++)
            {
                jsd.jobQueueItemStateData.Add(jqiArray[i].exportStateData());
            }

            return jsd;
        }
        /// <summary>
        /// Loaded jobs are appended without resetting the AI, and any that canAcceptOrder() refuses
        /// are dropped.
        /// </summary>
        public void importStateData(JobQueueStateData jqsd)
        {
            makeBackup();
            JobQueueItem newJob;
            for (int i = 0; i < jqsd.jobQueueItemStateData.Count; i++)
            {
                newJob = new JobQueueItem(jqsd.jobQueueItemStateData[i].job, null);
                newJob.importStateData(jqsd.jobQueueItemStateData[i]);
                    makeBackup();
                    add(newJob, false);

            }
        }
    }
}
