/*
 * Wraps a ConfigurableButton on the same GameObject for use in the command palette: init binds the
 * keyboard shortcut named by inputType, and turnOn and turnOff show or hide its selected overlay.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Tactical.Ship;
using JALNERO.UI.Buttons;
using TMPro;
using UnityEngine;
using JALNERO.Core;
using JALNERO.Core.Supervisor;

namespace JALNERO.UI.Tactical.CommandPalette
{
    class CommandPaletteButton : MonoBehaviour
    {

        private ConfigurableButton configurableButton;
        public string inputType;

        public Orders orders;


        public void init()
        {
            if (configurableButton == null)
            {
                configurableButton = gameObject.GetComponent<ConfigurableButton>();
            }
            configurableButton.setKeyShortcut(inputType);
        }

        public void turnOn()
        {
            getConfigurableButton().selectedOverlay.SetActive(true);
        }

        public void turnOff()
        {
            getConfigurableButton().selectedOverlay.SetActive(false);
        }

        /// <summary>
        /// The component is looked up once and cached, and this does the same lookup as init, so
        /// turnOn and turnOff work even if init never ran.
        /// </summary>
        public ConfigurableButton getConfigurableButton()
        {
            if (configurableButton == null)
            {
                configurableButton = gameObject.GetComponent<ConfigurableButton>();
            }
            return configurableButton;
        }

    }
}
