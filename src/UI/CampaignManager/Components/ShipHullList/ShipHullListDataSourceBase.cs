/*
 * An abstract component form of the hull data source, so a scene can plug in any ship list
 * provider.
 */
using System.Collections.Generic;
using JALNERO.UI.Common;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Components.ShipHullList
{
    public abstract class ShipHullListDataSourceBase : MonoBehaviour, IShipHullListDataSource
    {
        public abstract List<ShipData> getData();
    }
}
