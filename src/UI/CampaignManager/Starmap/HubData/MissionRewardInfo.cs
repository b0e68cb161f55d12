using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Core.Common.DropAwards;
using System;   
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using TMPro;
using JALNERO.Core.Supervisor;
using JALNERO.Data.DFScript;


namespace JALNERO.UI.CampaignManager.Starmap.HubData
{

    /// <summary>
    /// Component that shows a list of rewards that will be received on completion of the current mission.
    /// </summary>
    public class MissionRewardInfo : MonoBehaviour
    {
        // Used by editor.

        
        public GameObject rewardItemTemplate;
        /// <summary>
        /// Holds only the items spawned by init, never the template, so clearing them leaves the
        /// template in place for the next call.
        /// </summary>
        private List<RewardItemInfo> createdItems = new List<RewardItemInfo>();

        public void init(MissionData missionData)
        {
            // Reward items are meant to communicate rewards that the
            // player will get BEFORE playing the mission. All other rewards
            // are given after completing the mission and shown in the mission report.

            this.rewardItemTemplate.SetActive(false);
            // Old items are destroyed only inside this branch; when no reward is flagged the panel
            // is hidden and the previous items stay under it until the next populated call.
            if(missionData.rewards.Where(x => x.showRewardBefore).Count() > 0)
            {
                for(int i = 0; i < createdItems.Count; i++)
                {
                    Destroy(createdItems[i].gameObject);
                }
                createdItems.Clear();
                for(int i = 0; i < missionData.rewards.Count; i++)
                {
                    if(missionData.rewards[i].showRewardBefore)
                    {
                        // Hidden rewards are skipped here, so the visible count equals the number
                        // of flagged rewards, not the size of the reward list.
                        RewardItemInfo newInfo = UIController.createFromTemplate<RewardItemInfo>(this.rewardItemTemplate, cloneAfterTemplateObject:true);
                        // worldPositionStays false lets the clone take the layout of the
                        // template's parent instead of keeping world coordinates.
                        newInfo.transform.SetParent(this.rewardItemTemplate.transform.parent, worldPositionStays:false);
                        newInfo.init(missionData.rewards[i]);
                        createdItems.Add(newInfo);
                    }
                }
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
