/*
 * Draws a connector between two points as a stretched UI image. Each frame it converts the from
 * and to points into scaled positions and takes the box they span. It then places and sizes the
 * RectTransform to cover that box, and picks one of four corner sprites from the direction of
 * travel and the stalk type. Awake reads the parent CanvasScaler's scale, and Update re-reads it
 * every frame so the line follows canvas rescaling. Start caches the RectTransform that Update
 * resizes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting
{
    public class DiagramLine : MonoBehaviour
    {
        /// <summary>
        /// Update chooses one of these four from whether the target lies left or right of the start
        /// and above or below it, and the mapping differs between vertical and horizontal stalks.
        /// </summary>
        public Sprite diagramLineTL;
        public Sprite diagramLineTR;
        public Sprite diagramLineBL;
        public Sprite diagramLineBR;
        public Image lineImage;
        public Vector2 from;
        public Vector2 to;
        public RectTransform rt;
        public StalkTypes stalkType;
        /// <summary>
        /// When set, the point is taken as already in scaled coordinates and used as is; otherwise
        /// it is multiplied by the canvas scale.
        /// </summary>
        public bool fromIsFromUi = false;
        public bool toIsFromUi = false;
        private CanvasScaler canvasScaler = null;
        private Canvas canvas = null;
        private bool cScalerFound = false;
        private Vector3 cScale;
        private float fromx = 0;
        private float fromy = 0;
        private float tox = 0;
        private float toy = 0;
        private float finalX = 0;
        private float finalY = 0;
        private float width = 0;
        private float height = 0;

        public enum StalkTypes
        {
            Vertical,
            Horizontal
        }

        void Awake()
        {

            canvas = GetComponentInParent<Canvas>().rootCanvas;
            canvasScaler = gameObject.GetComponentInParent<CanvasScaler>();
            // Without a CanvasScaler among the parents the scale stays at one, so points pass
            // through unchanged and sizes are not divided.
            if (canvasScaler != null)
            {
                cScalerFound = true;
                cScale = canvasScaler.transform.localScale;
            }
            else
            {
                cScalerFound = false;
                cScale = new Vector3(1, 1, 1);
            }
        }

        void Start()
        {
            rt = (RectTransform)transform;
        }

        void Update()
        {
            //Update any canvas scaling
            if (cScalerFound)
            {
                cScale = canvasScaler.transform.localScale;
            }

            if (fromIsFromUi)
            {
                fromx = from.x;
                fromy = from.y;
            }
            else
            {
                // Both coordinates are multiplied by the x component of the scale; at a scale of
                // 0.5 the point (200, 100) becomes (100, 50).
                fromx = from.x * cScale.x;
                fromy = from.y * cScale.x;
            }
            if (toIsFromUi)
            {
                tox = to.x;
                toy = to.y;
            }
            else
            {
                tox = to.x * cScale.x;
                toy = to.y * cScale.x;
            }


            // The box starts at the smaller coordinate on each axis: for from (100, 50) and to
            // (40, 80) at scale 1, finalX is 40 with width 60, and finalY is 50 with height 30.
            if (tox < fromx) {
                finalX = tox;
                width = fromx - tox;
            }
            else
            {
                finalX = fromx;
                width = tox - fromx;
            }
            if (toy < fromy) {
                finalY = toy;
                height = fromy - toy;
            }
            else
            {
                finalY = fromy;
                height = toy - fromy;
            }
            //make sure something shows even if the figures are dead on
            if (width < 3)
            {
                width = 3;
            }
            if (height < 3)
            {
                height = 3;
            }



            //move a tiny bit towards target, to make it look better
            if (tox < fromx)
            {
                // Only when the target is left of or below the start is the corner at the target
                // end shifted 2 units inward; in the example above finalX becomes 42 while the
                // width stays 60.
                finalX = tox +2;
            }
            if (toy < fromy)
            {
                finalY = toy + 2;
            }



            // Position is set in world space, then the local z is reset to 0 so the line stays in
            // the canvas plane.
            transform.position = new Vector3(finalX, finalY, 0);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            // The size was measured in scaled units, so it is divided by the scale to get canvas
            // units: a box 60 wide at scale 0.5 gets a sizeDelta width of 120.
            rt.sizeDelta = new Vector2(width * (1 / cScale.x), height * (1 / cScale.x));


            // A vertical stalk tests up or down first. With from (100, 50) and to (40, 80) the
            // target is higher and to the left, so TR is used; a horizontal stalk with the same
            // points gets BL.
            if (stalkType == StalkTypes.Vertical)
            {
                //which image to use
                if (fromy < toy)
                {
                    if (fromx < tox)
                    {
                        lineImage.sprite = diagramLineTL;
                    }
                    else
                    {
                        lineImage.sprite = diagramLineTR;
                    }
                }
                else
                {
                    if (fromx < tox)
                    {
                        lineImage.sprite = diagramLineBL;
                    }
                    else
                    {
                        lineImage.sprite = diagramLineBR;
                    }
                }
            }
            else if (stalkType == StalkTypes.Horizontal)
            {
                //which image to use
                if (fromx < tox)
                {
                    if (fromy < toy)
                    {
                        lineImage.sprite = diagramLineBR;
                    }
                    else
                    {
                        lineImage.sprite = diagramLineTR;
                    }
                }
                else
                {
                    if (fromy < toy)
                    {
                        lineImage.sprite = diagramLineBL;
                    }
                    else
                    {
                        lineImage.sprite = diagramLineTL;
                    }
                }
            }

        }
    }
}
