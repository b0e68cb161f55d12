/*
 * A shipyard that lives on a station ShipStock and takes location, faction, destroyed state and
 * sprite from it. Its build capability comes from attached modules that carry BuildData plus the
 * station's own offMap entries. hasEnoughPowerForBuild checks that some powered entry matches the
 * weight class of the ship being built. The modules' strategic effects add up to the speed buff
 * used in GenericShipyard's build time.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Data;

namespace JALNERO.Core.GameState.Stock.Shipyards
{
    public class StationShipyard : GenericShipyard
    {
        private ShipStock shipStock;

        public StationShipyard(ShipStock shipStock, State state)
        {
            this.shipStock = shipStock;
            this.state = state;
        }

        /// <summary>
        /// A module counts as a shipyard module when its ModuleData lists any BuildData.
        /// </summary>
        public override List<ModuleStock> getShipyardModules()
        {
            List<ModuleStock> moduleList = shipStock.getAllAttached<ModuleStock>().Values.ToList();
            List<ModuleStock> returnList = new List<ModuleStock>();
            // remove all non shipyard modules
            for (int i = 0; i < moduleList.Count; i++)
            {
                if (moduleList[i].getGameData<ModuleData>().BuildData.Count > 0)
                    returnList.Add(moduleList[i]);
            }
            return returnList;
        }

        /// <summary>
        /// Unpowered modules are skipped only when includeUnpowered is false. The station's own
        /// entries are added only when marked offMap, and power is not checked for them.
        /// </summary>
        public override List<BuildData> getBuildData(bool includeUnpowered = true)
        {
            List<BuildData> returnList = new List<BuildData>();
            List<ModuleStock> moduleList = shipStock.getAllAttached<ModuleStock>().Values.ToList();
            // remove all non shipyard modules
            for (int i = 0; i < moduleList.Count; i++)
            {
                ModuleData mi = moduleList[i].getGameData<ModuleData>();
                if (mi.BuildData.Count > 0)
                {
                    if ( includeUnpowered || moduleList[i].isPowered)
                    for (int j = 0; j < mi.BuildData.Count; j++)
                    {
                        returnList.Add(mi.BuildData[j]);
                    }
                }
            }
            // get main stations buildData
            ShipData gd = shipStock.getGameData<ShipData>();
            if (gd.BuildData.Count > 0)
            {
                for (int i = 0; i < gd.BuildData.Count; i++)
                {
                    if ((gd.BuildData[i]).offMap == true)
                    {
                        returnList.Add(gd.BuildData[i]);
                    }
                }
            }
            return returnList;
        }

        public override StarSystem getLocation()
        {
            return this.shipStock.getLocation();
        }

        public override Faction getFaction()
        {
            return this.shipStock.getFaction();
        }

        /// <summary>
        /// Faction follows the station, so this leaves it unchanged and a faction loaded by
        /// configureFromState has no effect here.
        /// </summary>
        public override void setFaction(Faction newFaction)
        {
            // not allowed
        }

        public override UnityEngine.Sprite getImage()
        {
            return shipStock.getGameData<ShipData>().renderedSprite;
        }

        public override bool includeConfirmStep()
        {
            return true;
        }
        
        public override bool includeLoadoutCosts()
        {
            return true;
        }

        /// <summary>
        /// Sums the ability effects of every shipyard module, powered or not, since
        /// getShipyardModules does not check power.
        /// </summary>
        public override StrategicEffect getStrategicEffectFromModules()
        {
            List<ModuleStock> moduleList = this.getShipyardModules();
            StrategicEffect returnSE = new StrategicEffect();
            for (int i = 0; i < moduleList.Count; i++)
            {
                returnSE.Add(moduleList[i].getGameData<ModuleData>().ability.strategicEffect);
            }
            return returnSE;
        }

        public override bool isDestroyed()
        {
            return this.shipStock.isDestroyed();
        }

        /// <summary>
        /// Uses powered modules plus the station's offMap entries. With no order it returns true;
        /// otherwise at least one entry must share the order ship's weight class. The loop only
        /// logs each comparison.
        /// </summary>
        public override bool hasEnoughPowerForBuild()
        {
            var buildData = getBuildData(false);
            if (buildData != null)
            {
                var bo = getBuildOrder();
                if (bo != null)
                {
                    for (int i = 0; i < buildData.Count; i++)
                    {
                        UnityEngine.Debug.Log(buildData[i].weightClass.ToString() + " vs " +
                                  bo.getBuildShipData().weightClass.ToString());
                    }
                    return (buildData.Count(x => x.weightClass == bo.getBuildShipData().weightClass) > 0);
                }
                return true;
            }

            return true;
        }
    }
}
