/*
 * Loads every non-missile ship prefab one at a time, strips each down to a still model, frames two
 * cameras on it and saves a transparent PNG from each camera. Awake boots the services and fills a
 * queue of prefab names. Update then drives cont, which runs a four-frame cycle per ship: loadNext
 * swaps in the next model, and later frames capture the button render and then the silhouette.
 * cont, loadNext and clearLastLoaded share lastLoaded and lastLoadedName, so only one ship is in
 * the scene at a time.
 */
using System.Collections.Generic;
using JALNERO.Export.UnitPrefab;
using JALNERO.Data;
using UnityEngine;
using System.IO;
using System.Linq;
using JALNERO.Core.Supervisor;
using JALNERO.Sys;
using JALNERO.UI;

namespace JALNERO.Core.DevTools
{
    public class ShipImageMaker : MonoBehaviour
    {
        /// <summary>
        /// Queue of prefab names, consumed from the front by loadNext.
        /// </summary>
        List<string> assetsToLoad = new List<string>();
        /// <summary>
        /// Name of the ship currently on display; it is used for both output files. It stays ""
        /// until the first load, and that skips the captures in the first cycle.
        /// </summary>
        string lastLoadedName = "";
        int initialAssetCount;
        
        bool frameOn;
        GameObject lastLoaded = null;
        bool preloadResult;

        public GameObject positioner;
        public Camera camera;
        /// <summary>
        /// Both capture cameras need a targetTexture, because SimpleCaptureTransparentScreenshot
        /// reads its size and pixels from it.
        /// </summary>
        public Camera buttonCamera;
        public Camera silhouetteCamera;
        public GameObject silhouetteLight;

        /// <summary>
        /// Used only to find which campaign faction lists a ship, so that faction can be applied
        /// before rendering.
        /// </summary>
        CampaignPackage mainCampaignPackage;

        /// <summary>
        /// The order matters: matchInit must create the match before IFFManager.init reads that
        /// match's faction data, and ShipData.list is read afterwards to build the queue.
        /// </summary>
        void Awake()
        {
            var systemService = Service<SystemService>.GetInstance();
            systemService.boot();

            var supervisorService = Service<SupervisorService>.GetInstance();
            supervisorService.setGameMode(SupervisorService.GameMode.OutOfGame, (string)null);
            supervisorService.matchInit(GameType.TitleScreen, null, null);

            IFFManager.init(Service<SupervisorService>.GetInstance().match.state.factionStates.factionDataCollection);

            populateAssetsToLoad();

            mainCampaignPackage = CampaignPackage.getCampaign("campaign/story");
        }
        
        void Start()
        {
             // Adopts the placeholder ship already under positioner as lastLoaded, so the first
             // loadNext removes it.
             lastLoaded = positioner.GetComponentInChildren<UnitPrefabInfo>().gameObject;
        }

        public void Update()
        {
            // Runs the capture cycle once per frame; after the queue is used up, every call
            // returns false.
            preloadResult = cont();
        }
        
        /// <summary>
        /// Queues every ship prefab name except missiles, in the order ShipData.list yields them.
        /// Duplicate prefab names would be rendered twice and their files overwritten.
        /// </summary>
        void populateAssetsToLoad()
        {
            foreach (var itr in ShipData.list)
            {
                if (itr.Value.flightMode != FlightModes.Missile)
                {
                    assetsToLoad.Add(itr.Value.prefabName);
                }
            }

            initialAssetCount = assetsToLoad.Count;
        }
        
        /// <summary>
        /// Position in the four-frame cycle. Trace per ship: 4 wraps to 0 and loads, 1 idles while
        /// the new model settles, 2 captures the button render, 3 captures the silhouette.
        /// </summary>
        int frameStep = 0;

