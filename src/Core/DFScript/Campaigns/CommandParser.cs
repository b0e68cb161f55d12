/*
 * Carries out one campaign command. It first fills the command's missing fields from the command
 * pool, then switches on the command name. The cases change objectives and triggers, faction
 * resources and AI values, fleets, star systems and missions, or fire UI and tutorial events
 * through SupervisorService. Numeric and boolean parameters are read with TryParse and fall back
 * to fixed defaults, whereas refName lookups into the campaign's dictionaries and Enum.Parse calls
 * throw on names they do not know. After the switch, every afterExecute output is handed to
 * Campaign.nodeDispatcher, which lets one command start others.
 */
using JALNERO.Core.DFScript.Campaigns.Conditions;
using JALNERO.Core.DFScript.Campaigns.Commands;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.UI.CampaignManager.Modals;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using JALNERO.Console;

namespace JALNERO.Core.DFScript.Campaigns
{
    public class CommandParser
    {
        Campaign campaign;

        public CommandParser(Campaign campaign)
        {
            this.campaign = campaign;
        }

        /// <summary>
        /// command is read only after fillUnspecifiedFields runs, so any value that call supplies
        /// is what the switch sees. An unrecognised command name matches no case but still reaches
        /// the afterExecute loop.
        /// </summary>
        public void parse(CommandData commandData)
        {
            CommandInfo.fillUnspecifiedFields(commandData, campaign.campaignData.getCommandPool());
            string command = commandData.command;

            switch (command)
            {
                case "ActivateObjective":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        // The indexer throws KeyNotFoundException when the name is not an
                        // objective.
                        campaign.objectives[objectiveRefName].activate();
                    }
                    break;
                case "AddShips":
                    {
                        // A missing or non-numeric faction falls back to id 0. This pattern
                        // repeats in every case that reads a faction.
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }
                        Faction faction = campaign.state.factionStates.factionDataCollection.getById(factionId);
                        StarSystem location = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("location"));
                        ItemGroupData group = campaign.campaignData.GetItemGroupData(commandData.parameterData.getValue("itemGroup"));

                        // Creates one ShipStock per unit of each item's count and sets each one
                        // Active at the location. Example: two items with counts 2 and 3 create 5
                        // ships. The arrival event fires once afterwards, with the faction's fleet
                        // at that location.
                        for (int i = 0; i < group.items.Count; i++)
                        {
                            for (int x = 0; x < group.items[i].count; x++)
                            {
                                new ShipStock(group.items[i].shipPresetData, faction, location, campaign.state, "").setStatus(StockItemStatus.Active);
                            }
                        }

                        Service<SupervisorService>.GetInstance().events.FireStarmapArrive(location.getFleet(faction, StockItemStatus.Null), null, location);
                    }
                    break;
                case "AddFactionFunds":
                    {
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }
                        // A missing or unparsable amount is passed on as 0. A string such as "-50"
                        // parses, so the amount can be negative.
                        if (int.TryParse(commandData.parameterData.getValue("amount"), out int amount) == false)
                        {
                            amount = 0;
                        }

