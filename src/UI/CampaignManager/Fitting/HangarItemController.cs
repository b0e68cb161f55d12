/*
 * One hangar slot row showing either its assigned fighter or an unassigned placeholder. The change
 * button opens a FighterBuildListController with this row as its IHangerItemBuildController, and
 * setNewBuild writes the choice into the carrier's hangarAssignment, refreshes the row and fires
 * HangarFitting, which the hangar preview listens to.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.Common.FighterBuildList;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting
  {
  public class HangarItemController : MonoBehaviour, IHangerItemBuildController
    {
    public FighterBuildListController fighterBuildListController;
    public int slotId;

    public Text fighterName;
    public Image fighterImage;

    public TextMeshProUGUI fighterNameUnassigned;
    public Image fighterImageUnassigned;
    void Awake()
      {
      // The build list stays hidden until changeButtonHandler opens it.
      fighterBuildListController.gameObject.SetActive(false);
      }
    private ShipStock carrier;

    public ShipStock getCarrier()
      {
      return carrier;
      }

    /// <summary>
    /// Must run before setNewBuild, since getCarrier returns the ship stored here.
    /// </summary>
    public void init(int slotId, ShipData shipData, ShipStock parentShip)
      {
      this.slotId = slotId;
      this.carrier = parentShip;
      setFighterType(shipData);
      }

    /// <summary>
    /// Null means an empty slot; the two sets of name and image widgets are toggled in opposite
    /// ways so only one set shows.
    /// </summary>
    public void setFighterType(ShipData shipData)
      {
      if (shipData != null)
        {
        fighterName.text = shipData.displayName;
        fighterImage.sprite = shipData.renderedSprite;
        fighterName.gameObject.SetActive(true);
        fighterImage.gameObject.SetActive(true);
        fighterNameUnassigned.gameObject.SetActive(false);
        fighterImageUnassigned.gameObject.SetActive(false);

        }
      else
        {
        fighterName.gameObject.SetActive(false);
        fighterImage.gameObject.SetActive(false);
        fighterNameUnassigned.gameObject.SetActive(true);
        fighterImageUnassigned.gameObject.SetActive(true);
        }

      }

    /// <summary>
    /// The slot is written to the stock before the event fires, so listeners that read
    /// hangarAssignment see the new fighter.
    /// </summary>
    public void setNewBuild(ShipData shipData)
      {
      getCarrier().hangarAssignment.setSlot(slotId, shipData);
      setFighterType(shipData);
      Service<SupervisorService>.GetInstance().events.FireHangarFitting(this.getCarrier());
      }

    public void changeButtonHandler()
      {

      fighterBuildListController.gameObject.SetActive(true);
      fighterBuildListController.init(this, true);
      }

    public int getSlotId()
      {
      return slotId;
      }

    }
  }
