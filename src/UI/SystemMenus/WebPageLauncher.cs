/*
 * Opens the configured url with Application.OpenURL whenever go is called.
 */
using UnityEngine;

namespace JALNERO.UI.SystemMenus
{
    public class WebPageLauncher : MonoBehaviour
    {
        public string url;

        public void go()
        {
            Application.OpenURL(url);
        }
    }

}
