/*
 * Acts as the drop target that splits ships off into a new fleet. Dropping a dragged item creates
 * a StarFleet at the item's location for the item's faction, moves the matching ships from the
 * source fleet into it, rebuilds the source panel and adds a panel for the new fleet.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using System.Collections.Generic;

    using JALNERO.Core.GameState.Stock;
    using JALNERO.Core.Starmap;

    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Drop box for FleetItems.
    /// </summary>
    public class FleetDropper : MonoBehaviour, IDropHandler
    {
        public FactionContainer factionContainer;

        public void OnDrop(PointerEventData data)
        {
            GameObject itemBeingDragged = FleetItemDragHandler.itemBeingDragged;
            Debug.Log(itemBeingDragged);
            var myItem = itemBeingDragged.gameObject.GetComponent<FleetItem>();

            var fleet = new StarFleet(myItem.getLocation(), myItem.getFaction());
            // Takes as many ships as the item's count, matching its ShipData. Both FleetItem init
            // paths set the count to 1.
            List<ShipStock> items = myItem.factionFleet.fleet.getByType(myItem.getCount(), myItem.getShipData());

            fleet.add(items);
            myItem.factionFleet.init();
            this.factionContainer.addFleet(fleet);
            // Hides this drop area's parent, which the drag handler showed at the start of the
            // drag.
            this.transform.parent.gameObject.SetActive(false);
        }
    }
}