                        campaign.state.factionStates.addToFunds(factionId, amount);
                    }
                    break;
                case "AddFactionProtomatter":
                    {
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }
                        if (int.TryParse(commandData.parameterData.getValue("amount"), out int amount) == false)
                        {
                            amount = 0;
                        }

                        campaign.state.factionStates.addToProtomatter(factionId, amount);
                    }
                    break;
                case "AddFactionResearch":
                    {
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }
                        if (int.TryParse(commandData.parameterData.getValue("amount"), out int amount) == false)
                        {
                            amount = 0;
                        }

                        campaign.state.factionStates.addToResearch(factionId, amount);
                    }
                    break;
                // All three setters are called for every command of this kind. A chance that is
                // missing or unparsable is passed as 0, and a missing relative flag as false.
                case "ChangeFactionAIValue":
                    {
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }
                        // ai movement chance
                        if(float.TryParse(commandData.parameterData.getValue("aiMovementChance"), out float movementValue) == false)
                        {
                            movementValue = 0;
                        }
                        if (bool.TryParse(commandData.parameterData.getValue("aiMovementChanceRelative"), out bool relativeMovementValue) == false)
                        {
                            relativeMovementValue = false;
                        }
                        campaign.state.factionStates.setAiMovementChance(factionId, movementValue, relativeMovementValue);

                        // ai station build chance
                        if (float.TryParse(commandData.parameterData.getValue("aiStationBuildChance"), out float stationBuildValue) == false)
                        {
                            stationBuildValue = 0;
                        }
                        if (bool.TryParse(commandData.parameterData.getValue("aiStationBuildChanceRelative"), out bool relativeStationBuildValue) == false)
                        {
                            relativeStationBuildValue = false;
                        }
                        campaign.state.factionStates.setAiStationBuildChance(factionId, stationBuildValue, relativeStationBuildValue);

                        // ai ship build chance
                        if (float.TryParse(commandData.parameterData.getValue("aiShipBuildChance"), out float shipBuildValue) == false)
                        {
                            shipBuildValue = 0;
                        }
                        if (bool.TryParse(commandData.parameterData.getValue("aiShipBuildChanceRelative"), out bool relativeShipBuildValue) == false)
                        {
                            relativeShipBuildValue = false;
                        }
                        campaign.state.factionStates.setAiShipBuildChance(factionId, shipBuildValue, relativeShipBuildValue);
                    }
                    break;
                case "DeactivateObjective":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        // The indexer throws KeyNotFoundException for an unknown objective name.
                        campaign.objectives[objectiveRefName].deactivate();
                    }
                    break;
                case "ActivateTrigger":
                    {
                        string triggerRefName = commandData.parameterData.getValue("campaignTrigger");
                        // Triggers are looked up in their own dictionary, so an objective name
                        // here throws KeyNotFoundException.
                        campaign.triggers[triggerRefName].activate();
                    }
                    break;
                case "DeactivateTrigger":
                    {
                        string triggerRefName = commandData.parameterData.getValue("campaignTrigger");
                        campaign.triggers[triggerRefName].deactivate();
                    }
                    break;
                case "AddToMustCompleteObjectives":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        // Campaign re-evaluates the overall state at once after this add; the same
                        // holds for the remove below, but not for removing a must-not-fail
                        // objective.
                        campaign.addToMustCompleteObjectives(objectiveRefName);
                    }
                    break;
                case "RemoveFromMustCompleteObjectives":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        campaign.removeFromMustCompleteObjectives(objectiveRefName);
                    }
                    break;
                case "AddToMustNotFailObjectives":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        campaign.addToMustNotFailObjectives(objectiveRefName);
                    }
                    break;
                case "RemoveFromMustNotFailObjectives":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        campaign.removeFromMustNotFailObjectives(objectiveRefName);
                    }
                    break;
                case "CampaignMessage":
                    {
                        // The whole command data is passed to listeners, so the message's
                        // parameters are read from it by the receiver.
                        Service<SupervisorService>.GetInstance().events.FireCampaignMessage(campaign, commandData);
                    }
                    break;
                case "CampaignPopUpMessage":
                    {
                        // Opens a pop-up modal; the args carry the campaign and the full command
                        // data for the modal to read.
                        Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.PopUpMessage, new CampaignPopUpMessageArgs
                        {
                            campaign = campaign,
                            campaignPopUpMessageData = commandData
                        });
                    }
                    break;
                case "CompleteObjective":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        // Forces the objective's completion state. Campaign.checkCampaignState
                        // counts a Complete objective even when it is inactive, but counts a
                        // Failed one only while it is active.
                        campaign.objectives[objectiveRefName].setConditionCompletionState(ConditionCompletionState.Complete);
                    }
                    break;
                case "FailObjective":
                    {
                        string objectiveRefName = commandData.parameterData.getValue("campaignObjective");
                        campaign.objectives[objectiveRefName].setConditionCompletionState(ConditionCompletionState.Failed);
                    }
                    break;
                case "MoveShips":
                    {
                        if (int.TryParse(commandData.parameterData.getValue("faction"), out int factionId) == false)
                        {
                            factionId = 0;
                        }

                        Faction faction = campaign.state.factionStates.factionDataCollection.getById(factionId);
                        StarSystem sourceSystem = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("sourceStarSystem"));
                        StarSystem destinationSystem = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("destinationStarSystem"));
                        // Enum.Parse throws if status is not a ShipStarmapStatus name; matching is
                        // case-sensitive.
                        ShipStarmapStatus status = (ShipStarmapStatus)System.Enum.Parse(typeof(ShipStarmapStatus), commandData.parameterData.getValue("status"));

                        // Fleets are collected and a path is computed before the validity check
                        // below.
                        List<StarFleet> fleets = sourceSystem.getFleets( faction, true, true);
                        Path path = Path.createPath(sourceSystem, destinationSystem, faction);

                        if(path != null && sourceSystem != null && destinationSystem != null)
                        {
                            for (int i = 0; i < fleets.Count; i++)
                            {
                                if (fleets[i].canHyperspace())
                                {
                                    fleets[i].setLocation(destinationSystem, true);
                                    // The path's second-to-last node is the hop just before the
                                    // destination. Example: for a path A→B→C, previousLocation
                                    // becomes B.
                                    fleets[i].previousLocation = (StarSystem)path.nodes[path.nodes.Count - 2];

                                    // NormalSpace arrives Active and Hyperspace arrives in
                                    // hyperspace; any other status leaves the fleet's status
                                    // unchanged. Fleets that cannot hyperspace are not moved at
                                    // all.
                                    switch (status)
                                    {
                                        case ShipStarmapStatus.NormalSpace:
                                            fleets[i].setStatus(StockItemStatus.Active);
                                            break;
                                        case ShipStarmapStatus.Hyperspace:
                                            fleets[i].setStatus(StockItemStatus.Hyperspace);
                                            break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Service<ConsoleController>.GetInstance().logError("MoveShips: failed - unable to move fleets from " + sourceSystem.name + " to " + destinationSystem.name + ". No valid path.");
                        }

                        // Both hubs are refreshed whether or not the move happened.
                        Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(sourceSystem);
                        Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(destinationSystem);
                    }
                    break;
                case "SelectHub":
                    {
                        // Simulates a left click on the hub's UI element, using the same
                        // starmap/hub/ naming that TutorialSetElementHighlight uses for hubs.
                        Service<SupervisorService>.GetInstance().events.FireTutorialElementForceClick("starmap/hub/" + commandData.parameterData.getValue("hub"), PointerEventData.InputButton.Left);
                    }
                    break;
                case "SetFaction":
                    {
                        StarSystem location = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("location"));
                        // The TryParse result is ignored. On failure the out value is 0, so the
                        // faction falls back to id 0, as in the other cases.
                        int.TryParse(commandData.parameterData.getValue("faction"), out int factionId);

                        Faction faction = campaign.state.factionStates.factionDataCollection.getById(factionId);
                        List<ShipStock> stock = location.getAllShips(faction, false);

                        for (int i = 0; i < stock.Count; i++)
                        {
                            // Ships of worldFaction are left as they are; every other returned
                            // ship is moved to the target faction.
                            if (stock[i].getFaction() != campaign.state.factionStates.worldFaction)
                            {
                                stock[i].setFaction(faction);
                            }
                        }
                    }
                    break;
                case "SetLocationAccessible":
                    {
                        StarSystem location = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("location"));
                        // An unknown location is logged and the case ends early through break. The
                        // afterExecute outputs are still dispatched, because break only leaves the
                        // switch.
                        if (location == null)
                        {
                            Service<ConsoleController>.GetInstance().logError("SetLocationAccessible: failed - unable to find location with refName " + commandData.parameterData.getValue("location") + ".");
                            break;
                        }
                        if (bool.TryParse(commandData.parameterData.getValue("accessible"), out bool accessible) == false)
                        { 
                            // A missing or unparsable flag makes the location accessible.
                            accessible = true;
                        }
                        location.SetAccessible(accessible);
                        Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(location);
                    }
                    break;
                case "SetLocationVisible":
                    {
                        StarSystem location = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("location"));
                        if (location == null)
                        {
                            Service<ConsoleController>.GetInstance().logError("SetLocationVisible: failed - unable to find location with refName " + commandData.parameterData.getValue("location") + ".");
                            break;
                        }
                        if (bool.TryParse(commandData.parameterData.getValue("visible"), out bool visible) == false)
                        {
                            // A missing or unparsable flag makes the location visible.
                            visible = true;
                        }
                        location.SetVisible(visible);
                        Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(location);
                    }
                    break;
                case "SpawnMission":
                    {
                        StarSystem starSystem = campaign.state.starMap.findByRefName(commandData.parameterData.getValue("starSystem"));
                        // The mission is looked up by refName in the campaign package, and the hub
                        // change event lets the starmap show the new mission.
                        starSystem.setMission(campaign.campaignPackage.findMission(commandData.parameterData.getValue("mission")));
                        Service<SupervisorService>.GetInstance().events.FireStarmapHubChange(starSystem);
                    }
                    break;
                case "TutorialElementForceClick":
                    {
                        string elementName = commandData.parameterData.getValue("elementName");
                        // mouseButton must name a PointerEventData.InputButton member, such as
                        // Left. Enum.Parse throws on any other string.
                        PointerEventData.InputButton button = (PointerEventData.InputButton)System.Enum.Parse(typeof(PointerEventData.InputButton), commandData.parameterData.getValue("mouseButton"));
                        Service<SupervisorService>.GetInstance().events.FireTutorialElementForceClick(elementName, button);
                    }
                    break;
                case "TutorialSetElementHighlight":
                    {
                        // Enum.Parse throws if targetType is not a TutorialElementType name.
                        TutorialElementType targetType = (TutorialElementType)System.Enum.Parse(typeof(TutorialElementType), commandData.parameterData.getValue("targetType"));
                        // Stays empty for any target type other than TutorialElementTag and Hub; hubs
                        // use the same starmap/hub/ prefix as SelectHub.
                        string elementName = "";
                        if (targetType == TutorialElementType.TutorialElementTag)
                        {
                            elementName = commandData.parameterData.getValue("elementName");
                        }
                        else if (targetType == TutorialElementType.Hub)
                        {
                            elementName = "starmap/hub/" + commandData.parameterData.getValue("starSystem");
                        }
                        // A missing flag turns the highlight off. clearOnTrigger is forwarded as a
                        // raw string without parsing.
                        if (bool.TryParse(commandData.parameterData.getValue("highlighted"), out bool highlighted) == false)
                        {
                            highlighted = false;
                        }
                        Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(elementName, highlighted, commandData.parameterData.getValue("clearOnTrigger"));
                    }
                    break;
                case "TutorialSetElementVisibility":
                    {
                        string elementName = commandData.parameterData.getValue("elementName");
                        // A missing or unparsable flag passes false.
                        if (bool.TryParse(commandData.parameterData.getValue("visibility"), out bool visibility) == false)
                        {
                            visibility = false;
                        }
                        Service<SupervisorService>.GetInstance().events.FireTutorialElementVisiblity(elementName, visibility);
                    }
                    break;
                case "TutorialSetGuidedMode":
                    {
                        // A missing or unparsable flag passes false.
                        if(bool.TryParse(commandData.parameterData.getValue("guidedMode"), out bool guidedMode) == false)
                        {
                            guidedMode = false;
                        }
                        Service<SupervisorService>.GetInstance().events.FireTutorialSetGuidedMode(guidedMode);
                    }
                    break;
                case "TutorialMessage":
                    {
                        Service<SupervisorService>.GetInstance().events.FireCampaignTutorialMessage(campaign, commandData);
                    }
                    break;
            }

            // Runs for every command, including unknown names and the early exits above. A
            // dispatched "execute" with zero delay that needs no manager is parsed again within
            // this same call, so outputs can chain several commands before parse returns.
            for (int i = 0; i < commandData.afterExecute.Count; i++)
            {
                campaign.nodeDispatcher(commandData.afterExecute[i]);
            }
        }
    }
}
