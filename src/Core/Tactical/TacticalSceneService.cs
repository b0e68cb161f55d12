/*
 * Scene-level helper for the tactical view. It finds and caches the main camera and its
 * camera-position script, aims the camera at a wormhole, and builds the space environment from
 * space data: skybox, directional lights, ambient light and a realtime reflection probe. It also
 * writes player ship positions back to stock when the scene ends. createSpace renders the probe
 * and flags a cubemap for copying, and update must then be called each frame until the probe
 * result has been copied into the custom reflection cubemap.
 */
using UnityEngine;
using System.Collections.Generic;
using JALNERO.Data;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship.AI;

namespace JALNERO.Core.Tactical {
    public class TacticalSceneService : Service<TacticalSceneService> {
        private Camera camera;
        private CameraPosition cameraPositionScript;
        public DelayedSpawner delayedSpawner;

        /// <summary>
        /// Id of the last tracked probe render; -1 means none has been tracked since createSpace.
        /// </summary>
        int renderId = -1;
        ReflectionProbe reflectionProbe;
        Cubemap cubemap;
        /// <summary>
        /// Set by createSpace and cleared by update once the probe texture has been copied.
        /// </summary>
        bool cubemapNeedsUpdate = false;

        public TacticalSceneService() {
            this.delayedSpawner = new DelayedSpawner();
        }

        public void positionCameraAtWormhole(OperationsControl targetWormhole) {
            
            CameraPosition cp = this.getCameraPositionScript();
            // Offsets the wormhole's own rotation by -30 degrees on x and +45 on y, and sets the
            // camera distance to twice the wormhole's radius.
            cp.cameraFocusPointRotation.Set(
                targetWormhole.transform.rotation.eulerAngles.x-30,
                targetWormhole.transform.rotation.eulerAngles.y+45,
                0
            );
            List<OperationsControl> ops = new List<OperationsControl>();
            ops.Add(targetWormhole);
            cp.setCameraFocus(ops);
            cp.cameraDistance = (targetWormhole.shipData.radius)*2;
        }
              
        public Camera getCamera() {
            // Cached after the first successful lookup, so later calls skip the search by name.
            if (this.camera == null) {
                this.camera = GameObject.Find("Main Camera").GetComponent<Camera>();
            }
            if (this.camera == null) {
                Debug.Log("Unable to find 'Main Camera'.");
            }
            return this.camera;
        }
        
        public CameraPosition getCameraPositionScript() {
            if (this.cameraPositionScript == null) {
                // Depends on getCamera; the CameraPosition script must sit on the camera's own
                // GameObject.
                this.cameraPositionScript = this.getCamera().gameObject.GetComponent<CameraPosition>();
            }
            if (this.cameraPositionScript == null) {
                Debug.Log("Unable to find 'CameraPosition' script - it must be attached to the camera GameObject.");
            }
            return this.cameraPositionScript;
        }

