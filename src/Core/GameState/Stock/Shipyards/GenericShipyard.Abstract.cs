using System.Collections.Generic;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.GameState.Stock.Shipyards
{
    /// <summary>
    /// The members each kind of shipyard answers for itself: where it is, who owns it and what it
    /// can build.
    /// </summary>
    public abstract partial class GenericShipyard
    {
        public abstract List<ModuleStock> getShipyardModules();

        public abstract List<BuildData> getBuildData(bool includeUnpowered = true);

        public abstract StarSystem getLocation();

        public abstract Faction getFaction();

        public abstract void setFaction(Faction newFaction);

        public abstract Sprite getImage();

        public abstract bool includeConfirmStep();

        public abstract bool includeLoadoutCosts();

        /// <summary>
        /// Shipyards whose faction follows something else, such as their station, have nothing to
        /// update.
        /// </summary>
        public virtual void updateFaction()
        {
        }
    }
}
