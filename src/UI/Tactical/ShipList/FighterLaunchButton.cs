/*
 * Turns a pointer click on this control into a hangar launch for the ship held in ops. Clicks are
 * ignored while the attached button is not interactable.
 */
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
	public class FighterLaunchButton : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
	{
		public OperationsControl ops;

		public Button button;

		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData data)
		{
			// OnPointerClick fires whatever the Button's state is, so the interactable flag is
			// checked here by hand.
			if (button.interactable) {
				ops.hangar.launch();
			}
		}



	}

}
