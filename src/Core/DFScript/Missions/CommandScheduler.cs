using System.Collections.Generic;
using static JALNERO.Data.DFScript.DFScriptController;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;

namespace JALNERO.Core.DFScript.Missions
{
    /// <summary>
    /// Runs mission commands at once, or holds them until the mission clock reaches the end of
    /// their delay in seconds.
    /// </summary>
    public class CommandScheduler
    {
        public CommandParser commandParser;
        public Mission mission;

        public List<ScheduleItem> scheduledItems;
        public List<ScheduleItem> itemsToRemove;

        public CommandScheduler(Mission newMission)
        {
            mission = newMission;
            commandParser = new CommandParser(mission);
            scheduledItems = new List<ScheduleItem>();
            itemsToRemove = new List<ScheduleItem>();
        }

        public void run(CommandData commandData)
        {
            // Only delay 0 runs now; any other delay is counted in seconds from the current
            // mission time.
            if (commandData.delay == 0)
            {
                commandParser.parse(commandData);
            }
            else
            {
                schedule(commandData);
            }
        }

        void schedule(CommandData commandData)
        {
            scheduledItems.Add(new ScheduleItem(commandData, mission.missionTime + commandData.delay));
        }

        /// <summary>
        /// Mission.update sets the mission time before calling this. Due items are first collected
        /// and then removed, because removing inside the first loop would skip the item after each
        /// removal.
        /// </summary>
        public void update()
        {
            itemsToRemove.Clear();
            for (int i = 0; i < scheduledItems.Count; i++)
            {
                // Uses <=, so an item whose time has already passed still runs at the next update.
                if (scheduledItems[i].startTime <= mission.missionTime)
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

        /// <summary>
        /// Brings every waiting command forward by the skipped seconds, as if the mission clock had
        /// run through them. Commands that become due run at the next update.
        /// </summary>
        public void jumpSeconds(double seconds)
        {
            for (int i = 0; i < scheduledItems.Count; i++)
            {
                scheduledItems[i].startTime -= (float)seconds;
            }
        }

        public List<ScheduledCommandStateData> exportStateData()
        {
            var result = new List<ScheduledCommandStateData>();
            for (int i = 0; i < scheduledItems.Count; i++)
            {
                result.Add(new ScheduledCommandStateData()
                {
                    commandRefName = scheduledItems[i].commandData.refName,
                    startTime = scheduledItems[i].startTime
                });
            }
            return result;
        }

        /// <summary>
        /// Each saved refName must name one of the mission's commands, or the lookup throws.
        /// </summary>
        public void importStateData(List<ScheduledCommandStateData> data)
        {
            scheduledItems.Clear();
            for (int i = 0; i < data.Count; i++)
            {
                scheduledItems.Add(new ScheduleItem(mission.missionCommands[data[i].commandRefName], data[i].startTime));
            }
        }

        public class ScheduleItem
        {
            public float startTime;
            public CommandData commandData;

            public ScheduleItem(CommandData newCommandData, float newStartTime)
            {
                startTime = newStartTime;
                commandData = newCommandData;
            }
        }
    }
}
