/*
 * Adapts an IMissionCondition into a mission trigger. Activation, evaluation and completion-state
 * calls are delegated to the wrapped condition. onComplete and onFail pass the persistant flag
 * from the TriggerData instead of their own argument. Condition state is not exported or imported
 * at this level, and the progress text is always empty. The state methods are virtual so that
 * subclasses can supply their own handling.
 */
using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.MissionData;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Database.Localization;

namespace JALNERO.Core.DFScript.Missions.Triggers
{
    public class MissionTrigger : IMissionTrigger
    {
        private IMissionCondition condition;
        private TriggerData missionObjectiveData;
        private Mission mission;

        private bool persistant = true;

        public MissionTrigger(IMissionCondition newCondition, Mission newMission, ConditionData newMissionObjectiveData)
        {
            condition = newCondition;
            mission = newMission;
            // The double cast compiles for any ConditionData, but it throws InvalidCastException
            // at run time unless the object really is TriggerData.
            missionObjectiveData = (TriggerData)(object)newMissionObjectiveData;
        }

        public System.Collections.Generic.IList<ShipStock> getTargetShips()
        {
            return condition.getTargetShips();
        }

        public void activate(bool withoutEvents = false)
        {
            condition.activate(withoutEvents);
        }

        public void continuousEvaluate()
        {
            condition.continuousEvaluate();
        }

        public void deactivate()
        {
            condition.deactivate();
        }

        public void evaluate()
        {
            condition.evaluate();
        }

       
        public IMissionCondition getCondition()
        {
            return condition;
        }

        public ConditionCompletionState getConditionCompletionState()
        {
            return condition.getConditionCompletionState();
        }

        public bool isActive()
        {
            return condition.isActive();
        }

        public bool wasActive()
        {
            return condition.wasActive();
        }

        public bool isActiveAtStart()
        {
            return condition.isActiveAtStart();
        }
      

        public void onActivate(bool withoutEvents = false)
        {
            condition.onActivate(withoutEvents);
        }

        public void onComplete(bool persist = false)
        {
            // The persist argument is ignored, and the trigger data's persistant flag decides
            // instead.
            condition.onComplete(missionObjectiveData.persistant);
        }

        public void onDeactivate()
        {
            condition.onDeactivate();
        }

        public void onFail(bool persist = false)
        {
            // Failure likewise uses the trigger data's persistant flag rather than the persist
            // argument.
            condition.onFail(missionObjectiveData.persistant);
        }

        public void setConditionCompletionState(ConditionCompletionState state)
        {
            condition.setConditionCompletionState(state);
        }

        public virtual MissionConditionStateData getConditionState()
        {
            // The base trigger returns null, so saved mission state holds no condition data for it
            // unless a subclass overrides this method.
            return null;
        }

        /// <summary>
        /// Restoring state is a no-op here, matching the null returned by getConditionState.
        /// </summary>
        public virtual void setConditionState(MissionConditionStateData conditionState)
        {
        }

        public string[] getEventNames()
        {
            return new string[] { "onActivate", "onDeactivate", "onComplete", "onFail" };
        }

        public string getProgressText()
        {
            // Triggers show no progress, so any caller that builds display text gets an empty
            // string.
            return "";
        }

        public string getRefName()
        {
            return missionObjectiveData.refName;
        }
    }
}
