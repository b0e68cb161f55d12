/*
 * Describes a filter over ship stock by faction, location and status, and applies it to a list of
 * ShipStock in run. Each setter replaces its criterion and clears the cached index string, which
 * getIndexString rebuilds on demand as a key naming every criterion, so callers can use it to look
 * up stored results. make only forces that key to be built. An empty or null criterion list
 * matches everything, and run always drops demo and destroyed items.
 */
using System.Collections.Generic;
using System.Text;
using JALNERO.Core.Starmap;
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock

{
    public class ShipStockSearch
    {
        // make string to see if we have done this cached searches
        private string indexString = null;

        private StringBuilder indexStringBuilder;

        private List<Faction> faction = new List<Faction>();
        private List<StarSystem> location = new List<StarSystem>();
        private List<StockItemStatus> status = new List<StockItemStatus>();
        private StockItemSort sort = StockItemSort.Null;
        private StockItemSortDir sortDir = StockItemSortDir.Null;

        /// <summary>
        /// Filled by run from lists with exactly one entry, so a lone criterion is tested by direct
        /// comparison instead of a Contains scan.
        /// </summary>
        private Faction searchSingleFaction;
        private bool searchUseSingleFaction = false;

        private StarSystem searchSingleLocation;
        private bool searchUseSingleLocation = false;

        private StockItemStatus searchSingleStatus;
        private bool searchUseSingleStatus = false;

        public ShipStockSearch()
        {
        }

        /// <summary>
        /// Faction and location go through the list overloads, while status goes through the
        /// single-value overload.
        /// </summary>
        public ShipStockSearch(List<Faction> faction, List<StarSystem> starSystem, StockItemStatus status)
        {
            setFaction(faction);
            setLocation(starSystem);
            setStatus(status);
        }

        public void make()
        {
            getIndexString();
        }

        public void setFaction(Faction faction)
        {
            if (faction != null)
            {
                // A single faction gets a new one-entry list; null instead clears the current list
                // in place, which also empties a list a caller handed in earlier through the list
                // overload.
                this.faction = new List<Faction>() {faction};
            }
            else
            {
                this.faction.Clear();
            }

            indexString = null;
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to it alter this search without
        /// clearing the cached index string.
        /// </summary>
        public void setFaction(List<Faction> faction)
        {
            if (faction != null)
            {
                this.faction = faction;
            }
            else
            {
                this.faction.Clear();
            }

            indexString = null;
        }

        public void setLocation(StarSystem location)
        {
            if (location != null)
            {
                this.location = new List<StarSystem>() {location};
            }
            else
            {
                this.location.Clear();
            }

            indexString = null;
        }

        public void setLocation(List<StarSystem> location)
        {
            if (location != null)
            {
                this.location = location;
            }
            else
            {
                this.location.Clear();
            }

            indexString = null;
        }

        public void setStatus(StockItemStatus status)
        {
            // Even StockItemStatus.Null becomes a one-entry list, which run then compares as a
            // real status.
            this.status = new List<StockItemStatus>() {status};
            indexString = null;
        }

        public void setStatus(List<StockItemStatus> status)
        {
            // Null is ignored here, keeping the old status filter and index string, unlike the
            // faction and location setters, which clear on null.
            if (status != null)
            {
                this.status = status;
                indexString = null;
            }
        }

        /// <summary>
        /// Joins faction names, location names, statuses, sort and sort direction with underscores,
        /// writing null for each empty part. For example, one faction named A, no locations and
        /// status Active give A_null_Active_null_null. Names inside one part have no separator, so
        /// the key depends on list order.
        /// </summary>
        public string getIndexString()
        {
            if (indexString == null)
            {
                indexStringBuilder = new StringBuilder();
                if (faction != null && faction.Count > 0)
                {
                    for (int i = 0; i < faction.Count; i++)
                    {
                        indexStringBuilder.Append(faction[i].name);
                    }
                }
                else
                {
                    indexStringBuilder.Append("null");
                }

                indexStringBuilder.Append("_");
                if (location != null && location.Count > 0)
                {
                    for (int i = 0; i < location.Count; i++)
                    {
                        indexStringBuilder.Append(location[i].name);
                    }
                }
                else
                {
                    indexStringBuilder.Append("null");
                }

                indexStringBuilder.Append("_");
                if (status != null && status.Count > 0)
                {
                    for (int i = 0; i < status.Count; i++)
                    {
                        indexStringBuilder.Append(status[i].ToString());
                    }
                }
                else
                {
                    indexStringBuilder.Append("null");
                }


                indexStringBuilder.Append("_");
                if (sort != StockItemSort.Null)
                {
                    indexStringBuilder.Append(sort.ToString());
                }
                else
                {
                    indexStringBuilder.Append("null");
                }

                indexStringBuilder.Append("_");
                if (sortDir != StockItemSortDir.Null)
                {
                    indexStringBuilder.Append(sortDir.ToString());
                }
                else
                {
                    indexStringBuilder.Append("null");
                }

                indexString = indexStringBuilder.ToString();
            }

            return indexString;
        }

        public List<ShipStock> run(List<ShipStock> allItems)
        {
            // The single-value shortcuts are recomputed on every run because the lists may have
            // changed since the last one.
            searchSingleFaction = null;
            searchUseSingleFaction = false;
            if (faction != null && faction.Count == 1)
            {
                searchSingleFaction = faction[0];
                searchUseSingleFaction = true;
            }

            searchSingleLocation = null;
            searchUseSingleLocation = false;
            if (location != null && location.Count == 1)
            {
                searchSingleLocation = location[0];
                searchUseSingleLocation = true;
            }

            searchSingleStatus = StockItemStatus.Null;
            searchUseSingleStatus = false;
            if (status != null && status.Count == 1)
            {
                searchSingleStatus = status[0];
                searchUseSingleStatus = true;
            }

            var returnItems = new List<ShipStock>();

            for (int i = 0; i < allItems.Count; i++)
            {
                var s = allItems[i];
                var found = true;
                // The first failing test rejects the item. For faction, location and status it
                // compares against the stored single value when the list has one entry; otherwise
                // it requires membership only when the list is non-empty. For example, a list of
                // two factions rejects a ship whose faction is in neither.
                if (s.isDemoItem())
                {
                    found = false;
                }
                else if (s.isDestroyed())
                {
                    found = false;
                }
                else if (searchUseSingleFaction && searchSingleFaction != s.getFaction()
                         || !searchUseSingleFaction && faction != null && faction.Count > 0 &&
                         !faction.Contains(s.getFaction()))
                {
                    found = false;
                }
                else if (searchUseSingleLocation && searchSingleLocation != s.getLocation()
                         || !searchUseSingleLocation && location != null && location.Count > 0 &&
                         !location.Contains(s.getLocation()))
                {
                    found = false;
                }
                else if (searchUseSingleStatus && searchSingleStatus != s.getStatus()
                         || !searchUseSingleStatus && status != null && status.Count > 0 && !status.Contains(s.getStatus()))
                {
                    found = false;
                }

                if (found)
                {
                    returnItems.Add(s);
                }
            }

            return returnItems;
        }
    }
}