        public void createSpace(SpaceData spaceData) {
             // The probe object is created once and reused on later createSpace calls.
             if (this.reflectionProbe == null) {
                 GameObject go = new GameObject ("Reflection probe");
                 this.reflectionProbe = go.AddComponent<ReflectionProbe> ();
             }
             
             this.reflectionProbe.resolution = 256;
             this.reflectionProbe.size = new Vector3(1, 1, 1);
             // A culling mask of 0 renders no scene objects, so together with skybox clearing, the
             // probe captures only the sky.
             this.reflectionProbe.cullingMask = 0;
             this.reflectionProbe.clearFlags = UnityEngine.Rendering.ReflectionProbeClearFlags.Skybox;
             this.reflectionProbe.mode = UnityEngine.Rendering.ReflectionProbeMode.Realtime;
             // ViaScripting means the probe renders only when RenderProbe is called, here and in
             // update.
             this.reflectionProbe.refreshMode = UnityEngine.Rendering.ReflectionProbeRefreshMode.ViaScripting;
             this.reflectionProbe.timeSlicingMode = UnityEngine.Rendering.ReflectionProbeTimeSlicingMode.NoTimeSlicing;
             
             Skybox skybox = this.getCamera().GetComponent<Skybox>();
             skybox.material = new Material(Resources.Load(spaceData.skybox) as Material);
             // Removes lights left from the editor or from an earlier createSpace call, matched by
             // name prefix, before adding this map's lights. DestroyImmediate is used outside play
             // mode, where Destroy is not allowed.
             Light[] lights = GameObject.FindObjectsOfType<Light>();
             for (var i = 0; i < lights.Length; i++ ) {
                 if (lights[i].gameObject.name.StartsWith("EditorLight") || lights[i].gameObject.name.StartsWith("SystemLight")) {
                     if (Application.isPlaying) {
                         GameObject.Destroy(lights[i].gameObject);
                     } else {
                         GameObject.DestroyImmediate(lights[i].gameObject);
                     }
                 }
             }
             for (int i = 0; i < spaceData.spaceLights.Count; i++) {
                 var lightGameObject = new GameObject();
                 var sun = lightGameObject.AddComponent<Light>();
                 lightGameObject.transform.eulerAngles = new Vector3(spaceData.spaceLights[i].x, spaceData.spaceLights[i].y, spaceData.spaceLights[i].z);
                 sun.color = new Color(spaceData.spaceLights[i].r, spaceData.spaceLights[i].g, spaceData.spaceLights[i].b);
                 sun.type = LightType.Directional;
                 sun.intensity = spaceData.spaceLights[i].intensity;
                 // The "SystemLight" prefix lets the next createSpace call find and remove these
                 // lights.
                 lightGameObject.name = "SystemLight " + i;
                 // Only the first light casts hard shadows; every light is forced to per-pixel
                 // rendering.
                 if (i == 0) {
                     sun.shadows = LightShadows.Hard;
                     sun.shadowStrength = .75f;
                     sun.shadowBias = .2f;
                     sun.renderMode = LightRenderMode.ForcePixel;
                 } else {
                     sun.renderMode = LightRenderMode.ForcePixel;
                 }
             }
             RenderSettings.skybox = skybox.material;
             // Ambient comes from the skybox while the environment is updated, and the mode is
             // switched to Custom only after the probe render has been requested.
             RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
             RenderSettings.ambientIntensity = 2;
             DynamicGI.UpdateEnvironment();

             this.reflectionProbe.RenderProbe();
             RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Custom;
             // The cubemap matches the probe's resolution, uses a half-float format when the probe
             // is HDR, and has mipmaps, so it can receive the probe texture through CopyTexture.
             this.cubemap = new Cubemap(this.reflectionProbe.resolution, this.reflectionProbe.hdr ? TextureFormat.RGBAHalf : TextureFormat.RGBA32, true);
             this.renderId = -1;
             this.cubemapNeedsUpdate = true;
        }

        public void update() {
            // Runs only where the GPU can copy a render texture into a texture; otherwise the flag
            // stays set and nothing happens.
            if (this.cubemapNeedsUpdate && (SystemInfo.copyTextureSupport & UnityEngine.Rendering.CopyTextureSupport.RTToTexture) != 0) {
                // Enters when no render is tracked or the tracked render has finished. The copy
                // happens only when IsFinishedRendering reports completion. A new render is
                // requested each time, so the next pass has an id to poll.
                if (this.renderId == -1 || this.reflectionProbe.IsFinishedRendering(this.renderId)) {
                    if (this.reflectionProbe.IsFinishedRendering(this.renderId)) {
                        Graphics.CopyTexture(this.reflectionProbe.texture, this.cubemap);
                        RenderSettings.customReflection = this.cubemap;
                        RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                        this.cubemapNeedsUpdate = false;
                    }
                    this.renderId = this.reflectionProbe.RenderProbe();
                }
            }
        }

        /// <summary>
        /// Packs up the scene at the end, storing the positions of the active player ships back in their stock.
        /// </summary>
        public void packUpScene() {
            // Only ships with a created GameObject are written back; the others keep their stored
            // position.
            IEnumerable<ShipStock> activePlayerShips = ShipStock.getStock(StockManager.activePlayerShips);
            foreach (ShipStock shipStock in activePlayerShips) {
                GameObject o = shipStock.createdGameObject;
                if (o != null) {
                    shipStock.setPosition(o.transform.position,o.transform.rotation);
                }
            }
        }
    }
}
