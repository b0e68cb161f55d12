/*
 * Switches between normal view and a zoomed-out tactical overview. Opening widens the camera
 * distance limits, speeds camera movement, ignores the focus setting, fades in a large "pancake"
 * object and the vignette, dims skybox exposure, raises overview ambience and lowers sound
 * effects. Closing tweens all of this back. Opening happens only through `toggle`, which is
 * blocked while the console is visible. Strafe camera actions and cutscene commands close it.
 * `Start` needs a `MapController` and a tactical system.
 */
using UnityEngine;
using UnityEngine.Audio;
using JALNERO.Console;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Tactical
{
    /// <summary>
    /// Runs in edit mode as well, so `Awake` detaches the pancake only while playing.
    /// </summary>
    [ExecuteInEditMode]
    public class OverviewManager : MonoBehaviour
    {
        bool tacticalOverviewOpen = false;
        MapController mapController;
        Material skyboxMaterial;

        /// <summary>
        /// Lowest mixer values the overview tweens use for ambience and sound effects.
        /// </summary>
        [Range(-80, 0)]
        public float minimumAmbienceVol = -80;
        [Range(-20, 0)]
        public float minimumSFXVol = -20;
        float cameraSpeedMultiplierNormal = 1;
        float cameraSpeedMultiplierOverview = 4;
        float minCameraDistanceNormal = 10;
        float maxCameraDistanceNormal = 1000;
        /// <summary>
        /// Overview camera distance range, much farther out than the normal 10–1000.
        /// </summary>
        float minCameraDistanceOverview = 4000;
        float maxCameraDistanceOverview = 8000;

        public GameObject pancake;
        public Color pancakeOnCol;
        /// <summary>
        /// Off colours are the on colours with alpha 0, derived in `Awake`.
        /// </summary>
        Color pancakeOffCol;

        Color vignetteOffCol;
        Color vignetteOnCol;

        public UnityEngine.UI.Image vignette;

        LTDescr skyboxTween;

        public AudioMixer audioMixer;
        public AudioSource audioSource;

        Match match;
        private void Awake()
        {
            Service<SupervisorService>.GetInstance().events.CameraAction += itemMultipleEventHandler;

            Service<SupervisorService>.GetInstance().events.SimpleCutsceneCommand += handleCutscene;
            Service<SupervisorService>.GetInstance().events.CutsceneCommand += handleCutscene;


            if (Application.isPlaying)
            {
                // Detached and placed at the world origin, so it does not move with its former
                // parent.
                pancake.transform.SetParent(null);
                pancake.transform.position = Vector3.zero;
            }

            pancakeOffCol = new Color(pancakeOnCol.r, pancakeOnCol.g, pancakeOnCol.b, 0);
            vignetteOffCol = new Color(vignette.color.r, vignette.color.g, vignette.color.b, 0);
            // Captures the vignette's colour before `Start` makes it transparent, so the full
            // colour can be faded back in.
            vignetteOnCol = new Color(vignette.color.r, vignette.color.g, vignette.color.b, vignette.color.a);

        }

        void Start()
        {
            mapController = FindObjectOfType<MapController>();
            skyboxMaterial = RenderSettings.skybox;

            StarSystem system = Service<SupervisorService>.GetInstance().match.state.getTacticalSystem();
            // A biggest neighbour distance of 5 with a `mapSize` of 100 gives a uniform scale of
            // 600.
            float scale = system.getBiggestDistanceToNeighbour() * system.mapSize + 100;

            pancake.transform.localScale = new Vector3(scale, scale, scale);

            // Near-instant fade so the pancake starts invisible.
            LeanTween.color(pancake, pancakeOffCol, 0.01f);

            vignette.color = vignetteOffCol;

            audioMixer.SetFloat("Overview ambience (GameModified)", minimumAmbienceVol);

            audioSource.Play();

            match = Service<SupervisorService>.GetInstance().match;
        }

        void Update()
        {
            // Restarts the audio source whenever it has stopped.
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.CameraAction -= itemMultipleEventHandler;

            Service<SupervisorService>.GetInstance().events.SimpleCutsceneCommand -= handleCutscene;
            Service<SupervisorService>.GetInstance().events.CutsceneCommand -= handleCutscene;
        }

        public void toggle()
        {
            // Ignored while the console is visible.
            if (!Service<ConsoleController>.GetInstance().amVisible)
            {
                tacticalOverviewOpen = !tacticalOverviewOpen;

                updateTacticalOverviewState();
            }
        }

        private void itemMultipleEventHandler(object sender, GameEventArgsCamera e)
        {
            // Only strafe camera actions close an open overview; other camera actions leave it
            // open.
            if (e.actionType == DFScript.Missions.Conditions.CameraActionType.Strafe && tacticalOverviewOpen)
            {
                tacticalOverviewOpen = false;

                updateTacticalOverviewState();
            }
        }

        void handleCutscene(object sender, Core.Events.Args.CutsceneArgs e)
        {
            if (tacticalOverviewOpen)
            {
                tacticalOverviewOpen = false;

                updateTacticalOverviewState();
            }
        }

        void updateTacticalOverviewState()
        {
            if (tacticalOverviewOpen)
            {
                mapController.cameraScript.setIgnoreFocusSetting(true);
                mapController.cameraScript.setCameraDistanceLimits(minCameraDistanceOverview, maxCameraDistanceOverview);

                mapController.cameraScript.setCameraMovementSpeedMultiplier(cameraSpeedMultiplierOverview);

                // All value tweens below are attached to the pancake, so cancelling the pancake
                // also stops exposure and audio tweens still running from the last switch.
                LeanTween.cancel(pancake);
                LeanTween.color(pancake, pancakeOnCol, 0.3f);

                LeanTween.value(pancake, skyboxMaterial.GetFloat("_Exposure"), 0.25f, 0.3f).setOnUpdate((float value) =>
                {
                    skyboxMaterial.SetFloat("_Exposure", value);
                });

                // Ambience starts at 30% of the minimum and rises to 0: with -80 it jumps to -24,
                // then reaches 0 over 0.3 s.
                LeanTween.value(pancake, minimumAmbienceVol * 0.3f, 0.0f, 0.3f).setOnUpdate((float value) =>
                {
                    audioMixer.SetFloat("Overview ambience (GameModified)", value);
                });

                // Sound effects fall from 0 to the minimum over 0.5 s.
                LeanTween.value(pancake, 0.0f, minimumSFXVol, 0.5f).setOnUpdate((float value) =>
                {
                    audioMixer.SetFloat("Sound Effects (GameModified)", value);
                });

                LeanTween.cancel(vignette.transform as RectTransform);
                LeanTween.color(vignette.transform as RectTransform, vignetteOnCol, 0.3f);

            }
            else
            {
                mapController.cameraScript.setIgnoreFocusSetting(false);
                mapController.cameraScript.setCameraDistanceLimits(minCameraDistanceNormal, maxCameraDistanceNormal);

                mapController.cameraScript.setCameraMovementSpeedMultiplier(cameraSpeedMultiplierNormal);

                LeanTween.cancel(pancake);
                LeanTween.color(pancake, pancakeOffCol, 0.3f);

                // Closing tweens skybox exposure from its current value back to 1.0.
                LeanTween.value(pancake, skyboxMaterial.GetFloat("_Exposure"), 1.0f, 0.3f).setOnUpdate((float value) =>
                {
                    skyboxMaterial.SetFloat("_Exposure", value);
                });

                // Ambience returns from 0 to the minimum over 0.5 s while sound effects rise back
                // to 0.
                LeanTween.value(pancake, 0.0f, minimumAmbienceVol, 0.5f).setOnUpdate((float value) =>
                {
                    audioMixer.SetFloat("Overview ambience (GameModified)", value);
                });

                LeanTween.value(pancake, minimumSFXVol, 0.0f, 0.5f).setOnUpdate((float value) =>
                {
                    audioMixer.SetFloat("Sound Effects (GameModified)", value);
                });

                LeanTween.cancel(vignette.transform as RectTransform);
                LeanTween.color(vignette.transform as RectTransform, vignetteOffCol, 0.3f);
            }
        }
    }
}
