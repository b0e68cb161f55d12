/*
 * Builds the editor's actuator items for one hub, or for the campaign start when no location is
 * given, by walking every condition of the script controller. A CompleteMission condition is shown
 * at a location only if a SpawnMission command places its mission there, as given by the
 * missionSpawnLocations map. A CampaignStart condition is shown only when location is null. For
 * each shown condition of a MissionData controller, its SpawnMission outputs are added as command
 * items to the hub of the location they spawn at.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using JALNERO.Core.Starmap;
using JALNERO.Database.Localization;
using System.Linq;

namespace JALNERO.UI.CampaignManager.Starmap.EditorInfo
{
    /// <summary>
    /// An item presenting a list of narrative actuators (used by editor).
    /// </summary>
    public class ActuatorList : MonoBehaviour
    {
        // Used by editor.

        
        public Actuator actuatorTemplate;
        /// <summary>
        /// Holds the items created by init. init does not empty this list, so earlier items stay
        /// until EditorInfoManager.clearLists destroys them.
        /// </summary>
        public List<Actuator> actuators;

        private void Start()
        {
            // Keeps the template hidden so only its clones appear.
            this.actuatorTemplate.gameObject.SetActive(false);
        }

        public void init(DFScriptController scriptController, StarSystem location, Dictionary<string, List<string>> missionSpawnLocations,
            JALNERO.UI.CampaignManager.Starmap.StarmapUI starmapUi)
        {
            List<DFScriptController.ConditionData> conditions = scriptController.getAllConditions();
            for(int i = 0; i < conditions.Count; i++)
            {
                bool instantiate = false;
                if (conditions[i].conditionType == "CompleteMission" && conditions[i].parameterData.parameters.Count > 0 && location != null)
                {
                    string missionParameter = JALNERO.Core.DFScript.Common.ConditionInfo.getMissionParameter(conditions[i], scriptController.getConditionsPool());
                    string missionRefName = conditions[i].parameterData.getValue(missionParameter);
                    // Example: with a map of {"Sys1": ["M1"]}, a CompleteMission for M1 shows at
                    // Sys1 and at no other hub.
                    if (missionSpawnLocations.ContainsKey(location.refName) && missionSpawnLocations[location.refName].Contains(missionRefName))
                    {
                        Actuator newActuator = UIController.createFromTemplate<Actuator>(this.actuatorTemplate.gameObject, cloneAfterTemplateObject: true);
                        newActuator.init(conditions[i], scriptController);
                        this.actuators.Add(newActuator);
                        instantiate = true;
                    }
                }
                else if (conditions[i].conditionType == "CampaignStart" && location == null)
                {
                    // Game will start here
                    Actuator newActuator = UIController.createFromTemplate<Actuator>(this.actuatorTemplate.gameObject, cloneAfterTemplateObject: true);
                    newActuator.init(conditions[i], scriptController);
                    this.actuators.Add(newActuator);
                    instantiate = true;
                }
                // instantiate records whether this condition got an item; outputs are only
                // followed for conditions that were shown.
                if(instantiate == true && scriptController is MissionData)
                {
                    var outputs = conditions[i].GetOutputs();
                    for(int o = 0; o < outputs.Count; o++)
                    {
                        var command = scriptController.GetCommand(outputs[o].targetRefName);
                        if (command.command == "SpawnMission" && command.parameterData.parameters.Count > 0)
                        {
                            // It spawns other mission
                            string missionLocationParameter = JALNERO.Core.DFScript.Common.CommandInfo.getLocationParameter(command, scriptController.getCommandPool());
                            string missionLocationRefName = command.parameterData.getValue(missionLocationParameter);
                            // The location reference name is resolved to a star system and then to
                            // its hub; if no hub is found, the command is skipped.
                            Hub hub = starmapUi.findHub(starmapUi.starMapObject.findByRefName(missionLocationRefName));
                            if (hub != null)
                            {
                                // The command item goes into the target hub's command list rather
                                // than this one, so a spawned mission is listed at the hub where
                                // it is placed.
                                Command newCommand = UIController.createFromTemplate<Command>(hub.editorInfoContainer.editorCommandList.commandTemplate.gameObject, cloneAfterTemplateObject: true);
                                newCommand.init(command, scriptController);
                                hub.editorInfoContainer.editorCommandList.commands.Add(newCommand);
                            }
                        }
                    }
                }
            }
        }
    }
}