        /// <summary>
        /// With an empty queue the first three calls idle, because lastLoadedName is "". After the
        /// last ship's silhouette, frameStep stays at 4, and the next call clears the model and
        /// returns false.
        /// </summary>
        public bool cont()
        {
            // Checked before the increment, so the final ship still gets its frames 1 to 3.
            if (assetsToLoad.Count == 0 && frameStep > 3)
            {
                clearLastLoaded();
                return false;
            }
            
            frameStep++;

            
            // Wraps to 0 only while ships remain; otherwise frameStep is left above 3, which ends
            // the cycle on the next call.
            if (frameStep > 3 && assetsToLoad.Count > 0)
            {
                frameStep = 0;
            }

            if (frameStep == 0)
            {
                lastLoadedName = loadNext();
            }
            else if (frameStep == 2)
            {
                if (lastLoadedName != "")
                {
                    // Only the last path segment is kept, for example a name "ships/frigate"
                    // becomes "frigate.png" under Resources/UI/Renders/ship. An existing file is
                    // overwritten.
                    SimpleCaptureTransparentScreenshot(buttonCamera,
                        Application.dataPath + "/Resources/UI/Renders/ship/" + lastLoadedName.Split('/').Last()+".png");
                }
            }
            else if (frameStep == 3)
            {
                // Silhouette capture runs one frame after the button capture, reusing the same
                // model and name.
                if (lastLoadedName != "")
                {
                    SimpleCaptureTransparentScreenshot(silhouetteCamera,
                        Application.dataPath + "/Resources/UI/silhouettes/ship/" + lastLoadedName.Split('/').Last()+".png");
                }
            }
            

            return true;
        }

        /// <summary>
        /// The ship's own teardown runs first, then its stock is released from the database ship,
        /// then the GameObject is destroyed. Destroy takes effect at the end of the frame.
        /// </summary>
        public void clearLastLoaded()
        {
            if(lastLoaded != null)
            {
                var op = lastLoaded.GetComponent<JALNERO.Core.Tactical.Ship.OperationsControl>();
                if (op != null)
                {
                    op.preDestroy(false);
                    op.databaseShip.shipStock.destroy();
                }

                Destroy(lastLoaded);
            }
        }

