/*
 * Runs dragging for a FleetItem. When a drag starts on a local player's ship, the item is moved
 * into a drag slot and centred, the new-fleet drop area is shown, and the static itemBeingDragged
 * is set so drop handlers can find it. While dragging, the item follows the mouse. When the drag
 * ends, the item goes back to its parent and the drop area is hidden. Unity's event system
 * delivers OnDrop before OnEndDrag, so drop handlers still see the active drop area and the item
 * being dragged.
 */
namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    using JALNERO.Core.GameState.Stock;
    using JALNERO.Core.Starmap;
    using JALNERO.Core.Supervisor;
    using JALNERO.Data;

    using UnityEngine;
    using UnityEngine.EventSystems;


    /// <summary>
    /// Script for handling the dragging logic of a FleetItem.
    /// </summary>
    public class FleetItemDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Static, so FleetDropper and FactionFleet can reach the current drag without a reference
        /// to this handler.
        /// </summary>
        public static GameObject itemBeingDragged;
        public StarFleet fleet;
        public FleetDropper fleetDropper;
        public FleetItem fleetItem;

        private Transform originalParent;
        private GameObject dragItem;
        public GameObject dragSlot;
        private Canvas canvas;

        void OnEnable()
        {
        }

        public void init()
        {
            // Stores the parent so OnEndDrag can put the item back.
            this.originalParent = this.fleetItem.gameObject.transform.parent;
            this.fleetItem.gameObject.transform.SetParent(this.dragSlot.transform, false);
            ((RectTransform)this.fleetItem.gameObject.transform).pivot = new Vector2(0.5f, 0.5f);
            this.fleetItem.gameObject.transform.localPosition = Vector3.zero;

            this.gameObject.SetActive(true);
            this.fleetDropper.transform.parent.gameObject.SetActive(true);
            itemBeingDragged = this.gameObject;
            // Caches the root canvas, whose plane distance OnDrag uses as depth.
            this.canvas = this.GetComponentInParent<Canvas>().rootCanvas;
        }

        public void OnBeginDrag(PointerEventData data)
        {
            if (this.fleetItem.factionFleet.faction == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                this.init();
            }
        }

        public void OnDrag(PointerEventData data)
        {
            RectTransform rect = (RectTransform)this.fleetItem.transform;
            
            // Uses the mouse position with the canvas's plane distance as depth, so the point is
            // converted onto the canvas plane.
            Vector3 pos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, this.canvas.planeDistance);
            rect.position = UnityEngine.Camera.main.ScreenToWorldPoint(pos);
        }

        public void OnEndDrag(PointerEventData data)
        {
            // Passing false keeps local layout values, so the parent's layout places the item
            // again.
            this.fleetItem.transform.SetParent(this.originalParent, false);
            this.fleetDropper.transform.parent.gameObject.SetActive(false);
        }
    }
}
