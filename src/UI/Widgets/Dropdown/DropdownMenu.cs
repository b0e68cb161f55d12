/*
 * Two parts of a simple dropdown: Button toggles the list object on each left click. MenuItem, on
 * a left click, copies its label into the dropdown's label, passes its data to the handler set by
 * init, and closes the list.
 */
using JALNERO;
using JALNERO.Console;
using Defective.JSON;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using JALNERO.UI.Widgets;
using UnityEngine.EventSystems;

namespace JALNERO.UI.Widgets.Dropdown {
    internal class Button : MonoBehaviour, IPointerClickHandler {
        public GameObject dropDownList;

        public void OnPointerClick (PointerEventData data) {
            if (data.button == PointerEventData.InputButton.Left) {
                if (dropDownList.activeSelf) {
                    dropDownList.SetActive(false);
                }
                else {
                    dropDownList.SetActive(true);
                }
            }
        }
    }
    internal class MenuItem : MonoBehaviour, IPointerClickHandler {
        public delegate void DataDelegate(object data);

        public Text label;
        public Image icon;
        public UnityEngine.UI.Button button;
        public UnityEngine.UI.Button dropDownButton;
        public Text dropDownLabel;
        public GameObject dropDownList;
        
        public object data;
 
        public string stringData;
 
        public DataDelegate dataHandler;

        // Start is called before the first frame update
        void Start() {
            // A non-empty stringData from the inspector replaces data as the value sent on click.
            if (this.stringData != null && this.stringData != "") {
                this.data = this.stringData;
            }
        }

        /// <summary>
        /// Must be called before the item is clicked, since the click calls dataHandler without
        /// checking it.
        /// </summary>
        public void init(DataDelegate h) {
            this.dataHandler = h;
        }

        public void OnPointerClick (PointerEventData data) {
            if (data.button == PointerEventData.InputButton.Left) {
                // dropDownLabel and dropDownList are optional; each is used only when assigned.
                if (this.dropDownLabel != null) {
                    this.dropDownLabel.text = this.label.text;
                }
                this.dataHandler(this.data);
                if (this.dropDownList != null) this.dropDownList.SetActive(false);
            }
        }
    }
}
