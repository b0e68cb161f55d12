/*
 * Sets up a three-page battle report modal. init fills the mission, battle and salvage pages from
 * one BattleReport and then picks the page to open on. The show methods switch pages by making
 * exactly one of the three page objects active and the other two inactive.
 */
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class BattleReportController : MonoBehaviour
    {
        public MissionReportUI missionReport;
        public BattleReportUI battleReport;
        public SalvageReportUI salvageReport;

        public void init(BattleReport br)
        {
            if (br.mission != null)
            {
                // postMissionResolve runs here before the mission page is filled.
                // MissionReportUI.init calls it again to get its reward list, so a report with a
                // mission resolves it twice.
                br.mission.postMissionResolve();
                this.missionReport.init(br);
            }
            // The battle and salvage pages are filled even when there is no mission, because each
            // one checks mission for null itself.
            this.battleReport.init(br);
            this.salvageReport.init(br);

            // Auto battles and missions that hide the mission report open straight on the battle
            // report. A report without a mission also opens on the battle report.
            if (br.autoBattle || br.mission == null || !br.mission.missionData.showMissionReport)
            {
                this.showBattleReport();
            }
            else
            {
                this.showMissionReport();
            }
        }
        public void showMissionReport()
        {
            this.missionReport.gameObject.SetActive(true);
            this.battleReport.gameObject.SetActive(false);
            this.salvageReport.gameObject.SetActive(false);
        }

        public void showBattleReport()
        {
            this.missionReport.gameObject.SetActive(false);
            this.battleReport.gameObject.SetActive(true);
            this.salvageReport.gameObject.SetActive(false);
        }

        public void showSalvageReport()
        {
            this.missionReport.gameObject.SetActive(false);
            this.battleReport.gameObject.SetActive(false);
            this.salvageReport.gameObject.SetActive(true);
        }
    }
}
