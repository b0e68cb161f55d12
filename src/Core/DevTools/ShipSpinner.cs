/*
 * Shows ship and station prefabs one at a time on a rotating stand. Awake boots the system and a
 * title-screen match so ship and faction data exist, then builds the prefab list. Arrow keys call
 * loadNext, which instantiates a prefab, strips its weapons, audio, running lights and engines,
 * picks a faction and sets awaitingData. LateUpdate then hides the panels, applies the slice
 * textures and schedules showData, which fills the panels and tweens the slice away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Common;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Export.UnitPrefab;
using JALNERO.Sys;

using UnityEngine;
using UnityEngine.UI;

using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.Animation;
using JALNERO.UI.Common.BarStats;

namespace JALNERO.Core.DevTools {
    public class ShipSpinner : MonoBehaviour {
        List<string> assetsToLoad = new System.Collections.Generic.List<string>();
        int initialAssetCount;
        /// <summary>
        /// Starting at -1 makes the first right-arrow press load index 0.
        /// </summary>
        int loadedIndex = -1;
        string lastLoadedName = "";
        GameObject lastLoaded;
        bool preloadResult;

        public GameObject positioner;
        public Camera camera;
        int frameStep;
        CampaignPackage mainCampaignPackage;

        public ShipInfo shipInfo;
        public StatListController backgroundInfoListController;

        bool awaitingData;
        public Texture2D replacementSliceTexture;

        public TextPrinter shipName;
        public Image shipIcon;
        public AudioSource loadNoise;

        void Awake () {
            JALNERO.Sys.SystemService.GetInstance().boot();
            Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.OutOfGame);
            Service<SupervisorService>.GetInstance().matchInit(GameType.TitleScreen, null, null);

            // IFFManager gets the match's faction data before any loaded ship is assigned a
            // faction.
            IFFManager.init(Service<SupervisorService>.GetInstance().match.state.factionStates.factionDataCollection);

            populateAssetsToLoad();
            mainCampaignPackage = CampaignPackage.getCampaign("campaign/story");
        }

        void Start () {
            // The placeholder unit already under positioner becomes lastLoaded so it is cleared at
            // once, and the panels start hidden.
            lastLoaded = positioner.GetComponentInChildren<JALNERO.Export.UnitPrefab.UnitPrefabInfo>().gameObject;
            clearLastLoaded();
            clearData();
        }

        public void Update () {
            // The index is clamped to the list, so pressing past either end reloads the same
            // entry; a left press at the start goes to -2 and is clamped to 0.
            if (Input.GetKeyUp (KeyCode.RightArrow)) {
                loadedIndex++;

                if (loadedIndex > assetsToLoad.Count - 1) {
                    loadedIndex = assetsToLoad.Count - 1;
                }

                loadNext(loadedIndex);
            }

            if (Input.GetKeyUp (KeyCode.LeftArrow)) {
                loadedIndex--;

                if (loadedIndex < 0) {
                    loadedIndex = 0;
                }

                loadNext(loadedIndex);
            }

            if (lastLoaded != null) {
                // Turns 20 degrees per second about Y, independent of frame rate because of
                // deltaTime.
                lastLoaded.transform.Rotate(new Vector3(0f, 20f * Time.deltaTime, 0f));
            }
        }

        void populateAssetsToLoad () {
            // Excludes missiles and any prefab whose name contains "debris" in any letter case.
            assetsToLoad = ShipData.list.Values.Where(x => x.flightMode != FlightModes.Missile && !x.prefabName.ToLower().Contains("debris")).Select(x => x.prefabName).ToList();
            initialAssetCount = assetsToLoad.Count;
        }

        public void clearLastLoaded () {
            if (lastLoaded != null) {
                // The ship's OperationsControl and its stock are torn down before the object is
                // destroyed.
                OperationsControl oc = lastLoaded.GetComponent<OperationsControl>();

                if (oc != null) {
                    oc.preDestroy();
                    oc.databaseShip.shipStock.destroy();
                }

                GameObject.Destroy(lastLoaded);
            }
        }

        string loadNext (int indexToLoad) {
            string nameToLoad = assetsToLoad[indexToLoad];

            clearLastLoaded();

            // Resources.Load returns null for a missing path, in which case only a warning is
            // logged.
            GameObject go_resource = Resources.Load(nameToLoad) as GameObject;

            if (go_resource != null) {
                lastLoaded = GameObject.Instantiate(go_resource) as GameObject;

                setToLocalZero(lastLoaded, GameDataGlobal.find<ShipData>(nameToLoad).isStation);

                OperationsControl oc = lastLoaded.GetComponent<OperationsControl>();

                if (oc != null) {
                    oc.setDemoItem(true);
                }

                UnitPrefabInfo unitPrefab = lastLoaded.GetComponent<UnitPrefabInfo>();

                //We spin the items on the MainMenu Ground Screen itself, so this disables the weapons!
                foreach (IShipWeaponController turret in lastLoaded.GetComponentsInChildren<IShipWeaponController>()) {
                    turret.setOn(false);
                }

                // Removing the audio sources leaves loadNoise as the only sound.
                foreach (AudioSource defaultAs in lastLoaded.GetComponentsInChildren<AudioSource>()) {
                    GameObject.Destroy(defaultAs);
                }

                foreach (LensFlare lensFlare in lastLoaded.GetComponentsInChildren<LensFlare>()) {
                    lensFlare.brightness = 0.1f;
                }

                foreach (RunningLight light in lastLoaded.GetComponentsInChildren<RunningLight>()) {
                    GameObject.Destroy(light.gameObject);
                }

                Bounds consolidatedBound;

                if (unitPrefab != null) {
                    // The engine objects are destroyed and the array is emptied so it holds no
                    // destroyed engines.
                    for (int r = 0; r < unitPrefab.engines.Length; r++) {
                        GameObject.Destroy(unitPrefab.engines[r].gameObject);
                    }

                    unitPrefab.engines = new EngineInfo[0];
                }

                oc.updateBounds();

                Physics.SyncTransforms();

                Debug.Log(nameToLoad);

                // Bounds come from the first available source: the pathfinding destination
                // collider grown to cover its child colliders, then the pathfinding collider
                // likewise, then the first renderer under shipModel, and otherwise a unit cube at
                // the origin. The result is only logged.
                if (unitPrefab.pathfindingDestinationCollider != null) {
                    Debug.Log("PathfDest");
                    consolidatedBound = new Bounds(unitPrefab.pathfindingDestinationCollider.bounds.center, unitPrefab.pathfindingDestinationCollider.bounds.size);

                    foreach (Collider c in unitPrefab.pathfindingDestinationCollider.GetComponentsInChildren<Collider>()) {
                        if (c != unitPrefab.pathfindingDestinationCollider) {
                            consolidatedBound.Encapsulate(c.bounds); 
                        }
                    }
                } else if (unitPrefab.pathfindingCollider != null) {
                    Debug.Log("Pathf");
                    consolidatedBound = new Bounds(unitPrefab.pathfindingCollider.bounds.center, unitPrefab.pathfindingCollider.bounds.size);

                    foreach (Collider c in unitPrefab.pathfindingCollider.GetComponentsInChildren<Collider>()) {
                        if (c != unitPrefab.pathfindingCollider) {
                            consolidatedBound.Encapsulate(c.bounds);
                        }
                    }
                } else if (unitPrefab.shipModel != null) {
                    consolidatedBound = unitPrefab.shipModel.GetComponentInChildren<Renderer>().bounds;

                    Debug.Log("Renderer");
                } else {
                    consolidatedBound = new Bounds(Vector3.zero, Vector3.one);
                }

                Debug.Log(consolidatedBound.center);

                // The first story-campaign faction that lists this prefab among its preferred
                // ships and stations is assigned; a prefab that no faction lists gets no faction
                // here.
                for (int i = 0; i < mainCampaignPackage.factionData.factions.Count; i++) {
                    if (mainCampaignPackage.factionData.factions[i].preferredShipsAndStations.Count(x => x.shipDataPrefabName == nameToLoad) > 0) {
                        if (oc != null) {
                            oc.iff.setFaction(mainCampaignPackage.factionData.factions[i]);
                        }

                        break;
                    }
                }

                awaitingData = true;
            } else {
                Debug.LogWarning ("Could not load: " + nameToLoad);
            }

            // Parenting keeps the world pose, so the local position and rotation are reset again
            // afterwards.
            lastLoaded.transform.SetParent(positioner.transform);

            setToLocalZero(lastLoaded, GameDataGlobal.find<ShipData>(nameToLoad).isStation);
            // The camera sits menuRadius back along local -Z; for example, a menuRadius of 50
            // gives (0, 0, -50).
            camera.transform.localPosition = new Vector3(0f, 0f, 0f - GameDataGlobal.find<ShipData>(nameToLoad).menuRadius);

            return nameToLoad;
        }

        public void LateUpdate() {
            // clearData resets awaitingData, so this runs once per load. The slice stays at 1
            // until showData, one second later, tweens it to 0.
            if (awaitingData) {
                clearData();

                LeanTween.delayedCall(1f, showData);

                setSlice(lastLoaded);
                updateSlice(1f);
            }
        }

        public void clearData() {
            awaitingData = false;
            shipInfo.gameObject.SetActive(false);
            backgroundInfoListController.gameObject.SetActive(false);
        }

        public void showData() {
            shipInfo.gameObject.SetActive(true);
            backgroundInfoListController.gameObject.SetActive(true);

            OperationsControl oc = lastLoaded.GetComponent<OperationsControl>();

            shipInfo.populateShipData(oc.databaseShip.shipStock);
            backgroundInfoListController.init(oc.databaseShip.shipData, new string[] { "backgroundInfo" });

            startUnslice();

            shipName.setText(oc.databaseShip.shipData.getDisplayName());
            shipIcon.sprite = oc.databaseShip.shipData.sprite;

            loadNoise.Play();
        }

        public void setToLocalZero (GameObject go, bool isStation) {
            go.transform.localPosition = Vector3.zero;

            if (!isStation) {
                go.transform.localRotation = Quaternion.identity;
            } else {
                // Stations are turned 180 degrees about Y; other units keep the identity rotation.
                go.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            }
        }

        public void setSlice(GameObject go) {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>()) {
                // Reading renderer.material gives each renderer its own material instance, so
                // slice changes affect only this ship.
                renderer.material.SetTexture("_Slice_texture", replacementSliceTexture);
                renderer.material.SetTexture("_SliceGuide", replacementSliceTexture);
            }
        }

        public void startUnslice () {
            updateSlice(1f);
            // Tweens _SliceAmount from 1 to 0 over one second, calling updateSlice on each step.
            LeanTween.value(lastLoaded, 1f, 0f, 1f).setOnUpdate(updateSlice);
        }

        public void updateSlice (float amount) {
            foreach (Renderer renderer in lastLoaded.GetComponentsInChildren<Renderer>()) {
                renderer.material.SetFloat("_SliceAmount", amount);
            }
        }
    }
}
