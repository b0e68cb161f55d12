/*
 * Single hangar preview image whose sprite is taken from the fighter's rendered sprite.
 */
using JALNERO.Data;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting
  {
  public class HangarPreviewButtonItem : MonoBehaviour
    {
    public Image fighterImage;
    public void init(ShipData fighterData)
      {
      fighterImage.sprite = fighterData.renderedSprite;
      }

    }
  }
