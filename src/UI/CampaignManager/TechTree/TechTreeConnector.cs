/*
 * Draws the line linking a tech tree parent item to its child. init stores both items, takes the
 * scale from the transform of the nearest parent CanvasScaler (1,1 if there is none), and
 * positions the line. updatePosition picks the straight or bent graphic from the horizontal
 * offset, mirrors the line for negative offsets, sizes rt to the gap, and places it at the child's
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.TechTree
{
    public class TechTreeConnector : MonoBehaviour {
        public RectTransform rt;

        private Vector3 normalScale = new Vector3(1, 1, 1);
        private Vector3 mirroredScale = new Vector3(-1, 1, 1);

        public GameObject lineWithBend;
        public GameObject lineStraight;

        public TechTreeUIItem parentItem;
        private RectTransform parentRt;
        public TechTreeUIItem childItem;

        private CanvasScaler canvasScaler;
        private bool canvasScaleFound = false;
        public Vector2 scale;

        private float parentHeight;
        private float xDifference;
        #region public methods

        public void init(TechTreeUIItem parentItem, TechTreeUIItem childItem) {

            this.parentItem = parentItem;
            this.childItem = childItem;

            if(canvasScaler == null) {
                canvasScaler = gameObject.GetComponentInParent<CanvasScaler>();
            }

            if(canvasScaler != null) {
                canvasScaleFound = true;
            } else {
                canvasScaleFound = false;
            }

            if(canvasScaleFound) {
                // Vector3 localScale is narrowed to a Vector2, which drops z.
                scale = canvasScaler.transform.localScale;
            } else {
                scale = new Vector2(1, 1);
            }

            updatePosition();
        }

        public void updatePosition() {
            // The parent RectTransform is looked up once and cached.
            if(parentRt == null) {
                parentRt = parentItem.GetComponent<RectTransform>();
            }
            parentHeight = parentRt.sizeDelta.y;

            // Dividing world-space positions by the canvas scale gives canvas units. Only scale.x
            // is used, here and for the vertical gap below.
            xDifference = (parentItem.transform.position.x - childItem.transform.position.x) / scale.x;
            // Offsets under 16 units count as aligned. For example, with a parent at x 110, a
            // child at x 100 and scale 1, the offset is 10, so the straight line is shown with
            // width 0.
            if(Mathf.Abs(xDifference) < 16f) {
                xDifference = 0f;
                // SetActive is called only when the current state differs from the wanted one.
                if(lineWithBend.activeSelf || !lineStraight.activeSelf) {
                    lineWithBend.SetActive(false);
                    lineStraight.SetActive(true);
                }
            } else if(!lineWithBend.activeSelf || lineStraight.activeSelf) {
                lineWithBend.SetActive(true);
                lineStraight.SetActive(false);

            }

            // A negative offset means the child lies to the right of the parent, so the line is
            // flipped horizontally.
            if(xDifference < 0) {
                if(rt.localScale != mirroredScale) {
                    rt.localScale = mirroredScale;
                }
            } else if(rt.localScale != normalScale) {
                rt.localScale = normalScale;
            }

            // The height is the vertical gap minus the parent's height. For example, with a parent
            // at y 300, a child at 100, scale 1 and a parent height of 80, the height is 120.
            rt.sizeDelta = new Vector2(Mathf.Abs(xDifference), ((parentItem.transform.position.y - childItem.transform.position.y) / scale.x) - parentHeight);

            if(rt.position != childItem.transform.position) {
                rt.position = childItem.transform.position;
            }
        }

        #endregion public methods


    }
}
