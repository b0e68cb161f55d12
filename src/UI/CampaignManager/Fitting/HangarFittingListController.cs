/*
 * Rebuilds one row per hangar slot of a carrier from a hidden template, replacing any rows from an
 * earlier init, and shows a label when there are no slots.
 */
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Fitting
  {

  public class HangarFittingListController : MonoBehaviour
    {
    public HangarItemController hangarItemTemplate;

    public GameObject noItemsLabel;

    public List<HangarItemController> listedHangarItems = new List<HangarItemController>();

    public void init(ShipStock shipStock)
      {

      // The template stays hidden so it never appears as an extra row.
      hangarItemTemplate.gameObject.SetActive(false);

      //Destroy all existing
      List<HangarItemController> createdHangarItemControllers = new List<HangarItemController>(listedHangarItems);
      for (int i = 0; i < createdHangarItemControllers.Count; i++)
        {
        Destroy(createdHangarItemControllers[i].gameObject);
        }

      listedHangarItems.Clear();

      // A row is made for every slot, empty or not; a null ShipData makes that row show its
      // unassigned state.
      for (int i = 0; i < shipStock.getGameData<ShipData>().hangerCapacity; i++)
        {
        //Create a new one
        ShipData data = shipStock.hangarAssignment.getSlot(i);
        HangarItemController newItem = UIController.createFromTemplate<HangarItemController>(hangarItemTemplate.gameObject, true, true);
        newItem.init(i, data, shipStock);
        listedHangarItems.Add(newItem);


        }
      // The row count equals hangerCapacity, so this label appears only for ships without hangar
      // slots.
      if (listedHangarItems.Count == 0)
        {
        noItemsLabel.SetActive(true);
        }
      else
        {
        noItemsLabel.SetActive(false);
        }

      }

    }
  }
