/*
 * Lazily loads UI sprites from Resources and caches them: weight class, tactical weight class and
 * job icons keyed by enum value, override, stat and editor node icons keyed by sprite name, rank
 * icons by index, and one fleet command message icon. Each getter fills its cache on first use
 * while the cache is empty, then reads from it. Enum-keyed and rank getters index the dictionary
 * directly, so an unknown key throws KeyNotFoundException, while name-keyed getters return null on
 * a miss.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data.DFScript;
using static JALNERO.Data.MissionData;

namespace JALNERO.Core
{
    
    public class IconService : Service<IconService>
    {

        /// <summary>
        /// Filled with one entry per WeightClass value, so after the first load every enum value
        /// has a key, even when its sprite failed to load and is stored as null.
        /// </summary>
        private Dictionary<WeightClass, Sprite> weightClassIcons = new Dictionary<WeightClass, Sprite>();

        private Dictionary<WeightClass, Sprite> tacticalWeightClassIcons = new Dictionary<WeightClass, Sprite>();
        private Dictionary<string, Sprite> tacticalWeightClassOverrideIcons = new Dictionary<string, Sprite>();

        private Dictionary<Job, Sprite> jobIcons = new Dictionary<Job, Sprite>();

        private Dictionary<string, Sprite> statIcons = new Dictionary<string, Sprite>();
        
        private Dictionary<int, Sprite> rankIcons = new Dictionary<int, Sprite>();

        private Dictionary<string, Sprite> editorNodeIcons = new Dictionary<string, Sprite>();
        
        public Sprite getWeightClassIcon(WeightClass weightClass)
        {
            if(weightClassIcons.Count == 0)
            {
                initWeightClassIcons();
            }

            return weightClassIcons[weightClass];
        }

        private void initWeightClassIcons()
        {
            foreach (WeightClass weightClass in Enum.GetValues(typeof(WeightClass)))
            {
                // The path is the folder plus the enum member name; a member named X loads
                // "UI/icons/weightClassIcons/X".
                weightClassIcons.Add(weightClass, Resources.Load<Sprite>("UI/icons/weightClassIcons/" + weightClass.ToString()));
            }
        }

        public Sprite getTacticalWeightClassIcon(WeightClass weightClass)
        {
            if (tacticalWeightClassIcons.Count == 0)
            {
                initTacticalWeightClassIcons();
            }

            return tacticalWeightClassIcons[weightClass];
        }

        private void initTacticalWeightClassIcons()
        {
            foreach (WeightClass weightClass in Enum.GetValues(typeof(WeightClass)))
            {
                tacticalWeightClassIcons.Add(weightClass, Resources.Load<Sprite>("UI/icons/tacticalWeightClassIcons/" + weightClass.ToString()));
            }
        }

        public Sprite getTacticalWeightClassOverrideIcon(string overrideName)
        {
            // If the overrides folder holds no sprites, the cache stays empty and LoadAll runs
            // again on every call.
            if (tacticalWeightClassOverrideIcons.Count == 0)
            {
                initTacticalWeightClassOverrideIcons();
            }

            if(tacticalWeightClassOverrideIcons.ContainsKey(overrideName))
            {
                return tacticalWeightClassOverrideIcons[overrideName];
            }
            return null;
        }

        private void initTacticalWeightClassOverrideIcons()
        {
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/icons/tacticalWeightClassIcons/overrides"))
            {
                // Keys are sprite names, so two sprites with the same name in this folder make Add
                // throw ArgumentException.
                tacticalWeightClassOverrideIcons.Add(sprite.name, sprite);
            }
        }

        public Sprite getJobIcon(Job j)
        {
            if (jobIcons.Count == 0) { initJobIcons(); }

            return jobIcons[j];
        }

        private void initJobIcons()
        {
            foreach (Job j in Enum.GetValues(typeof(Job)))
            {
                jobIcons.Add(j, Resources.Load<Sprite>("UI/icons/jobIcons/" + j.ToString()));
            }
        }

        Sprite fleetCommandMessageIcon;
        
        void initMessageIcons()
        {
            fleetCommandMessageIcon = Resources.Load<Sprite>("UI/icons/messageIcons/fleetCommand");
        }

        public Sprite getFleetCommandMessageIcon()
        {
            // The field is also null when the load finds nothing, so a missing sprite is looked up
            // again on each call.
            if (fleetCommandMessageIcon == null) { initMessageIcons(); }

            return fleetCommandMessageIcon;
        }

        public Sprite getStatIcon(string name)
        {
            if(statIcons.Count == 0)
            {
                initStatIcons();
            }
            // TryGetValue turns an unknown stat name into a null result rather than an exception.
            if(statIcons.TryGetValue(name, out Sprite icon))
            {
                return icon;
            }
            return null;
        }

        private void initStatIcons()
        {
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/icons/statIcons"))
            {
                statIcons.Add(sprite.name, sprite);
            }
        }

        public Sprite getRankIcon(int rankIndex)
        {
            if(rankIcons.Count == 0)
            {
                initRankIcons();
            }

            return rankIcons[rankIndex];
        }

        private void initRankIcons()
        {
            // Loads rank0 through rank10, so valid indexes are 0 to 10, and getRankIcon throws for
            // any other value.
            for(int i = 0; i < 11; i++)
            {
                rankIcons.Add(i, Resources.Load<Sprite>("UI/icons/rankIcons/rank"+i));
            }
        }


        public Sprite getEditorNodeIcon(DFScriptController.CommandData command, DFScriptController context)
        {
            if (editorNodeIcons.Count == 0) { initEditorNodeIcons(); }

            // The key prefix is the runtime type name of the context, so it only matches a loaded
            // entry when that name is MissionData or CampaignData; a CampaignData context with
            // command value x looks up "CampaignData/nodes/Commands/x".
            if(editorNodeIcons.TryGetValue(context.GetType().Name + "/nodes/Commands/" + command.command, out Sprite icon))
            {
                return icon;
            }
            return null;
        }

        public Sprite getEditorNodeIcon(DFScriptController.ConditionData condition, DFScriptController context)
        {
            if (editorNodeIcons.Count == 0) { initEditorNodeIcons(); }
            
            if (editorNodeIcons.TryGetValue(context.GetType().Name + "/nodes/Conditions/" + condition.conditionType, out Sprite icon))
            {
                return icon;
            }
            return null;
        }

        public Sprite getEditorNodeIcon(MissionTimerData timer)
        {
            if (editorNodeIcons.Count == 0) { initEditorNodeIcons(); }

            // Timers are looked up only under the MissionData prefix, by the timer's runtime class
            // name, so a timer subclass needs a sprite named after that subclass.
            if(editorNodeIcons.TryGetValue("MissionData/nodes/Timers/" + timer.GetType().Name, out Sprite icon))
            {
                return icon;
            }
            return null;
        }

        private void initEditorNodeIcons()
        {
            // Commands
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/editors/MissionData/nodes/Commands"))
            {
                // All five folders share one dictionary; the folder prefix keeps same-named
                // sprites from different folders apart, while a repeated name within one folder
                // makes Add throw.
                editorNodeIcons.Add("MissionData/nodes/Commands/" + sprite.name, sprite);
            }

            // Conditions
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/editors/MissionData/nodes/Conditions"))
            {
                editorNodeIcons.Add("MissionData/nodes/Conditions/" + sprite.name, sprite);
            }

            // Timers
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/editors/MissionData/nodes/Timers"))
            {
                editorNodeIcons.Add("MissionData/nodes/Timers/" + sprite.name, sprite);
            }

            // Campaign Commands
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/editors/CampaignData/nodes/Commands"))
            {
                editorNodeIcons.Add("CampaignData/nodes/Commands/" + sprite.name, sprite);
            }

            // Campaign Conditions
            foreach (Sprite sprite in Resources.LoadAll<Sprite>("UI/editors/CampaignData/nodes/Conditions"))
            {
                editorNodeIcons.Add("CampaignData/nodes/Conditions/" + sprite.name, sprite);
            }
        }
    }
}
