/*
 * Campaign-wide settings read from a package's main.campaign file, plus the script hooks and
 * translation keys for that campaign. As a DFScriptController it names the namespaces that hold
 * its campaign commands and conditions, so a command name in the script can be turned into a
 * loadable type. Every translation key grows from one base: the runtime type name plus campaignId.
 * getExtraTranslatableFields walks the campaign's commands and objectives by reflection to list
 * each string that needs translating, keyed under that base.
 */
using Defective.JSON;
using JALNERO.Data.DFScript;
using System.Collections.Generic;

namespace JALNERO.Data
{
    [Core.Attributes.JSONOutputSkip(new string[] { "tradeCost" })]
    public class CampaignData : DFScriptController, IHasLocalizationInterface
    {
        public float stationCoverage = 0f;

        public string starmap;

        //Hide the threat meter for this mission (this is always 0, basically, when it is false)
        public bool threatMeterHidden = false;

        public bool startInTacticalMode = false;

        public bool startWithDefaultFleet;

        public bool populateEnemies;
        public bool populateRandomMissions;
        public bool populateLocationEffects;
        public bool hideInBuilds = false;

        //Defaults for loot drops throughout the campaign
        public bool lootDropHulls;
        public bool lootDropTurrets;
        public bool lootDropModules;
        public bool lootDropResources;

        // Holds the commands run when a campaign starts; the list starts empty rather than null.
        public class CampaignStartTriggerData: GameData
        {
            //list of commands and conditions to perform before the scenario ends
            public List<CommandData> onStart = new List<CommandData>();
        }

        // Ties a mission prefab name to commands run on completion; missionPrefabName defaults to
        // empty and onComplete to an empty list.
        public class PostMissionTriggerData : GameData
		{
            public string missionPrefabName = "";
            //list of commands and conditions to perform before the scenario ends
            public List<CommandData> onComplete = new List<CommandData>();
        }

        public override string getCommandPoolNamespace()
		{
            return "JALNERO.Core.DFScript.Campaigns.Commands";
		}

        public override string getConditionsPoolNamespace()
        {
            return "JALNERO.Core.DFScript.Campaigns.Conditions";
        }

        //commands and conditions to use for this campaign
        public override string getCommandPool()
		{
            // The pool is a format string: {0} takes a command name and ', DFCore' names the
            // assembly. For example, command Foo becomes
            // JALNERO.Core.DFScript.Campaigns.Commands.Foo, DFCore, the assembly-qualified form
            // that System.Type.GetType accepts.
            return getCommandPoolNamespace() + ".{0}, DFCore";
        }

        public override string getConditionsPool()
        {
            // Same pattern as getCommandPool, using the conditions namespace.
            return getConditionsPoolNamespace() + ".{0}, DFCore";
        }

        private bool runningFromEditor;

      
        public void setRunningFromEditor(bool value) {
            runningFromEditor = value;
        }

        public bool getRunningFromEditor() {
            return runningFromEditor;
        }
       

        public string campaignId = "";
        public int modIoId = -1;


        [Core.Attributes.LocalizedTextField]
        public string campaignDescription = "";

        public string campaignAuthorName = "";

        public string campaignAuthorEmail = "";

        public int hubCount = 10;

        public Core.GameState.GameOptions.StartLocation startLocation = Core.GameState.GameOptions.StartLocation.StarmapDefined;

        public string startLocationSystem = "";

        public List<ShipPresetData> startingFleet = new List<ShipPresetData>();

        public List<Data.GameState.StateData.TechFactionData> startingTech = new List<Data.GameState.StateData.TechFactionData>();

        public string startingFleetArrivedFrom = "";

        public int enemyStartingValue = 160000;

        public int playerStartingValue = 5000;

        public int mapSizeX = 900, mapSizeY = 700;

        public int commandPointTickRate = 10;

        public int commandPointStartAmount = 4;

        public int commandPointMaximum = 12;

        public bool threatMeter = true;

        public int maxThreat = 10;

        public bool claimStation = true;

        public bool isSelectable = true;

        public List<ItemGroupData> campaignItemGroups = new List<ItemGroupData>();

        public static string extension = "campaign";
        public static Dictionary<string, CampaignData> list = new Dictionary<string, CampaignData>();

        public static Dictionary<string, CampaignData> packagedCampaigns = new Dictionary<string, CampaignData>();
        public static Dictionary<string, CampaignData> customCampaigns = new Dictionary<string, CampaignData>();

        #region Localization Interface Methods

        // Maps a field name to its full translation key and is filled lazily by getTranslationKey.
        private Dictionary<string, string> keyNameCache = new Dictionary<string, string>();

