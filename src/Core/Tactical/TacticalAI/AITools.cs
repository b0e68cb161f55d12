/*
 * Summarises fleets for the tactical AI: per flight mode, the damage rate of turrets that can
 * target it and the total hull of ships in it, and groups ships into squads. init must run first,
 * because every method reads the static flightModes array and the turret method reuses the static
 * targetTypes dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;

namespace JALNERO.Core.Tactical.TacticalAI {
    public class AITools {
        public static FlightModes[] flightModes;
        public static Dictionary<FlightModes, float> targetTypes;

        /// <summary>
        /// Fills flightModes with every FlightModes value and gives targetTypes one zero entry per
        /// mode, so indexing by any mode later finds a key.
        /// </summary>
        public static void init() {
            flightModes = (FlightModes[])Enum.GetValues(typeof(FlightModes));
            targetTypes = new Dictionary<FlightModes, float>();
            for (int i = 0; i < flightModes.Length; i++) {
                targetTypes.Add(flightModes[i], 0);
            }
        }

        /// <summary>
        /// Returns the shared static dictionary, not a copy, so the next call overwrites values a
        /// caller still holds.
        /// </summary>
        public static Dictionary<FlightModes, float> getTurretTargetTypesFromShips(List<OperationsControl> ships) {
            for (int i = 0; i < flightModes.Length; i++) {
                targetTypes[flightModes[i]] = 0;
            }

            for (int i = 0; i < ships.Count; i++) {
                List<TurretStock> turretList = ships[i].databaseShip.shipStock.getAllAttached<TurretStock>().Values.ToList();
                for (int t = 0; t < turretList.Count; t++) {

                    TurretData turretData = turretList[t].getGameData<TurretData>();
                    WeaponData weaponData = GameDataGlobal.find<WeaponData>(turretData.weaponIntName);

                    float fireRate = turretData.fireRate;
                    float projectilesPerShot = turretData.magazineSize;
                    float reloadTime = turretData.reloadTime;
                    // fireRate is multiplied by the shot count, so it works as time per shot; with
                    // magazineSize 10, fireRate 0.5 and reloadTime 5 a full cycle lasts 10.
                    float shootSequenceTimer = (projectilesPerShot * fireRate) + reloadTime;
                    // Damage per unit time over one cycle: with damage 20 in that example, 10 × 20
                    // / 10 gives 20, which is added to each mode the turret will target.
                    float turretPower = (projectilesPerShot * weaponData.effectToOther.damage) / shootSequenceTimer;
                    for (int tgt = 0; tgt < turretData.willTarget.Count; tgt++) {
                        targetTypes[turretData.willTarget[tgt]] += turretPower;
                    }
                }
            }
            return targetTypes;
        }


        /// <summary>
        /// Builds a new dictionary on each call; two ships of one flight mode with hull 100 and 50
        /// give that mode 150, and other modes stay 0.
        /// </summary>
        public static Dictionary<FlightModes, float> getShipTypesAndArmour(List<OperationsControl> ships) {
            Dictionary<FlightModes, float> shipTypes = new Dictionary<FlightModes, float>();
            int flightModeCount = flightModes.Length;
            for (int i = 0; i < flightModeCount; i++) {
                shipTypes.Add(flightModes[i], 0);
            }
            for (int i = 0; i < ships.Count; i++) {
                shipTypes[ships[i].shipData.flightMode] += ships[i].shipData.hull;
            }

            return shipTypes;
        }


        public static List<Squad> createSquads(List<List<OperationsControl>> shipsByGroup) {
            List<Squad> squadList = new List<Squad>();

            for (int i = 0; i < shipsByGroup.Count; i++) {
                squadList.Add(new Squad(shipsByGroup[i]));
            }

            return squadList;
        }
    }
}
