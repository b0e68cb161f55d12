/*
 * Turns one mission script command into the data that a message box shows. The constructor chooses
 * a TutorialMessage or a MissionMessage by command name, builds it from the command's parameters,
 * and sets showDuration from any attached audio. getTitle and getSprite then resolve the speaker's
 * name and portrait from the message's source: a mission item group, a ship found in the mission
 * location by faction and weight class, or a named special source. The command data is kept in cd
 * so the message can be exported and rebuilt later.
 */
using JALNERO.Core;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Commands;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using JALNERO.Database.Localization;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.UI.Animation;
using TMPro;
using UnityEngine.UI;
using System;

namespace JALNERO.UI.Tactical.MissionMessages
{
    public class MissionMessageForUI
    {
        public Mission mission;
        public DFScriptController.CommandData cd;
        public MissionMessage mm;
        public TutorialMessage tm;
        /// <summary>
        /// Seconds to keep the message on screen; it stays 0 when there is no audio, and the
        /// manager then uses its own default.
        /// </summary>
        public float showDuration=0;
        /// <summary>
        /// Cache for find(); it is set only when a matching ship is found, so a failed search runs
        /// again on the next call.
        /// </summary>
        ShipStock foundShip = null;

        public MissionMessageForUI(Mission mission, DFScriptController.CommandData cd)
        {
            this.mission = mission;
            this.cd = cd;
            // Only one of tm or mm is filled, depending on the command name.
            if (cd.command == "TutorialMessage")
            {
                this.tm = createHydratedTutorialMessage(this.cd);
                if(tm.messageAudioFile!=null)
                {
                    // Audio length plus one second, e.g. a 4.5 second clip gives 5.5 seconds.
                    this.showDuration = tm.messageAudioFile.length+1;
                }
            }
            else
            {
                this.mm = createHydratedMissionMessage(this.cd);
                if (mm.messageAudioFile != null)
                {
                    this.showDuration = mm.messageAudioFile.length+1;
                }
            }

        }


        /// <summary>
        /// Resolution order: a custom name wins; otherwise the item group's localized display name,
        /// or its refName when the display name is empty; for FindShip sources, the found ship's
        /// localized display name or the special title. Any case that resolves nothing yields an
        /// empty string.
        /// </summary>
        public string getTitle()
        {
            if (mm.useCustomName)
            {
                return mm.customName;
            }
            else
            {
                switch (mm.sourceType)
                {
                    case MissionMessageSource.ItemGroup:
                        if (mm.itemGroup != null)
                        {
                            if (mm.itemGroup.displayName != "")
                            {
                                // The key is the mission's translation key for the group plus
                                // "/displayName"; the group's unlocalized display name is passed
                                // as the second argument.
                                return Localize.GetText(mission.missionData.getMissionItemGroupTranslationKey(mm.itemGroup.refName) + "/displayName", mm.itemGroup.displayName);
                            }
                            else
                            {
                                return mm.itemGroup.refName;
                            }
                        }
                        break;
                    case MissionMessageSource.FindShip:
                        if (isFind())
                        {
                            ShipStock ship = find();
                            if (ship != null)
                            {
                                ShipData sd = ship.getGameData<ShipData>();
                                return Localize.GetText(sd.getTranslationKey("displayName"), sd.displayName);
                            }
                        }
                        else if (isSpecial())
                        {
                            return getSpecialTitle();
                        }
                        break;
                }
            }
            return "";
        }

        /// <summary>
        /// Portrait resolution: SelectPortrait returns the sprite loaded from the command;
        /// UseSource uses the rendered sprite of the item group's first created ship, the found
        /// ship's rendered sprite, or the special icon. The result is null when nothing matches.
        /// </summary>
        public Sprite getSprite()
        {
            switch (mm.portraitSource)
            {
                case MissionMessagePortraitSource.UseSource:
                    switch (mm.sourceType)
                    {
                        case MissionMessageSource.ItemGroup:
                            // The group must already have created at least one ship; the ship at
                            // index 0 is used.
                            if (mm.itemGroup != null && mission.missionItemGroups[mm.itemGroup.refName].createdShips.Count > 0)
                            {
                                return mission.missionItemGroups[mm.itemGroup.refName].createdShips[0].getGameData<ShipData>().renderedSprite;
                            } 
                            break;
                        case MissionMessageSource.FindShip:
                            if(isFind())
                            {
                                ShipStock ship = find();
                                if (ship != null)
                                {
                                    return ship.getGameData<ShipData>().renderedSprite;
                                }
                            }
                            else if(isSpecial())
                            {
                                return getSpecialSprite();
                            }
                            break;
                    }
                    break;
                case MissionMessagePortraitSource.SelectPortrait:
                    return mm.messagePortrait;
            }
            return null;
        }

