/*
 * Shows a small image for each filled hangar slot of one carrier. It listens to HangarFitting from
 * Start until OnDestroy and rebuilds only when the event names the carrier passed to init.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using System.Collections.Generic;

namespace JALNERO.UI.CampaignManager.Fitting
  {
  public class HangarPreviewButtonController : MonoBehaviour
    {
    public HangarPreviewButtonItem hangarPreviewItemTemplate;
    public GameObject noFightersLabel;
    public List<HangarPreviewButtonItem> listedHangarItems = new List<HangarPreviewButtonItem>();
    private ShipStock forCarrier;
    void Start()
      {
      Service<SupervisorService>.GetInstance().events.HangarFitting += updateFromHangarFitting;
      }
    void OnDestroy()
      {
      Service<SupervisorService>.GetInstance().events.HangarFitting -= updateFromHangarFitting;
      }

    void updateFromHangarFitting(object sender, GameEventArgs e)
      {
      // Reference comparison, so events for any other ship stock are ignored.
      if(e.ss == forCarrier)
        {
        setupList(forCarrier);
        }
      }

    public void init(ShipStock shipStock)
      {
      forCarrier = shipStock;
      setupList(forCarrier);
      }

    void setupList(ShipStock shipStock)
      {

      // The template stays hidden so only cloned items show.
      hangarPreviewItemTemplate.gameObject.SetActive(false);

      //Destroy all existing
      List<HangarPreviewButtonItem> createdHangarItemControllers = new List<HangarPreviewButtonItem>(listedHangarItems);
      for (int i = 0; i < createdHangarItemControllers.Count; i++)
        {
        Destroy(createdHangarItemControllers[i].gameObject);
        }

      listedHangarItems.Clear();

      for (int i = 0; i < shipStock.getGameData<ShipData>().hangerCapacity; i++)
        {
        ShipData data = shipStock.hangarAssignment.getSlot(i);
        // Empty slots are skipped, unlike in HangarFittingListController. Example: capacity 4 with
        // slots 0 and 2 filled gives two images and hides the label.
        if (data != null)
          {
          //Create a new one
        
          HangarPreviewButtonItem newItem = UIController.createFromTemplate<HangarPreviewButtonItem>(hangarPreviewItemTemplate.gameObject, true, true);
            newItem.init(data);
            listedHangarItems.Add(newItem);
            }
        }
      if (listedHangarItems.Count == 0)
        {
        noFightersLabel.SetActive(true);
        }
      else
        {
        noFightersLabel.SetActive(false);
        }

      }
    }
  }
