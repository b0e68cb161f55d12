/*
 * Tracks which roles the ship holds in the current battle report mission, and keeps its event
 * subscriptions in step with those roles. The constructor reads the roles first. It subscribes to
 * ShipCaptured and ShipDestroyed only if some role flag is set, and to mission condition changes
 * whenever a mission exists. Each mission or capture change reads the roles again and switches
 * subscriptions on or off. The two private flags make every subscribe and unsubscribe call
 * idempotent, so a handler is never added twice. Destruction of this ship while a mission exists
 * removes all handlers.
 */
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Items;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class MissionInfo
	{
		public bool amCaptureTarget = false;
		public bool amDestroyTarget = false;
		public bool amProtectTarget = false;
		public bool amApproachTarget = false;
		public bool amDestroyTurretsTarget = false;
		public bool amEvacDestination = false;

		private Mission mission;

		private OperationsControl ops;

		private bool _handlersOn;
		private bool _missionHandlerOn;

		public MissionInfo(OperationsControl ops)
		{
			mission = Service<BattleReportService>.GetInstance().mission;
			this.ops = ops;

			updateTargetSettings();

			updateHandlers();

			if(mission != null) {
				missionHandlerOn();
			}
		}

		private void updateHandlers()
		{
			if(amDestroyTarget || amCaptureTarget || amProtectTarget || amApproachTarget || amDestroyTurretsTarget || amEvacDestination) {
				handlersOn();
			}
			else {
				handlersOff();
			}
		}

		private void missionHandlerOn()
		{
			if(!_missionHandlerOn) {
				Service<SupervisorService>.GetInstance().events.MissionConditionStateChange += missionStateChangeHandler;
				_missionHandlerOn = true;
			}
		}

		private void missionHandlerOff()
		{
			if(_missionHandlerOn) {
				Service<SupervisorService>.GetInstance().events.MissionConditionStateChange -= missionStateChangeHandler;
				_missionHandlerOn = false;
			}
		}

		private void handlersOn(){
			if(!_handlersOn) {
				Service<SupervisorService>.GetInstance().events.ShipCaptured += shipStateChangeHandler;
				Service<SupervisorService>.GetInstance().events.ShipDestroyed += ownerDestroyedHandler;
				_handlersOn = true;
			}
		}

		private void handlersOff() {
			if(_handlersOn) {
				Service<SupervisorService>.GetInstance().events.ShipCaptured -= shipStateChangeHandler;
				Service<SupervisorService>.GetInstance().events.ShipDestroyed -= ownerDestroyedHandler;
				_handlersOn = false;
			}
		}

		private void missionStateChangeHandler(object sender, MissionConditionArgs e){
			updateTargetSettings();
			updateHandlers();
		}

		private void shipStateChangeHandler(object sender, GameEventArgs e){
			// Events fire for every ship, so only those about this ship are acted on.
			if(e.ops == ops) {
				updateTargetSettings();
				updateHandlers();
			}
		}

		private void ownerDestroyedHandler(object sender, GameEventArgs e){
			if(e.ops == ops && mission != null) {
				handlersOff();
				missionHandlerOff();
			}
		}

		public void updateTargetSettings()
		{
			// Without a mission or database ship, the flags keep their earlier values, which start
			// as false.
			if(mission!=null && ops.databaseShip!=null)
			{
				amDestroyTarget = mission.isDestroyTarget(ops.databaseShip.shipStock);
				amCaptureTarget = mission.isCaptureTarget(ops.databaseShip.shipStock);
				amProtectTarget = mission.isProtectTarget(ops.databaseShip.shipStock);
				amApproachTarget = mission.isApproachTarget(ops.databaseShip.shipStock);
				amDestroyTurretsTarget = mission.isDestroyTurretsTarget(ops.databaseShip.shipStock);
				amEvacDestination = mission.isEvacDestination(ops.databaseShip.shipStock);
			}

		}

		public MissionItemGroup getMissionGroupRefName()
		{
			if(mission!=null)
			{
				// Returns the mission item group that holds this ship's stock, or null when there
				// is no mission.
				return mission.getItemGroupForShip(ops.databaseShip.shipStock);
			}
			return null;
		}

	}
}