        /// <summary>
        /// sourceFilter is a colon-separated string whose first part selects the mode, e.g.
        /// "special:fleetcommand" makes isSpecial true and isFind false.
        /// </summary>
        public bool isFind()
        {
            return mm.sourceFilter.Split(':')[0] == "find";
        }

        public bool isSpecial()
        {
            return mm.sourceFilter.Split(':')[0] == "special";
        }

        /// <summary>
        /// Expects a filter of the form find:&lt;faction id&gt;:&lt;WeightClass name&gt;; the id is
        /// parsed as an int and the name with Enum.Parse, which throws when it isn't a member name.
        /// Every active ship in the mission location is checked, so when several match, the last
        /// one in the list is kept.
        /// </summary>
        public ShipStock find()
        {
            if (foundShip == null)
            {
                string[] filterParts = mm.sourceFilter.Split(':');

                WeightClass wc = (WeightClass)System.Enum.Parse(typeof(WeightClass), filterParts[2]);
                Data.Faction faction =JALNERO.Service<SupervisorService>.GetInstance().match.state.campaignPackage.factionData.getById(int.Parse(filterParts[1]));

                IList<ShipStock> ships = ShipStock.getStock(mission.location.activeShips);

                for(int i=0;i< ships.Count;i++)
                {
                    if(ships[i].getFaction() == faction && ships[i].getGameData<ShipData>().weightClass ==wc)
                    {
                        foundShip = ships[i];
                    }
                }
            }
            return foundShip;
        }

        /// <summary>
        /// Only the special name fleetcommand, compared case-insensitively, has an icon; any other
        /// name returns null.
        /// </summary>
        public Sprite getSpecialSprite()
        {
            string[] filterParts = mm.sourceFilter.Split(':');

            switch(filterParts[1].ToLower())
            {
                case "fleetcommand":
                    return JALNERO.Service<IconService>.GetInstance().getFleetCommandMessageIcon();
            }
            return null;
        }

        /// <summary>
        /// Same lookup as getSpecialSprite, but an unrecognized name gives "Unknown" rather than an
        /// empty title.
        /// </summary>
        public string getSpecialTitle()
        {
            string[] filterParts = mm.sourceFilter.Split(':');

            switch (filterParts[1].ToLower())
            {
                case "fleetcommand":
                    return "Fleet Command";
            }
            return "Unknown";
        }


