/*
 * Shows a selection group's name, choosing between a horizontal and a vertical TextMeshPro label
 * based on the currently selected locale.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using JALNERO.Core.Events;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

using TMPro;

namespace JALNERO.UI.Tactical.ShipList
{

    public class SelectionGroupUI : MonoBehaviour
    {

        public TextMeshProUGUI label;
        public TextMeshProUGUI labelVert;


        public SelectionGroup selectionGroup;

        public Transform buttonGrid;

        public void init(SelectionGroup newSelectionGroup)
        {
            this.selectionGroup = newSelectionGroup;
            Debug.Log("ID: "+ LocalizationSettings.SelectedLocale.Identifier.Code);
            // Only the exact locale code zh-Hans gets the vertical label; every other code, other
            // Chinese variants included, uses the horizontal one.
            if (LocalizationSettings.SelectedLocale.Identifier.Code == "zh-Hans")
            {
                labelVert.gameObject.SetActive(true);
                label.gameObject.SetActive(false);
            }
            else
            {
                labelVert.gameObject.SetActive(false);
                label.gameObject.SetActive(true);
            }

            // Both labels receive the name, so whichever one is active shows it.
            label.text = newSelectionGroup.name;
            labelVert.text = newSelectionGroup.name;
        }
    }
}
