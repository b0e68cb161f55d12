/*
 * Describes one job for an AI fleet: building ships, attacking or defending a star system. A task
 * starts with either a candidate list or one fixed destination. AssignToFleet binds the fleet and
 * the chosen destination, TaskComplete reports when the job is done or can no longer go on, and
 * the Matches overloads compare tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Starmap;

namespace JALNERO.Core.Campaign.AI {
    public class FleetTask {
        public List<Data.ShipData> taskBuildItem;
        public StarSystem taskDestination;
        /// <summary>
        /// Only the list constructor fills this; tasks made with a single destination keep it
        /// empty, so their candidate check in Matches is always false.
        /// </summary>
        public List<StarSystem> candidateLocations = new List<StarSystem>();
        public TaskType taskType;
        public StarFleet assignedTo;
        public bool assigned;

        public enum TaskType {
            Build,
            Attack,
            Defend
        }

        /// <summary>
        /// Copies both lists, so the caller's later changes do not reach the task; taskDestination
        /// stays null until AssignToFleet picks one.
        /// </summary>
        public FleetTask(TaskType taskType, List<Data.ShipData> taskBuildItem, List<StarSystem> taskDestination) {
            this.taskType = taskType;
            this.candidateLocations = new List<StarSystem>(taskDestination);
            this.taskBuildItem = new List<Data.ShipData>(taskBuildItem);
        }

        /// <summary>
        /// Keeps the caller's build list itself rather than a copy.
        /// </summary>
        public FleetTask(TaskType taskType, List<Data.ShipData> taskBuildItem, StarSystem taskDestination) {
            this.taskType = taskType;
            this.taskDestination = taskDestination;
            this.taskBuildItem = taskBuildItem;
        }

        public void AssignToFleet(StarFleet fleet, StarSystem chosenTaskDestination) {
            assignedTo = fleet;
            assigned = true;
            this.taskDestination = chosenTaskDestination;
        }

        public Boolean TaskComplete() {
            switch (taskType) {
                case TaskType.Build:
                    if (taskDestination != null) {
                        // Done once getStation with no faction returns a station at the
                        // destination, or its shipyard returns a build order.
                        if (taskDestination.getStation(null, false) != null || taskDestination.shipyard.getBuildOrder() != null) {
                            return true;
                        }
                    }

                    break;
                case TaskType.Attack:
                    if (assignedTo.location == taskDestination) {
                        return true;
                    }

                    break;
                case TaskType.Defend:
                    // Defend ends when the destination holds no station for the fleet's own
                    // faction.
                    if (taskDestination != null && taskDestination.getStation(assignedTo.getFaction(), false) == null) {
                        return true;
                    }

                    break;
            }

            //else check task has fleet, if so check fleet is alive with atleast 1 ship
            if (assigned) {
                if (assignedTo == null || assignedTo.ships.Count == 0 || (assignedTo.getPath() == null && assignedTo.location != taskDestination)) {
                    //if no ships are left, or the path ended away from the destination, assume complete so new task can be found
                    return true;
                }
            }

            return false;
        }

        internal bool Matches(FleetTask newTask) {
            // The build lists are compared by reference, so two lists built separately never match
            // even with equal contents.
            if (taskBuildItem == newTask.taskBuildItem && taskDestination == newTask.taskDestination && taskType == newTask.taskType) {
                return true;
            }

            return false;
        }

        internal bool Matches(TaskType checkTaskType, Data.ShipData checkTaskBuildItem, StarSystem checkTaskDestination = null) {
            // Because && binds tighter than ||, this holds when the build list contains the ship
            // and the destination equals the given system, or when the system is a candidate and
            // the type agrees; for example, an Attack task with candidates A and B matches
            // (Attack, any ship, B).
            if (taskBuildItem.Contains(checkTaskBuildItem) && taskDestination == checkTaskDestination || candidateLocations.Contains(checkTaskDestination) && taskType == checkTaskType) {
                return true;
            }


            return false;
        }
    }
}
