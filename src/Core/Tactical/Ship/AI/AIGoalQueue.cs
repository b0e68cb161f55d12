/*
 * Keeps a ship's ordered list of goal collections together with the goal it is working on, and
 * answers target queries from that current goal. The processed flag gates taskCompleted, and it is
 * cleared whenever the list is replaced, cleared, reopened by add or given a new current goal.
 * queueClosed alone drives hasOrders, and adding a goal to a closed queue reopens it.
 */
using JALNERO.Export.UnitPrefab;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI
{
    /// <summary>
    /// Holds a ship's queue of goal collections and its current goal.
    /// </summary>
    [Serializable]
    public class AIGoalQueue
    {
        public List<GoalCollection> goalQueue = new List<GoalCollection>();

        public Goal current;

        OperationsControl owner;

        public bool processed;
        public bool queueClosed;

        public AIGoalQueue(OperationsControl ops)
        {
            owner = ops;
        }

        public void replaceGoalsWith(AIGoalQueue otherGoals)
        {
            // Takes over the other queue's list object itself, so later changes made through
            // either queue show in both; current and queueClosed are left as they were.
            goalQueue = otherGoals.goalQueue;
            processed = false;
        }

        public bool containsGoal(GoalCollection goal)
        {
            return goalQueue.Contains(goal);
        }

        public GameObject getTarget()
        {
            if (current != null)
            {
                return current.singleTarget;
            }
            return null;
        }

        public OperationsControl getTargetOps()
        {
            if (current != null)
            {
                return current.singleTargetOps;
            }
            return null;
        }

        public List<GameObject> getAllTargets()
        {
            if (current != null)
            {
               return current.getGoalCollection().jobQueueItem.targets;
            }
            // With no current goal a fresh empty list is returned, so callers can loop over the
            // result without a null check.
            return new List<GameObject>();
        }

        public HashSet<OperationsControl> getAllTargetsOps()
        {
            if (current != null)
            {
                return current.getGoalCollection().jobQueueItem.targetOps;
            }
            return new HashSet<OperationsControl>();
        }

        public bool taskCompleted()
        {
            // An unprocessed queue never counts as finished, even when it has no current goal.
            if (!processed)
            {
                return false;
            }

            // Once processed, a missing current goal counts as done; otherwise the goal decides
            // through checkSubCompletion with this ship's controller.
            if (current == null)
            {
                return true;
            }else
            if (current.checkSubCompletion(owner))
            {
                return true;
            }
            return false;
        }

        public void updateGoal()
        {
        }

        void closeQueue()
        {
        }

        public void clear()
        {
            goalQueue.Clear();
            current = null;
            processed = false;
        }

        public void add(GoalCollection newGoal)
        {
            goalQueue.Add(newGoal);
            // A new goal on a closed queue reopens it and resets processed, so hasOrders turns
            // true and taskCompleted returns false again.
            if (queueClosed)
            {
                queueClosed = false;
                processed = false;
            }
        }

        void getCurrent()
        {
            // goalQueue must hold at least one entry here, since indexing [0] on an empty list
            // throws.
            current = goalQueue[0].getNewGoal();
            processed = false;
        }

        public bool hasOrders()
        {
            return !queueClosed;
        }
    }
}
