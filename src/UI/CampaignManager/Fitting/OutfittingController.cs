/*
 * Drives the fitting screen: it reacts to ship-selection and port-fitting events, and in Update
 * picks ports under the mouse to hover and select them. On a new ship it shows the fitting area,
 * stats, camera setup and, for carriers, the hangar tab. After a port is fitted it reloads the
 * ship and reselects the same port number on the new instance. The item view is enabled and
 * disabled along with this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using JALNERO.UI.Animation;
using JALNERO.UI.Common;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using JALNERO.Core.GBInput;
using JALNERO.Database.Localization;
using JALNERO.UI.Widgets.Tabs;

namespace JALNERO.UI.CampaignManager.Fitting
  {
  class OutfittingController : MonoBehaviour
    {
    public ItemViewController itemViewController;

    public StatListController statListController;
    public HangarFittingListController hangarItemListController;

    public GameObject shipDataArea;
    public TextPrinter shipName;

    public GameObject hardpointContainer;
    public GameObject startMessage;

    public PortList.PortList portList;
    public GameObject modeTabs;

    private ShipData shipData;

    void Start()
      {
      // All three handlers are removed again in OnDestroy.
      Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange += activateFittingArea;
      Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange += updateShipView;
      Service<SupervisorService>.GetInstance().events.PortFitting += refreshFittingShip;

      // The tab group is briefly activated so the Hardpoints tab can be chosen, then hidden until
      // a ship with hangar space is selected.
      modeTabs.SetActive(true);
      modeTabs.GetComponent<TabButtonGroup>().activateTab("Hardpoints", false);
      modeTabs.SetActive(false);

      }

    void OnDestroy()
      {
      Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange -= activateFittingArea;
      Service<SupervisorService>.GetInstance().events.FittingShipSelectionChange -= updateShipView;

      Service<SupervisorService>.GetInstance().events.PortFitting -= refreshFittingShip;
      }

    void Update()
      {
      // Picking is skipped while the pointer is over the GUI, so clicks on panels don't hit parts
      // behind them.
      if (!GBInputManager.isOverGUI)
        {

        GameObject partMouseIsOver;
        float hitDistance;
        // Ray cast through the item view camera from mouse coordinates converted by the view
        // controller, limited to the ship selection mask.
        PointerItem.find(itemViewController.getCoordinatesFromScreen(Input.mousePosition), Service<ItemViewService>.GetInstance().getCamera(), (int)ShipSelection.getSelectionMask(), out partMouseIsOver, out hitDistance);

        if (partMouseIsOver != null)
          {
          ITargettablePart newOM = PointerItem.findPart(partMouseIsOver);
          if (newOM != null)
            {
            // A part found this way resolves to the nearest ReplaceMe above it; a null result
            // clears the hover, and a click then deselects the port.
            ReplaceMe newRM = newOM.getGameObject().GetComponentInParent<ReplaceMe>();
            FittingUIService.setHoverPort(newRM);

            // Selection happens only on mouse release while dragInProgress is zero, so dragging to
            // rotate the view does not select a port.
            if (Input.GetMouseButtonUp(0) && itemViewController.dragInProgress==0)
              {
              FittingUIService.selectPort(FittingUIService.selectedShip.shipStock, newRM);
              portList.updateSelectedStates();
              }
            }
          else
            FittingUIService.setHoverPort(null);

          }
        else
          {
          FittingUIService.setHoverPort(null);
          }


        }
      }


    public void refreshFittingShip(object sender, GameEventArgs e)
      {
      // The port number is read before the reload because loading builds a new ship instance with
      // new ReplaceMe objects; the port is then found again by number.
      int oldPort = FittingUIService.selectedFittingPort.portNumber;
      FittingUIService.loadFittingShip(e.ss);
      portList.updateList(null, null);
      ReplaceMe newPort = FittingUIService.replaceMeFromInt(oldPort, null);
      if (newPort != null)
        {
        // Reselecting reruns equipment selection and camera targeting against the new instance.
        FittingUIService.selectPort(e.ss, newPort);
        }

      }

    /// <summary>
    /// Hides the start message and shows the hardpoints, then resets the tabs to Hardpoints and
    /// rebuilds the hangar list; the tabs stay visible only when hangerCapacity is above zero.
    /// </summary>
    public void activateFittingArea(object sender, GameEventArgs e)
      {

      hardpointContainer.SetActive(true);
      startMessage.SetActive(false);
      portList.updateList(null, null);


      ShipData shipData = FittingUIService.selectedShip.shipData;




      modeTabs.SetActive(true);
      modeTabs.GetComponent<TabButtonGroup>().activateTab("Hardpoints", false);
      modeTabs.SetActive(false);
      hangarItemListController.init(FittingUIService.selectedShip.shipStock);
      if(shipData.hangerCapacity > 0)
        {
      modeTabs.SetActive(true);
        }
      else
        {
      modeTabs.SetActive(false);
        }
      }

    void OnEnable()
      {		
      Service<ItemViewService>.GetInstance().enable();

      }

    void OnDisable()
      {	
      Service<ItemViewService>.GetInstance().disable();
      
      }

    /// <summary>
    /// Sets up the camera from the ship's menuRadius. Example: a radius of 20 gives a view distance
    /// of 30 and a look point 2 units above the origin.
    /// </summary>
    void updateShipView(object sender, GameEventArgs e)
      {
      ShipData shipData = FittingUIService.GetInstance().getSelectedShipData();
      this.shipData = shipData;
      shipDataArea.SetActive(true);
      shipName.text = Localize.GetText(shipData.getTranslationKey("displayName"), shipData.getDisplayName());
      Camera itemView = Service<ItemViewService>.GetInstance().getCamera();
      itemView.gameObject.SetActive(true);
      itemView.fieldOfView = 40;
      itemViewController.distance = shipData.menuRadius * 1.5f;
      itemViewController.lookAt = new Vector3(0, shipData.menuRadius * .1f, 0);
      itemViewController.rotationMomentum = -5;
      itemViewController.rotationValue = -80.0f;

      // Systems are refreshed first so the stat table's staticBuffs match the current fit.
      FittingUIService.selectedShip.shipStock.getSystems().refresh();
      List<StatData> sds = shipData.getStatTableAsText(true,null,null,null,FittingUIService.selectedShip.shipStock.getSystems().staticBuffs);
      statListController.init(sds);
      }

    }
  }
