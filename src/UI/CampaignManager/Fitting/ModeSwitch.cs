/*
 * Switches one panel between the loadout selector and the loadout editor, and goes back to the
 * selector each time it is enabled.
 */
using UnityEngine;


namespace JALNERO.UI.CampaignManager.Fitting
  {
  public class ModeSwitch : MonoBehaviour
    {
    public LoadoutEditor.LoadoutSelectorController loadoutSelector;
    public LoadoutEditor.LoadoutEditorController loadoutEditor;

    public void OnEnable()
      {
      switchToLoadoutSelector();
      }
    public void switchToLoadoutEditor()
      {
      loadoutSelector.gameObject.SetActive(false);
      loadoutEditor.gameObject.SetActive(true);
      // The editor is activated first and only then given the selector's current ship and loadout,
      // so its own enable logic runs before it receives them.
      loadoutEditor.setSelectedShip(loadoutSelector.getSelectedShip());
      loadoutEditor.setSelectedLoadout(loadoutSelector.getSelectedLoadout());
      }

    public void switchToLoadoutSelector()
      {
      loadoutSelector.gameObject.SetActive(true);
      loadoutEditor.gameObject.SetActive(false);
      }

 
    }
  }
