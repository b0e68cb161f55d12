/*
 * Displays one tactical notification as a text line coloured by its type, highlighted on hover
 * and, when clicked, moving the tactical camera to what the notification is about. init sets the
 * text and colour, hides the camera view and decides whether the item is clickable. Hover and
 * click do nothing for items that are not clickable. Removal goes through animatedDestroy, which
 * calls off on the attached IAnimatable.
 */
using System.Collections.Generic;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JALNERO.UI.Animation;

namespace JALNERO.UI.Tactical.TacticalNotifications
{
    public class TacticalNotificationItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public TacticalNotification tacticalNotification;
        public TextMeshProUGUI text;
        public float dieAt;
        public RawImage cameraView;
        private IAnimatable animatableUiElement;
        bool clickable = false;

        /// <summary>
        /// Static fields shared by every item, so changing one affects all later setColour calls;
        /// combat and new-enemy messages use the same red.
        /// </summary>
        public static Color combatMessage = new Color(0.9f, 0.1f, 0.1f);
        public static Color newShipMessage = new Color(0.9f, 0.9f, 0.1f);
        public static Color newEnemyMessage = new Color(0.9f, 0.1f, 0.1f);
        public static Color normalMessage = new Color(0.8f, 0.8f, 0.8f);
        public static Color highlightedMessage = new Color(1f, 1f, 1f);
        /// <summary>
        /// Clickability depends only on focusItem or a non-zero focusLocation; a notification
        /// carrying only otherFocusItems is not clickable, even though the click handler can use
        /// them.
        /// </summary>
        public void init(TacticalNotification tn, float dieAt)
        {
            animatableUiElement = gameObject.GetComponent<IAnimatable>();
            tacticalNotification = tn;
            text.text = tn.text;
            this.dieAt = dieAt;
            cameraView.gameObject.SetActive(false);
            setColour();
            
            //Determine if the notification has anywhere to jump to.
            if (tn.aggregateNotificationData.focusItem != null || tn.aggregateNotificationData.focusLocation != Vector3.zero)
            {
                clickable = true;
            }
        }

        public void animatedDestroy()
        {
            animatableUiElement.off(true);
        }

        /// <summary>
        /// NewShip and AbilityArrived share the yellow, and NewEnemy and ShipUnderAttack share the
        /// red. Unset or any other type falls back to grey.
        /// </summary>
        private void setColour()
        {
            switch (tacticalNotification.aggregateNotificationData.notificationType)
            {
                case TacticalNotificationManager.TacticalNotificationType.NewShip:
                {
                    text.color = newShipMessage;
                    break;
                }

                case TacticalNotificationManager.TacticalNotificationType.NewEnemy:
                {
                    text.color = newEnemyMessage;
                    break;
                }

                case TacticalNotificationManager.TacticalNotificationType.ShipUnderAttack:
                {
                    text.color = combatMessage;
                    break;
                }

                case TacticalNotificationManager.TacticalNotificationType.AbilityArrived:
                {
                    text.color = newShipMessage;
                    break;
                }

                case TacticalNotificationManager.TacticalNotificationType.Unset:
                default:
                {
                    text.color = normalMessage;
                    break;
                }
            }
        }
        
        private void setHoverColour()
        {
            text.color = highlightedMessage;
        }

        /// <summary>
        /// Tries targets in order. First come the other focus ships that currently have an ops
        /// object, framed together; then the focus item; then the focus location, where the camera
        /// focus is cleared before its focus point is moved. Ships whose ops is null are skipped,
        /// and if none remain the click falls back to the next option.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (clickable)
            {
                bool showCamera = false;

                //Take us to the focus area if we can.
                if (tacticalNotification.aggregateNotificationData.otherFocusItems.Count > 0)
                {
                    List<GameObject> focusGameObjects = new List<GameObject>();
                    for (int i = 0; i < tacticalNotification.aggregateNotificationData.otherFocusItems.Count; i++)
                    {
                        if (tacticalNotification.aggregateNotificationData.otherFocusItems[i].ops != null)
                        {
                            focusGameObjects.Add(tacticalNotification.aggregateNotificationData.otherFocusItems[i].ops.gameObject);
                        }
                    }

                    if (focusGameObjects.Count > 0)
                    {
                        Service<TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraFocus(focusGameObjects);
                        showCamera = true;
                    }
                }

                if (!showCamera)
                {
                    if (tacticalNotification.aggregateNotificationData.focusItem != null)
                    {
                        Service<TacticalSceneService>.GetInstance().getCameraPositionScript().setCameraFocus(new List<GameObject>() { tacticalNotification.aggregateNotificationData.focusItem });
                    }
                    else if(tacticalNotification.aggregateNotificationData.focusLocation !=  Vector3.zero)
                    {
                        Service<TacticalSceneService>.GetInstance().getCameraPositionScript().clearCameraFocus();
                        Service<TacticalSceneService>.GetInstance().getCameraPositionScript().cameraFocusPoint.transform.position = tacticalNotification.aggregateNotificationData.focusLocation;
                    }
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (clickable)
            {
                setHoverColour();
            }
        }

        /// <summary>
        /// Restores the type colour that the hover replaced.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (clickable)
            {
                setColour();
            }
        }
    }
}
