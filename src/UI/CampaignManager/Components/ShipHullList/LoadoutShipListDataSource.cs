/*
 * Supplies the hull list with the ships the local player's faction has unlocked in the match's
 * tech state. Only hulls that have at least one slot are kept.
 */
using JALNERO.UI.Common;
using JALNERO.Data;
using JALNERO.Service;
using System.Collections.Generic;

namespace JALNERO.UI.CampaignManager.Components.ShipHullList
{
    public class LoadoutShipListDataSource : ShipHullListDataSourceBase
    {
        public override List<ShipData> getData()
        {
            // Looks up the supervisor service twice: once for the tech state, and once for the
            // local faction that is passed into it.
            var availabeShips = ServiceLocator.GetInstance<JALNERO.Core.Supervisor.SupervisorService>().match.state.tech.getAllUnlockedShips(ServiceLocator.GetInstance<JALNERO.Core.Supervisor.SupervisorService>().match.state.factionStates.localPlayerFaction);
            var resultShips = new List<ShipData>();
            for (int i = 0;i < availabeShips.Count; i++)
            {
                // A hull with zero slots is dropped, and the order of the unlocked list is kept.
                if(availabeShips[i].slots.Count > 0)
                {
                    resultShips.Add(availabeShips[i]);
                }
            }
            return resultShips;
        }
    }
}
