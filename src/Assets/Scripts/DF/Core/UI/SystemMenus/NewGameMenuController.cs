/*
 * On Awake, activates only the demo new-game menu when the system service reports a demo run, and
 * otherwise only the full-game menu.
 */
using JALNERO.Sys;
using UnityEngine;

namespace Assets.Scripts.DF.Core.UI.SystemMenus
{
    public class NewGameMenuController : MonoBehaviour
    {
        public GameObject fullGameMenu;
        public GameObject demoMenu;

        void Awake()
        {
            if (global::JALNERO.Service<SystemService>.GetInstance().runAsDemo())
            {
                fullGameMenu.SetActive(false);
                demoMenu.SetActive(true);
            }
            else
            {
                fullGameMenu.SetActive(true);
                demoMenu.SetActive(false);
            }
        }
    }
}
