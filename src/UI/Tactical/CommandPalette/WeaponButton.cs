/*
 * Palette button for one turret type. init shows its localized display name, stores the TurretData
 * and sets the starting status. A click sends the toggle's isOn value to ShipSelection for that
 * turret.
 */
using UnityEngine;
using JALNERO.UI.Widgets.Toggle;
using JALNERO.Core;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class WeaponButton : Button, IPointerClickHandler
  {
    public TurretData td;

    public void init(TurretData td, ShipSelection.ButtonStatus status)
    {
      nameText.text = Localize.GetText( td.getTranslationKey( "displayName" ), td.displayName );
      this.td = td;
      setStatus( status );
    }

    public void OnPointerClick(PointerEventData data)
    {
      ShipSelection.setTurretStatus( td, toggle.isOn );
    }
  }
}
