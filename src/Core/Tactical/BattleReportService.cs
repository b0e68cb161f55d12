/*
 * Collects a battle report for one mission at a star system. init creates a fresh report and
 * records the start time. Ships reported through the supervisor's ShipDestroyed event are added to
 * that report until finaliseBattleReport is called. After that, getBattleReport still returns the
 * finished report.
 */
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.UI.CampaignManager;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Tactical
{
    public class BattleReportService : Service<BattleReportService>
    {
        
        public Mission mission;
        public OperationsControl station;
        public List<OperationsControl> controlPoints;
        public Starmap.StarSystem location;
        public float missionStart;
        private BattleReport battleReport;
        private bool battleReportFinalised = false;

        public List<Faction> attackers = new List<Faction>();
        public List<Faction> defenders = new List<Faction>();

        /// <summary>
        /// The handlers are subscribed once at construction and then serve every report created by
        /// later init calls.
        /// </summary>
        public BattleReportService() : base()
        {
            Service<Supervisor.SupervisorService>.GetInstance().events.ShipDestroyed += shipDestroyed;
            Service<Supervisor.SupervisorService>.GetInstance().events.ShipCaptured += shipCaptured;
        }

        private void shipCaptured(object sender, Events.Args.GameEventArgs e)
        {
            
        }

        private void shipDestroyed(object sender, Events.Args.GameEventArgs e)
        {
            GameState.Stock.ShipStock attackerShipStock;
            attackerShipStock = e.ops.databaseShip.shipStock;
            // The shipStock reached through the event's ops is recorded only after init and before
            // finalising; an event whose ops has no shipStock is ignored.
            if(battleReport != null && attackerShipStock != null && battleReportFinalised == false)
            {
                battleReport.addDestroyedShip(attackerShipStock);          
            }

        }

        public void init(Mission mission, Starmap.StarSystem location)
        {
            this.mission = mission;
            this.location = location;
            // missionStart uses scaled Time.time, not the map clock.
            missionStart = Time.time;
            battleReport = new BattleReport(location, this.mission);
            // Clearing the flag lets a new report collect ships after an earlier one was
            // finalised.
            battleReportFinalised = false;
        }

        public void finaliseBattleReport()
        {
            battleReport.finalise();
            // The flag is set after finalise runs, so destroyed ships stop being recorded from
            // here until the next init.
            battleReportFinalised = true;
        }

        public BattleReport getBattleReport()
        {
            return battleReport;
        }
    }
}
