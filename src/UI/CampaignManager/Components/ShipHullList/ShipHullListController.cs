/*
 * Shows a list of hull buttons built from a pluggable data source and passes the chosen hull to a
 * loadout editor object. updateList takes event arguments and asks the data source for ships. It
 * creates a button from a hidden template for each new non-station ship, and queues for removal
 * the ships that are no longer in the data. Update then destroys the queued buttons on the next
 * frame and drops them from both the dictionary and the selectable list. selectShip records the
 * choice, refreshes every button's highlight, messages the editor and hides this list. The stock
 * and design members of the interface do nothing here.
 */
using JALNERO.Core.Events.Args;
using JALNERO.UI.Common;
using JALNERO.UI.Interfaces;
using JALNERO.Data;
using JALNERO.Core.Supervisor;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Core;
using JALNERO.UI.Animation;
using JALNERO.Core.GameState.Stock;

namespace JALNERO.UI.CampaignManager.Components.ShipHullList
{

    public class ShipHullListController : MonoBehaviour, IShipSelectController
    {
        /// <summary>
        /// Maps each listed ship to its button. updateList compares these keys with fresh data to
        /// decide what to add or queue for removal.
        /// </summary>
        public Dictionary<ShipData, ShipButtonLarge> listedShips = new Dictionary<ShipData, ShipButtonLarge>();
        public GameObject shipListItemTemplate;
        /// <summary>
        /// Ships whose buttons wait for removal. updateList fills it and Update empties it, so
        /// listedShips is never changed while updateList enumerates it with foreach, which a
        /// Dictionary does not allow.
        /// </summary>
        private List<ShipData> toRemove = new List<ShipData>();
        public ShipHullListDataSourceBase dataSource;
        public List<ISelectable> selectables = new List<ISelectable>();
        private ShipData selected;




        /// <summary>
        /// Receives the shipHullSelected message through SendMessage. It may be left null, in which
        /// case a selection only updates state and hides the list.
        /// </summary>
        public GameObject loadoutEditorController;


        private void Awake()
        {
            // Hides the template so that only its clones show as list entries.
            shipListItemTemplate.SetActive(false);
        }


        private void Update()
        {
            for (int i = 0; i < toRemove.Count; i++)
            {
                // updateList never queues a ship twice, so each key is still in listedShips when
                // it is reached here.
                var shipButton = listedShips[toRemove[i]];
                UIController.removeButton(listedShips[toRemove[i]].gameObject);
                selectables.Remove(shipButton);
                listedShips.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }

        /// <summary>
        /// Populate list based on the ships provided by the data source
        /// </summary>
        public void updateList(object sender, GameEventArgs e)
        {

            var data = dataSource.getData();

            for (int i = 0; i < data.Count; i++)
            {
                if (!listedShips.ContainsKey(data[i]))
                {
                    // Stations never get a button, even if the data source returns them.
                    if(!data[i].isStation)
                    {
                        var shipButton = UIController.createFromTemplate(shipListItemTemplate, true).GetComponent<ShipButtonLarge>();
                        selectables.Add(shipButton);
                        shipButton.init(data[i], this);
                        listedShips.Add(data[i], shipButton);
                    }
                }
            }

            //Remove ships that aren't on the list.

            foreach (var item in listedShips)
            {
                // A ship missing from the new data is only queued here, and its button stays
                // visible until the next Update.
                if (data.Contains(item.Key) == false)
                {
                    if (toRemove.Contains(item.Key) == false)
                    {
                        toRemove.Add(item.Key);
                    }
                }
            }


            // If the remembered ship is still listed, selectShip runs again, which re-highlights
            // it and sends it to the editor again. With nothing selected, selectedData is null, no
            // key matches and nothing happens.
            var selectedData = getSelectedShipData();
            foreach (var item in listedShips)
            {
                var key = item.Key;
                if (key == selectedData)
                {
                    selectShip(selectedData);
                }
            }
        }
        /// <summary>
        /// Asks each listed button to redraw its highlight. selectShip calls this after it changes
        /// the selection.
        /// </summary>
        public void updateSelectedStates(object sender, GameEventArgs e)
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                selectables[i].updateHighlightState();
            }
        }

        /// <summary>
        /// Convert the buid list to weightclasses
        /// </summary>
        /// <returns>The weight classes.</returns>
        /// <param name="bdList">Bd list.</param>
        public List<WeightClass> getWeightClasses(List<BuildData> bdList)
        {
            // Collects the distinct weight classes in first-seen order. For example, builds with
            // classes A, B, A give [A, B], and an empty build list gives an empty result.
            List<WeightClass> weightClassList = new List<WeightClass>();


            for (int ii = 0; ii < bdList.Count; ii++)
            {
                if(!weightClassList.Contains(bdList[ii].weightClass))
                {
                    weightClassList.Add(bdList[ii].weightClass);
                }
            }

            return weightClassList;
        }

        /// <summary>
        /// Select a ship hull and pass it on to the loadout editor.
        /// </summary>
        /// <param name="shipData">Ship data.</param>
        public void selectShip(ShipData shipData)
        {
            // The selection is stored before the highlight refresh runs.
            selected = shipData;
            updateSelectedStates(null, null);

            if (loadoutEditorController != null)
            {
                if(shipData != null)
                {
                    Debug.Log("Message: shipHullSelected: "+shipData.displayName);
                }
                else
                {
                    Debug.Log("Message: shipHullSelected: null");
                }
                // SendMessage calls shipHullSelected by name on that object's components. It
                // passes null when no hull is chosen.
                loadoutEditorController.SendMessage("shipHullSelected", shipData);
            }
            // The list hides after every selection, whether or not an editor is set.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The stock and design members are empty or return null, because this list only works with
        /// hull data.
        /// </summary>
        public void selectShip(ShipStock shipStock)
        {
        }

        public ShipData getSelectedShipData()
        {
            return selected;
        }

        public ShipStock getSelectedShip()
        {
            return null;
        }
        public void selectShip(LoadoutData loadoutData)
        {
        }

        public LoadoutData getSelectedDesign()
        {
            return null;
        }
    }
}
