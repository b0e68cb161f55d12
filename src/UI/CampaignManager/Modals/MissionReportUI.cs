/*
 * Fills the mission report page with the mission's completion headline and description (localized
 * from the mission data), the system name, and one RewardItem per drop returned by the mission's
 * postMissionResolve. Rewards from an earlier init are destroyed first through exit, and a note is
 * shown when there are no rewards.
 */
using JALNERO.Core;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.Supervisor;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class MissionReportUI : MonoBehaviour
    {
        public BattleReport battleReport;
        public TextPrinter systemName;
        public TextPrinter missionCompleteHeadline;
        public TextPrinter missionCompleteDescription;
        public GameObject rewardItemTemplate;
        public GameObject rewardListContainer;
        public GameObject noRewardsNote;
        public List<RewardItem> listItems;
        public Match match;
        
        
        void Awake()
        {
            if (this.match == null)
                this.match = Service<SupervisorService>.GetInstance().match;
            // Unlike the other pages, Awake always replaces listItems with a new empty list,
            // discarding any entries assigned in the inspector.
            this.listItems = new List<RewardItem>();
            this.rewardItemTemplate.SetActive(false);
        }

        public void init(BattleReport battleReport)
        {
            if (this.match == null)
                this.match = Service<SupervisorService>.GetInstance().match;
            // Precondition: battleReport.mission must be non-null, because init reads it without a
            // check. BattleReportController only calls this when a mission exists.
            this.exit();
            
            this.battleReport = battleReport;
            this.missionCompleteHeadline.text = Localize.GetText(battleReport.mission.missionData.getTranslationKey("missionCompleteTextHeadline"), battleReport.mission.missionData.missionCompleteTextHeadline);
            this.missionCompleteDescription.text = Localize.GetText(battleReport.mission.missionData.getTranslationKey("missionCompleteTextDescription"), battleReport.mission.missionData.missionCompleteTextDescription);
            
            if (battleReport.mission.location != null)
            {
                string missionTitle = battleReport.mission.missionData.getCampaignPackage().starmapData.getStarmapDataTranslationKey(battleReport.mission.location.refName) + "/displayName";
                this.systemName.setText(Localize.GetText(missionTitle, battleReport.mission.location.name));
            }

            // The reward list is whatever postMissionResolve returns at this call.
            this.setUpList(battleReport.mission.postMissionResolve());

        }

        public void setUpList(List<UnboxedDrop> items)
        {
            for (int n = 0; n < items.Count; n++)
            {
                GameObject go = UIController.createFromTemplate(this.rewardItemTemplate, true, true);
                go.transform.SetParent(this.rewardListContainer.transform, false);
                RewardItem item = go.GetComponent<RewardItem>();
                // Each drop here is an UnboxedDrop, so RewardItem.init shows its revealed side at
                // once.
                item.init(items[n]);
                this.listItems.Add(item);
            }

            if (items.Count == 0)
            {
                this.noRewardsNote.SetActive(true);
            }
        }

        public void exit()
        {
            for (int n = 0; n < this.listItems.Count; n++)
            {
                Destroy(this.listItems[n].gameObject);
            }
            this.listItems.Clear();
        }
    }
}
