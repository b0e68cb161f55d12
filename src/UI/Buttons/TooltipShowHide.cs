/*
 * Forwards pointer enter and exit on this element to a ConfigurableTooltip, starting its delayed
 * show or cancelling and hiding it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Buttons
{
public class TooltipShowHide : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public ConfigurableTooltip tooltip;

	public void OnPointerEnter(PointerEventData eventData)
	{
		tooltip.showWithDelay();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
        tooltip.cancelShow();
    }
}
}
