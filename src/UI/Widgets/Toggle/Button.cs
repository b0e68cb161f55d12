/*
 * Maps the three-state ShipSelection.ButtonStatus onto a two-state Unity Toggle, using the
 * checkmark sprite to mark the half state. Off clears isOn; On and Half set it, and Half also
 * swaps in the halfCheck sprite. Reading back compares the graphic's current sprite with
 * halfCheck.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core;
namespace JALNERO.UI.Widgets.Toggle
{
	class Button : MonoBehaviour
	{
		public Text nameText;
		public UnityEngine.UI.Toggle toggle;
		public Sprite check;
		public Sprite halfCheck;

		public void setStatus(ShipSelection.ButtonStatus status)
		{
			ToggleLib.setStatus(status, toggle, check, halfCheck);
		}

		public ShipSelection.ButtonStatus getStatus()
		{
			return ToggleLib.getStatus(toggle, check, halfCheck);
		}
	}

	class ToggleLib
	{
		public static void setStatus(ShipSelection.ButtonStatus status, UnityEngine.UI.Toggle toggle, Sprite check, Sprite halfCheck)
		{
			// toggle.graphic must be an Image, or the cast yields null and setting the sprite
			// throws.
			var toggleImage = (toggle.graphic as Image);
			if (status == ShipSelection.ButtonStatus.Off)
			{
				toggle.isOn = false;
			}
			else
			{
				toggle.isOn = true;
			}
			if (status == ShipSelection.ButtonStatus.Half)
			{
				toggleImage.sprite = halfCheck;
			}
			else
			{
				toggleImage.sprite = check;
			}
		}

		public static ShipSelection.ButtonStatus getStatus(UnityEngine.UI.Toggle toggle, Sprite check, Sprite halfCheck)
		{
			var toggleImage = (toggle.graphic as Image);
			if (!toggle.isOn)
			{
				return ShipSelection.ButtonStatus.Off;
			}
			else
			{
				Debug.Log(toggleImage.sprite);
				// This compares sprite identity. If check and halfCheck are the same sprite, a
				// toggle set to On reads back as Half.
				if (toggleImage.sprite == halfCheck)
				{
					return ShipSelection.ButtonStatus.Half;
				}
				else
				{
					return ShipSelection.ButtonStatus.On;
				}
			}
		}
	}
}