        override
      public string getTranslationKey(string fieldName)
        {
            // Keys are built once per field name, so if campaignId changes afterwards, the cached
            // keys keep the old id.
            if (!keyNameCache.ContainsKey(fieldName))
            {
                keyNameCache.Add(fieldName, getBaseTranslationKey() + "/" + fieldName);
            }

            return keyNameCache[fieldName];
        }

        public string getBaseTranslationKey()
        {
            // GetType() gives the runtime type, so a subclass instance yields its own class name.
            // Example: a CampaignData with campaignId 'campaign/skirmish' gives
            // 'CampaignData:campaign/skirmish'.
            return GetType().Name + ":" + campaignId;
        }

        // Returns the additional array of values found in the subclass, if there is one, that need translation
        virtual
        public List<JALNERO.Data.Localization.LocalizedTextField> getExtraTranslatableFields()
        {
            List<JALNERO.Data.Localization.LocalizedTextField> fields = new List<JALNERO.Data.Localization.LocalizedTextField>();

            // Each command's type is resolved from its command name through
            // getFullyQualifiedCommandName, and all of that type's public members are inspected.
            for (int i = 0; i < commands.Count; i++)
            {
                System.Reflection.MemberInfo[] memberInfo = System.Type.GetType(getFullyQualifiedCommandName(commands[i].command)).GetMembers();

                for (int j = 0; j < memberInfo.Length; j++)
                {
                    object[] customAttributes = memberInfo[j].GetCustomAttributes(true);

                    JALNERO.Core.Attributes.LocalizedTextFieldAttribute localizedTextFieldAttribute = null;
                    JALNERO.Core.Attributes.MapsToParameterAttribute mapsToParameterAttribute = null;


                    // Scans every attribute and keeps the first match of each kind; a member
                    // qualifies only if it carries both attributes.
                    foreach (object customAttribute in customAttributes)
                    {
                        if (mapsToParameterAttribute == null)
                        {
                            mapsToParameterAttribute = customAttribute as JALNERO.Core.Attributes.MapsToParameterAttribute;
                        }
                        if (localizedTextFieldAttribute == null)
                        {
                            localizedTextFieldAttribute = customAttribute as JALNERO.Core.Attributes.LocalizedTextFieldAttribute;
                        }
                    }

                    if (mapsToParameterAttribute != null && localizedTextFieldAttribute != null)
                    {

                        // Only string values in the command's parameterData are listed, and
                        // non-string values are skipped. Example: command refName 'intro' with
                        // member 'text' on campaign 'c1' gives identifier
                        // 'CampaignData:c1/commands/intro/params/text'.
                        if(commands[i].parameterData.getValue(memberInfo[j].Name) is string) {
                            fields.Add(new JALNERO.Data.Localization.LocalizedTextField()
                            {
                                identifier = getCommandTranslationKey(commands[i].refName) + "/params/" + memberInfo[j].Name,
                                baseText = (string)(commands[i].parameterData.getValue(memberInfo[j].Name))
                            });
                        }
                      
                    }
                }
            }

            for (int i = 0; i < objectives.Count; i++)
            {
                // The field list is the same for every objective, since it comes from
                // ObjectiveData itself and not from each objective's runtime type.
                System.Reflection.FieldInfo[] memberInfo = typeof(ObjectiveData).GetFields();

                for (int j = 0; j < memberInfo.Length; j++)
                {
                    object[] customAttributes = memberInfo[j].GetCustomAttributes(true);

                    JALNERO.Core.Attributes.LocalizedTextFieldAttribute localizedTextFieldAttribute = null;

                    foreach (object customAttribute in customAttributes)
                    {
                        if (localizedTextFieldAttribute == null)
                        {
                            localizedTextFieldAttribute = customAttribute as JALNERO.Core.Attributes.LocalizedTextFieldAttribute;
                        }
                    }

                    if (localizedTextFieldAttribute != null)
                    {
                        // The identifier is base/objectives/refName/fieldName, and the text is the
                        // field value's ToString, so each marked field is listed whatever its
                        // type.
                        fields.Add(new JALNERO.Data.Localization.LocalizedTextField()
                        {
                            identifier = getObjectiveTranslationKey(objectives[i].refName + "/" + memberInfo[j].Name),
                            baseText = memberInfo[j].GetValue(objectives[i]).ToString()
                        });
                    }
                }
            }

            return fields;
        }

        // Key prefix for a command's texts; getExtraTranslatableFields appends '/params/' and the
        // member name.
        public string getCommandTranslationKey(string cRefName)
        {
            return getBaseTranslationKey() + "/commands/" + cRefName;
        }

        // Key prefix for objective texts; the caller passes the refName and field name already
        // joined by '/'.
        public string getObjectiveTranslationKey(string objRefName)
        {
            return getBaseTranslationKey() + "/objectives/" + objRefName;
        }

        #endregion
    }
}