        /// <summary>
        /// Takes the first queued name and removes it, clears the previous model, then instantiates
        /// and prepares the new one. The local lastLoadedName hides the field; cont stores the
        /// returned value.
        /// </summary>
        private string loadNext()
        {
            string lastLoadedName = assetsToLoad[0];
            assetsToLoad.RemoveAt(0);
            
            clearLastLoaded();

            // The queued prefab name doubles as the Resources path.
            var go = Resources.Load(lastLoadedName) as GameObject;

            if (go != null)
            {
                lastLoaded = Instantiate(go);
                // Places the model before any bounds are measured. Stations are turned 180 degrees
                // about Y; other ships keep identity rotation.
                setToLocalZero(lastLoaded, JALNERO.Data.GameDataGlobal.find<ShipData>(lastLoadedName).isStation);

                var op = lastLoaded.GetComponent<JALNERO.Core.Tactical.Ship.OperationsControl>();
                if (op != null)
                {
                    op.setDemoItem(true);
                }

                var shipPrefabInfo = lastLoaded.GetComponent<UnitPrefabInfo>();

                foreach (var itr in lastLoaded
                    .GetComponentsInChildren<JALNERO.Core.Tactical.Ship.IShipWeaponController>())
                {
                    // Switches off every weapon controller under the ship so nothing fires or
                    // animates during capture.
                    itr.setOn(false);
                }
 
                // Audio sources, running lights and engine objects are removed, and lens flares
                // are dimmed to 0.1, so only the hull shows in the renders.
                foreach (var itr in lastLoaded.GetComponentsInChildren<AudioSource>())
                {
                    Destroy(itr);
                }

                foreach (var itr in lastLoaded.GetComponentsInChildren<LensFlare>())
                {
                    itr.brightness = 0.1f;
                }

                foreach (var itr in lastLoaded.GetComponentsInChildren<RunningLight>())
                {
                    Destroy(itr.gameObject);
                }
            

                if (shipPrefabInfo != null)
                {
                    
                    for (var j = 0; j < shipPrefabInfo.engines.Length; j++)
                    {
                        Destroy(shipPrefabInfo.engines[j].gameObject);
                    }

                    // Replaces the array with an empty one so it no longer lists the destroyed
                    // engine objects.
                    shipPrefabInfo.engines = new EngineInfo[0];
                }
                
                
                
                

                if (op != null)
                {
                    foreach (var itr in op.gameObject.GetComponentsInChildren<ReplaceMe>())
                    {
                        Destroy(itr.gameObject);
                    }
                }

                if (op != null)
                {
                    op.updateBounds();
                }
                
                // Pushes the transform changes to the physics scene so the collider bounds read
                // below match the model's current pose.
                Physics.SyncTransforms();
                Debug.Log(lastLoadedName);
                // Fallback: a one-unit cube at the origin, used when no prefab info or candidate
                // collider is found.
                Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
                
                if (shipPrefabInfo != null)
                {

                    // Preference order is the destination collider, then the pathfinding collider,
                    // then the first renderer of the ship model. For a collider, the bounds grow
                    // to take in every other collider beneath it.
                    if (shipPrefabInfo.pathfindingDestinationCollider != null)
                    {
                        Debug.Log("PathfDest");
                        bounds = new Bounds(shipPrefabInfo.pathfindingDestinationCollider.bounds.center,
                            shipPrefabInfo.pathfindingDestinationCollider.bounds.size);
                        foreach (var itr in shipPrefabInfo.pathfindingDestinationCollider.GetComponentsInChildren<Collider>())
                        {
                            if (itr != shipPrefabInfo.pathfindingDestinationCollider)
                            {
                                bounds.Encapsulate(itr.bounds);
                            }
                        }
                    }
                    else if (shipPrefabInfo.pathfindingCollider != null)
                    {
                        Debug.Log("Pathf");
                        bounds = new Bounds(shipPrefabInfo.pathfindingCollider.bounds.center,
                            shipPrefabInfo.pathfindingCollider.bounds.size);
                        foreach (var itr in shipPrefabInfo.pathfindingCollider.GetComponentsInChildren<Collider>())
                        {
                            if (itr != shipPrefabInfo.pathfindingCollider)
                            {
                                bounds.Encapsulate(itr.bounds);
                            }
                        }
                    }
                    else if (shipPrefabInfo.shipModel != null)
                    {
                        bounds = shipPrefabInfo.shipModel.GetComponentInChildren<Renderer>().bounds;
                    }


                }

                // Bounds of the hull renderer alone; the button camera aims at these, while the
                // silhouette camera uses the wider bounds above.
                Bounds chassisBounds = new Bounds(Vector3.zero, Vector3.one);
                if (shipPrefabInfo != null && shipPrefabInfo.shipModel != null)
                {
                    chassisBounds = shipPrefabInfo.shipModel.GetComponentInChildren<Renderer>().bounds;
                }

                Debug.Log(chassisBounds.center);
                
                buttonCamera.transform.localRotation = Quaternion.identity;
                // The button camera sits on its local -Z axis at twice the ship's menuRadius; for
                // example, a radius of 50 puts it at z = -100 looking toward +Z.
                buttonCamera.transform.localPosition =
                    new Vector3(0f,0f, -GameDataGlobal.find<ShipData>(lastLoadedName).menuRadius * 2f);
                
                // Aims at half the chassis centre as a world point; for example, a centre of (10,
                // 0, 4) gives a target of (5, 0, 2).
                buttonCamera.transform.LookAt(chassisBounds.center * 0.5f);



                // Resets the silhouette camera to a straight-down pose before each ship, so the
                // framing step starts from the same place every time.
                silhouetteCamera.transform.position = new Vector3(0f, 1f, 0f);
                silhouetteCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

                Vector3 newPos;
                Quaternion newRot;
              
               
                // Passes the collider bounds to GetPerspectiveFocusTransforms and applies the
                // position and rotation it returns.
                silhouetteCamera.GetPerspectiveFocusTransforms(out newPos, out newRot, bounds);
                
                silhouetteCamera.transform.position = newPos;
                silhouetteCamera.transform.rotation = newRot;
            

                var m = mainCampaignPackage.factionData.factions.Count;
                
                // Gives the ship the first faction whose preferred ships and stations list its
                // prefab name; ships in no list keep their prefab's faction.
                for (int i=0;i<m;i++)
                {
                    if (mainCampaignPackage.factionData.factions[i].preferredShipsAndStations
                            .Count(x => x.shipDataPrefabName == lastLoadedName) > 0)
                    {
                        if (op != null)
                        {
                            op.iff.setFaction(mainCampaignPackage.factionData.factions[i], true, true);
                        }
                        
                        break;
                    }
                }
                
            }
            else
            {
                // Logs the name and carries on; cont still advances through the capture frames
                // with this name.
                Debug.LogWarning("Could not load: "+lastLoadedName);
            }
            
            // SetParent keeps the world pose, so the local pose is set again just below to sit
            // exactly at the positioner's origin.
            lastLoaded.transform.SetParent(positioner.transform);
            
            setToLocalZero(lastLoaded, JALNERO.Data.GameDataGlobal.find<ShipData>(lastLoadedName).isStation);
            
            return lastLoadedName;
        }


