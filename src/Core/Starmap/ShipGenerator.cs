using System;
using JALNERO.Data;
using UnityEngine;
using static JALNERO.Data.StarmapData.StarSystemData;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Starmap
{
    /// <summary>
    /// Class to handle spawning ships after a turn. Uses ItemGroupData to request ships to be spawned in. This is usually done in a fleet of their own designated faction.
    /// </summary>
    public class ShipGenerator
    {
        int nextTurnActivation;
        int turnInterval;    //The number of turns between each fleet spawn
        int turnIntervalRandom;    //The number of turns by which the interval may randomly differ from the actual interval time

        bool active;
        bool initialised;

        Faction fleetFaction;  //The faction the spawned fleet will belong to. New fleet is made every time.
        float scale = 1;   //Proportion to scale up the spawns.
        bool onlyIfVisible = true;

        StarSystem location;
        State state;
        ItemGroupData fleet = new ItemGroupData();
        int iterationCount = 1;

        /// <summary>
        /// For creating a new ShipGenerator from Mission data.
        /// </summary>
        /// <param name="missionData"></param>
        public ShipGenerator(MissionData missionData, StarSystem location)
        {
            state = location.starMap.state;
            this.location = location;

            this.turnInterval = missionData.generateShipsTurns;
            turnIntervalRandom = missionData.generateShipsTurnsRandomise;

            onlyIfVisible = missionData.generateShipsOnlyIfVisible;
            scale = missionData.generateShipsScale;

            fleetFaction = state.campaignPackage.factionData.getById(missionData.generateShipsFleetFactionId);

            // The fleet group is referenced, not copied, so it is shared with the mission data.
            fleet = missionData.generateShipsFleet;

            initialised = true;
        }

        /// <summary>
        /// For loading an existing ShipGenerator from save data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="location"></param>
        public ShipGenerator(ShipGeneratorData data, StarSystem location)
        {
            state = location.starMap.state;
            this.location = location;

            nextTurnActivation = data.nextTurnActivation;
            turnInterval = data.turnInterval;
            turnIntervalRandom = data.turnIntervalRandom;

            scale = data.scale;
            onlyIfVisible = data.onlyIfVisible;

            fleetFaction = state.campaignPackage.factionData.getById(data.fleetFactionId);

            fleet = data.fleet;
            iterationCount = data.iterationCount;

            this.active = data.active;
            this.initialised = data.initialised;
        }

        public ShipGenerator() { }

        public ShipGeneratorData getData()
        {
            // fleetFaction must be non-null here, and fleet is stored by reference.
            ShipGeneratorData data = new ShipGeneratorData()
            {
                nextTurnActivation = this.nextTurnActivation,
                turnInterval = this.turnInterval,
                turnIntervalRandom = this.turnIntervalRandom,

                scale = this.scale,
                onlyIfVisible = this.onlyIfVisible,

                fleetFactionId = this.fleetFaction.factionId,

                fleet = this.fleet,
                iterationCount = this.iterationCount,

                active = this.active,
                initialised = this.initialised,
            };

            return data;
        }

        public bool isActive()
        {
            return active;
        }

        public bool isInitialised()
        {
            return initialised;
        }

        public void update()
        {
            if (!active)
            {
                //Activation test based on visibility
                bool visible = location.isVisible(state.factionStates.localPlayerFaction);
                // Once active, the generator stays active. Visibility is only checked until it
                // first triggers.
                if (visible || onlyIfVisible == false)
                {
                    active = true;
                    setNextTurn();
                }
            }

            //Check for turn progress
            if (active && state.turn == nextTurnActivation)
            {
                // The count is incremented before spawning, so the first fleet already uses
                // iterationCount 2 when starting from 1.
                iterationCount++;
                spawnFleet();
                setNextTurn();
            }
        }

        void spawnFleet()
        {
            // The constructor registers the fleet at the location through setLocation, so it
            // exists on the map even though no reference is kept here.
            StarFleet newFleet = new StarFleet(location, fleetFaction);
            //Each entry in fleet gives a ShipPresetData and a count. We spawn them in, increasing by the iteration count if WITHIN that group too.

            for (int i = 0; i < fleet.items.Count; i++)
            {
                // The iteration count scales the size of every group, not just the whole fleet.
                // With scale 0.5, iterationCount 3 and a base count of 2, Math.Round(1.5) gives 2
                // (banker's rounding), so 4 ships spawn.
                int spawnCount = (int)Math.Round(iterationCount * scale) + fleet.items[i].count;

                for (int c = 0; c < spawnCount; c++)
                {
                    Debug.Log("CREATE:" + fleet.items[i].shipPresetData.shipPrefabName);

                    ShipStock spawn = new ShipStock(fleet.items[i].shipPresetData, fleetFaction, location, this.state, "", false);
                    // The status is set before add(), so add() has nothing in the new fleet to
                    // copy the status from.
                    spawn.setStatus(StockItemStatus.Active);
                    spawn.arrivedFrom = location;
                    newFleet.add(spawn);
                }
            }
        }

        void setNextTurn()
        {
            // Random.Range with int arguments excludes the upper bound, so the offset runs from
            // -turnIntervalRandom to turnIntervalRandom-1. With turnInterval 5 and
            // turnIntervalRandom 2 the next spawn lands 3 to 6 turns ahead.
            nextTurnActivation = state.turn + turnInterval + UnityEngine.Random.Range(0 - turnIntervalRandom, turnIntervalRandom);

            // A random offset at least as large as the interval could put the spawn on this turn
            // or earlier, and update() only fires on an exact turn match, so the generator would
            // never fire again. Clamping to one turn ahead keeps it live.
            if (getTurnsUntilSpawn() < 1)
            {
                nextTurnActivation = state.turn + 1;
            }
        }

        /// <summary>
        /// Returns nextTurnActivation - State.turn
        /// </summary>
        /// <returns></returns>
        public int getTurnsUntilSpawn()
        {
            return nextTurnActivation - state.turn;
        }
    }
}
