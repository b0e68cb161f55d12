/*
 * Rebuilds the list of location effects for a star system. Previous rows are destroyed, then one
 * LocationEffectItem is cloned from the hidden template for each effect. Each is given the effect
 * plus the ShipData of the system's station, or null when getStation returns none.
 */
using UnityEngine;
using JALNERO.Core.Starmap;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using System.Collections.Generic;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class LocationEffectList : MonoBehaviour
    {
        List<LocationEffectItem> listItems = new List<LocationEffectItem>();

        public LocationEffectItem locationEffectItemTemplate;

        public void Awake()
        {
            // Hidden so only clones show.
            locationEffectItemTemplate.gameObject.SetActive(false);
        }

        public void init(StarSystem location)
        {
            //setup and init
            for (int i = 0; i < listItems.Count; i++)
            {
                Destroy(listItems[i].gameObject);
            }
            listItems.Clear();

            ShipStock ss = location.getStation(null, false);
            ShipData shipData = null;
            if (ss != null)
            {
                shipData = ss.getGameData<ShipData>();
            }

            // Rows follow the order of location.locationEffects.
            for (int i = 0; i < location.locationEffects.Count; i++)
            {
                LocationEffectItem lei = UIController.createFromTemplate<LocationEffectItem>(locationEffectItemTemplate.gameObject, true, true);
                lei.init(location.locationEffects[i], shipData);
                listItems.Add(lei);
            }
        }
    }
}
