/*
 * Base for a script graph of commands and conditions (objectives and triggers) joined by Output
 * entries that point at another node's refName. Subclasses supply format strings, the pools, that
 * turn a command or condition name into a type name, which is resolved by reflection to read that
 * type's attributes. After load, PostLoadProcess copies positional parameter lists into named
 * parameterData. Nodes are looked up by refName, commands first, then objectives, then triggers.
 * GetDownstreamNodes and HasInputs follow the outputs forward and backward.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Attributes;
using System;
using System.Linq;
using System.Reflection;
using Assets.Script.Fleet.Attributes;
using JALNERO.Core.DFScript.Common;

namespace JALNERO.Data.DFScript
{

    public abstract class DFScriptController : GameData
    {

        /// <summary>
        /// Objectives and triggers both hold ConditionData subclasses; getAllConditions joins them
        /// with objectives first, and GetCondition searches in the same order.
        /// </summary>
        public List<ObjectiveData> objectives = new List<ObjectiveData>();
        public List<TriggerData> triggers = new List<TriggerData>();
        public List<ItemGroupData> itemGroups = new List<ItemGroupData>();
        public List<CommandData> commands = new List<CommandData>();
        public EditorInfo editorInfo = new EditorInfo();

        /// <summary>
        /// Null until setCampaignPackage is called; nothing else in this class assigns it.
        /// </summary>
        private CampaignPackage campaignPackage;

        public abstract string getCommandPoolNamespace();

        /// <summary>
        /// A composite format string whose {0} is filled with a command name, both to build type
        /// names for reflection and to look up parameter names in CommandInfo.
        /// </summary>
        public abstract string getCommandPool();

        public abstract string getConditionsPoolNamespace();

        /// <summary>
        /// Like the command pool, but the condition name gets the suffix "Condition" before it is
        /// formatted in, so with a pool of "Ns.{0}" the name "Timer" becomes "Ns.TimerCondition".
        /// </summary>
        public abstract string getConditionsPool();

        /// <summary>
        /// Moves positional parameters into named parameterData, but only for nodes whose
        /// parameterData is still empty, so names already set are never overwritten. Index j takes
        /// the name that CommandInfo or ConditionInfo gives for that index; an index with no name
        /// (null) is skipped. For example, parameters ["5", "abc"] with a name only for index 0 set
        /// just that one value.
        /// </summary>
        public override void PostLoadProcess()
        {
            List<CommandData> allCommands = getAllCommands();
            List<ConditionData> allConditions = getAllConditions();
            for (int i = 0; i < allCommands.Count; i++)
            {
                if (allCommands[i].parameterData.parameters.Count == 0)
                {
                    for (int j = 0; j < allCommands[i].parameters.Count; j++)
                    {
                        if (CommandInfo.getParameterNameByIndex(allCommands[i], getCommandPool(), j) != null)
                        {
                            allCommands[i].parameterData.setValue(CommandInfo.getParameterNameByIndex(allCommands[i], getCommandPool(), j), allCommands[i].parameters[j]);
                        }
                    }
                }
            }

            for (int i = 0; i < allConditions.Count; i++)
            {
                if (allConditions[i].parameterData.parameters.Count == 0)
                {
                    for (int j = 0; j < allConditions[i].parameters.Count; j++)
                    {
                        if (ConditionInfo.getParameterNameByIndex(allConditions[i], getConditionsPool(), j) != null)
                        {
                            allConditions[i].parameterData.setValue(ConditionInfo.getParameterNameByIndex(allConditions[i], getConditionsPool(), j), allConditions[i].parameters[j]);
                        }
                    }
                }
            }
        }

        public string getFullyQualifiedCommandName(string commandName)
        {
            return string.Format(getCommandPool(), commandName);
        }

        public string getFullyQualifiedConditionName(string conditionName)
        {
            return string.Format(getConditionsPool(), conditionName + "Condition");
        }

        /// <summary>
        /// A new list is built, so adding to it leaves objectives and triggers unchanged.
        /// </summary>
        public List<ConditionData> getAllConditions()
        {
            List<ConditionData> result = new List<ConditionData>(objectives);
            result.AddRange(triggers);
            return result;
        }

        /// <summary>
        /// Unlike getAllConditions, this hands back the live commands list, so changes to it change
        /// the controller.
        /// </summary>
        public List<CommandData> getAllCommands()
        {
            return commands;
        }

        #region JSON Output classes

        public class DFScriptItemBase : GameData
        {

            /// <summary>
            /// Each instance gets a fresh GUID string; Output.targetRefName refers to a node by
            /// this value, and every fetcher matches on it.
            /// </summary>
            public string refName = Guid.NewGuid().ToString();
            public string itemLabel = "";
            public bool showLabel = false;

            /// <summary>
            /// No outputs by default; CommandData and ConditionData override this to expose their
            /// output lists.
            /// </summary>
            public virtual List<Output> GetOutputs()
            {
                return new List<Output>();
            }

            /// <summary>
            /// Collects the nodes reachable through outputs. previouslyFoundItems is one list
            /// shared by the whole recursion, so each node is expanded only once and cycles end.
            /// The start item is not put into that list first, so a cycle leads back to it: with A
            /// to B and B to A, a recursive call from A returns B and then A.
            /// </summary>
            public static List<DFScriptItemBase> GetDownstreamNodes(DFScriptController context, DFScriptItemBase item, bool recursive = false, List<DFScriptItemBase> previouslyFoundItems = null)
            {
                List<DFScriptItemBase> results = new List<DFScriptItemBase>();
                List<Output> outputs = item.GetOutputs();
                if (previouslyFoundItems == null)
                {
                    previouslyFoundItems = new List<DFScriptItemBase>();
                }
                for (int i = 0; i < outputs.Count; i++)
                {
                    // An output whose target refName matches no node yields null; that null is
                    // added once like any other entry, but is not recursed into.
                    DFScriptItemBase target = context.GetNode(outputs[i].targetRefName);
                    // A target already in this call's results or found anywhere earlier in the
                    // walk is not added again.
                    if (!results.Contains(target) && !previouslyFoundItems.Contains(target))
                    {
                        results.Add(target);
                        previouslyFoundItems.Add(target);
                        if (recursive && target != null)
                        {
                            List<DFScriptItemBase> moreTargets = GetDownstreamNodes(context, target, true, previouslyFoundItems);
                            for (int j = 0; j < moreTargets.Count; j++)
                            {
                                // Merges the deeper results into this level without adding an
                                // entry twice.
                                if (!results.Contains(moreTargets[j]))
                                {
                                    results.Add(moreTargets[j]);
                                }
                            }
                        }
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Bool is the only port type, and every port in this file is tagged with it.
        /// </summary>
        public enum PortType {Bool}

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class CommandData : DFScriptItemBase, IHasParameters
        {
            /// <summary>
            /// The command name that the command pool formats into a type name for reflection.
            /// </summary>
            public string command;
            /// <summary>
            /// Positional parameter values; PostLoadProcess copies them into parameterData by
            /// index.
            /// </summary>
            public List<string> parameters = new List<string>();
            public ParameterData parameterData = new ParameterData();
            public float delay;

            [ExposeInEditor]
            [NodePortType(PortType.Bool)]
            public Input execute = new Input();

            [ExposeInEditor]
            [EditorEventList]
            [NodePortType(PortType.Bool)]
            public List<Output> afterExecute = new List<Output>();

            public ParameterData getParameterData()
            {
                return parameterData;
            }

            public override List<Output> GetOutputs()
            {
                // A copy, so callers can change the returned list without touching afterExecute.
                return new List<Output>(afterExecute);
            }
        }


        public class ConditionData : DFScriptItemBase, IHasParameters
        {
            /// <summary>
            /// A condition name without the "Condition" suffix; isConditionAvailable compares the
            /// names given to it against this field.
            /// </summary>
            public string conditionType;
            public List<string> itemGroups = new List<string>();
            public List<string> parameters = new List<string>();
            public ParameterData parameterData = new ParameterData();

            [ExposeInEditor]
            public bool activeAtStart;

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
            public List<Output> onComplete = new List<Output>();

            [ExposeInEditor]
            [EditorEventList]
            [NodePortType(PortType.Bool)]
            public List<Output> onFail = new List<Output>();

            public ParameterData getParameterData()
            {
                return parameterData;
            }

            public virtual string getLocation()
            {
                // Returns null unless a subclass overrides it.
                return null;
            }

            public override List<Output> GetOutputs()
            {
                // Outputs come in a fixed order: activate, deactivate, complete, then fail.
                List<Output> outputs = new List<Output>();
                outputs.AddRange(onActivate);
                outputs.AddRange(onDeactivate);
                outputs.AddRange(onComplete);
                outputs.AddRange(onFail);
                return outputs;
            }

            /// <summary>
            /// True when any of the four output lists points at commandRefName; the same lists that
            /// GetOutputs joins.
            /// </summary>
            public bool hasCommand(string commandRefName)
            {
                return onActivate.Count(o => o.targetRefName == commandRefName) > 0
                    || onDeactivate.Count(o => o.targetRefName == commandRefName) > 0
                    || onComplete.Count(o => o.targetRefName == commandRefName) > 0
                    || onFail.Count(o => o.targetRefName == commandRefName) > 0;
            }
        }

        [JSONOutputSkip("prefabName", "tradeCost")]
        [ExposeInEditor("displayName")]
        public class ObjectiveData : ConditionData
        {

        }

        [JSONOutputSkip("prefabName", "tradeCost")]
        [ExposeInEditor("displayName")]
        public class TriggerData : ConditionData
        {
            [ExposeInEditor]
            [DustFleetEditorDoc("Switch this on if you want the trigger to be continuously evaluated, instead of just firing once.")]
            public bool persistant;
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class Output : GameData
        {
            /// <summary>
            /// Matched against DFScriptItemBase.refName by GetNode, GetDownstreamNodes and
            /// HasInputs.
            /// </summary>
            public string targetRefName;
            public string targetInputName;
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class Input : GameData
        {
            
        }

        [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
        public class EditorInfo : GameData
        {

            /// <summary>
            /// Editor layout for nodes, tied to each node by nodeRefName.
            /// </summary>
            public List<NodePosition> nodePositions = new List<NodePosition>();

            [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
            public class NodePosition : GameData
            {
                public string nodeRefName;
                public Vector3 position;
                public bool open = true;
            }
        }

        #endregion

        #region Fetchers

        /// <summary>
        /// Commands are searched before conditions, so if a command and a condition share a
        /// refName, the command is returned. Returns null when nothing matches.
        /// </summary>
        public virtual DFScriptItemBase GetNode(string refName)
        {
            DFScriptItemBase node = GetCommand(refName);
            if (node == null)
            {
                node = GetCondition(refName);
            }
            return node;
        }

        /// <summary>
        /// Linear scan; the first command with a matching refName wins.
        /// </summary>
        public CommandData GetCommand(string refName)
        {
            for (int i = 0; i < commands.Count; i++)
            {
                if (commands[i].refName == refName)
                {
                    return commands[i];
                }
            }
            return null;
        }

        public ConditionData GetCondition(string refName)
        {
            ConditionData condition = null;
            // Objectives are searched before triggers.
            condition = objectives.FirstOrDefault(x => x.refName == refName);
            if (condition == null)
            {
                condition = triggers.FirstOrDefault(x => x.refName == refName);
            }
            return condition;
        }

        #endregion

        public bool isConditionAvailable(string conditionName)
        {
            // The name is formatted with the condition pool and resolved by Type.GetType; a name
            // that resolves to no type gives null, and GetCustomAttributes then throws. A
            // condition type marked IsUniqueConditionAttribute is unavailable once any existing
            // condition already uses that name.
            Attribute[] attrs = Attribute.GetCustomAttributes(Type.GetType(string.Format(getConditionsPool(), conditionName + "Condition")));
            foreach (Attribute att in attrs)
            {
                if (att is IsUniqueConditionAttribute)
                {
                    List<ConditionData> allConditions = getAllConditions();
                    for (int i = 0; i < allConditions.Count; i++)
                    {
                        if (allConditions[i].conditionType == conditionName)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        public bool isConditionAlwaysActiveAtStart(string conditionName)
        {
            // True only when the resolved condition type carries
            // ConditionAlwaysActiveAtStartAttribute.
            Attribute[] attrs = Attribute.GetCustomAttributes(Type.GetType(string.Format(getConditionsPool(), conditionName + "Condition")));
            foreach (Attribute att in attrs)
            {
                if (att is ConditionAlwaysActiveAtStartAttribute)
                {
                    return true;
                }
            }

            return false;
        }

        public List<string> getConditionFieldsToHide(string conditionName)
        {
            // Only the first HideEditorFieldsAttribute found is used. Its fields string is split
            // on commas with no trimming, so "a, b" gives "a" and " b".
            Attribute[] attrs = Attribute.GetCustomAttributes(Type.GetType(string.Format(getConditionsPool(), conditionName+"Condition")));
            foreach(Attribute att in attrs)
            {
                if(att is HideEditorFieldsAttribute)
                {
                    return ((HideEditorFieldsAttribute)att).fields.Split(',').ToList();
                }
            }
            return new List<string>();
        }

        public List<string> getCommandFieldsToHide(string commandName)
        {
            // Same as getConditionFieldsToHide, but uses the command pool and adds no "Condition"
            // suffix.
            Attribute[] attrs = Attribute.GetCustomAttributes(Type.GetType(string.Format(getCommandPool(), commandName)));
            foreach (Attribute att in attrs)
            {
                if (att is HideEditorFieldsAttribute)
                {
                    return ((HideEditorFieldsAttribute)att).fields.Split(',').ToList();
                }
            }
            return new List<string>();
        }

        public bool commandHasAttribute<T>(string commandName) where T : Attribute
        {
            // True when the command type resolved through the command pool carries any attribute
            // assignable to T.
            Attribute[] attrs = Attribute.GetCustomAttributes(Type.GetType(string.Format(getCommandPool(), commandName)));
            foreach (Attribute att in attrs)
            {
                if (att is T)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual void setCampaignPackage(CampaignPackage cp)
        {
            campaignPackage = cp;
        }

        public CampaignPackage getCampaignPackage()
        {
            return campaignPackage;
        }

        public ItemGroupData GetItemGroupData(string refName)
        {
            // Linear scan; returns the first item group with a matching refName, or null.
            for (int i = 0; i < itemGroups.Count; i++)
            {
                if (itemGroups[i].refName == refName)
                {
                    return itemGroups[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false for a refName that names no node. Outputs are matched on targetRefName
        /// against the refName.
        /// </summary>
        public bool HasInputs(string refName)
        {
            DFScriptItemBase casted = null;
            // The same command-then-condition lookup as GetNode, used only to confirm that the
            // node exists.
            casted = GetCommand(refName);
            if (casted == null)
            {
                casted = GetCondition(refName);
            }
            if (casted != null)
            {
                // This local shadows the commands field but refers to the same list.
                List<CommandData> commands = getAllCommands();
                List<ConditionData> conditions = getAllConditions();

                for (int i = 0; i < commands.Count; i++)
                {
                    // Only afterExecute is checked for commands, which is the same set of outputs
                    // that CommandData.GetOutputs returns.
                    if (commands[i].afterExecute.Where(x => x.targetRefName == refName).Count() > 0)
                    {
                        return true;
                    }
                }

                for (int i = 0; i < conditions.Count; i++)
                {
                    // For conditions, all four output lists are checked through GetOutputs.
                    if (conditions[i].GetOutputs().Where(x => x.targetRefName == refName).Count() > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

}
