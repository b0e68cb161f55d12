/*
 * Keeps the GameObject this is attached to alive across scene loads by marking it in Awake.
 */
using JALNERO;
using JALNERO.Console;
using Defective.JSON;
using TMPro;
using UnityEngine;

namespace JALNERO.UI.Utility {
    public class DontDestroyOnLoad : MonoBehaviour {
        void Awake() {
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