        /// <summary>
        /// Builds a MissionMessage from one of three command layouts: MissionMessageLegacy, whose
        /// speaker is an item group; MissionMessageLegacyCustom, whose speaker is found through a
        /// source filter; or the full layout, where every field comes from a named parameter. Both
        /// legacy layouts use the source's own name and portrait and set no button or trigger.
        /// </summary>
        public MissionMessage createHydratedMissionMessage(DFScriptController.CommandData commandData)
        {
            MissionMessage mm = new MissionMessage();

            if(commandData.command=="MissionMessageLegacy")
            {
                mm.sourceType = MissionMessageSource.ItemGroup;
                // Item groups are matched by refName; if several share it the last one wins, and
                // no match leaves itemGroup unset.
                for (int j = 0; j < mission.missionData.itemGroups.Count; j++)
                {
                    if (commandData.parameterData.getValue("itemGroup") == mission.missionData.itemGroups[j].refName)
                    {
                        mm.itemGroup = mission.missionData.itemGroups[j];
                    }
                }
                // An empty filter makes both isFind and isSpecial false.
                mm.sourceFilter = "";
                mm.useCustomName = false;
                mm.customName = "";
                mm.portraitSource = MissionMessagePortraitSource.UseSource;
                mm.messageText = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
                // The audio parameter is read only when more than two parameters are stored, so a
                // legacy command without it loads no audio.
                if (commandData.parameterData.parameters.Count > 2)
                {
                    mm.messageAudioFile = mission.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));
                }
            }
            else if(commandData.command=="MissionMessageLegacyCustom")
            {
                mm.sourceType = MissionMessageSource.FindShip;
                mm.itemGroup = null;
                // messageSource becomes the filter that getTitle and getSprite split on colons.
                mm.sourceFilter = commandData.parameterData.getValue("messageSource");
                mm.useCustomName = false;
                mm.customName = "";
                mm.portraitSource = MissionMessagePortraitSource.UseSource;
                mm.messageText = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
                if (commandData.parameterData.parameters.Count > 2)
                {
                    mm.messageAudioFile = mission.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));
                }
            }
            else
            {
                // Enum.Parse throws when the value isn't a member name, here and for
                // portraitSource, as does bool.Parse for useCustomName.
                mm.sourceType = (MissionMessageSource)System.Enum.Parse(typeof(MissionMessageSource), commandData.parameterData.getValue("sourceType"));

                for (int j = 0; j < mission.missionData.itemGroups.Count; j++)
                {
                    if (commandData.parameterData.getValue("itemGroup") == mission.missionData.itemGroups[j].refName)
                    {
                        mm.itemGroup = mission.missionData.itemGroups[j];
                    }
                }

                mm.sourceFilter = commandData.parameterData.getValue("sourceFilter");
                mm.useCustomName = bool.Parse(commandData.parameterData.getValue("useCustomName"));
                // customName is localized even when useCustomName is false; getTitle ignores it
                // then.
                mm.customName = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/customName", commandData.parameterData.getValue("customName"));

                mm.portraitSource = (MissionMessagePortraitSource)System.Enum.Parse(typeof(MissionMessagePortraitSource), commandData.parameterData.getValue("portraitSource"));
                mm.messagePortrait = mission.loadAsset<Sprite>(commandData.parameterData.getValue("messagePortrait"));

                mm.messageText = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
                mm.messageAudioFile = mission.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));

                // The trigger is matched by refName; the manager uses it to close the message once
                // the trigger leaves the incomplete state.
                for (int j = 0; j < mission.missionData.triggers.Count; j++)
                {
                    if (commandData.parameterData.getValue("relatesToTrigger") == mission.missionData.triggers[j].refName)
                    {
                        mm.relatesToTrigger = mission.missionData.triggers[j];
                    }
                }

                bool showButton;
                // Unlike useCustomName, the button flags fall back to false when missing or
                // unparsable.
                if (!bool.TryParse(commandData.parameterData.getValue("showButton"), out showButton))
                {
                    showButton = false;
                }
                mm.showButton = showButton;

                mm.buttonText = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/buttonText", commandData.parameterData.getValue("buttonText"));

                bool closeOnButtonPress;
                if (!bool.TryParse(commandData.parameterData.getValue("closeOnButtonPress"), out closeOnButtonPress))
                {
                    closeOnButtonPress = false;
                }
                mm.closeOnButtonPress = closeOnButtonPress;
            }
            return mm;
        }

        /// <summary>
        /// Tutorial messages carry only text, optional audio, a related trigger and an optional
        /// button; the audio is read when more than one parameter is stored.
        /// </summary>
        public TutorialMessage createHydratedTutorialMessage(DFScriptController.CommandData commandData)
        {
            TutorialMessage mm = new TutorialMessage();


            mm.messageText = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/messageText", commandData.parameterData.getValue("messageText"));
            if (commandData.parameterData.parameters.Count > 1)
            {
                mm.messageAudioFile = mission.loadAsset<AudioClip>(commandData.parameterData.getValue("messageAudioFile"));
            }

            for (int j = 0; j < mission.missionData.triggers.Count; j++)
            {
                if (commandData.parameterData.getValue("relatesToTrigger") == mission.missionData.triggers[j].refName)
                {
                    mm.relatesToTrigger = mission.missionData.triggers[j];
                }
            }

            bool showButton;
            if (!bool.TryParse(commandData.parameterData.getValue("showButton"), out showButton))
            {
                showButton = false;
            }
            mm.showButton = showButton;

            var txt = Localize.GetText(mission.missionData.getCommandTranslationKey(commandData.refName) + "/params/buttonText", commandData.parameterData.getValue("buttonText"));
            mm.buttonText = txt;

            return mm;
        }
    }
}
