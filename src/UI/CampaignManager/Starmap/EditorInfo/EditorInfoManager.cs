/*
 * Holds the editor's narrative view for one hub: an actuator list and a command list. init stores
 * the location and starmap. Each script data change builds actuator items from the new controller
 * and passes along a map of which missions SpawnMission commands place at which location.
 * clearLists destroys the items both lists hold; building does not clear first, so items from an
 * earlier build stay until clearLists runs.
 */
using JALNERO.Core.Events.Args;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.Starmap;
using JALNERO.Core.GameState;
using JALNERO.Data.DFScript;

namespace JALNERO.UI.CampaignManager.Starmap.EditorInfo
{
    /// <summary>
    /// An item representing a Narrative Editor presented when a mission is selected (editor mode).
    /// </summary>
    public class EditorInfoManager : MonoBehaviour
    {
        // Used by editor.
        
        public ActuatorList editorActuatorList;
        public CommandList editorCommandList;
        private DFScriptController scriptController;
        /// <summary>
        /// Null until init sets it; a null location makes the actuator list show CampaignStart
        /// conditions instead of CompleteMission ones.
        /// </summary>
        private StarSystem location;
        public StarmapUI starmapUi;


        public void clearLists()
        {
            // A list left null is created here so that the loop and Clear below can run.
            if (this.editorCommandList.commands == null)
            {
                this.editorCommandList.commands = new List<Command>();
            }
            for (int c = 0; c < this.editorCommandList.commands.Count; c++)
            {
                Destroy(this.editorCommandList.commands[c].gameObject);
            }
            this.editorCommandList.commands.Clear();

            if (this.editorActuatorList.actuators == null)
            {
                this.editorActuatorList.actuators = new List<Actuator>();
            }
            for (int a = 0; a < this.editorActuatorList.actuators.Count; a++)
            {
                Destroy(this.editorActuatorList.actuators[a].gameObject);
            }
            this.editorActuatorList.actuators.Clear();
        }

        /// <summary>
        /// The stored controller is replaced before building, because getMissionSpawnLocations
        /// reads this.scriptController.
        /// </summary>
        public void dataChangeHandler(ViaEditorEventArgsScriptControllerData e)
        {
            this.scriptController = e.scriptController;

            this.editorActuatorList.init(this.scriptController, this.location, this.getMissionSpawnLocations(), this.starmapUi);
        }

        public void init(StarSystem location, StarmapUI starmapUi)
        {
            this.location = location;
            this.starmapUi = starmapUi;
        }

        /// <summary>
        /// Maps each location reference name to the mission reference names that SpawnMission
        /// commands place there. For example, two commands at "A" for M1 and M2 give {"A": ["M1",
        /// "M2"]}.
        /// </summary>
        private Dictionary<string, List<string>> getMissionSpawnLocations()
        {
            Dictionary<string, List<string>> missionSpawnLocations = new Dictionary<string, List<string>>();
            var commands = this.scriptController.getAllCommands();
            for(int i = 0; i < commands.Count; i++)
            {
                if (commands[i].command == "SpawnMission")
                {
                    string missionLocationParameter = JALNERO.Core.DFScript.Common.CommandInfo.getLocationParameter(commands[i], this.scriptController.getCommandPool());
                    string missionParameter = JALNERO.Core.DFScript.Common.CommandInfo.getMissionParameter(commands[i], this.scriptController.getCommandPool());
                    // Commands missing a location or mission parameter, or with no location value,
                    // are left out of the map; duplicate missions are kept.
                    if (missionLocationParameter != null && missionParameter != null)
                    {
                        string locationRefName = commands[i].parameterData.getValue(missionLocationParameter);
                        if (locationRefName != null)
                        {
                            if (!missionSpawnLocations.ContainsKey(locationRefName))
                            {
                                missionSpawnLocations.Add(locationRefName, new List<string>());
                            }
                            missionSpawnLocations[locationRefName].Add(commands[i].parameterData.getValue(missionParameter));
                        }
                    }
                }
            }
            return missionSpawnLocations;
        }
    }
}
