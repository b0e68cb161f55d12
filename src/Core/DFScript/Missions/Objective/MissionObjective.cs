/*
 * Adapts an IMissionCondition into a mission objective. Nearly every lifecycle, evaluation and
 * state call passes straight through to the wrapped condition. The objective contributes only its
 * refName and its localized text, both taken from ObjectiveData. onComplete and onFail ignore
 * their persist argument and always pass false to the condition. getText joins the localized name
 * with the condition's progress text.
 */
using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.MissionData;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Database.Localization;

namespace JALNERO.Core.DFScript.Missions.Objective
{
    public class MissionObjective : IMissionObjective
    {
        private IMissionCondition condition;
        private ObjectiveData missionObjectiveData;
        private Mission mission;

        /// <summary>
        /// The constructor only stores the references, so activation and evaluation are left to the
        /// caller.
        /// </summary>
        public MissionObjective(IMissionCondition newCondition, Mission newMission, ObjectiveData newMissionObjectiveData)
        {
            condition = newCondition;
            mission = newMission;
            missionObjectiveData = newMissionObjectiveData;
        }

        public string getRefName()
        {
            return missionObjectiveData.refName;
        }

        //Stretch condition to match IMissionObjective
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

        public void setConditionCompletionState(ConditionCompletionState state)
        {
            condition.setConditionCompletionState(state);
        }

        public string getText()
        {
            // The translation key is built from the mission data's objective key plus
            // "/displayName", and the raw displayName is the fallback. The progress text is
            // appended after a space, so an empty progress text leaves a trailing space.
            return Localize.GetText(mission.missionData.getObjectiveTranslationKey(missionObjectiveData.refName) + "/displayName", missionObjectiveData.displayName) + " " + getProgressText();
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
            // The persist argument is not forwarded; objectives always complete with persist
            // false.
            condition.onComplete(false);
        }

        public void onDeactivate()
        {
            condition.onDeactivate();
        }

        public void onFail(bool persist = false)
        {
            // As with onComplete, failure is always reported to the condition with persist false.
            condition.onFail(false);
        }

        public string[] getEventNames()
        {
            return new string[] { "onActivate", "onDeactivate", "onComplete", "onFail" };
        }

        /// <summary>
        /// Unlike a trigger, an objective saves and restores the condition's own state, so the
        /// condition's progress survives export and import.
        /// </summary>
        public JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData.MissionConditionStateData getConditionState()
        {
            return condition.getConditionState();
        }

        public void setConditionState(JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData.MissionConditionStateData conditionState)
        {
            condition.setConditionState(conditionState);
        }

        public string getProgressText()
        {
            return condition.getProgressText();
        }

        public string getDisplayName()
        {
            // Unlike getText, this method uses the objective data's own translation key and adds
            // no progress text.
            return Localize.GetText(missionObjectiveData.getTranslationKey("displayName"), missionObjectiveData.displayName);
        }
    }
}
