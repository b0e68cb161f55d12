/*
 * Turns one scripted mission command into live game effects: parse reads the command's name and
 * named string parameters, resolves the mission's objectives, triggers, timers, item groups and
 * wormholes by name, and calls into them or raises supervisor events. Every branch reads its
 * inputs through parameterData.getValue, after fillUnspecifiedFields has run against the mission's
 * command pool. Numeric and boolean parameters mostly fall back to fixed defaults when they do not
 * parse, but some use bool.Parse or Enum.Parse and throw instead. After the matching branch, the
 * command's afterExecute nodes are handed back to the mission's node dispatcher in order, which
 * lets one command chain into the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;
using JALNERO.Data;
using JALNERO.Console;
using JALNERO.Data.DFScript;
using Utility;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Missions.Commands;
using JALNERO.Core.DFScript.Missions.Items;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;

namespace JALNERO.Core.DFScript.Missions
{
    /// <summary>
    /// Stateless apart from the mission it is bound to, so one instance can run any number of
    /// commands for that mission, one parse call at a time.
    /// </summary>
    public class CommandParser
    {
        /// <summary>
        /// Every name lookup in parse (objectives, triggers, timers, item groups, location, state)
        /// goes through this mission, so commands can only reach things it owns or can see.
        /// </summary>
        private Mission mission;

        /// <summary>
        /// Binds the parser to a single mission for its whole lifetime; nothing here rebinds it.
        /// </summary>
        public CommandParser(Mission mission)
        {
            this.mission = mission;
        }

        /// <summary>
        /// Reads a vector written as three comma-separated numbers, with or without surrounding
        /// parentheses; for example "(1.5, 0, -2)" loses its parentheses, splits into "1.5", " 0"
        /// and " -2", and gives Vector3(1.5, 0, -2).
        /// </summary>
        public static Vector3 paramToVector3(string paramString)
        {
            // Only the characters '(' and ')' are removed; any other wrapping stays in the pieces
            // and reaches float.Parse as it is.
            string[] vectorStrings = paramString.Replace("(", "").Replace(")", "").Split(',');
            // float.Parse with no format provider uses the current culture's decimal separator and
            // throws on text it cannot read; fewer than three pieces throws on the index, and
            // pieces after the third are ignored.
            return new Vector3(float.Parse(vectorStrings[0]), float.Parse(vectorStrings[1]), float.Parse(vectorStrings[2]));
        }

        /// <summary>
        /// Runs one command: fills unspecified fields, dispatches on the command name, then, unless
        /// includeAfterExecute is false, dispatches each afterExecute node. A name that matches no
        /// case does nothing, but its afterExecute chain still runs.
        /// </summary>
        public void parse(DFScriptController.CommandData commandData, bool includeAfterExecute = true)
        {
            // Runs before any lookup so that whatever it fills in from the mission's command pool
            // is visible to the getValue calls in the branch below.
            CommandInfo.fillUnspecifiedFields(commandData, mission.missionData.getCommandPool());

            // Command names match exactly and case-sensitively, as C# string switches do.
            switch (commandData.command)
            {
                // The objective is looked up by name and activated through the IMissionCondition
                // interface with false passed; deactivation, completion and failure below call the
                // object directly.
                case "ActivateObjective":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        ((IMissionCondition)mission.objectives[missionObjectiveName]).activate(false);
                        break;
                    }
                case "DeactivateObjective":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.objectives[missionObjectiveName].deactivate();
                        break;
                    }
                // Same shape as the objective cases, but against the mission's trigger collection
                // and the missionTrigger parameter.
                case "ActivateTrigger":
                    {
                        string missionTriggerName = commandData.parameterData.getValue("missionTrigger");
                        ((IMissionCondition)mission.triggers[missionTriggerName]).activate(false);
                        break;
                    }
                case "DeactivateTrigger":
                    {
                        string missionTriggerName = commandData.parameterData.getValue("missionTrigger");
                        mission.triggers[missionTriggerName].deactivate();
                        break;
                    }
                // These four cases only forward the objective name to the mission's must-complete
                // and must-not-fail lists; adding, removing and any checks are handled there.
                case "AddToMustCompleteObjectives":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.addToMustCompleteObjectives(missionObjectiveName);
                        break;
                    }
                case "RemoveFromMustCompleteObjectives":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.removeFromMustCompleteObjectives(missionObjectiveName);
                        break;
                    }
                case "AddToMustNotFailObjectives":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.addToMustNotFailObjectives(missionObjectiveName);
                        break;
                    }
                case "RemoveFromMustNotFailObjectives":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.removeFromMustNotFailObjectives(missionObjectiveName);
                        break;
                    }
                // Spawns a named item group at a wormhole chosen by spawnMethod. Faction, hull,
                // temporary flag and new-order permission are read first and passed unchanged to
                // whichever spawn branch runs.
                case "SpawnItemGroup":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");

                        foreach (KeyValuePair<string, MissionItemGroup> keyValuePair in mission.missionItemGroups)
                        {
                        }
                        // An unparsable or missing faction becomes id 0, so getById(0) decides
                        // which faction spawns.
                        int factionId;
                        if (!int.TryParse(commandData.parameterData.getValue("faction"), out factionId))
                        {
                            factionId = 0;
                        }
                        int faction = factionId;
                        Faction commandFaction = mission.state.campaignPackage.factionData.getById(faction);
                        // startingHull falls back to 1 when unparsable; temporaryForMission falls
                        // back to true.
                        float startingHull;
                        if (!float.TryParse(commandData.parameterData.getValue("startingHull"), out startingHull))
                        {
                            startingHull = 1f;
                        }
                        bool temp;
                        if (!bool.TryParse(commandData.parameterData.getValue("temporaryForMission"), out temp))
                        {
                            temp = true;
                        }
                        // Unlike its neighbours, allowNewOrders uses bool.Parse, so it throws
                        // unless the value reads as true or false (case-insensitively, surrounding
                        // whitespace allowed).
                        bool allowNewOrders = bool.Parse(commandData.parameterData.getValue("allowNewOrders"));

                        // Looked up only after the other parameters are parsed, so a bad faction
                        // or hull value never stops the group lookup from running.
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];
                        
                        // spawnMethod is compared with the enum names as plain, case-sensitive
                        // strings, unlike the Enum.Parse(..., true) calls used elsewhere; a value
                        // matching none of the five branches spawns nothing and raises no error.
                        if (commandData.parameterData.getValue("spawnMethod") == CommandSpawnMethod.PresetSystemWormhole.ToString())
                        {
                            missionItemGroup.spawnFromLocationWormhole(mission.location.starMap.findByRefName(commandData.parameterData.getValue("sourceWormhole")), commandFaction, allowNewOrders, startingHull, temp);
                        }
                        else if (commandData.parameterData.getValue("spawnMethod") == CommandSpawnMethod.AlliedWormhole.ToString())
                        {
                            missionItemGroup.spawnFromLocationWormhole(mission.alliedWormholeDestination, commandFaction, allowNewOrders, startingHull, temp);
                        }
                        else if (commandData.parameterData.getValue("spawnMethod") == CommandSpawnMethod.EnemyWormhole.ToString())
                        {
                            missionItemGroup.spawnFromLocationWormhole(mission.enemyWormholeDestination, commandFaction, allowNewOrders, startingHull, temp);
                        }
                        else if (commandData.parameterData.getValue("spawnMethod") == CommandSpawnMethod.AnyWormhole.ToString())
                        {                            
                            // Unity's integer Random.Range excludes its upper bound, so this picks
                            // an index from 0 to links.Count - 1; it relies on the location having
                            // at least one link.
                            missionItemGroup.spawnFromLocationWormhole(mission.location.links[UnityEngine.Random.Range(0, mission.location.links.Count)], commandFaction, allowNewOrders, startingHull, temp); 
                        }
                        else if (commandData.parameterData.getValue("spawnMethod") == CommandSpawnMethod.PlayerStartWormhole.ToString())
                        {
                            // Uses the local player's fleets at this location; the true argument
                            // is passed through to getAllFleets as is.
                            List<StarFleet> playerFleet = mission.location.getAllFleets(mission.state.factionStates.localPlayerFaction, true);
                            // The player's first fleet's first ship's arrival wormhole is used
                            // only when it exists and is one of this location's links; otherwise
                            // the branch below falls back to a random link, as AnyWormhole does.
                            if (playerFleet.Count > 0 && playerFleet[0].ships.Count > 0 && mission.location.links.Contains(playerFleet[0].ships[0].arrivedFrom))
                            {
                                missionItemGroup.spawnFromLocationWormhole(playerFleet[0].ships[0].arrivedFrom, commandFaction, allowNewOrders, startingHull, temp);
                            }
                            else
                            {
                                missionItemGroup.spawnFromLocationWormhole(mission.location.links[UnityEngine.Random.Range(0, mission.location.links.Count)], commandFaction, allowNewOrders, startingHull, temp);
                            }
                        }
                        break;
                    }
                // Spawns a named item group at a given position and rotation instead of at a
                // wormhole, with extra layout settings all passed through to spawnAtPosition.
                case "SpawnItemGroupAtPosition":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");

                        foreach (KeyValuePair<string, MissionItemGroup> keyValuePair in mission.missionItemGroups)
                        {
                        }
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];
                        // position and rotation both go through paramToVector3, so both must hold
                        // three readable numbers; rotation holds Euler angles in degrees, as
                        // Quaternion.Euler expects.
                        Vector3 position = paramToVector3(commandData.parameterData.getValue("position"));
                        Quaternion rotation = Quaternion.Euler(paramToVector3(commandData.parameterData.getValue("rotation")));
                        int factionId;
                        if (!int.TryParse(commandData.parameterData.getValue("faction"), out factionId))
                        {
                            factionId = 0;
                        }
                        int faction = factionId;
                        Faction commandFaction = mission.state.campaignPackage.factionData.getById(faction);
                        // allowNewOrders is read with bool.Parse here too, so an unreadable value
                        // throws before anything spawns.
                        bool allowNewOrders = bool.Parse(commandData.parameterData.getValue("allowNewOrders"));
                        float startingHull;
                        if (!float.TryParse(commandData.parameterData.getValue("startingHull"), out startingHull))
                        {
                            startingHull = 1f;
                        }
                        bool temp;
                        if (!bool.TryParse(commandData.parameterData.getValue("temporaryForMission"), out temp))
                        {
                            temp = true;
                        }
                        // Case-insensitive parse; an unknown positioning name throws.
                        CommandPositionTypes positioning = (CommandPositionTypes)Enum.Parse(typeof(CommandPositionTypes),commandData.parameterData.getValue("positioning"), true);
                        // noise, radius, randomiseRotation and randomSeed default to 0, 0, false
                        // and 0 when missing or unreadable.
                        float noise;
                        if (!float.TryParse(commandData.parameterData.getValue("noise"), out noise))
                        {
                            noise = 0f;
                        }
                        float radius;
                        if (!float.TryParse(commandData.parameterData.getValue("radius"), out radius))
                        {
                            radius = 0f;
                        }
                        bool randomiseRotation;
                        if (!bool.TryParse(commandData.parameterData.getValue("randomiseRotation"), out randomiseRotation))
                        {
                            randomiseRotation = false;
                        }
                        int randomSeed;
                        if (!int.TryParse(commandData.parameterData.getValue("randomSeed"), out randomSeed))
                        {
                            randomSeed = 0;
                        }
                        // Passed through without a null or empty check; spawnAtPosition decides
                        // what an absent track name means.
                        string animationTrackName = commandData.parameterData.getValue("animationTrackName");

                        missionItemGroup.spawnAtPosition(position, rotation, commandFaction, allowNewOrders, startingHull, positioning, radius, noise, randomiseRotation, randomSeed, animationTrackName, temp);
                        break;
                    }
                // All three message variants raise the same supervisor event with the whole
                // command, so any difference between them is handled by the event's listeners
                // reading commandData.
                case "MissionMessage":
                    {
                        Service<SupervisorService>.GetInstance().events.FireMissionMessage(mission, commandData);
                        break;
                    }
                case "MissionMessageLegacy":
                    {
                        Service<SupervisorService>.GetInstance().events.FireMissionMessage(mission, commandData);
                        break;
                    }
                case "MissionMessageLegacyCustom":
                    {
                        Service<SupervisorService>.GetInstance().events.FireMissionMessage(mission, commandData);
                        break;
                    }
                // Timers are looked up by name in missionTimers; activation passes false, matching
                // the objective and trigger cases.
                case "ActivateTimer":
                    {
                        string missionTimerName = commandData.parameterData.getValue("missionTimer");
                        mission.missionTimers[missionTimerName].activate(false);
                        break;
                    }
                case "DeactivateTimer":
                    {
                        string missionTimerName = commandData.parameterData.getValue("missionTimer");
                        mission.missionTimers[missionTimerName].deactivate();
                        break;
                    }
                case "ResetTimer":
                    {
                        string missionTimerName = commandData.parameterData.getValue("missionTimer");
                        mission.missionTimers[missionTimerName].reset();
                        break;
                    }
                // Completion and failure set the condition's completion state directly rather than
                // through its own evaluation; triggers can be completed here but have no fail
                // case.
                case "CompleteObjective":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.objectives[missionObjectiveName].setConditionCompletionState(ConditionCompletionState.Complete);
                        break;
                    }
                case "CompleteTrigger":
                    {
                        string missionTriggerName = commandData.parameterData.getValue("missionTrigger");
                        mission.triggers[missionTriggerName].setConditionCompletionState(ConditionCompletionState.Complete);
                        break;
                    }
                case "FailObjective":
                    {
                        string missionObjectiveName = commandData.parameterData.getValue("missionObjective");
                        mission.objectives[missionObjectiveName].setConditionCompletionState(ConditionCompletionState.Failed);
                        break;
                    }
                // Gives the group a standing Jump order towards a destination system and that
                // system's wormhole object.
                case "UseWormhole":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];
                        // Parsed without ignoreCase, so wormholeType must match an enum name
                        // exactly, unlike most enum parameters in this method.
                        CommandWormholeTypes wormholeType = (CommandWormholeTypes)Enum.Parse(typeof(CommandWormholeTypes), commandData.parameterData.getValue("wormholeType"));
                        StarSystem destination = null;
                        // Only the preset case reads destinationWormhole; every other wormhole
                        // type is resolved by the mission.
                        if (wormholeType == CommandWormholeTypes.PresetSystemWormhole)
                        {
                            destination = mission.location.starMap.findByRefName(commandData.parameterData.getValue("destinationWormhole"));
                        }
                        else
                        {
                            destination = mission.getDestination(wormholeType);
                        }
                        // The wormhole object is found from the destination, so a null destination
                        // from either lookup reaches getWormholeByDestination as null.
                        OperationsControl destinationWormhole = MapController.getWormholeByDestination(destination);
                        // The order carries both a target object to move to and the system to jump
                        // to; setStandingOrder then hands it to the whole group.
                        JobQueueItem newOrder = new JobQueueItem(Job.Jump);
                        newOrder.setTargets(new List<GameObject> { destinationWormhole.gameObject });
                        newOrder.setJumpDestination(destination);
                        missionItemGroup.setStandingOrder(newOrder);
                        break;
                    }
                // Either queues a track after the current one or plays it now, depending on
                // playNext.
                case "PlayMusic":
                    {
                        // The MapController is searched for in the loaded scene each time this
                        // command runs.
                        MapController mapController = UnityEngine.Object.FindObjectOfType<MapController>();
                        string trackName = commandData.parameterData.getValue("trackName");
                        bool playNext;
                        if (!bool.TryParse(commandData.parameterData.getValue("playNext"), out playNext))
                        {
                            playNext = false;
                        }
                        // playNext defaults to false, so an absent or unreadable value plays the
                        // track immediately.
                        if (playNext)
                        {
                            mapController.musicPlayer.AddNextTrack(trackName);
                        }
                        else
                        {
                            mapController.musicPlayer.PlayTrack(trackName);
                        }
                        break;
                    }
                // Resets the match speed and then shows or hides the game-speed control element;
                // fastForwardButton defaults to true, so the control is shown unless the value
                // reads false.
                case "ResetGameSpeed":
                    {
                        Service<SupervisorService>.GetInstance().match.resetGameSpeed();
                        bool fastForwardButton;
                        if (!bool.TryParse(commandData.parameterData.getValue("fastForwardButton"), out fastForwardButton))
                        {
                            fastForwardButton = true;
                        }
                        Service<SupervisorService>.GetInstance().events.FireTutorialElementVisiblity("tactical/game-speed", fastForwardButton);                        
                        break;
                    }
                // Unlike the spawn cases, an unreadable allowNewOrders here does not throw and
                // falls back to false.
                case "SetAllowNewOrders":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];
                        bool allowNewOrders;
                        if (!bool.TryParse(commandData.parameterData.getValue("allowNewOrders"), out allowNewOrders))
                        {
                            allowNewOrders = false;
                        }
                        missionItemGroup.setAllowNewOrders(allowNewOrders);
                        break;
                    }
                // Resets game speed, then points the camera at an item group or a preset wormhole;
                // any other focus target changes only speed and, below, distance.
                case "SetCameraFocus":
                    {
                        Service<SupervisorService>.GetInstance().match.resetGameSpeed();
                        CameraFocusTarget cameraFocusTarget = (CameraFocusTarget)Enum.Parse(typeof(CameraFocusTarget), commandData.parameterData.getValue("cameraFocusTarget"), true);
                        // The two target checks are separate ifs on one value, so at most one of
                        // them runs.
                        if (cameraFocusTarget == CameraFocusTarget.ItemGroup)
                        {
                            string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                            MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                            Service<TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraFocus(missionItemGroup.getGameObjects());
                        }
                        // Positions the camera at the wormhole's local operations object found by
                        // reference name.
                        if (cameraFocusTarget == CameraFocusTarget.PresetSystemWormhole)
                        {
                            StarSystem sourceWormhole = mission.location.starMap.findByRefName(commandData.parameterData.getValue("sourceWormhole"));
                            Service<TacticalSceneService>.GetInstance().positionCameraAtWormhole(sourceWormhole.localWormholeOps);
                        }
                        // distanceFromTarget is only read when the command carries more than three
                        // parameters.
                        if (commandData.parameterData.parameters.Count > 3)
                        {
                            float distanceFromTarget;
                            if (!float.TryParse(commandData.parameterData.getValue("distanceFromTarget"), out distanceFromTarget))
                            {
                                distanceFromTarget = 0;
                            }
                            // Only a positive parsed value changes the distance; zero, negative or
                            // unreadable values leave it as it was.
                            if(distanceFromTarget > 0)
                            {
                                Service<TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraDistanceByFraction(distanceFromTarget); 
                            }
                        }
                        break;
                    }
                // Sets how a group docks. The mode decides which extra values are passed on, and a
                // mode with no case below changes nothing.
                case "SetDockingMode":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        string missionItemGroupNameToAddDockedShipTo = commandData.parameterData.getValue("addDockedShipTo");
                        // Resolved with GetItemGroupByName rather than the indexer, and passed on
                        // as returned for the modes that use it.
                        MissionItemGroup missionItemGroupToAddDockedShipTo = mission.GetItemGroupByName(missionItemGroupNameToAddDockedShipTo);

                        CommandDockingModes dockingMode = (CommandDockingModes)Enum.Parse(typeof(CommandDockingModes), commandData.parameterData.getValue("dockingMode"), true);
                        
                        // dockingTime defaults to 5 when missing or unreadable; None and Default
                        // never use it.
                        float dockingTime;
                        if (!float.TryParse(commandData.parameterData.getValue("dockingTime"), out dockingTime))
                        {
                            dockingTime = 5f;
                        }

                        switch (dockingMode)
                        {
                            case CommandDockingModes.None:
                            case CommandDockingModes.Default:
                                missionItemGroup.setDockingMode(dockingMode);
                                break;
                            // DefaultWithoutCapture passes the docking time and the group that
                            // receives docked ships.
                            case CommandDockingModes.DefaultWithoutCapture:
                                missionItemGroup.setDockingMode(dockingMode, dockingTime, missionItemGroupToAddDockedShipTo);
                                break;
                            // SpecificGroup passes the raw itemDockGroup string, not a resolved
                            // group, plus the time.
                            case CommandDockingModes.SpecificGroup:
                                missionItemGroup.setDockingMode(dockingMode, commandData.parameterData.getValue("itemDockGroup"), dockingTime);
                                break;
                            // SpecificType resolves shipData to a ShipData definition and passes
                            // it with the time and the receiving group.
                            case CommandDockingModes.SpecificType:
                                missionItemGroup.setDockingMode(dockingMode, GameDataGlobal.find<ShipData>(commandData.parameterData.getValue("shipData")), dockingTime, missionItemGroupToAddDockedShipTo);
                                break;
                        }

                        break;
                    }
                // Parses the hangar launch mode case-insensitively and applies it to the one named
                // group.
                case "SetHangarMode":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        HangarLaunchMode hangarMode = (HangarLaunchMode)Enum.Parse(typeof(HangarLaunchMode), commandData.parameterData.getValue("hangarLaunchMode"), true);

                        missionItemGroup.setHangarMode(hangarMode);
                        break;
                    }
                // Shows or hides the HUD sprite on several comma-separated groups at once;
                // visibility defaults to false.
                case "SetHudSprite":
                    {
                        // Names are used exactly as split, with no trimming, so "a, b" yields "a"
                        // and " b".
                        string[] missionItemGroupsToShowHudSprite = commandData.parameterData.getValue("itemGroups").Split(",");
                        bool visibility;
                        if (!bool.TryParse(commandData.parameterData.getValue("visibility"), out visibility))
                        {
                            visibility = false;
                        }

                        // Names that GetItemGroupByName does not resolve are skipped, so one bad
                        // name does not stop the rest.
                        for (int i = 0; i < missionItemGroupsToShowHudSprite.Length; i++)
                        {
                            MissionItemGroup missionItemGroup = mission.GetItemGroupByName(missionItemGroupsToShowHudSprite[i]);
                            if(missionItemGroup != null)
                            {
                                missionItemGroup.SetHudSprite(visibility);
                            }
                        }

                        break;
                    }
                // Sets one label text on item groups or on a preset wormhole, depending on
                // labelTarget.
                case "SetLabel":
                    {
                        LabelTargetType labelType = (LabelTargetType)Enum.Parse(typeof(LabelTargetType), commandData.parameterData.getValue("labelTarget"), true);

                        string labelText = commandData.parameterData.getValue("labelText");
                        // A missing labelText becomes an empty string, so the targets get a blank
                        // label rather than null.
                        if (labelText == null)
                        {
                            labelText = "";
                        }

                        // Item groups here use the dictionary indexer rather than
                        // GetItemGroupByName, so unknown names are not skipped as they are in
                        // SetHudSprite.
                        if (labelType == LabelTargetType.ItemGroup)
                        {
                            string[] missionItemGroupsToToSetLabel = commandData.parameterData.getValue("itemGroupsToLabel").Split(",");
                            for (int i = 0; i < missionItemGroupsToToSetLabel.Length; i++)
                            {
                                MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupsToToSetLabel[i]];
                                missionItemGroup.SetLabel(labelText);
                            }   
                        }

                        // The wormhole's label is written on its database ship's stock record.
                        if (labelType == LabelTargetType.PresetSystemWormhole)
                        {
                            StarSystem wormholeToLabel = mission.location.starMap.findByRefName(commandData.parameterData.getValue("wormholeToLabel"));
                            wormholeToLabel.localWormholeOps.databaseShip.shipStock.uiLabel = labelText;
                        }

                        break;
                    }
                // Sets minimum hull and turret hull fractions either on the named group or on
                // matching world-faction ships at this location.
                case "SetMinimumHull":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        float minimumHull;
                        if (!float.TryParse(commandData.parameterData.getValue("minimumHull"), out minimumHull))
                        {
                            minimumHull = 0;
                        }

                        // minimumTurretHull is only read when there are more than two parameters,
                        // and the match flag only when there are more than three; otherwise both
                        // default to 0 and false.
                        float minimumTurretHull;
                        if (commandData.parameterData.parameters.Count > 2)
                        {
                            if (!float.TryParse(commandData.parameterData.getValue("minimumTurretHull"), out minimumTurretHull))
                            {
                                minimumTurretHull = 0f;
                            }
                        }
                        else
                        {
                            minimumTurretHull = 0;
                        }
                        
                        bool matchToGroupDefinition;
                        if (commandData.parameterData.parameters.Count > 3)
                        {
                            if (!bool.TryParse(commandData.parameterData.getValue("selectionMustMatchGroupByDefinition"), out matchToGroupDefinition))
                            {
                                matchToGroupDefinition = false;
                            }
                        }
                        else
                        {
                            matchToGroupDefinition = false;
                        }
                        
                        // Without the match flag, both minimums go to the group itself and this
                        // break ends the case.
                        if (!matchToGroupDefinition)
                        { 
                            missionItemGroup.setMinimumHull(minimumHull);
                            missionItemGroup.setMinimumTurretHull(minimumTurretHull);
                            break;
                        }

                        // Collects the prefab names of every item defined in the group, so
                        // duplicates in the definition are harmless to the Contains check below.
                        List<string> sourceShipDataList = missionItemGroup.missionItemGroupData.items.Select(x => x.shipPresetData.shipPrefabName).ToList();
                        // Selects every world-faction ship at the location, with false passed to
                        // getAllShips, whose ShipData prefab name appears in that list; for
                        // example definitions A and B against ships A, A and C select the two A
                        // ships.
                        List<ShipStock> shipStocks = mission.location.getAllShips(mission.state.factionStates.worldFaction, false).Where(x => sourceShipDataList.Contains(x.getGameData<ShipData>().getPrefabName())).ToList();
                        
                        // Each selected ship gets both fractions directly, whether or not it
                        // belongs to the group.
                        for(int j = 0;j < shipStocks.Count; j++)
                        {
                            shipStocks[j].setMinHullByFraction(minimumHull);
                            shipStocks[j].setMinTurretHullByFraction(minimumTurretHull);
                        }

                        break;
                    }
                // Parses the movement override case-insensitively and applies it to the one named
                // group.
                case "SetMovementOverride":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        CommandMovementOverride movementOverride = (CommandMovementOverride)Enum.Parse(typeof(CommandMovementOverride), commandData.parameterData.getValue("movementOverride"), true);

                        missionItemGroup.setMovementOverride(movementOverride);
                        break;
                    }
                // Applies one passive target acquisition range, with customValue defaulting to 0,
                // to every comma-separated group.
                case "SetPassiveTargetAcquisitionRange":
                    {
                        string[] missionItemGroupNames = commandData.parameterData.getValue("itemGroups").Split(",");

                        // The parameter key is read as targetAcqusitionRange, and the enum name is
                        // matched case-insensitively.
                        PassiveTargetAcquisitionRange targetAcqusitionRange = (PassiveTargetAcquisitionRange)Enum.Parse(typeof(PassiveTargetAcquisitionRange), commandData.parameterData.getValue("targetAcqusitionRange"), true);

                        float customValue;
                        if (!float.TryParse(commandData.parameterData.getValue("customValue"), out customValue))
                        {
                            customValue = 0f;
                        }

                        // Uses the indexer for each name, so an unknown group name stops the loop
                        // partway.
                        for (int i = 0; i < missionItemGroupNames.Length; i++)
                        {
                            mission.missionItemGroups[missionItemGroupNames[i]].setPassiveTargetAcquisitionRange(targetAcqusitionRange, customValue);
                        }
                        break;
                    }
                // Same pattern as the acquisition range case: one case-insensitive weapon
                // behaviour applied to every listed group.
                case "SetWeaponBehaviour":
                    {
                        string[] missionItemGroupNames = commandData.parameterData.getValue("itemGroups").Split(",");

                        WeaponBehaviours weaponBehaviour = (WeaponBehaviours)Enum.Parse(typeof(WeaponBehaviours), commandData.parameterData.getValue("weaponBehaviour"), true);

                        for (int i = 0; i < missionItemGroupNames.Length; i++)
                        {
                            mission.missionItemGroups[missionItemGroupNames[i]].setWeaponBehaviour(weaponBehaviour);
                        }
                        break;
                    }
                // Moves every listed group to one faction, which falls back to id 0 when the value
                // is unreadable.
                case "SetFaction":
                    {
                        // The key is itemGroup, singular, but it is still split on commas, so it
                        // can list several groups.
                        string[] missionItemGroupNames = commandData.parameterData.getValue("itemGroup").Split(",");
                        int factionId;
                        if(!int.TryParse(commandData.parameterData.getValue("faction"), out factionId))
                        {
                            factionId = 0;
                        }
                        int faction = factionId;
                        Faction commandFaction = mission.state.campaignPackage.factionData.getById(faction);
                        for (int i = 0; i < missionItemGroupNames.Length; i++)
                        {
                            mission.missionItemGroups[missionItemGroupNames[i]].setFaction(commandFaction);
                        }
                        break;
                    }
                // Sets the group's hull from a fraction that defaults to 1.0 when missing or
                // unreadable.
                case "SetHealth":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");

                        float fraction;
                        if (!float.TryParse(commandData.parameterData.getValue("fraction"), out fraction))
                        {
                            fraction = 1.0f;
                        }
                        mission.missionItemGroups[missionItemGroupName].setHullByFraction(fraction);

                        break;
                    }
                // Same as SetHealth but applied to turret hulls through setTurretsHullByFraction.
                case "SetTurretsHealth":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");

                        float fraction;
                        if (!float.TryParse(commandData.parameterData.getValue("fraction"), out fraction))
                        {
                            fraction = 1.0f;
                        }
                        mission.missionItemGroups[missionItemGroupName].setTurretsHullByFraction(fraction);

                        break;
                    }
                // Adds or removes a wormhole in the mission's enterable list; canBeEntered
                // defaults to true.
                case "SetWormholeMode":
                    {
                        StarSystem wormhole = mission.location.starMap.findByRefName(commandData.parameterData.getValue("wormhole"));
                        bool enterable;
                        if (!bool.TryParse(commandData.parameterData.getValue("canBeEntered"), out enterable))
                        {
                            enterable = true;
                        }
                        // The Contains checks keep the list free of duplicates and make repeating
                        // the command harmless.
                        if (enterable)
                        {
                            if (!mission.enterableWormholes.Contains(wormhole))
                            {
                                mission.enterableWormholes.Add(wormhole);
                            }
                        }
                        else
                        {
                            if (mission.enterableWormholes.Contains(wormhole))
                            {
                                mission.enterableWormholes.Remove(wormhole);
                            }
                        }

                        break;
                    }
                // Queues every player ship still in hyperspace for this location to jump in at
                // once.
                case "ForcePlayerArrival":
                    {
                        // ShipStock.getStock maps the location's hyperspace ship list to stock
                        // records, giving one deploy request per ship.
                        IList<ShipStock> playerShips = ShipStock.getStock(mission.location.hyperspacePlayerShips);
                        for (int i = 0; i < playerShips.Count; i++)
                        {
                            playerShips[i].jumpQueued = true;
                            Service<SupervisorService>.GetInstance().events.FireDeployQueueAddRequest(playerShips[i]);
                        }
                        break;
                    }
                // Gives a group a standing Attack order against either another group or ships
                // chosen by faction and type.
                case "StandingOrderAttack":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        // Reads targetType case-insensitively; a type matching neither branch
                        // leaves the group's orders unchanged.
                        StandingOrderAttackType attackType = (StandingOrderAttackType)Enum.Parse(typeof(StandingOrderAttackType), commandData.parameterData.getValue("targetType"), true);

                        if (attackType == StandingOrderAttackType.ItemGroup)
                        {
                            string missionItemGroupNameToAttack = commandData.parameterData.getValue("itemGroupToAttack");
                            MissionItemGroup missionItemGroupToAttack = mission.missionItemGroups[missionItemGroupNameToAttack];
                            JobQueueItem newOrder = new JobQueueItem(Job.Attack);
                            newOrder.setTargets(missionItemGroupToAttack.getGameObjects());
                            missionItemGroup.setStandingOrder(newOrder);
                        }

                        // ByRule targets every active ship of the given faction, falling back to
                        // id 0, that matches the rule, taken at the moment the command runs.
                        if (attackType == StandingOrderAttackType.ByRule)
                        {
                            int targetFactionId;
                            if(!int.TryParse(commandData.parameterData.getValue("faction"), out targetFactionId))
                            {
                                targetFactionId = 0;
                            }
                            int targetFaction = targetFactionId;
                            Faction targetCommandFaction = mission.state.campaignPackage.factionData.getById(targetFaction);

                            // An empty shipData means no type filter; any other name is looked up
                            // as ShipData.
                            string shipDataToAttackName = commandData.parameterData.getValue("shipData");
                            ShipData shipDataToAttack = null;
                            if (shipDataToAttackName != "")
                            {
                                shipDataToAttack = GameDataGlobal.find<ShipData>(shipDataToAttackName);
                            }

                            JobQueueItem newOrder = new JobQueueItem(Job.Attack);

                            // With no ShipData, targets are ships whose weight class comes after
                            // Station in the WeightClass enum; this also covers a name that find
                            // does not resolve.
                            if(shipDataToAttack == null)
                            {
                                newOrder.setTargets(mission.location.getAllActiveShips(targetCommandFaction).Where(x => x.getGameData<ShipData>().weightClass > WeightClass.Station).Select(x => x.ops.gameObject).ToList());
                            }
                            else
                            {
                                // With a ShipData, only ships with the same prefab name are
                                // targeted, whatever their weight class.
                                newOrder.setTargets(mission.location.getAllActiveShips(targetCommandFaction).Where(x => x.getPrefabName() == shipDataToAttack.getPrefabName()).Select(x => x.ops.gameObject).ToList());
                            }
                            
                            missionItemGroup.setStandingOrder(newOrder);
                        }

                        break;
                    }
                // Like the item-group branch of StandingOrderAttack but with a Capture job; the
                // target key is also itemGroupToAttack.
                case "StandingOrderCapture":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        string missionItemGroupNameToAttack = commandData.parameterData.getValue("itemGroupToAttack");
                        MissionItemGroup missionItemGroupToAttack = mission.missionItemGroups[missionItemGroupNameToAttack];

                        JobQueueItem newOrder = new JobQueueItem(Job.Capture);
                        newOrder.setTargets(missionItemGroupToAttack.getGameObjects());
                        missionItemGroup.setStandingOrder(newOrder);

                        break;
                    }
                // Gives the group a standing Guard order whose targets are the guarded group's
                // current game objects.
                case "StandingOrderGuard":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        string missionItemGroupNameToGuard = commandData.parameterData.getValue("itemGroupToGuard");
                        MissionItemGroup missionItemGroupToGuard = mission.missionItemGroups[missionItemGroupNameToGuard];

                        JobQueueItem newOrder = new JobQueueItem(Job.Guard);
                        newOrder.setTargets(missionItemGroupToGuard.getGameObjects());
                        missionItemGroup.setStandingOrder(newOrder);

                        break;
                    }
                // Sends the group to a fixed point derived from the target group's current
                // positions.
                case "StandingOrderMove":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        string missionItemGroupNameTarget = commandData.parameterData.getValue("itemGroupToMoveTo");
                        MissionItemGroup missionItemGroupTarget = mission.missionItemGroups[missionItemGroupNameTarget];

                        JobQueueItem newOrder = new JobQueueItem(Job.MoveToPosition);
                        // Positions are read once when the command runs and fixed into the order,
                        // so it does not follow the target group as it moves.
                        newOrder.setTargetFixed(VectorAverage.get(missionItemGroupTarget.getGameObjects().Select(x => x.transform.position).ToList()));
                        missionItemGroup.setStandingOrder(newOrder);

                        break;
                    }
                // Replaces the group's standing order with one whose job is Job.None.
                case "StandingOrderStop":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        JobQueueItem newOrder = new JobQueueItem(Job.None);
                        missionItemGroup.setStandingOrder(newOrder);

                        break;
                    }
                // Recharges one group's modules and, when asked, every module on the outfitting
                // stations of this location's links.
                case "RechargeModules":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        // The group is optional here: an unknown or absent name skips the group
                        // step without error.
                        if (mission.missionItemGroups.ContainsKey(missionItemGroupName))
                        {
                            mission.missionItemGroups[missionItemGroupName].rechargeModules();
                        }

                        // rechargeAllStationModules defaults to false when missing or unreadable.
                        bool rechargeModulesForAllGlobalHangars;
                        if(!bool.TryParse(commandData.parameterData.getValue("rechargeAllStationModules"), out rechargeModulesForAllGlobalHangars))
                        {
                            rechargeModulesForAllGlobalHangars = false;
                        }
                        if(rechargeModulesForAllGlobalHangars)
                        {
                            for(int i = 0; i < mission.location.links.Count; i++)
                            {
                                // Links that getOutfittingStation(null) reports with no station
                                // are skipped.
                                ShipStock station = mission.location.links[i].getOutfittingStation(null);
                                if(station != null)
                                {
                                    List<ModuleStock> modules = station.getAllAttached<ModuleStock>().Values.ToList();
                                    for(int j = 0; j < modules.Count; j++)
                                    {
                                        modules[j].setToCharged();
                                    }
                                }
                            }
                        }

                        break;
                    }
                // Destroys the named group over destroyPeriod, which defaults to 1 when missing or
                // unreadable.
                case "DestroyItemGroup":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = mission.missionItemGroups[missionItemGroupName];

                        float destroyPeriod;
                        if (!float.TryParse(commandData.parameterData.getValue("destroyPeriod"), out destroyPeriod))
                        {
                            destroyPeriod = 1f;
                        }

                        missionItemGroup.destroy(destroyPeriod);

                        break;
                    }
                // Plays a timeline cutscene anchored to a wormhole or to the group's first spawned
                // ship.
                case "PlaySimpleCutscene":
                    {
                        string missionItemGroupName = commandData.parameterData.getValue("itemGroup");
                        MissionItemGroup missionItemGroup = null;
                        if (mission.missionItemGroups.ContainsKey(missionItemGroupName))
                        {
                            missionItemGroup = mission.missionItemGroups[missionItemGroupName];
                        }
                        StarSystem sourceWormhole = mission.location.starMap.findByRefName(commandData.parameterData.getValue("sourceWormhole"));

                        
                        GameObject parentTarget = null;
                        // The wormhole wins when it resolves and has a local wormhole object;
                        // otherwise the first created ship of the group is used, and with neither
                        // the target stays null.
                        if (sourceWormhole != null && sourceWormhole.localWormhole != null)
                        {
                            parentTarget = sourceWormhole.localWormhole;
                        }
                        else if (missionItemGroup != null)
                        {
                            List<OperationsControl> createdShips = missionItemGroup.getCreatedShipOps();
                            if (createdShips.Count > 0)
                            {
                                parentTarget = createdShips[0].gameObject;
                            }
                        }


                        // The asset is loaded through the mission by name; the warning text shows
                        // the timeline folder the name is expected under.
                        string cutSceneName = commandData.parameterData.getValue("cutScene");

                        var cutScene = mission.loadAsset<TimelineAsset>(cutSceneName);
                        // A missing asset is only logged; the event below is skipped, but the
                        // command still finishes and runs its afterExecute chain.
                        if (cutScene == null)
                        {
                            Service<ConsoleController>.GetInstance().logWarning("Couldn't load Animation/Timeline/Missions/" + cutSceneName);
                        }

                        // Both flags use bool.Parse, so unreadable values throw even when the
                        // cutscene failed to load.
                        bool parentToItem = bool.Parse(
                            commandData.parameterData.getValue("parentToItem"));
                        bool skipTime = bool.Parse(
                            commandData.parameterData.getValue("skipTime"));

                        if (cutScene != null)
                        {
                            Service<SupervisorService>.GetInstance().events.FireSimpleCutsceneCommand(cutScene, parentTarget, parentToItem, skipTime);
                        }

                        break;
                    }
                // Same loading and warning as PlaySimpleCutscene, but with no anchor object; the
                // mission's animation tracks go to the event instead.
                case "PlayCutscene":
                    {
                        string cutSceneName = commandData.parameterData.getValue("cutScene");

                        var cutScene = mission.loadAsset<TimelineAsset>(cutSceneName);
                        if (cutScene == null)
                        {
                            Service<ConsoleController>.GetInstance().logWarning("Couldn't load Animation/Timeline/Missions/" + cutSceneName);
                        }

                        bool skipTime = bool.Parse(
                            commandData.parameterData.getValue("skipTime"));

                        if (cutScene != null)
                        {
                            Service<SupervisorService>.GetInstance().events.FireCutsceneCommand(cutScene, skipTime, mission.animationTracks);
                        }

                        break;
                    }
                // Highlights or unhighlights a named tutorial element; highlighted must read as
                // true or false or bool.Parse throws.
                case "TutorialSetElementHighlight":
                    {
                        string elementName = commandData.parameterData.getValue("elementName");

                        bool highlighted = bool.Parse(
                            commandData.parameterData.getValue("highlighted"));

                        Service<SupervisorService>.GetInstance().events.FireTutorialElementHighlight(
                            elementName, highlighted, "");

                        break;
                    }
                // Shows or hides a named tutorial element; visibility uses bool.Parse here, unlike
                // SetHudSprite's TryParse.
                case "TutorialSetElementVisibility":
                    {
                        string elementName = commandData.parameterData.getValue("elementName");

                        bool visibility = bool.Parse(
                            commandData.parameterData.getValue("visibility"));

                        Service<SupervisorService>.GetInstance().events.FireTutorialElementVisiblity(
                            elementName, visibility);

                        break;
                    }
                // Turns tutorial guided mode on or off; unreadable values mean off.
                case "TutorialSetGuidedMode":
                    {
                        bool guidedMode;
                        if(!bool.TryParse(commandData.parameterData.getValue("guidedMode"), out guidedMode))
                        {
                            guidedMode = false;
                        }

                        Service<SupervisorService>.GetInstance().events.FireTutorialSetGuidedMode(guidedMode);

                        break;
                    }
                // Forwards the whole command to tutorial message listeners, as the mission message
                // cases do.
                case "TutorialMessage":                
                Service<SupervisorService>.GetInstance().events.FireTutorialMessage(mission, commandData);
                break;
            }

            // Callers pass false to run only this command without its follow-ups.
            if (includeAfterExecute)
            {
                // Follow-up nodes run in list order after the branch has finished, so each sees
                // the effects of this command and of the nodes before it.
                for (int i = 0; i < commandData.afterExecute.Count; i++)
                {
                    mission.nodeDispatcher(commandData.afterExecute[i]);
                }
            }
        }
        
    }
}
