/*
 * Decides when a campaign command runs. A command with zero delay is parsed at once, unless it
 * carries the requires-manager attribute while the game is not in Manager mode; such commands are
 * queued, and a callback registered to run the queue when the manager loads. A command with any
 * other delay becomes a ScheduleItem due at the current turn plus the rounded delay, and update
 * parses and removes items once state.turn reaches that turn.
 */
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using static JALNERO.Data.DFScript.DFScriptController;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns
{
    public class CommandScheduler
    {
        public CommandParser commandParser;
        public Campaign campaign;

        public List<ScheduleItem> scheduledItems;
        public List<ScheduleItem> itemsToRemove;
        public List<CommandData> itemsAwaitingManagerLoad;

        public CommandScheduler(Campaign newCampaign)
        {
            campaign = newCampaign;
            commandParser = new CommandParser(campaign);
            scheduledItems = new List<ScheduleItem>();
            itemsToRemove = new List<ScheduleItem>();
            itemsAwaitingManagerLoad = new List<CommandData>();
        }

        public void run(CommandData commandData)
        {
            // This is an exact comparison, so a delay of 0.4 is scheduled. It rounds to 0 and
            // therefore runs on the next update.
            if(commandData.delay == 0)
            {
                if(campaign.campaignData.commandHasAttribute<Core.Attributes.CampaignCommandRequiresManagerAttribute>(commandData.command) &&
                    Service<SupervisorService>.GetInstance().getGameMode() != SupervisorService.GameMode.Manager)
                {
                    Debug.Log("Delaying execution of command until manager has loaded");
                    itemsAwaitingManagerLoad.Add(commandData);
                    // One callback is registered per queued command. The first callback to run
                    // handles and clears the whole queue, so any later ones find it empty.
                    Service<SupervisorService>.GetInstance().registerCallbackOnManagerLoad(runCommandsQueuedForManager);
                }
                else
                {
                    commandParser.parse(commandData);
                }
            }
            else
            {
                schedule(commandData);
            }
        }

        void schedule(CommandData commandData)
        {
            scheduledItems.Add(new ScheduleItem(commandData, campaign));
        }

        public void runCommandsQueuedForManager()
        {
            for (int i = 0; i < itemsAwaitingManagerLoad.Count; i++)
            {
                Debug.Log(itemsAwaitingManagerLoad[i].command);
                commandParser.parse(itemsAwaitingManagerLoad[i]);
            }
            itemsAwaitingManagerLoad.Clear();
        }

        /// <summary>
        /// Due items are parsed directly, without the manager-mode check that run applies. Removal
        /// happens in a second loop because removing while indexing forward would skip items. The
        /// loop re-reads Count, so an item scheduled by a command parsed here is checked in the
        /// same pass and runs at once if it is already due.
        /// </summary>
        public void update()
        {
            itemsToRemove.Clear();
            for (int i = 0; i < scheduledItems.Count; i++)
            {
                if (scheduledItems[i].startTime <= campaign.state.turn)
                {
                    commandParser.parse(scheduledItems[i].commandData);
                    itemsToRemove.Add(scheduledItems[i]);
                }
            }
            for (int i = 0; i < itemsToRemove.Count; i++)
            {
                scheduledItems.Remove(itemsToRemove[i]);
            }
        }

        public class ScheduleItem
        {
            public int startTime;
            public CommandData commandData;

            public ScheduleItem(CommandData newCommandData, Campaign campaign)
            {
                // Mathf.RoundToInt rounds halves to the even number. Example: at turn 10, a delay
                // of 2.6 gives start turn 13, and a delay of 2.5 gives 12.
                startTime = campaign.state.turn + Mathf.RoundToInt(newCommandData.delay);
                commandData = newCommandData;
            }
        }
    }
}
