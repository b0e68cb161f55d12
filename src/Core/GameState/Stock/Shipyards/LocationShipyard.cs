/*
 * A shipyard tied to a star system rather than a station ship, which stores its own faction. It
 * offers one station-class build entry, no modules, no confirm step and no loadout costs, and
 * overrides the view values.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.Data.GameState;

namespace JALNERO.Core.GameState.Stock.Shipyards
{
    public class LocationShipyard : GenericShipyard
    {
        private StarSystem location;
        private List<BuildData> buildData;
        /// <summary>
        /// Stays null until updateFaction finds a single owner or setFaction assigns one.
        /// </summary>
        private Faction f = null;

        public LocationShipyard(StarSystem location, State state)
        {
            this.location = location;
            this.state = state;
            // The single entry is the station weight class at normal rate, on the map, and is
            // returned whatever includeUnpowered says.
            this.buildData = new List<BuildData>() { new BuildData()
            {
                buildRateMultiplier = 1f,
                offMap = false,
                weightClass = WeightClass.Station
            } };
        }
        
        public override List<ModuleStock> getShipyardModules()
        {
            return new List<ModuleStock>();
        }
        
        public override List<BuildData> getBuildData(bool includeUnpowered = true)
        {
            return this.buildData;
        }

        public override StarSystem getLocation()
        {
            return this.location;
        }
        
        /// <summary>
        /// Only a system with exactly one owner changes the faction; zero or several owners leave
        /// the previous faction in place.
        /// </summary>
        public override void updateFaction()
        {
            List<Faction> factions = this.location.getOwners();
            if (factions.Count == 1)
                this.f = factions[0];
        }

        public override Faction getFaction()
        {
            return this.f;
        }

        public override void setFaction(Faction newFaction)
        {
            this.f = newFaction;
        }

        public override UnityEngine.Sprite getImage()
        {
            return null;
        }

        public override bool includeConfirmStep()
        {
            return false;
        }
        
        public override bool includeLoadoutCosts()
        {
            return false;
        }
        public override float getRadiusViewModifier()
        {
            return 2.5f;
        }
        public override float getHeightViewModifier()
        {
            return 0.15f;
        }
        public override float getViewAngle()
        {
            return 100f;
        }
    }
}
