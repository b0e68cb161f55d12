/*
 * A palette page for hangar actions that refreshes itself on every CommandPaletteUpdate event,
 * from Awake until it is destroyed.
 */
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Tactical.CommandPalette
{
    class Hangars : PalettePageBase
    {
        private void Awake()
        {
            Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate += updateStates;
        }

        private void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.CommandPaletteUpdate -= updateStates;
        }

        public void launchButton()
        {
            // The launch state is set on the current selection first, so the refresh that follows
            // reflects it.
            Core.ShipSelection.setLaunch();
            updateStates(null, null);
        }

        public void allOff()
        {
            // Clears the selected overlay on every button this page holds.
            foreach (CommandPaletteButton button in buttons.Values)
            {
                button.turnOff();
            }
        }


    }
}
