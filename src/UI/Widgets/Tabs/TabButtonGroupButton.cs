/*
 * One tab button: a left click activates its tab through the owning group and records it as the
 * user's choice, while forceClick does the same without recording. setState swaps the active and
 * inactive visuals and stores the flag that the group reads. tabButtonGroup is assigned by
 * TabButtonGroup.init.
 */
using JALNERO;
using JALNERO.Console;
using Defective.JSON;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.Widgets.Tabs {
    public class TabButtonGroupButton : MonoBehaviour, IPointerClickHandler {
        public string tabName;
        public TabButtonGroup tabButtonGroup;
        public GameObject activeState;
        public GameObject inactiveState;
        public bool state;

        public void OnPointerClick (PointerEventData data) {
            if (data.button == PointerEventData.InputButton.Left) {
                tabButtonGroup.activateTab(this.tabName, true);
            }
        }

        public void forceClick() {
            tabButtonGroup.activateTab(this.tabName, false);
        }
	    public void setState(bool state) {
            activeState.SetActive(state);
            inactiveState.SetActive(!state);
            this.state = state;
        }
        public bool getState() {
            return this.state;
        }
    }
}
