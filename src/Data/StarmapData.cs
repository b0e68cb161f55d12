/*
 * Defines a starmap as a list of star systems, each with a map position, linked names, spawn and
 * generator settings, preset populations and shipyard state. Star systems are found by refName,
 * and their translation keys build on it. The starmap's own keys start with its type name and the
 * campaign id of the CampaignPackage attached through setCampaignPackage. That call must happen
 * before getBaseTranslationKey or getExtraTranslatableFields runs. getExtraTranslatableFields
 * walks each system's fields by reflection and yields one entry for each field tagged
 * LocalizedTextField.
 */
using JALNERO.Core;
using JALNERO.Core.Attributes;
using JALNERO.Data.GameState;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace JALNERO.Data
{
    [JSONOutputSkip("tradeCost")]
    [LocalizeCancel("displayName")]
    public class StarmapData : GameData, IHasLocalizationInterface
    {
        public StarmapType starmapType;
        public List<StarSystemData> starSystems = new List<StarSystemData>();

        public new static Dictionary<string, StarmapData> list = new Dictionary<string, StarmapData>();
        public new static string extension = "starmap";

        [JSONOutputSkip("prefabName", "tradeCost")]
        public class StarSystemData : GameData
        {
            public string refName = System.Guid.NewGuid().ToString(); // Unique name for referencing from other objects.
            public bool isStartLocation = true;
            public float x;
            public float y;
            public List<string> links = new List<string>();
            public bool shipsCanSpawnHere;
            public string spaceData = "";
            public string missionData = "";
            public bool isUsable = true;
            public bool isVisibleOnStarmap = true;
            public float mapSize = 25;
            public List<ShipStateData> ships = new List<ShipStateData>();
            public ShipGeneratorData shipGeneratorData = new ShipGeneratorData();

            public class ShipGeneratorData : GameData
            {
                public int nextTurnActivation;
                public int turnInterval;
                public int turnIntervalRandom;
                public int fleetFactionId;
                public float scale = 1.0f;
                public bool onlyIfVisible = true;
                public bool active;
                public bool initialised;
                
                public ItemGroupData fleet = new ItemGroupData();
                public int iterationCount = 1;
            }

            public bool canBuildStationHere = true;

            public int populateItemsOwnerId;
            public List<ShipPresetData> populateItems = new List<ShipPresetData>();
            public List<string> locationEffects = new List<string>();

            public ShipyardStateData shipyardStateData = new ShipyardStateData();

            /// <summary>
            /// Keys are built once per field name and cached, so a later change to refName does not
            /// alter a key already returned. Example: field "displayName" with refName "abc" gives
            /// "StarSystemData:abc/displayName".
            /// </summary>
            public override string getTranslationKey(string fieldName) {
                if (keyNameCache.ContainsKey(fieldName) == false)                
                    keyNameCache.Add(fieldName, this.GetType().Name + ":" + refName + "/" + fieldName);
                
                return keyNameCache[fieldName];                
            }

            private Dictionary<string, string> keyNameCache = new Dictionary<string, string>();
        }

        public virtual List<LocalizedTextField> getExtraTranslatableFields()
        {
            List<LocalizedTextField> extras = new List<LocalizedTextField>();

            for (int i = 0; i < starSystems.Count; i++)
            {
                // The field list is the same on every pass; only the star system whose values are
                // read changes.
                FieldInfo[] fields = typeof(StarSystemData).GetFields();

                for (int j = 0; j < fields.Length; j++)
                {
                    object[] attributes = fields[j].GetCustomAttributes(true);
                    LocalizedTextFieldAttribute matchedattr = null;
                    foreach (var attr in attributes)
                    {
                        // Only the first LocalizedTextFieldAttribute on a field is kept.
                        if (matchedattr == null)
                            matchedattr = attr as LocalizedTextFieldAttribute;
                    }

                    if (matchedattr != null)
                    {
                        // Example: a tagged field "description" on system "abc" in campaign "c1"
                        // gets the identifier "StarmapData:c1/starmap/locations/abc/description",
                        // with the field's current value as its base text.
                        extras.Add(new LocalizedTextField() { identifier = getStarmapDataTranslationKey(starSystems[i].refName + "/" + fields[j].Name), baseText = fields[j].GetValue(starSystems[i]).ToString() });
                    }
                }
            }
            
            return extras;
        }

        public string getStarmapDataTranslationKey(string objRefName)
        {
            return getBaseTranslationKey() + "/locations/" + objRefName;
        }

        /// <summary>
        /// Throws a NullReferenceException when no CampaignPackage has been set.
        /// </summary>
        public string getBaseTranslationKey() {
            return this.GetType().Name + ":" + this.getCampaignPackage().campaignData.campaignId + "/" + "starmap";
        }

        private CampaignPackage campaignPackage;

        public void setCampaignPackage(CampaignPackage cp)
        {
            campaignPackage = cp;
        }

        public CampaignPackage getCampaignPackage()
        {
            return campaignPackage;
        }

        /// <summary>
        /// Linear search that returns the first system with that refName, or null when none
        /// matches.
        /// </summary>
        public StarSystemData findStarSystem(string refName)
        {
            for (int i = 0; i < starSystems.Count; i++)
                if (starSystems[i].refName == refName)
                    return starSystems[i];
            return null;
        }
    }
}
