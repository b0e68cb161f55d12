/*
 * Holds the fitting screen's shared selection state in static fields: the loaded ship, its ports,
 * the chosen port and the equipment shown for that port. loadFittingShip builds a ship into the
 * item view and caches its ReplaceMe ports. selectPort then records a port, picks the equipment
 * attached there through selectTurret or selectModule, and sets the camera targets that spinItem
 * eases toward. Equipment made only for preview gets Market status, so flushDisplayItem can
 * destroy it before the next selection replaces it. The highlight helpers recolour IHighlightable
 * parts under a GameObject, and attachItem buys an item into a port and rebuilds the ship's
 * spawned object.
 */
using UnityEngine;

using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.Database;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.Interfaces;



namespace JALNERO.UI.CampaignManager.Fitting
  {
  public class FittingUIService : Service<FittingUIService>, IShipSelectController
    {
    //==================//
    //Game info
    public static DatabaseShip selectedShip;
    public static ShipData selectedShipData = null;
    public static StockItemAttachable selectedEquipment = null;
    public static GameData selectedEquipmentData = null;
    public static Loadout selectedLoadout;
    public static OperationsControl selectedOps = null;
    /// <summary>
    /// Starts as an empty array rather than null, so replaceMeFromInt can loop over it and return
    /// null before any ship has been loaded.
    /// </summary>
    public static ReplaceMe[] selectedFittingShipPorts = new ReplaceMe[0];
    public static ReplaceMe selectedFittingPort = null;

    // Display 
    private static ReplaceMe hoverPort = null;

    //================================//
    private static Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// Per-axis sign (-1, 0 or 1) of the camera side relative to the ship, kept between selectPort
    /// calls so an axis keeps its last sign when a port sits exactly at zero on it.
    /// </summary>
    private static Vector3 basicTargetPosition = Vector3.zero;
    /// <summary>
    /// Point that spinItem eases lookPosition toward; selectPort sets it to the selected port's
    /// position.
    /// </summary>
    private static Vector3 targetLookPosition = Vector3.zero;
    public static Color turretOutlineColor = Color.cyan;
    public static Color turretHoverColor = Color.yellow;

    /// <summary>
    /// These two colours and the rate below are the pulse settings used only for the selected port,
    /// passed to highlightOnPulse.
    /// </summary>
    public static Color turretOutlineHighlighColor1 = Color.white;

    public static Color turretOutlineHighlighColor2 = Color.grey;
    public static float turretOutlineHighlighColorRate = .5f;
    /// <summary>
    /// Smoothed look point that spinItem moves a fraction of the way toward targetLookPosition on
    /// each call.
    /// </summary>
    private static Vector3 lookPosition = Vector3.zero;
    /// <summary>
    /// The previous preview item is flushed before the field is overwritten; a null stock clears
    /// the data too, and the same turret-selection event fires for modules and turrets alike.
    /// </summary>
    public static StockItemAttachable selectModule(ModuleStock ms)
      {
      flushDisplayItem();

      selectedEquipment = ms;
      if (ms != null)
        selectedEquipmentData = ms.getGameData<ModuleData>();
      else
        selectedEquipmentData = null;

      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      return selectedEquipment;
      }
    /// <summary>
    /// Same flow as the module overload; the returned value is the stock just stored, or null when
    /// an empty port was picked.
    /// </summary>
    public static StockItemAttachable selectTurret(TurretStock ts)
      {
      flushDisplayItem();
      selectedEquipment = ts;

      if (ts != null)
        selectedEquipmentData = ts.getGameData<TurretData>();
      else
        selectedEquipmentData = null;

      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      return selectedEquipment;
      }

    /// <summary>
    /// Builds a fresh ModuleStock for the local player's faction in the current match state, and
    /// marks it Market so that flushDisplayItem destroys it when the selection changes again.
    /// </summary>
    public static void selectModule(ModuleData ms)
      {
      Match match = Service<SupervisorService>.GetInstance().match;
      flushDisplayItem();
      selectedEquipment = new ModuleStock(ms.prefabName, match.state.factionStates.localPlayerFaction, match.state);
      selectedEquipment.setStatus(StockItemStatus.Market);
      selectedEquipmentData = ms;

      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      }
    /// <summary>
    /// Turret counterpart of the data overload above; the created TurretStock is likewise a
    /// Market-status preview item.
    /// </summary>
    public static void selectTurret(TurretData ts)
      {
      Match match = Service<SupervisorService>.GetInstance().match;
      flushDisplayItem();
      selectedEquipment = new TurretStock(ts.prefabName, match.state.factionStates.localPlayerFaction, match.state);
      selectedEquipment.setStatus(StockItemStatus.Market);
      selectedEquipmentData = ts;

      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      }
    public static void selectEmpty()
      {
      Match match = Service<SupervisorService>.GetInstance().match;
      flushDisplayItem();
      selectedEquipment = null;
      selectedEquipmentData = null;
      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      }

    /// <summary>
    /// Only Market-status items are destroyed, so equipment attached to a ship is left alone; the
    /// field is not cleared here because every caller in this file assigns selectedEquipment right
    /// after.
    /// </summary>
    public static void flushDisplayItem()
      {
      if (selectedEquipment != null)
        {
        if (selectedEquipment.getStatus() == StockItemStatus.Market)
          selectedEquipment.destroy();
        }

      }
    
    /// <summary>
    /// GetComponentsInChildren also searches start itself; parts that implement IVisiblePart but
    /// not IHighlightable are skipped.
    /// </summary>
    public static void highlightFittings(Color c, GameObject start)
        {
        IVisiblePart[] visibleParts = start.GetComponentsInChildren<IVisiblePart>();
        for (int i = 0; i < visibleParts.Length; i++)
            {
            if (visibleParts[i] is IHighlightable)
                ((IHighlightable)visibleParts[i]).highlightOn(c);
            }

        }

    /// <summary>
    /// Pulse variant of highlightFittings, passing both colours and the rate on to each
    /// IHighlightable part.
    /// </summary>
    public static void highlightFittingsPulse(Color c, Color c2, float rate, GameObject start)
        {
        IVisiblePart[] visibleParts = start.GetComponentsInChildren<IVisiblePart>();
        for (int i = 0; i < visibleParts.Length; i++)
            {
            if (visibleParts[i] is IHighlightable)
                ((IHighlightable)visibleParts[i]).highlightOnPulse(c, c2, rate);
            }
        }

    public static void highlightSelectedPort()
        {
        if (selectedFittingPort != null)
            {
            if (selectedFittingPort.gameObject != null)
                {
                highlightFittingsPulse(turretOutlineHighlighColor1, turretOutlineHighlighColor2, turretOutlineHighlighColorRate, selectedFittingPort.gameObject);
                }
            }
        }

    /// <summary>
    /// Acts only when the hover target changes, so calling this every frame with the same port does
    /// not reapply colours. The old port goes back to the plain outline, or back to pulsing if it
    /// is the selected port. Example: hovering from port A to the selected port B paints A cyan and
    /// B yellow; moving off B restores B's pulse.
    /// </summary>
    public static void setHoverPort(ReplaceMe newHoverPort)
        {
        // if it's a new replacement part
        if (newHoverPort != hoverPort)
            {
            //unhilight the old
            if (hoverPort != null)
                {
                if (hoverPort != selectedFittingPort)
                    {
                    highlightFittings(turretOutlineColor, hoverPort.gameObject);
                    }
                else
                    {
                    highlightSelectedPort();
                    }

                }
            //hilight the new
            if (newHoverPort != null)
                {
                highlightFittings(turretHoverColor, newHoverPort.gameObject);
                }
            hoverPort = newHoverPort;
            }

        }


    /// <summary>
    /// The old port is set back to the plain outline before the field is replaced, and only then
    /// does the new port pulse. Passing null deselects and skips all camera work. A port whose type
    /// is neither Turret nor Module leaves the equipment selection as it was.
    /// </summary>
    public static void selectPort(ShipStock onShip, ReplaceMe fittingPort)
        {
        //deselect previous port
        if (selectedFittingPort != null)
            {
            highlightFittings(turretOutlineColor, selectedFittingPort.gameObject);
            }
        selectedFittingPort = fittingPort;
        highlightSelectedPort();

        if (fittingPort != null)
            {
            if (fittingPort.subsystemType == SubsystemTypes.Turret)
                {
                selectTurret(onShip.getAttachment<TurretStock>(fittingPort.portNumber));
                UnityEngine.Debug.Log("Reselected (turret): " + selectedFittingPort.portNumber);
                }
            else if (fittingPort.subsystemType == SubsystemTypes.Module)
                {
                selectModule(onShip.getAttachment<ModuleStock>(fittingPort.portNumber));
                UnityEngine.Debug.Log("Reselected (module): " + selectedFittingPort.portNumber);
                }

            // The item view object is reset to the origin with no rotation, undoing spinItem's
            // turning, so the port's world position below reads as an offset from the ship's
            // centre.
            GameObject ob = Service<ItemViewService>.GetInstance().getItem();
            ob.transform.eulerAngles = new Vector3(0, 0, 0);
            ob.transform.position = new Vector3(0,0,0);

            // Copy of the previous signs, compared below to detect a move to the opposite diagonal
            // side.
            Vector3 lastPosition = new Vector3(basicTargetPosition.x, basicTargetPosition.y, basicTargetPosition.z);
            // Each axis takes the sign of the port's position, and a zero coordinate keeps the old
            // sign. Example: previous (1,1,1) and a port at (2.3, 0, -4) give (1,1,-1) before the
            // y override below.
            if (fittingPort.transform.position.z > 0)
                {
                basicTargetPosition.z = 1;
                }
            else if (fittingPort.transform.position.z < 0)
                {
                basicTargetPosition.z = -1;
                }
            if (fittingPort.transform.position.x > 0)
                {
                basicTargetPosition.x = 1;
                }
            else if (fittingPort.transform.position.x < 0)
                {
                basicTargetPosition.x = -1;
                }

            if (fittingPort.transform.position.y > 0)
                {
                basicTargetPosition.y = 1;
                }
            else if (fittingPort.transform.position.y < 0)
                {
                basicTargetPosition.y = -1;
                }


            // The ship's up vector passed through the port's TransformDirection; a non-zero y sign
            // here replaces the position-based y sign.
            Vector3 portUp = fittingPort.transform.TransformDirection(onShip.ops.transform.up);
            if (portUp.y > 0)
                {
                basicTargetPosition.y = 1;
                }
            else if (portUp.y < 0)
                {
                basicTargetPosition.y = -1;
                }

            bool upwardTurn = false;
            // A turn is flagged only when both the x and the z sign flipped, meaning the camera
            // switches to the diagonally opposite side of the ship.
            if (lastPosition.x != basicTargetPosition.x  && lastPosition.z != basicTargetPosition.z)
                {
                upwardTurn = true;
                }


            
            // Example: signs (1,1,-1) and mesh extents (2,1,5) give a camera target of
            // (3,1.5,-7.5), one and a half extents out on each axis.
            targetPosition = Vector3.Scale(basicTargetPosition, onShip.ops.mesh.bounds.extents*1.5f);
            if (upwardTurn)
                {
                // On a diagonal flip the camera's x jumps straight to the target and it faces the
                // ship, so the later easing only has to cover y and z.
                Service<ItemViewService>.GetInstance().getCamera().transform.position = new Vector3(targetPosition.x, Service<ItemViewService>.GetInstance().getCamera().transform.position.y, Service<ItemViewService>.GetInstance().getCamera().transform.position.z);
                Service<ItemViewService>.GetInstance().getCamera().transform.LookAt(onShip.ops.transform);
                }
            // Same port as fittingPort, since the field was assigned above.
            targetLookPosition = selectedFittingPort.transform.position;

            }
        }

    public JALNERO.Data.ShipData getSelectedShipData()
      {
      return selectedShipData;
      }

    public ShipStock getSelectedShip()
      {
      // Dereferences selectedShip, which is set only by loadFittingShip or
      // selectShip(OperationsControl).
      return selectedShip.shipStock;
      }

    /// <summary>
    /// Instantiates the ship's prefab at the origin, assembles its fittings from the stock, wraps
    /// it in a DatabaseShip, and publishes ship, ops, data and ports through the static fields
    /// before passing the object to the item view.
    /// </summary>
    public static OperationsControl loadFittingShip(ShipStock shipStock)
      {
      ItemViewService service = Service<ItemViewService>.GetInstance();
      ShipData shipData = shipStock.getGameData<ShipData>();

      GameObject ob = Object.Instantiate(Resources.Load(shipData.prefabName), Vector3.zero, Quaternion.identity) as GameObject;
      OperationsControl ops = ob.GetComponent<OperationsControl>();
      ops.unitPrefabInfo.prefabName = shipData.prefabName;      
      ops.assembler.assemble(shipStock, false);
      ops.databaseShip = new DatabaseShip(shipStock);
      ops.setCamera(service.getCamera());
      selectedShip = ops.databaseShip;
      selectedOps = ops;
      selectedShipData = selectedShip.shipData;
      // Cached again on each load so replaceMeFromInt finds ports on the current instance, not on
      // one built earlier.
      selectedFittingShipPorts = selectedOps.gameObject.GetComponentsInChildren<ReplaceMe>();
      service.setItem(ob);

      // Every fitting starts with the plain outline; hover and selection recolour parts starting
      // from this base.
      FittingUIService.highlightFittings(turretOutlineColor, selectedOps.gameObject);
      return ops;
      }
    //=========================
    public void selectShip(OperationsControl ops)
      {
      // Sets the selection fields from an existing ship without loading anything or firing a
      // selection event.
      selectedShip = ops.databaseShip;
      selectedOps = ops;
      selectedShipData = ops.databaseShip.shipData;
      }
    public void selectShip(ShipData shipData)
      {
      // Selecting by data alone is not supported here; only an error is logged.
      UnityEngine.Debug.LogError("Outfitting UI service cannot select ship by data.");
      }
    public void selectShip(ShipStock shipStock)
      {
      // The load happens before the event fires, so listeners such as OutfittingController read
      // the new selection.
      loadFittingShip(shipStock);
      Service<SupervisorService>.GetInstance().events.FireFittingShipSelectionChange();
      }
    /// <summary>
    /// With no port selected, the item turns 45 degrees per second about its own y axis; with a
    /// port selected, the camera moves toward its target instead. Unscaled time keeps both moving
    /// at time scale zero. Each Lerp covers about deltaTime of the remaining gap, roughly 1/60 per
    /// call at 60 fps. Nothing moves while no ship is loaded.
    /// </summary>
    public static void spinItem()
      {
      GameObject ob = Service<ItemViewService>.GetInstance().getItem();
      Camera itemView = Service<ItemViewService>.GetInstance().getCamera();
      if (selectedOps != null && selectedFittingPort == null)
        {
        if (ob != null)
          {
          //Rotate it
          ob.transform.Rotate(new Vector3(0,45,0) * Time.unscaledDeltaTime, Space.Self);
          }
        }
      else if (selectedOps != null && selectedFittingPort != null)
        {
        itemView.transform.position = Vector3.Lerp(itemView.transform.position, targetPosition, Time.unscaledDeltaTime);
        lookPosition = Vector3.Lerp(lookPosition, targetLookPosition, Time.unscaledDeltaTime);
        itemView.transform.LookAt(FittingUIService.lookPosition);
        }
      }

    /// <summary>
    /// Buys the item into the port through a Transactions object bound to the match state, then, if
    /// the ship has a spawned object, swaps the result onto the currently selected port and
    /// reassembles.
    /// </summary>
    public static void attachItem(IGameDataAttachable item, int portNumber, ShipStock toShip)
      {
      Database.Stock.Manager.Transactions transaction = new Database.Stock.Manager.Transactions(Service<SupervisorService>.GetInstance().match.state);
     

      StockItemAttachable retvalue = transaction.doAttachablePurchase(item, toShip, portNumber,false,1.0f);

      Service<SupervisorService>.GetInstance().events.FireFittingTurretSelectionChange();
      if (toShip.createdGameObject!=null)
        {
        OperationsControl ops = toShip.createdGameObject.GetComponentInChildren<OperationsControl>();
        ops.assembler.swapAttachable(selectedFittingPort, retvalue, toShip, false);
        ops.assembler.assemble(null, false);
        }
      }

    /// <summary>
    /// Linear search returning the first port with a matching number, by default over the loaded
    /// ship's cached ports. Example: ports numbered 0, 1, 3 and portNum 2 give null, and so does
    /// any number before a ship is loaded.
    /// </summary>
    public static ReplaceMe replaceMeFromInt(int portNum, ReplaceMe[] ports = null)
      {
      if(ports == null)
        {
        ports = selectedFittingShipPorts;
        }
      for (int i =0; i<ports.Length; i++)
        {
        if(ports[i].portNumber == portNum)
          {
          return ports[i];
          }
        }
      return null;
      }

    /// <summary>
    /// This IShipSelectController member does nothing on this screen, and getSelectedDesign below
    /// always returns null.
    /// </summary>
    public void selectShip(LoadoutData loadoutData)
      {
      }

    public LoadoutData getSelectedDesign()
      {
      return null;
      }
    //end IShipSelectController

    }
  }
