/*
 * Runs photo mode on the tactical map. activate saves the camera state, switches to a first-person
 * pivot and shows the photo UI, while deactivate hides it all and restores the saved camera. The
 * TakePhoto coroutine hides the UI, captures a screenshot at frame end, plays a flash and sound,
 * then hands the file to the dialog. FrameAdvance unpauses the match briefly and pauses it again.
 */
using JALNERO.Menu;
using UnityEngine;

namespace JALNERO.Core.Tactical.PhotoMode
{
    using Supervisor;
    using System.Collections;
    using System.IO;

    public class PhotoModeController : MonoBehaviour
    {
        public GameObject photoModeUi;
        public PhotoModeDialog photoModeDialog;
        public Data.GameState.StateData.TacticalStateData.CameraStateData csd;
        public Fader fader;
        public AudioSource audioSource;
        [Header("Auto assigned")]
        public MapController mapController;
        public bool activatedDuringPause = false;

        public void init(MapController mapController)
        {
            this.mapController = mapController;
        }

        public void activate(bool wasActivatedDuringPause)
        {
            activatedDuringPause = wasActivatedDuringPause;
            gameObject.SetActive(true);
            photoModeDialog.gameObject.SetActive(false);
            photoModeUi.SetActive(true);

            csd = mapController.cameraScript.exportStateData();
            mapController.cameraScript.switchToFirstPersonPivot();
            
            fader.fadeIn();
        }        

        public void deactivate()
        {
            photoModeDialog.gameObject.SetActive(false);
            photoModeUi.SetActive(true);
            gameObject.SetActive(false);

            // Skipping when csd is null avoids importing camera state that activate never
            // exported.
            if (csd != null)
            {
                mapController.cameraScript.importStateData(csd);
            }
        }

        public IEnumerator TakePhoto()
        {
            // While a photo is pending, the UI stays hidden until ShareWindowClose or deactivate,
            // so further calls do nothing.
            if (photoModeUi.gameObject.activeSelf)
            {
                photoModeUi.SetActive(false);
                // Wait till the last possible moment before screen rendering to hide the UI
                yield return new WaitForEndOfFrame();

                // Take screenshot
                string filename = CaptureScreenshot();
                // Waiting one more frame keeps the flash out of the captured image.
                yield return new WaitForEndOfFrame();
                doSnapAnimation();
                yield return new WaitForSecondsRealtime(0.5f);
                // The realtime wait still elapses while the match is paused.
                photoModeDialog.init(filename);
            }
        }

        public void ShareWindowClose()
        {
            photoModeUi.SetActive(true);
        }

        public static string CaptureScreenshot()
        {
            string folder = Application.persistentDataPath + "/screenshots";

            // Ensure that the folder exists
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // Take screenshot
            string filename = folder + "/Screenshot-" + Time.unscaledTime.ToString() + ".png";
            ScreenCapture.CaptureScreenshot(filename);

            return filename;
        }

        public void doSnapAnimation()
        {
            fader.fadeIn();
            audioSource.Play();
        }

        public IEnumerator FrameAdvance()
        {
            Service<SupervisorService>.GetInstance().match.setPaused(false);
            // Two end-of-frame waits let one frame run unpaused before pausing again.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Service<SupervisorService>.GetInstance().match.setPaused(true);
            Debug.Log($"Frame");
        }
    }
}
