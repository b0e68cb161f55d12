/*
 * Each frame, polls the preload job published on SupervisorService and shows its progress bar and
 * label. When the job says its work is done, it fades out, ends the preload and clears the shared
 * job so a later one can start.
 */
using JALNERO.Menu;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.Core.Supervisor {
  public class LoadingScreenManager : MonoBehaviour {
    private PreloadStatus preloadStatus;

    public GameObject preloadProgressContainer;
    public Image preloadProgressBar;
    public Text preloadLabel;
    public Fader fader;

    bool preloadComplete;
    bool fadeInStarted;
    private bool preloadResult = true;

    public void OnEnbable() {
      Debug.Log("Beh");
    }

    public void Update() {
      if (!preloadComplete) {
        // The job is fetched lazily because the supervisor creates it later, in preloadBattle.
        if (preloadStatus == null) {
          preloadStatus = Service<SupervisorService>.GetInstance().preloadStatus;
        }
        
        if (preloadStatus != null) {
          preloadResult = preloadStatus.update();
          
          preloadProgressContainer.SetActive(true);

          preloadProgressBar.fillAmount = preloadStatus.getProgress();
          preloadLabel.text = preloadStatus.getLabel();

          // update() returns false only once the job reaches its final stage; preloadComplete then
          // stops polling, so fadeOut is requested once.
          if (!preloadResult) {
            preloadComplete = true;

            fader.fadeOut(loadLevelAfterFade);
          }
        } else {
          preloadProgressContainer.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Resetting the flags and both job references lets Update pick up the next preload from
    /// scratch.
    /// </summary>
    void loadLevelAfterFade() {
      preloadStatus.preloadEnd();
      preloadComplete = false;
      fadeInStarted = false;
      preloadStatus = null;

      Service<SupervisorService>.GetInstance().preloadStatus = null;
    }
  }
}
