/*
 * Builds the folder paths for data, saves, starmaps, campaigns and missions. Each set is a
 * dictionary keyed by a display label. Custom content lives under persistentDataPath/customData,
 * and stock content under streamingAssetsPath, added only when includeStock is true. Starmaps,
 * campaigns and missions all point at the same two folders and differ only in their labels.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Sys {
    public class Paths {

        /// <summary>
        /// Shared suffix of the stock campaign folder. It is appended to streamingAssetsPath, or to
        /// the relative /StreamingAssets prefix.
        /// </summary>
        public static string campaignStockFragment = "/Data/campaigns";

        /// <summary>
        /// With includeStock true the result has two entries, Stock pointing to
        /// streamingAssetsPath/Data and Custom pointing to persistentDataPath/customData. The keys
        /// are distinct, so Add never throws.
        /// </summary>
        public Dictionary<string, string> getDataPaths(bool includeStock = false) {
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (includeStock) {
                p.Add("Stock", Application.streamingAssetsPath + "/Data");
            }
            p.Add("Custom", Application.persistentDataPath + "/customData");
            return p;
        }

        /// <summary>
        /// Saves go to persistentDataPath/save, which is kept apart from customData.
        /// </summary>
        public string getSavePath() {
            return Application.persistentDataPath + "/save";
        }

        public Dictionary<string, string> getStarmapPaths(bool includeStock = false) {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("Custom starmaps", Application.persistentDataPath + "/customData/campaigns");
            if (includeStock) {
                p.Add("Built-in starmaps", Application.streamingAssetsPath + campaignStockFragment);
            }
            return p;
        }

        public Dictionary<string, string> getCampaignPaths(bool includeStock = false) {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("Custom campaigns", Application.persistentDataPath + "/customData/campaigns");
            if (includeStock) {
                p.Add("Stock campaigns", Application.streamingAssetsPath + campaignStockFragment);
            }
            return p;
        }

        /// <summary>
        /// Relative form with no platform root: /StreamingAssets/Data/campaigns.
        /// </summary>
        public Dictionary<string, string> getRelativeStockCampaignPaths() {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("Stock campaigns", "/StreamingAssets" + campaignStockFragment);
            return p;
        }

        public Dictionary<string, string> getMissionPaths(bool includeStock = false) {
            Dictionary<string, string> p = new Dictionary<string, string>();
            p.Add("Custom missions", Application.persistentDataPath + "/customData/campaigns");
            if (includeStock) {
                p.Add("Built-in missions", Application.streamingAssetsPath + campaignStockFragment);
            }
            return p;
        }
    }
}
