/*
 * Ends the credits by calling the brain's Quit as soon as this object is enabled.
 */
using JALNERO.Core.Events;

using JALNERO.Sys;
using UnityEngine;
using UnityEngine.SceneManagement;


using JALNERO.Core.Supervisor;

namespace JALNERO.Core.UI.Credits {
  public class CreditsQuit : MonoBehaviour {
    public CreditsBrain creditsBrain;

    public void OnEnable() {
      creditsBrain.Quit();
    }
  }
}
