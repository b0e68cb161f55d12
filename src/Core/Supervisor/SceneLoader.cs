/*
 * Starts scene loads as a coroutine on this MonoBehaviour, so plain classes such as
 * SupervisorService can begin an asynchronous load, one frame after the request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JALNERO.Core.Supervisor {
  public class SceneLoader : MonoBehaviour {
    public void StartSceneLoadAsync(string name, LoadSceneMode mode) {
      StartCoroutine(loadAsyncScene(name, mode));
    }

    IEnumerator loadAsyncScene(string name, LoadSceneMode mode) {
      yield return null;

      AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(name, mode);

      yield return null;

      while (!asyncLoad.isDone) {
        Debug.Log("Loading...");

        yield return null;
      }
    }
  }
}
