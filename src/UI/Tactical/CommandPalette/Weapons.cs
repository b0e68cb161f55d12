/*
 * Keeps the weapons page's turret buttons in line with the turrets of the current selection.
 * updateStates makes a button for each newly seen turret, sets the On, Off or Half status of every
 * listed one, and marks buttons whose turret has left the selection. Update then removes the
 * marked buttons. Enable-all and disable-all change every turret and refresh at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Database.Localization;
using System.Linq;
using JALNERO.Core.GBInput;
using JALNERO.Data;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class Weapons : PalettePageBase
  {
    public GameObject weaponButtonTemplate;
    /// <summary>
    /// Maps each listed turret to its button object; only Update removes entries.
    /// </summary>
    private Dictionary<TurretData, GameObject> listedTurretData = new Dictionary<TurretData, GameObject>();
    public List<TurretData> toRemove = new List<TurretData>();

    void Awake()
    {
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate += updateStates;
    }

    void OnDestroy()
    {
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate -= updateStates;
    }
    
    void Update()
    {
      // Removal happens here rather than in updateStates, whose foreach over listedTurretData
      // cannot change that dictionary while enumerating it.
      for( int i = 0; i < toRemove.Count; i++ )
      {
        UIController.removeButton( listedTurretData[ toRemove[i] ] );
        listedTurretData.Remove( toRemove[i] );
      }
      toRemove.Clear();
    }

    public void enableAllButton()
    {
      ShipSelection.setAllTurretStatus( true );
      updateStates( null, null );
    }

    public void disableAllButton()
    {
      ShipSelection.setAllTurretStatus( false );
      updateStates( null, null );
    }

    override public void updateStates(object sender, GameEventArgs e)
    {
      allOff();

      List<TurretData> turrets = ShipSelection.getTurrets();
      Dictionary< bool, List<TurretData> > turretsByStatus = ShipSelection.getTurretsByStatus();

      for( int i = 0; i < turrets.Count; i++ )
      {
        if( ! ( listedTurretData.ContainsKey( turrets[i] ) ) )
        {
          GameObject buttonObj = UIController.createFromTemplate( weaponButtonTemplate, true, true );
          WeaponButton weaponButton = buttonObj.GetComponent<WeaponButton>();
          ShipSelection.ButtonStatus status = ShipSelection.ButtonStatus.On;
          // A turret found under both true and false shows Half, one found only under false shows
          // Off, and any other shows On. Both keys must be present in the returned dictionary, or
          // the indexer throws.
          if( turretsByStatus[true].Contains( turrets[i] ) && turretsByStatus[false].Contains( turrets[i] ) )
          {
            status = ShipSelection.ButtonStatus.Half;
          }
          else if( turretsByStatus[false].Contains( turrets[i] ) )
          {
            status = ShipSelection.ButtonStatus.Off;
          }
          weaponButton.init( turrets[i], status );
          listedTurretData.Add( turrets[i], buttonObj );
        }
        else
        {
          ShipSelection.ButtonStatus status = ShipSelection.ButtonStatus.On;
          if( turretsByStatus[true].Contains( turrets[i] ) && turretsByStatus[false].Contains( turrets[i] ) )
          {
            status = ShipSelection.ButtonStatus.Half;
          }
          else if( turretsByStatus[false].Contains( turrets[i] ) )
          {
            status = ShipSelection.ButtonStatus.Off;
          }
          listedTurretData[ turrets[i] ].GetComponent<WeaponButton>().setStatus( status );
          // A turret that is back in the selection before Update runs is taken off the removal
          // list, so its button is kept.
          toRemove.Remove( turrets[i] );
        }
      }
      
      foreach( KeyValuePair<TurretData, GameObject> kvp in listedTurretData )
      {
        // The toRemove check stops the same turret from being added twice across updates.
        if( ( ! ( turrets.Contains( kvp.Key ) ) ) && ( ! ( toRemove.Contains( kvp.Key ) ) ) )
        {
          toRemove.Add( kvp.Key );
        }
      }
    }

    public void allOff()
    {
      foreach( CommandPaletteButton button in buttons.Values )
      {
        button.turnOff();
      }
    }
  }
}
