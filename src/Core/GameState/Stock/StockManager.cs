/*
 * Builds static ShipStockSearch filters that other code runs against stock lists. init fills the
 * turret, ship and module dictionaries with one active local player search each, and needs a match
 * set on SupervisorService. mapInit rebuilds per-map searches for the given star systems, split by
 * player, enemy and world faction and by active or hyperspace status, plus player searches over
 * every star system. Each search calls make, so its index string is ready before first use.
 */
using System.Collections.Generic;
using JALNERO.Core.Supervisor;
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock

{
    public class StockManager
    {
        /// <summary>
        /// These stay null until mapInit runs.
        /// </summary>
        public static ShipStockSearch activePlayerShips;
        public static ShipStockSearch activeEnemyShips;
        public static ShipStockSearch activeNeutralShips;
        public static ShipStockSearch activeShips;

        public static ShipStockSearch hyperspacePlayerShips;
        public static ShipStockSearch hyperspaceShips;

        public static ShipStockSearch allPlayerShips;
        public static ShipStockSearch allPlayerShipsHyperspace;

        public static Dictionary<string, ShipStockSearch> turretStockSearch =
            new Dictionary<string, ShipStockSearch>();

        public static Dictionary<string, ShipStockSearch> shipStockSearch =
            new Dictionary<string, ShipStockSearch>();

        public static Dictionary<string, ShipStockSearch> moduleStockSearch =
            new Dictionary<string, ShipStockSearch>();

        /// <summary>
        /// Read again from SupervisorService on every init and mapInit call.
        /// </summary>
        public static Match match;

        public static void init()
        {
            match = SupervisorService.GetInstance().match;

            /* TURRETS */
            turretStockSearch = new Dictionary<string, ShipStockSearch>();
            // The empty location list matches every location, because run skips the location test
            // for an empty list, and the index key gets null for that part.
            turretStockSearch.Add("playerActive", new ShipStockSearch());
            turretStockSearch["playerActive"].setFaction(match.state.factionStates.localPlayerFaction);
            turretStockSearch["playerActive"].setLocation(
                new List<Core.Starmap.StarSystem>()); // all locations
            turretStockSearch["playerActive"].setStatus(StockItemStatus.Active);
            turretStockSearch["playerActive"].make();

            /* SHIPS */
            shipStockSearch = new Dictionary<string, ShipStockSearch>();
            // Same criteria as the turret search, but stored under the key player rather than
            // playerActive.
            shipStockSearch.Add("player", new ShipStockSearch());
            shipStockSearch["player"].setFaction(match.state.factionStates.localPlayerFaction);
            shipStockSearch["player"].setLocation(new List<Core.Starmap.StarSystem>()); // all locations
            shipStockSearch["player"].setStatus(StockItemStatus.Active);
            shipStockSearch["player"].make();

            /* MODULES */
            moduleStockSearch = new Dictionary<string, ShipStockSearch>();
            moduleStockSearch.Add("playerActive", new ShipStockSearch());
            moduleStockSearch["playerActive"].setFaction(match.state.factionStates.localPlayerFaction);
            moduleStockSearch["playerActive"].setLocation(
                new List<Core.Starmap.StarSystem>()); // all locations
            moduleStockSearch["playerActive"].setStatus(StockItemStatus.Active);
            moduleStockSearch["playerActive"].make();
        }

        public static void mapInit(List<Core.Starmap.StarSystem> forMap)
        {
            match = SupervisorService.GetInstance().match;

            // Every search is set up as faction, location, status, then make, because each setter
            // clears the index string that make builds.
            activePlayerShips = new ShipStockSearch();
            activePlayerShips.setFaction(match.state.factionStates.localPlayerFaction);
            activePlayerShips.setLocation(forMap);
            activePlayerShips.setStatus(StockItemStatus.Active);
            activePlayerShips.make();

            activeEnemyShips = new ShipStockSearch();
            // With no enemies the list is empty, so this search then matches every faction; a null
            // list clears the faction filter to the same effect.
            activeEnemyShips.setFaction(match.state.factionStates.factionDataCollection.getEnemies(match.state.factionStates.localPlayerFaction));
            activeEnemyShips.setLocation(forMap);
            activeEnemyShips.setStatus(StockItemStatus.Active);
            activeEnemyShips.make(); 

            activeNeutralShips = new ShipStockSearch();
            // If worldFaction is null, setFaction clears the list and the search matches every
            // faction.
            activeNeutralShips.setFaction(match.state.factionStates.worldFaction);
            activeNeutralShips.setLocation(forMap);
            activeNeutralShips.setStatus(StockItemStatus.Active);
            activeNeutralShips.make();

            // No faction is set, so this matches active ships of every faction on the map.
            activeShips = new ShipStockSearch();
            activeShips.setLocation(forMap);
            activeShips.setStatus(StockItemStatus.Active);
            activeShips.make();

            /* now hyperspace search results */
            hyperspacePlayerShips = new ShipStockSearch();
            hyperspacePlayerShips.setFaction(match.state.factionStates.localPlayerFaction);
            hyperspacePlayerShips.setLocation(forMap);
            hyperspacePlayerShips.setStatus(StockItemStatus.Hyperspace);
            hyperspacePlayerShips.make();

            hyperspaceShips = new ShipStockSearch();
            hyperspaceShips.setLocation(forMap);
            hyperspaceShips.setStatus(StockItemStatus.Hyperspace);
            hyperspaceShips.make();
            
            // These two use every star system on the star map instead of forMap. The list itself
            // is stored, so later changes to starSystems change what they match.
            allPlayerShips = new ShipStockSearch();
            allPlayerShips.setFaction(match.state.factionStates.localPlayerFaction);
            allPlayerShips.setLocation(match.state.starMap.starSystems);
            allPlayerShips.setStatus(StockItemStatus.Active);
            allPlayerShips.make();
            
            allPlayerShipsHyperspace = new ShipStockSearch();
            allPlayerShipsHyperspace.setFaction(match.state.factionStates.localPlayerFaction);
            allPlayerShipsHyperspace.setLocation(match.state.starMap.starSystems);
            allPlayerShipsHyperspace.setStatus(StockItemStatus.Hyperspace);
            allPlayerShipsHyperspace.make();
        }
    }
}
