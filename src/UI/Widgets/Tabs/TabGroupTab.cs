/*
 * Marks a child panel of a TabGroup, which finds it under the name in tabName.
 */
using JALNERO;
using JALNERO.Console;
using Defective.JSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.Widgets.Tabs {
    public class TabGroupTab : MonoBehaviour {
        public string tabName;
    }
}
