/*
 * Records what a ship's AI is currently executing: its job, move and attack actions, manoeuvre
 * override and goal. Export and import save and restore these as AIStateStateData. readyForTask
 * reports whether the current job leaves the AI free for a new task.
 */
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData;
using JALNERO.Core.GameState;

using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI
{
    [System.Serializable]
    public class State : IGameState<AIStateStateData>
    {
        public Job job; // This could be in the job queue, but this is what the AI is doing - it may be a few last task to get to that execution, but fine to leave here
        public AttackActions attackAction;
        public MoveActions moveAction;
        public ManeouverBehaviours maneouverBehaviourOverride;
        public Goal goal;

        AIControl aiControl;

        public State(AIControl aiControl)
        {
            this.aiControl = aiControl;
        }

        #region Statedata
        public AIStateStateData exportStateData()
        {
            AIStateStateData ssd = new AIStateStateData();
            ssd.job = job;
            ssd.attackAction = attackAction;
            ssd.moveAction = moveAction;
            ssd.maneouverBehaviourOverride = maneouverBehaviourOverride;
            if(goal != null)
            {
                ssd.goal = goal.exportStateData();
            }
            return ssd;
        }

        public void importStateData(AIStateStateData sd)
        {
            job = sd.job;
            attackAction = sd.attackAction;
            moveAction = sd.moveAction;
            maneouverBehaviourOverride = sd.maneouverBehaviourOverride;

            if(sd.goal != null)
            {
                // The goal is rebuilt against aiControl's activeGC as it stands during import, so
                // that must be restored beforehand for the goal to link to it.
                goal = new Goal(null, aiControl.activeGC, aiControl);
                goal.importStateData(sd.goal);
            }
        }
        #endregion

        public bool readyForTask()
        {
            // Only an idle (None) or formation-keeping job counts as ready. Every other job
            // returns false.
            if(job == Job.None || job == Job.Formation)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
