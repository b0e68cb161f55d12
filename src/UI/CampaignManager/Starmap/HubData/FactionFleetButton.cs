/*
 * Links hovering over a fleet to the route lines on the star map. Entering shows only this fleet's
 * routes on the hub of the selected star system, and leaving clears all routes and puts back the
 * routes of the selected fleets.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// UI Button for StarFleet selection.
    /// </summary>
    public class FactionFleetButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public FactionFleet myFleet;
        public HubDataManager hubDataManager;
        
        public void OnPointerClick(PointerEventData data)
        {
        }

        public void OnPointerEnter(PointerEventData data)
        {
            // Without a manager there is no star map to reach, so hovering does nothing.
            if (this.hubDataManager != null)
            {
                this.hubDataManager.starMap.findHub(this.hubDataManager.getSelectedStarSystem()).showSpecificFleetRouteLines(this.myFleet.fleet);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (this.hubDataManager != null)
            {
                // Clears every route first, so the selected fleets' lines are drawn again on an
                // empty map.
                this.hubDataManager.starMap.findHub(this.hubDataManager.getSelectedStarSystem()).removeAllFleetRouteLines();
                this.hubDataManager.starMap.findHub(this.hubDataManager.getSelectedStarSystem()).showSelectedFleetRouteLines();
            }
        }
    }
}
