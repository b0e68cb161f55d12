using JALNERO;
using JALNERO.Console;
using JALNERO.UI.Utility;
using Defective.JSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Glide;
using GlideUtils;

namespace JALNERO.UI.Utility {
    /// <summary>
    /// Moves the content of a ScrollRect by about one visible page of cells per click, using a
    /// Glide tween.
    /// </summary>
    internal class ScrollButton : MonoBehaviour, IPointerClickHandler {
        public enum Direction
        {
            Horizontal,
            Vertical
        }
        public int cellSize;
        private int stepSize;
        public Direction direction = Direction.Vertical;
        public ScrollRect forScrollRect;
        public bool scrollDown = true;
        public Tweener tweener;
        // Start is called before the first frame update
        void Start() {
            this.tweener = new Tweener();
        }

        // Update is called once per frame
        void Update() {
            // Unscaled time keeps the scroll moving while the game is paused.
            this.tweener.Update(Time.unscaledDeltaTime);
            // Page size in whole cells less one, taken from the ScrollRect width or height to
            // match the direction. For example width 500 with cellSize 100 gives 4 cells, or 400 units.
            // cellSize 0 gives an infinite result before the cast.
            Rect scrollArea = ((RectTransform)forScrollRect.transform).rect;
            this.stepSize = (int)Mathf.Floor((this.direction == Direction.Horizontal ? scrollArea.width : scrollArea.height)/(float)cellSize) - 1;
            if (this.stepSize < 0) this.stepSize = 0;
            // Negative when scrollDown is false, so the same button type scrolls the other way.
            if (!this.scrollDown) this.stepSize = 0 - this.stepSize;
        }
        public void OnPointerClick(PointerEventData data) {
            Vector3 desiredPos = forScrollRect.content.localPosition;
            int movementAmount = this.stepSize * this.cellSize;
            if (this.direction == ScrollButton.Direction.Horizontal) {
                desiredPos.x += movementAmount;
            }
            else {
                desiredPos.y += movementAmount;
            }
            // Stops any running scroll on the content so fast clicks don't pile up tweens.
            this.tweener.TargetCancel(forScrollRect.content);
            // Glide Animation Engine
            GlideVector3.TweenVector3(this.tweener, forScrollRect.content, "localPosition", desiredPos, 0.2f);
        }
    }
}
