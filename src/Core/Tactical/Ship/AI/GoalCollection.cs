/*
 * Groups the goals that carry out one job from the queue and chooses which goal is active. Goals
 * are built from the job's targeted parts, or else its targets, or else as a single targetless
 * goal. getNewGoal() picks the nearest live target for attack jobs and a random goal otherwise,
 * and activates it. When a goal ends, purgeActiveGoal() removes it along with its target entries
 * on the job. Save and load cover the job, the active goal and the goal list.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData;
using JALNERO.Core.GameState;

namespace JALNERO.Core.Tactical.Ship.AI
{
    public class GoalCollection : IGameState<GoalCollectionStateData>
    {


        public List<Goal> goals = new List<Goal>();
        public JobQueueItem jobQueueItem;//what is the overall job
        /// <summary>
        /// The goal currently pursued. It is null until getNewGoal() runs and again after a purge.
        /// </summary>
        public Goal activeGoal;
        public OperationsControl ops;


        /// <summary>
        /// Idle collection with a Job.None item and no goals.
        /// </summary>
        public GoalCollection(OperationsControl ops)
        {
            this.ops = ops;
            jobQueueItem = new JobQueueItem(Job.None,null);
            activeGoal = null;
        }
        /// <summary>
        /// Goals are built at once from the job's targets.
        /// </summary>
        public GoalCollection(JobQueueItem jqi, OperationsControl ops)
        {
            jobQueueItem = jqi;
            this.ops = ops;
            createSubGoals();
            activeGoal = null;
        }

        public void createSubGoals()
        {
            // Parts take precedence over ship targets. Each part becomes a goal aimed at its
            // owning ship, and parts with no OperationsControl are skipped.
            if (jobQueueItem.targettedParts.Count>0) {
                for (int i = 0; i < jobQueueItem.targettedParts.Count; i++)
                {
                    OperationsControl oc = jobQueueItem.targettedParts[i].getOps();
                    if (oc != null)
                    {
                        Goal g = new Goal(oc.gameObject, this, ops.aiControl);                                                
                        g.setTargettedPart(jobQueueItem.targettedParts[i]);
                        goals.Add(g);
                    }
                }
            }
            else if (jobQueueItem.targets.Count > 0)
            {

                for (int i = 0; i < jobQueueItem.targets.Count; i++)
                {
                    goals.Add(new Goal(jobQueueItem.targets[i], this, ops.aiControl));
                }
            }
            else {
                // A job with no targets still gets one goal, so there is always something to
                // activate.
                goals.Add(new Goal(null, this, ops.aiControl));
            }
        }

        public void purgeActiveGoal()
        {
            if (activeGoal != null)
            {
                goals.Remove(activeGoal);
                // Also removes the goal's ship, ops and part from the job item, so they are not
                // rebuilt or saved again.
                jobQueueItem.targets.Remove(activeGoal.singleTarget);
                jobQueueItem.targetOps.Remove(activeGoal.singleTargetOps);
                jobQueueItem.targettedParts.Remove(activeGoal.targettedPart);
                activeGoal = null;
            }
        }


        public void purgeEverything()
        {
            // An undeletable job that still has goals keeps them and its active goal. Otherwise
            // both are cleared.
            if (jobQueueItem.undeletable && goals.Count > 0)
            {

            }
            else {
                goals.Clear();
                activeGoal = null;
            }
        }

        public Goal getNewGoal()
        {
            if (jobQueueItem.job == Job.Attack || jobQueueItem.job == Job.AttackPart)
            {
                activeGoal = getClosestGoal();
            }
            else {
                // Non-attack jobs pick any goal at random; there must be at least one goal.
                activeGoal = goals[UnityEngine.Random.Range(0, goals.Count)];
            }

            activeGoal.activate();
            return activeGoal;
        }

        public Goal getClosestGoal()
        {
            Goal closest = null;
            float closestMag = 0.0f;
            float currentMag;
            // A goal whose target or part no longer exists keeps a distance of 0. It is therefore
            // chosen ahead of live targets, and activate() then marks it invalid. Example: goals
            // at 40 and 25 with both alive gives the 25 one.
            for (int i = 0; i < goals.Count; i++)
            {
                currentMag = 0.0f;
                if (jobQueueItem.job == Job.AttackPart && goals[i].targetPartExists())
                {
                    currentMag = Vector3.Distance(ops.transform.position, goals[i].targettedPart.getGameObject().transform.position);
                    
                }else if (jobQueueItem.job == Job.Attack && goals[i].targetExists())
                {
                    currentMag = Vector3.Distance(ops.transform.position, goals[i].singleTarget.transform.position);
                }

                    if (currentMag < closestMag || closest == null)
                {
                    closest = goals[i];
                    closestMag = currentMag;
                }
            }
            return closest;
        }

        public GoalCollectionStateData exportStateData()
        {
            GoalCollectionStateData gcsd = new GoalCollectionStateData();
            if (jobQueueItem != null)
                gcsd.jobQueueItem = jobQueueItem.exportStateData();
            if (activeGoal != null)
                gcsd.activeGoal = activeGoal.exportStateData();
            for (int i = 0; i < goals.Count; i++)
            {
                gcsd.goals.Add(goals[i].exportStateData());
            }
            return gcsd;
        }
        /// <summary>
        /// Goals are appended to the existing list, and activeGoal is restored as the entry among them
        /// with the same targets, or as a separate object when none matches.
        /// </summary>
        public void importStateData(GoalCollectionStateData gcsd)
        {
            if (gcsd.jobQueueItem!=null)
            jobQueueItem.importStateData(gcsd.jobQueueItem);
            
            if (gcsd.activeGoal != null)
            {
                activeGoal = new Goal(null, this, ops.aiControl);
                activeGoal.importStateData(gcsd.activeGoal);
            }
            Goal tempGoal;
            for (int i = 0; i < gcsd.goals.Count; i++)
            {
                tempGoal = new Goal(null, this, ops.aiControl);
                tempGoal.importStateData(gcsd.goals[i]);
                goals.Add(tempGoal);
            }
            if (gcsd.activeGoal != null && activeGoal != null)
            {
                // Static Equals lets two null parts match, so targetless goals also find their
                // match.
                Goal match = goals.FirstOrDefault(g => g.singleTarget == activeGoal.singleTarget && g.singleTargetOps == activeGoal.singleTargetOps && Equals(g.targettedPart, activeGoal.targettedPart));
                if (match != null)
                    activeGoal = match;
            }
        }
    }
}
