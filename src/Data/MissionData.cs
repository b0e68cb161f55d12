/*
 * Describes one mission: its settings, cutscene commands, timers and rewards, on top of the
 * command, condition, objective and item group handling it inherits from DFScriptController.
 * Command and condition class names are resolved against the namespaces and the DFCore assembly
 * given by the pool methods. Translation keys are built from the class name, campaign id and
 * mission refName, and are cached per field in keyNameCache. setCampaignPackage empties that
 * cache, because the campaign id is part of each key. getExtraTranslatableFields gathers the
 * localizable text of commands, item groups and objectives by reflection, and GetNode extends the
 * inherited node lookup to timers.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.Common.DropAwards;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Settings;
using JALNERO.Core.Common;
using System.Reflection;
using JALNERO.Data.Localization;
using JALNERO.Data.DFEditor;

namespace JALNERO.Data
{
    //a mission script consists of several commands which are executed by the MissionController as they are triggered
    [JSONOutputSkip(new string[] { "tradeCost" })]
    public class MissionData : DFScript.DFScriptController, IHasLocalizationInterface
    {
        [JSONOutputSkip(new string[] { "prefabName", "displayName", "tradeCost" })]
        public class MissionCutsceneCommand : GameData
        {
            // Each new command gets a fresh GUID as its refName, so separately created commands do
            // not share a name unless one is assigned.
            public string refName = Guid.NewGuid().ToString();
            public CommandData commandData = new CommandData();
        }

        // A script node whose editor-exposed fields hold a length in seconds, two boolean inputs
        // and three lists of outputs. Each Output points at another node through targetRefName,
        // which hasCommand and getAllCommandOutputs read.
        [JSONOutputSkip(new string[] { "prefabName", "tradeCost" })]
        [ExposeInEditor(new string[] { "displayName" })]
        public class MissionTimerData : DFScriptItemBase
        {
            [ExposeInEditor]
            [EditorFieldName("Seconds")]
            public int seconds;
            [ExposeInEditor]
            [EditorFieldName("Show to player")]
            public bool showToPlayer = true;
            [ExposeInEditor]
            [EditorFieldName("Clock type")]
            public TimerType type;

            [ExposeInEditor]
            [NodePortType(PortType.Bool)]
            public Input activate = new Input();
            [ExposeInEditor]
            [NodePortType(PortType.Bool)]
            public Input deactivate = new Input();
            [ExposeInEditor]
            [EditorEventList]
            [NodePortType(PortType.Bool)]
            public List<Output> onActivate = new List<Output>();
            [ExposeInEditor]
            [EditorEventList]
            [NodePortType(PortType.Bool)]
            public List<Output> onDeactivate = new List<Output>();
            [ExposeInEditor]
            [EditorEventList]
            [NodePortType(PortType.Bool)]
            public List<Output> onFinish = new List<Output>();

            // True when any output in any of the three lists targets commandRefName. The lists are
            // checked in order, and the check stops at the first list that has a match.
            public bool hasCommand(string commandRefName)
            {
                return
                    onActivate.Count(o => { return o.targetRefName == commandRefName; }) > 0 ||
                    onDeactivate.Count(o => { return o.targetRefName == commandRefName; }) > 0 ||
                    onFinish.Count(o => { return o.targetRefName == commandRefName; }) > 0;
            }

            // Returns a new list holding the outputs in the order activate, deactivate, finish.
            // Adding to or removing from it leaves the timer's own lists unchanged.
            public List<Output> getAllCommandOutputs()
            {
                List<Output> output = new List<Output>();
                output.AddRange(onActivate);
                output.AddRange(onDeactivate);
                output.AddRange(onFinish);
                return output;
            }
        }

        public enum RewardType
        {
            HullBlueprintAward,
            ResourceAward,
            TurretBlueprintAward,
            ShipAward
        }

        public enum PopulateMode
        {
            Everything,
            MissionItemsAndAsteroids,
            MissionItemsOnly,
            MissionItemsAndAsteroidsNoStation,
            MissionItemsOnlyNoStation
        }

        [JSONOutputSkip(new string[] { "prefabName", "displayName", "tradeCost" })]
        public class MissionRewardData : GameData
        {
            public AwardFactory.AwardType rewardType;
            public int value;
            public string rewardPrefabName = "";
            public ShipPresetData shipPresetData = new ShipPresetData();
            public int count = 1;
            public string objectiveLink = "";
            public bool showRewardBefore = true;
        }

        //basic info
        public string refName = "";
        public string starSystem = "";
        public bool generateShipsActive;
        public int generateShipsFleetFactionId;
        public int generateShipsTurnsRandomise;
        public bool useStartCameraPosition;
        public bool allowExcessShips;


        [LocalizedTextField]
        public string description = "";

        [LocalizedTextField]
        public string teaser = "";

        public string authorName = "";
        public string authorEmail = "";

        [LocalizedTextField]
        public string missionCompleteTextHeadline = "";

        [LocalizedTextField]
        public string missionCompleteTextDescription = "";

        public bool showMissionReport = true;
        public bool isPrimaryMission = true;
        public bool generateShipsOnlyIfVisible = true;
        public bool wormholeExitAvailable = true;
        public ItemGroupData generateShipsFleet = new ItemGroupData();
        public int generateShipsTurns = 5;
        public float generateShipsScale = 1f;
        public float startCameraDistance;
        public bool showMissionStartCaption = true;
        public bool showMissionNameCaption = true;
        public bool showMissionDescriptionCaption = true;
        public int threatReduction = 3;
        public LaunchOverridesData testOverrides = new LaunchOverridesData();
        public Vector3 startCameraRotation = Vector3.zero;
        public Vector3 startCameraPosition = Vector3.zero;
        public PopulateMode populateMode = PopulateMode.MissionItemsAndAsteroids;
        public int itemGroupsFactionInPreview;
        public List<ItemGroupData> itemGroupsInPreview = new List<ItemGroupData>();
        public JALNERO.Data.GameState.StateData.TechFactionData techInPreview = new JALNERO.Data.GameState.StateData.TechFactionData();
        public List<MissionCutsceneCommand> cutsceneCommands = new List<MissionCutsceneCommand>();
        public List<MissionRewardData> rewards = new List<MissionRewardData>();
        public List<MissionTimerData> missionTimers = new List<MissionTimerData>();

        //we cache / reuse these translation keynames for performance.
        Dictionary<string, string> keyNameCache = new Dictionary<string, string>();

        //the default extension of mission data is .mission
        public static new string extension = "mission";

        public override string getCommandPoolNamespace()
        {
            return "JALNERO.Core.DFScript.Missions.Commands";
        }

        public override string getConditionsPoolNamespace()
        {
            return "JALNERO.Core.DFScript.Missions.Conditions";
        }

        // The {0} placeholder takes a command class name, giving an assembly-qualified name such
        // as "JALNERO.Core.DFScript.Missions.Commands.Foo, DFCore". Type.GetType can resolve that
        // name from the DFCore assembly.
        public override string getCommandPool()
        {
            return getCommandPoolNamespace() + ".{0}, DFCore";
        }

        // Built the same way as the command pool, but from the conditions namespace.
        public override string getConditionsPool()
        {
            return getConditionsPoolNamespace() + ".{0}, DFCore";
        }

        // The first request for a field builds and stores its key, and later requests return the
        // stored string. With class MissionData, campaign id c1 and refName m.mission, the field
        // description gives "MissionData:c1/m.mission/description". Stored keys keep the refName
        // and campaign id they were built with until setCampaignPackage clears the cache.
        public override string getTranslationKey(string fieldName)
        {
            if (!keyNameCache.ContainsKey(fieldName))
            {
                keyNameCache.Add(fieldName, getBaseTranslationKey() + "/" + fieldName);
            }
            return keyNameCache[fieldName];
        }

        public string getBaseTranslationKey()
        {
            // This one mission uses "global" in place of a campaign id, so its keys do not depend
            // on the campaign package; every other mission reads campaignId from
            // getCampaignPackage(). GetType().Name yields the runtime class name, so a subclass
            // produces keys under its own name.
            if (refName == "mission/killallmain.mission")
            {
                return this.GetType().Name + ":global/" + refName;
            }

            return this.GetType().Name + ":" + getCampaignPackage().campaignData.campaignId + "/" + refName;
        }

        //get various fields that we want to translate
        public virtual List<LocalizedTextField> getExtraTranslatableFields()
        {
            // Fields are collected in three passes, commands, then item groups, then objectives.
            // Each entry pairs a translation identifier with the current text as baseText.
            List<LocalizedTextField> fields = new List<LocalizedTextField>();

            //command parameter fields
            for (int i = 0; i < commands.Count; i++)
            {
                // Type.GetType needs the assembly-qualified name from getCommandPool, such as
                // "JALNERO.Core.DFScript.Missions.Commands.X, DFCore"; a command name that does not
                // resolve gives null here and the GetMembers call throws.
                var member = Type.GetType(getFullyQualifiedCommandName(commands[i].command)).GetMembers();
                // A command member is translatable only when it carries both
                // MapsToParameterAttribute and LocalizedTextFieldAttribute, and the first
                // attribute of each kind found is kept. Its text comes from the command's
                // parameterData under the member's name, and a null value adds nothing.
                // Identifiers take the form base/commands/<command refName>/params/<member name>.
                for (int x = 0; x < member.Length; x++)
                {
                    var attributes = member[x].GetCustomAttributes(true);
                    LocalizedTextFieldAttribute locAttribute = null;
                    MapsToParameterAttribute paramAttribute = null;
                    foreach (var a in attributes)
                    {
                        if (paramAttribute == null)
                        {
                            paramAttribute = a as MapsToParameterAttribute;
                        }
                        if (locAttribute == null)
                        {
                            locAttribute = a as LocalizedTextFieldAttribute;
                        }
                    }
                    if (paramAttribute != null && locAttribute != null)
                    {
                        if (commands[i].parameterData.getValue(member[x].Name) != null)
                        {
                            fields.Add(new LocalizedTextField()
                            {
                                identifier = getCommandTranslationKey(commands[i].refName) + "/params/" + member[x].Name,
                                baseText = commands[i].parameterData.getValue(member[x].Name)
                            });
                        }
                    }
                }
            }

            for (int i = 0; i < itemGroups.Count; i++)
            {
                // The same ItemGroupData fields and class attributes are read for every group. A
                // LocalizeCancelAttribute on the class lists field names that are left out even
                // when they are marked LocalizedTextField.
                var g = typeof(ItemGroupData);
                var members = g.GetFields();

                var gAttributes = g.GetCustomAttributes(true);
                LocalizeCancelAttribute g_locCancel = null;
                foreach (var ga in gAttributes)
                {
                    if (g_locCancel == null)
                    {
                        g_locCancel = ga as LocalizeCancelAttribute;
                    }
                }

                for (int x = 0; x < members.Length; x++)
                {
                    var attributes = members[x].GetCustomAttributes(true);
                    LocalizedTextFieldAttribute field_locAttribute = null;
                    foreach (var a in attributes)
                    {
                        if (field_locAttribute == null)
                        {
                            field_locAttribute = a as LocalizedTextFieldAttribute;
                        }
                    }
                    if (field_locAttribute != null)
                    {
                        if (g_locCancel == null || !g_locCancel.fieldNames.Contains(members[x].Name))
                        {
                            // Identifiers take the form base/itemGroup/<group refName>/<field
                            // name>, and baseText is the field's current value as text.
                            fields.Add(new LocalizedTextField()
                            {
                                identifier = getMissionItemGroupTranslationKey(itemGroups[i].refName + "/" + members[x].Name),
                                baseText = members[x].GetValue(itemGroups[i]).ToString()
                            });
                        }
                    }
                }
            }
            
            for(int i = 0; i < objectives.Count; i++)
            {
                // Objectives follow the same pattern without the cancel list, giving identifiers
                // of the form base/objectives/<objective refName>/<field name>.
                Type t = typeof(ObjectiveData);
                var members = t.GetFields();
                for (int x = 0; x < members.Length; x++)
                {
                    var attributes = members[x].GetCustomAttributes(true);
                    LocalizedTextFieldAttribute field_locAttribute = null;
                    foreach (var a in attributes)
                    {
                        if (field_locAttribute == null)
                        {
                            field_locAttribute = a as LocalizedTextFieldAttribute;
                        }
                    }
                    if (field_locAttribute != null)
                    {
                        fields.Add(new LocalizedTextField()
                        {
                            identifier = getObjectiveTranslationKey(objectives[i].refName + "/" + members[x].Name),
                            baseText = members[x].GetValue(objectives[i]).ToString()
                        });
                    }
                }
            }

            return fields;
        }

        //a translation key for a command's fields. cRefName is the command's refName
        public string getCommandTranslationKey(string cRefName)
        {
            return getBaseTranslationKey() + "/commands/" + cRefName;
        }

        //a translation key for inherit mission itemGroups. migRefName is the mission item groups's refName
        public string getMissionItemGroupTranslationKey(string migRefName)
        {
            return getBaseTranslationKey() + "/itemGroup/" + migRefName;
        }

        public string getObjectiveTranslationKey(string objRefName)
        {
            return getBaseTranslationKey() + "/objectives/" + objRefName;
        }

        // Linear search that returns the first timer whose refName matches, or null when there is
        // none.
        public MissionTimerData GetTimer(string refName)
        {
            for (int i = 0; i < missionTimers.Count; i++)
            {
                if (missionTimers[i].refName == refName)
                {
                    return missionTimers[i];
                }
            }
            return null;
        }

        // The inherited lookup runs first, and timers are searched only when it returns null. An
        // inherited node therefore wins over a timer with the same refName.
        public override DFScriptItemBase GetNode(string refName)
        {
            var result = base.GetNode(refName);
            result ??= GetTimer(refName);
            return result;
        }

        // The cache is emptied after the base call because the stored keys contain the previous
        // package's campaign id. Without this step, getTranslationKey would keep returning keys
        // for the old campaign.
        public override void setCampaignPackage(CampaignPackage cp)
        {
            base.setCampaignPackage(cp);
            keyNameCache.Clear();
        }
    }
}
