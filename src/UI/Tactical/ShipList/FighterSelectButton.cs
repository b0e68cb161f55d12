/*
 * On click, selects through ShipSelection every fighter that the ship's hangar has launched.
 * Clicks are skipped while the attached button is not interactable.
 */
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Data.Localization;
using JALNERO.Database.Localization;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.ShipList
{
	public class FighterSelectButton : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
	{
		public OperationsControl ops;

		public Button button;

		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
		{
			if(button.interactable) {
                // FightersButton turns this button off when the launched group is empty. The false
                // argument is passed straight through to ShipSelection.selected.
                ShipSelection.selected(ops.hangar.hangarGroupLaunched, false);
            }
		}



	}

}