        /// <summary>
        /// Zeroes local position, and sets local rotation to identity, or to 180 degrees about Y
        /// when isStation is true.
        /// </summary>
        public void setToLocalZero(GameObject go, bool isStation)
        {
            go.transform.localPosition = Vector3.zero;
            
            if (!isStation)
            {
                go.transform.localRotation = Quaternion.identity;
            }
            else
            {
                go.transform.localRotation = Quaternion.Euler(0f,180f,0f);
            }
        }

        
        /// <summary>
        /// Renders cam once into its targetTexture, reads the pixels back and writes them to the
        /// given path as PNG. Afterwards it puts back the camera's target, its clear flags and the
        /// active render texture.
        /// </summary>
        public static void SimpleCaptureTransparentScreenshot(Camera cam, string screengrabfile_path)
        {
            //get original render texture
            var default_target = cam.targetTexture;
            var default_clearflags = cam.clearFlags;
            var default_renderactive = RenderTexture.active;

            //capture the screengrab
            var screenshotTexture = new Texture2D(cam.targetTexture.width, cam.targetTexture.height,
                TextureFormat.ARGB32, false);
            // Covers the whole target texture; ReadPixels copies this rectangle to the texture's
            // origin.
            Rect rect = new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height);

            // ReadPixels reads from the active render texture, so it has to point at the camera's
            // target before the read.
            RenderTexture.active = cam.targetTexture;

            // A fully clear background gives the empty parts of the frame zero alpha in the PNG.
            cam.backgroundColor = Color.clear;
            cam.Render();


            screenshotTexture.ReadPixels(rect, 0, 0);
            // Apply finishes the texture update before it is encoded.
            screenshotTexture.Apply();

            byte[] byteArray = screenshotTexture.EncodeToPNG();
            System.IO.File.WriteAllBytes(screengrabfile_path, byteArray);

            //restore defaults
            cam.clearFlags = default_clearflags;
            cam.targetTexture = default_target;
            RenderTexture.active = default_renderactive;

            // A Texture2D holds native memory until it is destroyed, so each call frees its
            // temporary texture.
            Destroy(screenshotTexture);
        }

        
        /// <summary>
        /// Writes the three colours to the _Areas, _Lines1 and _Lines2 shader properties on every
        /// renderer under go. A property block replaces any block already set on those renderers,
        /// without changing their shared materials.
        /// </summary>
        public void setFactionColor(GameObject go, Color areas, Color line1, Color line2)
        {
            var ren = go.GetComponentsInChildren<Renderer>();
            // One block is filled once and assigned to all the renderers.
            var prop = new MaterialPropertyBlock();
            prop.SetColor("_Lines1", line1);
            prop.SetColor("_Lines2", line2);
            prop.SetColor("_Areas", areas);

            foreach (var itr in ren)
            {
                itr.SetPropertyBlock(prop);
            }
        }
    }
}
