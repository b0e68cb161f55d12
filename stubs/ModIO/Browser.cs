// Stand-in for the mod.io browser UI (ModIOBrowser.Browser), not the plugin's code. There is no
// mod server to browse, so the browser opens empty and closes itself on the next frame, calling
// the close callback the caller gave.
using System;
using UnityEngine;

namespace ModIOBrowser
{
    public class Browser : MonoBehaviour
    {
        private Action onClose;

        public static void Open(Action onClose)
        {
            GameObject go = new GameObject("ModIOBrowser");
            DontDestroyOnLoad(go);
            go.AddComponent<Browser>().onClose = onClose;
        }

        private void Update()
        {
            Action callback = onClose;
            onClose = null;
            Destroy(gameObject);
            if (callback != null)
            {
                callback();
            }
        }
    }
}
