/*
 * When the credits scene wakes, boots the system service and drops any current match; Escape or
 * Quit returns to the main menu.
 */
using JALNERO.Core.Events;

using JALNERO.Sys;
using UnityEngine;
using UnityEngine.SceneManagement;


using JALNERO.Core.Supervisor;

namespace JALNERO.Core.UI.Credits {
  public class CreditsBrain : MonoBehaviour {
    void Awake() {
      Service<SystemService>.GetInstance().boot();

      Service<SupervisorService>.GetInstance().match = null;
    }

    void Update() {
      if (Input.GetKeyUp(KeyCode.Escape)) {
        Quit();
      }
    }

    public void Quit() {
      SceneManager.LoadScene("scenes/mainMenu");
    }
  }
}
