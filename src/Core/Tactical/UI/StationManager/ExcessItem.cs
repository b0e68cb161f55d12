/*
 * UI row for one ship type's surplus: init sets the sprite and display name from ShipData, and
 * manualUpdate shows the count or hides the row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using JALNERO.Data;

namespace JALNERO.Core.Tactical.UI.StationManager {

    public class ExcessItem : MonoBehaviour {

        public Image shipImage;
        public TextMeshProUGUI shipName;
        public TextMeshProUGUI excessCountField;

        public void init(ShipData shipData) {
            shipImage.sprite = shipData.renderedSprite;
            shipName.text = shipData.getDisplayName();
        }

        public void manualUpdate(int excessCount) {
            // At zero or below the row hides and its text keeps the old value; the activeSelf
            // checks skip redundant SetActive calls.
            if (excessCount <= 0) {
                if (gameObject.activeSelf) {
                    gameObject.SetActive(false);
                }
            } else {
                if (!gameObject.activeSelf) {
                    gameObject.SetActive(true);
                }
                excessCountField.text = excessCount.ToString();
            }
        }
    }
}
