/*
 * Screen-space marker for one targettable part of a ship. It follows the part's projected
 * position, shows its hull bar, and angles a leader line from the part toward the ship's screen
 * position. ShipUIManager calls setSubsystem before Start, which then reads the part's name and
 * starting hull. Each LateUpdate repositions the marker and decides whether its contents show,
 * based on camera side, hover, ship UI state and recent hull change. Once the part is gone, the
 * marker destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core;
using JALNERO.Core.Tactical.Ship;
using TMPro;
using JALNERO.Data;
using JALNERO.Core.Tactical;
using JALNERO.Core.Events.Args;

namespace JALNERO.UI.Tactical.ShipUI
{
    public class TurretUI : MonoBehaviour {

        public ITargettablePart partController;
        public OperationsControl ops;
        public ShipUI shipUI;

        public Image healthBar;
        public Image angledLine;
        public Image line;
        public Image healthBarOuter;
        public TextMeshProUGUI label;
        public Image missionTargetDestroy;

        Transform cameraTransform;
        public GameObject inner;

        /// <summary>
        /// The part's hull object, or null when the part has no hull; in that case the bar and
        /// damage timing are skipped.
        /// </summary>
        public Hull h;
        public RectTransform rt;

        /// <summary>
        /// Starts as (1, -1), so the first updateAngle sets rotation and offsets only if the part's
        /// quadrant differs from this one.
        /// </summary>
        Vector2 currentAngle = new Vector2 (1, -1);
        Vector2 lineStartPos = new Vector2(0, 0);
        /// <summary>
        /// Offsets as laid out in the prefab, captured in Start; updateAngle mirrors them per
        /// quadrant.
        /// </summary>
        Vector2 healthBarOuterStartPos = new Vector2 (0, 0);

        /// <summary>
        /// Any change from this value, damage or repair, sets hullDamageChangeHideAt to now plus
        /// hullDamageChangeTime, which keeps the contents visible for 2 seconds by default.
        /// </summary>
        public float hullAtLastCheck;
        public float hullDamageChangeHideAt;
        public float hullDamageChangeTime = 2f;
        public TacticalSceneService sceneService;

        void Start () {
            rt = (RectTransform)transform;
            sceneService = Service<TacticalSceneService>.GetInstance();

            lineStartPos = line.rectTransform.localPosition;
            healthBarOuterStartPos = healthBarOuter.rectTransform.localPosition;

            cameraTransform = sceneService.getCamera().transform;
            GameData data = partController.getGameData();
            if (data != null) {
                label.text = Database.Localization.Localize.GetText(data.getTranslationKey("displayName"), data.displayName);
            }

            if (partController != null && h != null) {
                hullAtLastCheck = h.getHull();
            }
        }

        void updateMissionIcons(bool amInFrontOfCamera) {
            if (!amInFrontOfCamera) {
                if (missionTargetDestroy.gameObject.activeSelf) {
                    missionTargetDestroy.gameObject.SetActive(false);
                }
            }
            else {
                // While visible, the icon follows the ship's amDestroyTurretsTarget flag, and
                // SetActive is called only when the state actually differs.
                if (missionTargetDestroy.gameObject.activeSelf != ops.missionInfo.amDestroyTurretsTarget) {
                    missionTargetDestroy.gameObject.SetActive(ops.missionInfo.amDestroyTurretsTarget);
                }
            }
        }

        void LateUpdate() {
            // Casting to Component makes the comparison use Unity's overloaded null check, which
            // also catches a destroyed part.
            if ((Component)partController != null) {
                Vector2 meScreenCoords = sceneService.getCamera().WorldToScreenPoint(partController.getGameObject().transform.position);
                rt.position = meScreenCoords;

                Vector2 shipScreenCoords = sceneService.getCamera().WorldToScreenPoint(ops.gameObject.transform.position);

                if (h != null) {
                    // Example: a hull of 150 out of 600 gives a quarter-filled bar, colored by
                    // Colors.getBarColor for hull bars.
                    float percent = (float)h.getHull() / (float)h.getMaxHull();
                    healthBar.fillAmount = percent;
                    healthBar.color = Colors.getBarColor(percent, Bars.Hull);
                }

                bool inFront = amInFrontOfCamera();
                updateState(inFront);
                updateAngle (meScreenCoords, shipScreenCoords);
                updateMissionIcons(inFront);
            }
            else {
                GameObject.Destroy(gameObject);
            }
        }

        public void setSubsystem (OperationsControl ops, ITargettablePart p, JALNERO.UI.Tactical.ShipUI.ShipUI shipUI) {
            partController = p;
            this.ops = ops;
            this.shipUI = shipUI;
            h = null;
            IHasHull hasHull = p as IHasHull;
            if (hasHull != null) {
                h = hasHull.getHullObject();
            }
        }

        bool amInFrontOfCamera() {
            // A negative dot product between the camera-to-part vector and the camera's forward
            // means the part is behind the camera, where WorldToScreenPoint still returns a
            // mirrored point.
            if (Vector3.Dot(partController.getGameObject().transform.position - GameManager.mainCamera.transform.position, GameManager.mainCamera.transform.forward) < 0) {
                //Off screen.
                return false;
            }
            return true;
        }

        public void updateState (bool inFrontOfCamera) {
            if (partController != null && h != null && hullAtLastCheck != h.getHull()) {
                hullAtLastCheck = h.getHull();
                hullDamageChangeHideAt = Time.time + hullDamageChangeTime;
            }

            // Behind the camera the contents are hidden. Otherwise a recent hull change always
            // shows them, and hover does too when the ship UI is active.
            if (!inFrontOfCamera) {
                inner.SetActive(false);
            }
            else {
                if (shipUI.isActive()) {
                    if (shipUI.isActiveFromMouse || hullDamageChangeHideAt > Time.time) {
                        inner.SetActive(true);
                    }
                    else {
                        inner.SetActive(false);
                    }
                }
                else {
                    if (hullDamageChangeHideAt > Time.time) {
                        inner.SetActive(true);
                    }
                    else {
                        inner.SetActive(false);
                    }
                }
            }

            // The label follows highlighting only for parts that implement IHighlightable; other
            // parts keep their label as it is.
            if (partController is IHighlightable) {
                if (((IHighlightable)partController).isHighlighted()) {
                    label.gameObject.SetActive(true);
                }
                else {
                    label.gameObject.SetActive(false);
                }
            }
        }


        /// <summary>
        /// The sign on each axis picks a quadrant, and a tie counts as negative. A part up and to
        /// the right of the ship gives (1, 1), a 45 degree line and unflipped offsets. Down and to
        /// the left gives (-1, -1), 225 degrees and both offsets negated.
        /// </summary>
        public void updateAngle (Vector2 me, Vector2 ship) {
            Vector2 newAngle = Vector2.zero;
            if (me.y > ship.y) {
                newAngle.y = 1;
            }
            else {
                newAngle.y = -1;
            }

            if (me.x > ship.x) {
                newAngle.x = 1;
            }
            else {
                newAngle.x = -1;
            }

            // Rotation and offsets are rewritten only when the quadrant changes.
            if (newAngle != currentAngle) {
                currentAngle = newAngle;
                if (currentAngle.x>0 && currentAngle.y>0) {
                    angledLine.rectTransform.rotation = Quaternion.Euler(new Vector3 (0, 0, 45));
                }
                else if (currentAngle.x < 0 && currentAngle.y>0) {
                    angledLine.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 135));
                }
                else if (currentAngle.x < 0 && currentAngle.y < 0) {
                    angledLine.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 225));
                }
                else {
                    angledLine.rectTransform.rotation = Quaternion.Euler(new Vector3(0, 0, 315));
                }

                line.rectTransform.localPosition = Vector2.Scale(lineStartPos, currentAngle);
                healthBarOuter.rectTransform.localPosition = Vector2.Scale(healthBarOuterStartPos, currentAngle);
            }
            
        }

        /// <summary>
        /// Handler for mission condition changes; it refreshes the destroy-target icon without
        /// waiting for the next LateUpdate.
        /// </summary>
        public void missionStateChangeHandler(object sender, MissionConditionArgs e) {
            updateMissionIcons(amInFrontOfCamera());
        }
    }
}
