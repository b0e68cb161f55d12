/*
 * Routes clicks on a squadron button to its hangar item: left click selects, right click cancels,
 * and other buttons do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Tactical.CarrierManager {
    public class SquadronButtonHandler : MonoBehaviour, IPointerClickHandler {

        public HangarItem hangarItem;

        public void OnPointerClick(PointerEventData data)
        {
            if (data.button == PointerEventData.InputButton.Left)
                {
                    hangarItem.squadronSelectButtonHandler();
                }

                else if (data.button == PointerEventData.InputButton.Right)
                {
                    hangarItem.squadronCancelButtonHandler();
                }
                

         }
    }
}
