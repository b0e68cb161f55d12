/*
 * Defines one tech tree: its items, a sort order and a refName that gets a fresh GUID for each new
 * instance. Translation keys combine the type name, the campaign id of the attached
 * CampaignPackage and refName, so setCampaignPackage must be called before any key is built.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.GameState;
using JALNERO.Database.Localization;
using System.Collections.Generic;
using JALNERO.Core;
using UnityEngine;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "tradeCost")]
    public class TechTreeData : GameData
    {
        public List<TechTreeItemData> techTreeItems = new List<TechTreeItemData>();
        public int order;
        public string refName = System.Guid.NewGuid().ToString();

        /// <summary>
        /// Each key is cached on first request, so later refName changes don't affect keys already
        /// made.
        /// </summary>
        public override string getTranslationKey(string fieldName)
        {
            if (keyNameCache.ContainsKey(fieldName) == false)
                keyNameCache.Add(fieldName, getBaseTranslationKey() + "/" + fieldName);
            return keyNameCache[fieldName];
        }

        public string getBaseTranslationKey()
        {
            return this.GetType().Name + ":" + this.getCampaignPackage().campaignData.campaignId + "/" + refName;
        }

        private CampaignPackage campaignPackage;

        private Dictionary<string, string> keyNameCache = new Dictionary<string, string>();

        public void setCampaignPackage(CampaignPackage cp)
        {
            campaignPackage = cp;
        }

        public CampaignPackage getCampaignPackage()
        {
            return campaignPackage;
        }
    }
}
