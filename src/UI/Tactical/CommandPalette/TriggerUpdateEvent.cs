/*
 * Any pointer click on this object fires CommandPaletteUpdate, so every subscribed palette page
 * redraws from the current selection.
 */
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class TriggerUpdateEvent : MonoBehaviour, IPointerClickHandler
  {
    public void OnPointerClick( PointerEventData data )
    {
      Service<SupervisorService>.GetInstance().events.FireCommandPaletteUpdate();
    }
  }
}
