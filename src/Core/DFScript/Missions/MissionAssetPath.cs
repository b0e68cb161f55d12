using System;
using System.Linq;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions
{
    //This class converts mission asset paths to and from real paths under the campaigns folder
    public class MissionAssetPath
    {
        /// <summary>
        /// Joins with a forward slash, so the campaigns path plus "a/b.json" gives
        /// ".../Data/campaigns/a/b.json"; the input is expected to be relative with no leading
        /// slash.
        /// </summary>
        public static string ToRealPath(string missionAssetPath)
        {
            return GetCampaignPath() + "/" + missionAssetPath;
        }

        public static string FromRealPath(string realPath)
        {
            // Removes every occurrence of the campaign prefix; a path outside the campaigns folder
            // comes back unchanged.
            return realPath.Replace(GetCampaignPath() + "/", "");
        }

        public static string GetCampaignPath()
        {
            return Application.streamingAssetsPath + JALNERO.Sys.Paths.campaignStockFragment;
        }
    }
}
