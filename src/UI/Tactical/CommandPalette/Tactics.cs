/*
 * Drives the tactics page of the command palette: formation buttons, fire and maneuver toggles,
 * and two dropdowns for subsystem and enemy target priority. Inputs go straight to ShipSelection,
 * and updateStates redraws everything from the selection when CommandPaletteUpdate fires or the
 * page is enabled. Each dropdown item carries its own label text as data, which the selection
 * handlers turn into a priority value through AIControl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using JALNERO.UI.Widgets.Dropdown;
using JALNERO.Core.GBInput;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.UI.Widgets.Toggle;
using JALNERO.Core.Events.Args;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class Tactics : PalettePageBase
  {
    public GameObject subsystemTargetList;
    public GameObject enemyTargetList;
    public MenuItem[] subsystemMenuItems;
    public MenuItem[] targetMenuItems;
    public Toggle weaponStatus;
    public Toggle maneuverStatus;
    public Sprite check;
    public Sprite halfCheck;

    void Awake()
    {
      // Subscribed in Awake, so updates arrive even while the page is disabled; OnDestroy removes
      // the handler.
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate += updateStates;

      // The lists are switched on briefly because GetComponentsInChildren without includeInactive
      // skips inactive objects; they are turned off again once the items are cached.
      subsystemTargetList.SetActive( true );
      subsystemMenuItems = subsystemTargetList.GetComponentsInChildren<MenuItem>();
      subsystemTargetList.SetActive( false );
      enemyTargetList.SetActive( true );
      targetMenuItems = enemyTargetList.GetComponentsInChildren<MenuItem>();
      enemyTargetList.SetActive( false );

      MenuItem.DataDelegate subsystemDel = subsystemTargetSelected;
      MenuItem.DataDelegate enemyDel = enemyTargetSelected;

      for( int i = 0; i < subsystemMenuItems.Length; i++ )
      {
        // The label text becomes the item data, and subsystemTargetSelected passes it to
        // subsystemTargetPriorityFromString, so the label is the value that gets parsed.
        subsystemMenuItems[i].data = subsystemMenuItems[i].label.text;
        subsystemMenuItems[i].init( subsystemDel );
      }
      for( int i = 0; i < targetMenuItems.Length; i++ )
      {
        targetMenuItems[i].data = targetMenuItems[i].label.text;
        targetMenuItems[i].init( enemyDel );
      }
    }

    void OnDestroy()
    {
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate -= updateStates;
    }

    public void subsystemTargetSelected(object nameObj)
    {
      ShipSelection.setSubsystemPriority( AIControl.subsystemTargetPriorityFromString( (string) nameObj ) );
    }

    public void enemyTargetSelected(object nameObj)
    {
      ShipSelection.setEnemyPriority( AIControl.enemyPriorityFromString( (string) nameObj ) );
    }

    public void formationLineButton()
    {
      ShipSelection.setFormation( FormationShapes.Line );
    }

    public void formationDeltaButton()
    {
      ShipSelection.setFormation( FormationShapes.Delta );
    }
    
    public void formationCrossButton()
    {
      ShipSelection.setFormation( FormationShapes.Cross );
    }
    
    public void formationClawButton()
    {
      ShipSelection.setFormation( FormationShapes.Claw );
    }
    
    public void formationWallButton()
    {
      ShipSelection.setFormation( FormationShapes.Wall );
    }

    public void weaponsFree()
    {
      // getStatus reads the toggle using the check and half-check sprites. On sets fire at will,
      // Off sets hold fire, and any other status, such as Half, leaves the ships unchanged.
      ShipSelection.ButtonStatus status = ToggleLib.getStatus( weaponStatus, check, halfCheck );
      if( status == ShipSelection.ButtonStatus.On )
      {
        ShipSelection.setWeaponBehaviour( WeaponBehaviours.FireAtWill );
      }
      else if( status == ShipSelection.ButtonStatus.Off )
      {
        ShipSelection.setWeaponBehaviour( WeaponBehaviours.HoldFire );
      }
    }
    
    public void maneuver()
    {
      ShipSelection.ButtonStatus status = ToggleLib.getStatus( maneuverStatus, check, halfCheck );
      if( status == ShipSelection.ButtonStatus.On )
      {
        ShipSelection.setManeouverBehaviour( ManeouverBehaviours.Maneouver );
      }
      else if( status == ShipSelection.ButtonStatus.Off )
      {
        ShipSelection.setManeouverBehaviour( ManeouverBehaviours.HoldStation );
      }
    }

    override public void updateStates(object sender, GameEventArgs e)
    {
      // Formation highlights are cleared first. The selection may report several shapes, and then
      // each matching button is lit.
      allOff();

      List<FormationShapes> formation = ShipSelection.getFormation();
      if( formation.Contains( FormationShapes.Line ) )   { buttons[ "Line" ].turnOn();   }
      if( formation.Contains( FormationShapes.Wall ) )   { buttons[ "Wall" ].turnOn();   }
      if( formation.Contains( FormationShapes.Cross ) )  { buttons[ "Cross" ].turnOn();  }
      if( formation.Contains( FormationShapes.Claw ) )   { buttons[ "Claw" ].turnOn();   }
      if( formation.Contains( FormationShapes.Delta ) )  { buttons[ "Delta" ].turnOn();  }
      
      ToggleLib.setStatus( ShipSelection.getWeaponBehaviourFireAtWill(), weaponStatus, check, halfCheck );
      ToggleLib.setStatus( ShipSelection.getManeouverBehaviourManeouver(), maneuverStatus, check, halfCheck );

      List<AIControl.SubsystemPriorities> subsystemPriorities = ShipSelection.getSubsystemPriority();
      // The summary is written to the first item's dropDownLabel, so the list needs at least one
      // item. One priority shows its own name; otherwise the names are joined, so two priorities A
      // and B give A, B and none gives an empty string.
      Text subsystemTargetText = subsystemMenuItems[0].dropDownLabel;
      if( subsystemPriorities.Count == 1 )
      {
        subsystemTargetText.text = AIControl.subsystemTargetPriorityToString(subsystemPriorities[0]);
      }
      else
      {
        List<string> priorities = new List<string>();
        for( int i = 0; i < subsystemPriorities.Count; i++ )
        {
          priorities.Add( AIControl.subsystemTargetPriorityToString(subsystemPriorities[i]) );
        }
        subsystemTargetText.text = string.Join( ", ", priorities.ToArray() );
      }

      List<AIControl.EnemyPriorities> enemyPriorities = ShipSelection.getEnemyPriority();
      // Same rule as the subsystem dropdown, applied to enemy priorities.
      Text enemyTargetText = targetMenuItems[0].dropDownLabel;
      if( enemyPriorities.Count == 1 )
      {
        enemyTargetText.text = AIControl.enemyPriorityToString(enemyPriorities[0]);
      }
      else
      {
        List<string> priorities = new List<string>();
        for( int i = 0; i < enemyPriorities.Count; i++ )
        {
          priorities.Add( AIControl.enemyPriorityToString(enemyPriorities[i]) );
        }
        enemyTargetText.text = string.Join( ", ", priorities.ToArray() );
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
