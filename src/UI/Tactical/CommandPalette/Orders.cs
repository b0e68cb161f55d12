/*
 * Drives the tactical orders palette. It collects the child CommandPaletteButton components into a
 * dictionary keyed by name, and gives each one an order handler and a localized tooltip based on
 * its inputType. It then keeps each button's highlight and visibility in step with the mouse mode
 * and the current ship selection. Mode buttons change the MousePointer mode and refresh at once,
 * while one-shot orders go straight to ShipSelection. updateStates runs on enable and whenever
 * CommandPaletteUpdate fires; the handler is added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Localization;
using System.Collections.Generic;
using JALNERO.Database.Localization;
using JALNERO.UI.Widgets.Dropdown;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Starmap;
using JALNERO.Core.GBInput;
using JALNERO.Core;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.Data;
using JALNERO.UI;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class Orders : MonoBehaviour
  {
    public GameObject destinationList;
    public GameObject destinationTemplate;
    /// <summary>
    /// Menu item objects built by updateDestinationList; they are destroyed and replaced on each
    /// rebuild.
    /// </summary>
    public List<GameObject> destinationListItems = new List<GameObject>();
    /// <summary>
    /// Overwritten from the SupervisorService on every updateStates call; updateDestinationList
    /// reads the links of its tactical system.
    /// </summary>
    public Match match;
    public LocalizedString attackOrderLabel;
    public LocalizedString attackTurretsOrderLabel;
    public LocalizedString moveOrderLabel;
    public LocalizedString retreatOrderLabel;
    public LocalizedString guardOrderLabel;
    public LocalizedString captureOrderLabel;
    public LocalizedString repairOrderLabel;
    public LocalizedString stopOrderLabel;
    public LocalizedString holdFireOrderLabel;
    public LocalizedString mineNearestAsteroidOrderLabel;
    public LocalizedString detonateOrderLabel;
    /// <summary>
    /// Static, so the last picked destination is shared by every Orders instance and outlives this
    /// component; in this class only destinationSelected sets it.
    /// </summary>
    public static StarSystem selectedDestination;
    /// <summary>
    /// Keyed by each button's GameObject name, which updateStates, updateHoldFireState and
    /// hideUnnecessary look up directly, so those names must exist among the children.
    /// </summary>
    public Dictionary<string, CommandPaletteButton> buttons = new Dictionary<string, CommandPaletteButton>();

    void OnEnable ()
    {
      // findButtons must run before updateStates, which indexes buttons by name.
      findButtons();
      updateStates(null, null);
    }

    public void findButtons ()
    {
      // Runs only once: a non-empty dictionary means the buttons are already wired, so the
      // repeated calls from OnEnable and updateStates do nothing. Two children with the same name
      // would make Dictionary.Add throw.
      if( buttons.Count == 0 )
      {
        CommandPaletteButton[] buttonScripts = gameObject.GetComponentsInChildren<CommandPaletteButton>();

        for( int i = 0; i < buttonScripts.Length; i++ )
        {
          buttons.Add( buttonScripts[i].name, buttonScripts[i] );
          // init is called before getConfigurableButton is used below.
          buttonScripts[i].init();

          // The dispatch uses inputType, not the name used as the dictionary key; a button whose
          // inputType matches no case gets no action or tooltip.
          switch( buttonScripts[i].inputType )
          {
            case "OrderAttack":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( attackButton );
              buttonScripts[i].getConfigurableButton().setTooltip( attackOrderLabel.GetLocalizedString() );
              break;
            case "OrderAttackTurrets":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( attackTurretsButton );
              buttonScripts[i].getConfigurableButton().setTooltip( attackTurretsOrderLabel.GetLocalizedString() );
              break;
            case "OrderMove":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( moveButton );
              buttonScripts[i].getConfigurableButton().setTooltip( moveOrderLabel.GetLocalizedString() );
              break;
            case "OrderRetreat":
              // The retreat button is wired to jumpButton.
              buttonScripts[i].getConfigurableButton().setPrimaryAction( jumpButton );
              buttonScripts[i].getConfigurableButton().setTooltip( retreatOrderLabel.GetLocalizedString() );
              break;
            case "OrderGuard":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( guardButton );
              buttonScripts[i].getConfigurableButton().setTooltip( guardOrderLabel.GetLocalizedString() );
              break;
            case "OrderCapture":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( captureButton );
              buttonScripts[i].getConfigurableButton().setTooltip( captureOrderLabel.GetLocalizedString() );
              break;
            case "OrderRepair":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( repairButton );
              buttonScripts[i].getConfigurableButton().setTooltip( repairOrderLabel.GetLocalizedString() );
              break;
            case "OrderStop":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( stopButton );
              buttonScripts[i].getConfigurableButton().setTooltip( stopOrderLabel.GetLocalizedString() );
              break;
            case "OrderHoldFire":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( holdFireButton );
              buttonScripts[i].getConfigurableButton().setTooltip( holdFireOrderLabel.GetLocalizedString() );
              break;
            case "OrderMineNearest":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( mineNearestButton );
              buttonScripts[i].getConfigurableButton().setTooltip( mineNearestAsteroidOrderLabel.GetLocalizedString() );
              break;
            case "OrderDetonate":
              buttonScripts[i].getConfigurableButton().setPrimaryAction( detonateButton );
              buttonScripts[i].getConfigurableButton().setTooltip( detonateOrderLabel.GetLocalizedString() );
              break;
          }
        }
      }
    }

    void Start ()
    {
      // Subscribed in Start, after the first OnEnable refresh; OnDestroy removes the same handler
      // so the event keeps no reference to a destroyed component.
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate += updateStates;
    }

    void OnDestroy ()
    {
      Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate -= updateStates;
    }

    public void attackButton(object data)
    {
      // Mode buttons go through MousePointer.toggleHoldMode and then refresh, so the highlight
      // follows the new mode.
      MousePointer.toggleHoldMode( MouseModes.Attack );
      updateStates( null, null );
    }

    public void guardButton(object data)
    {     
      MousePointer.toggleHoldMode( MouseModes.Guard );
      updateStates( null, null );
    }
    
    public void captureButton(object data)
    {     
      MousePointer.toggleHoldMode( MouseModes.Capture );
      updateStates( null, null );
    }

    public void moveButton(object data)
    {
      // Move switches itself directly: pressed while already in Move it returns the pointer to
      // Ready, otherwise it enters Move.
      if( MousePointer.mouseMode == MouseModes.Move )
      {
        MousePointer.mouseMode = MouseModes.Ready;
      }
      else
      {
        MousePointer.mouseMode = MouseModes.Move;
      }
      updateStates( null, null );
    }

    public void attackTurretsButton(object data)
    {
      MousePointer.toggleHoldMode( MouseModes.AttackTurrets );
      updateStates( null, null );
    }

    public void stopButton(object data)
    {
      ShipSelection.giveStopOrders();
      updateStates( null, null );
    }

    public void jumpButton(object data)
    {
      // Passes true unless the SelectAdd input is held. Retreat, mine and detonate do not refresh
      // the palette here.
      ShipSelection.giveRetreatOrders( !( GBInputManager.get( "SelectAdd" ) ) );
    }

    public void mineNearestButton(object data)
    {
      ShipSelection.giveMineNearestOrders( !( GBInputManager.get( "SelectAdd" ) ) );
    }

    public void detonateButton(object data)
    {
      ShipSelection.detonate();
    }

    public void repairButton(object data)
    {
      MousePointer.toggleHoldMode( MouseModes.Repair );
      updateStates( null, null );
    }
    
    public void holdFireButton(object data)
    {
      // The visibility of HoldFireToggle's selectedOverlay is read as the current state: shown
      // switches to fire at will, hidden switches to hold fire. updateHoldFireState then derives
      // the highlight again from the selection instead of flipping it.
      if( buttons[ "HoldFireToggle" ].getConfigurableButton().selectedOverlay.activeSelf == true )
      {
        ShipSelection.setWeaponBehaviour( WeaponBehaviours.FireAtWill );
      }
      else
      {
        ShipSelection.setWeaponBehaviour( WeaponBehaviours.HoldFire );
      }
      updateHoldFireState();
    }

    public void updateDestinationList()
    {
      // Old items are destroyed and the list cleared first, so repeated calls do not pile up
      // entries.
      for( int i = 0; i < destinationListItems.Count; i++ )
      {
        Destroy( destinationListItems[i] );
      }
      destinationListItems.Clear();
      MenuItem.DataDelegate del = destinationSelected;
      // One item per link of the current tactical system. The link itself is stored as item data
      // and destinationSelected later casts it to StarSystem, so the links must be StarSystem
      // values.
      for( int j     = 0; j <
      match.state.getTacticalSystem().links.Count; j++ )
      {
        GameObject mi         = UIController.createFromTemplate( destinationTemplate,
                                                                 true,
                                                                 true
        );
        MenuItem   menuItem   = mi.GetComponent<MenuItem>();
        menuItem.label.text   = match.state.getTacticalSystem().links[j].name;
        menuItem.data         = match.state.getTacticalSystem().links[j];
        menuItem.init( del );
        destinationListItems.Add( mi );
      }
    }

    public void destinationSelected( object data )
    {
      // The cast throws InvalidCastException if data is not a StarSystem.
      selectedDestination = (StarSystem) data;
    }

    public void updateStates(object sender, GameEventArgs e)
    {
      // The match is read again each time, since this handler runs both on enable and on
      // CommandPaletteUpdate.
      match = Service<SupervisorService>.GetInstance().match;
      findButtons();

      // Order matters: all highlights are cleared and all buttons shown, then hideUnnecessary
      // hides what the selection cannot use, and only then is the active mode's button lit.
      // Without allVisible, a button hidden for an earlier selection would stay hidden.
      allOff();
      allVisible();
      hideUnnecessary();

      switch( MousePointer.mouseMode )
      {
        case MouseModes.Attack:
          buttons[ "Attack" ].turnOn();
          break;
        case MouseModes.AttackTurrets:
          buttons[ "AttackTurrets" ].turnOn();
          break;
        case MouseModes.Move:
          buttons[ "Move" ].turnOn();
          break;
        case MouseModes.Guard:
          buttons[ "Guard" ].turnOn();
          break;
        case MouseModes.Capture:
          buttons[ "Capture" ].turnOn();
          break;
        case MouseModes.Repair:
          buttons[ "Repair" ].turnOn();
          break;
        // Mine and Focus modes light no button.
        case MouseModes.Mine:
          break;
        case MouseModes.Focus:
          break;
      }
      
      // Hold fire is refreshed last, after allOff has cleared it.
      updateHoldFireState();
    }
    
    public void updateHoldFireState()
    {
      // The toggle is lit when the selection's fire-at-will status is Off; any other status,
      // including Half, leaves it unlit.
      if( ShipSelection.getWeaponBehaviourFireAtWill() == ShipSelection.ButtonStatus.Off )
      {
        buttons[ "HoldFireToggle" ].turnOn();
      }
      else
      {
        buttons[ "HoldFireToggle" ].turnOff();
      }
    }

    public void allOff()
    {
      foreach( CommandPaletteButton button in buttons.Values )
      {
        button.turnOff();
      }
    }
    
    public void allVisible()
    {
      foreach( CommandPaletteButton button in buttons.Values )
      {
        button.gameObject.SetActive( true );
      }
    }
    
    public void hideUnnecessary()
    {
      // Each check hides the buttons the current selection cannot use. For example, ships that can
      // attack but not move lose Move and Evacuate but keep Guard, which is hidden only when both
      // moving and attacking are impossible.
      if( ! ( ShipSelection.canCapture() ) )
      {
        buttons[ "Capture" ].gameObject.SetActive( false );
      }
      
      if( ! ( ShipSelection.canRepair() ) )
      {
        buttons[ "Repair" ].gameObject.SetActive( false );
      }
      
      if( ! ( ShipSelection.canAttack() ) )
      {
        buttons[ "Attack" ].gameObject.SetActive( false );
        buttons[ "AttackTurrets" ].gameObject.SetActive( false );
        buttons[ "HoldFireToggle" ].gameObject.SetActive( false );
      }
      
      if( ! ( ShipSelection.canMine() ) )
      {
        buttons[ "MineNearest" ].gameObject.SetActive( false );
      }

      if( ! ( ShipSelection.canDetonate() ) )
      {
        buttons[ "Detonate" ].gameObject.SetActive( false );
      }
      
      if( ! ( ShipSelection.canMove() ) )
      {
        buttons[ "Move" ].gameObject.SetActive( false );
        buttons[ "Evacuate" ].gameObject.SetActive( false );
      }
      
      if( ( ! ( ShipSelection.canMove() ) ) && ( ! ( ShipSelection.canAttack() ) ) )
      {
        buttons[ "Guard" ].gameObject.SetActive( false );
      }
    }
  }
}
