/*
 * Base for command palette pages. On enable it collects the child CommandPaletteButton components
 * once into a dictionary keyed by GameObject name, then calls updateStates. That method does
 * nothing here; pages such as Tactics and Weapons override it to redraw from the selection.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Database.Localization;
using JALNERO.Core.GBInput;
using JALNERO.Core.Events.Args;

namespace JALNERO.UI.Tactical.CommandPalette
{
  class PalettePageBase : MonoBehaviour
  {
    public Dictionary<string, CommandPaletteButton> buttons = new Dictionary<string, CommandPaletteButton>();

    void OnEnable ()
    {
      findButtons();
      updateStates(null, null);
    }

    public void findButtons ()
    {
      if( buttons.Count == 0 )
      {
        CommandPaletteButton[] buttonScripts = gameObject.GetComponentsInChildren<CommandPaletteButton>();

        for( int i = 0; i < buttonScripts.Length; i++ )
        {
          buttons.Add( buttonScripts[i].name, buttonScripts[i] );
        }
      }
    }

    virtual public void updateStates(object sender, GameEventArgs e)
    {}
  }
}
