/*
 * Lists the tech levels a mission previews, one RecommendedItemInfo cloned from the template per
 * level, and hides the whole panel when there are none.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

using JALNERO.Data;
using JALNERO.Database.Localization;

using JALNERO.UI;


namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class MissionRecommendationInfo : MonoBehaviour
    {
        public GameObject recommendedItemTemplate;
        private List<RecommendedItemInfo> createdItems = new List<RecommendedItemInfo>();

        public void init(MissionData missionData)
        {
            recommendedItemTemplate.SetActive(false);
            // With no levels the panel is hidden, and rows from an earlier mission are left in
            // place rather than destroyed.
            if (missionData.techInPreview.levelData.Count > 0)
            {
                for (int i = 0; i < createdItems.Count; i++)
                {
                    Destroy(createdItems[i].gameObject);
                }
                createdItems.Clear();

                for (int i = 0; i < missionData.techInPreview.levelData.Count; i++)
                {
                    RecommendedItemInfo unlockObj = UIController.createFromTemplate<RecommendedItemInfo>(recommendedItemTemplate, true, true);
                    // Clones are placed under the template's parent, in the same container as the
                    // template.
                    unlockObj.transform.SetParent(recommendedItemTemplate.transform.parent, false);
                    unlockObj.init(missionData.techInPreview.levelData[i]);
                    createdItems.Add(unlockObj);
                }


                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }

    }
}
