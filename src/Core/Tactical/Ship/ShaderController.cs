/*
 * Changes how every renderer under a ship's game object is drawn: plain, with an appended outline
 * material, with a pulsing outline, or with a schematic shader. It also drives the disintegration
 * slice and emission on the ship's standard shaders. Extra draw passes of a material are attached
 * to the main camera as command buffers, each expiring at a map-clock time. Renderers are gathered
 * once in the constructor. update must run every frame for the pulse and for expiry, and destroy
 * detaches any passes still attached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

using JALNERO.Core.Supervisor;

namespace JALNERO.Core.Tactical.Ship
{
    public class ShaderController
    {
        /// <summary>
        /// These are the child renderers found at construction; the list is empty when no game
        /// object is given, so every loop below then does nothing.
        /// </summary>
        private Renderer[] rendererList;
        private GameObject gameObject;
        private OperationsControl rootOps;
        private Material outlineMaterial;
        private enum SurfaceModes { Normal, Outline, OutlinePulse, Schematic }
        private SurfaceModes surfaceMode = SurfaceModes.Normal;
        private Dictionary<Renderer, Shader> originalShaders = new Dictionary<Renderer, Shader>();

        private float pulseStart;
        private Color pulseColor1 = Color.white;
        private Color pulseColor2 = Color.grey;
        private float pulseRate = 0.5f;

        /// <summary>
        /// Holds one command buffer per material; each is built on the first request and kept for
        /// reuse after its pass expires.
        /// </summary>
        private Dictionary<Material, CommandBuffer> materialRenderCommands = new Dictionary<Material, CommandBuffer>();
        private Dictionary<Material, float> tempMaterials = new Dictionary<Material, float>();
        private List<Material> temporaryMaterialKeysToRemove = new List<Material>();
        private SupervisorService supervisor;
        private MapClockService mapClockService;

        public ShaderController(GameObject gameObject,
            OperationsControl rootOps)
        {
            this.gameObject = gameObject;
            if(gameObject != null)
            {
                rendererList = this.gameObject.GetComponentsInChildren<Renderer>();
            } else
            {
                rendererList = new Renderer[0];
            }
            

            for (int i = 0; i < rendererList.Length; i++)
            {
                originalShaders.Add(rendererList[i], rendererList[i].sharedMaterial.shader);
            }

            this.rootOps = rootOps;

            supervisor = Service<SupervisorService>.GetInstance();
            mapClockService = Service<MapClockService>.GetInstance();
        }

        public void update()
        {
            if (surfaceMode == SurfaceModes.OutlinePulse)
            {
                // perc runs from 0 to 1 over pulseRate seconds of unscaled time, so time scaling
                // does not slow the pulse; with a rate of 0.5, 0.25 seconds in gives the colour
                // halfway between the two.
                float perc = (Time.unscaledTime - pulseStart) / pulseRate;

                if (perc > 1f)
                {
                    perc = 0f;

                    // Swapping the colours at each wrap makes the outline fade to the other colour
                    // and back, instead of jumping back to the first one.
                    var temp = pulseColor1;
                    pulseColor1 = pulseColor2;
                    pulseColor2 = temp;
                    pulseStart = Time.unscaledTime;
                }

                for (int i = 0; i < rendererList.Length; i++)
                {
                    // This relies on initOutline having appended the outline material as the last
                    // entry of each renderer.
                    rendererList[i].materials[rendererList[i].materials.Length - 1].SetColor("_OutlineColor", Color.Lerp(pulseColor1, pulseColor2, perc));
                }
            }

            updateTempMaterials();
        }

        public void normal()
        {
            for (int i = 0; i < rendererList.Length; i++)
            {
                bool foundOutline = false;
                // This first pass only detects the outline shader, so renderers without it keep
                // their material array untouched.
                for (int j = 0; j < rendererList[i].materials.Length; j++)
                {
                    if (rendererList[i].materials[j].shader == supervisor.media.starshipShaders["outline"])
                    {
                        foundOutline = true;
                    }
                }
                if (foundOutline)
                {
                    var mats = new List<Material>();
                    for (int j = 0; j < rendererList[i].materials.Length; j++)
                    {
                        if (rendererList[i].materials[j].shader != supervisor.media.starshipShaders["outline"])
                        {
                            mats.Add(rendererList[i].materials[j]);
                        }
                    }
                    // Assigning the new array drops the outline material and keeps the other
                    // materials in their original order.
                    rendererList[i].materials = mats.ToArray();
                }
            }

            surfaceMode = SurfaceModes.Normal;
        }

        public void outline(Color setColor)
        {
            initOutline(setColor);

            surfaceMode = SurfaceModes.Outline;
        }

        public void outlinePulse(Color setColor, Color setColor2, float rate)
        {
            initOutline(setColor);

            surfaceMode = SurfaceModes.OutlinePulse;
            pulseStart = Time.unscaledTime;
            pulseColor1 = setColor;
            pulseColor2 = setColor2;
            pulseRate = rate;
        }

        private void initOutline(Color setColor)
        {
            for (int i = 0; i < rendererList.Length; i++)
            {
                bool foundOutline = false;
                for (int j = 0; j < rendererList[i].materials.Length; j++)
                {
                    if (rendererList[i].materials[j].shader == supervisor.media.starshipShaders["outline"])
                    {
                        rendererList[i].materials[j].SetColor("_OutlineColor", setColor);
                        foundOutline = true;
                    }
                }
                // Renderers that already carry the outline are only recoloured, so repeated calls
                // never stack a second outline material.
                if (!foundOutline)
                {
                    // The list is built from sharedMaterials with the shared outline material
                    // appended last; reading materials afterwards gives this renderer its own
                    // instances, so the colour set next leaves the shared outline asset unchanged.
                    var mats = rendererList[i].sharedMaterials.ToList();
                    mats.Add(supervisor.media.starshipMaterials["outline"]);
                    rendererList[i].materials = mats.ToArray();
                    rendererList[i].materials[rendererList[i].materials.Length - 1].SetColor("_OutlineColor", setColor);
                }
            }
        }

        public void schematic(Color baseColor, Color setColor)
        {
            for (int i = 0; i < rendererList.Length; i++)
            {
                var mat = rendererList[i].sharedMaterial;
                // Only the first material's shader is replaced, through the per-renderer instance,
                // so other objects sharing that material keep their look.
                rendererList[i].material.shader = supervisor.media.starshipShaders["schematic"];
                rendererList[i].material.SetColor("_Color", baseColor);
                rendererList[i].material.SetColor("_OutlineColor", setColor);
                // The outline width grows by 0.002 per unit of camera distance up to 2: a ship 500
                // units away gets 1, and any ship beyond 1000 units gets 2.
                rendererList[i].material.SetFloat("_Outline", Mathf.Min(Vector3.Distance(gameObject.transform.position, Camera.main.transform.position) * 0.002f, 2f));
            }

            surfaceMode = SurfaceModes.Schematic;
        }

        public void updateDisintegrate(AutoDestruct ad)
        {
            if (ad != null)
            {
                float life = ad.lifeRemaining();
                float overlap = Service<SupervisorService>.GetInstance().gameVars.getFloat("shipExplosionOverlap");
                if (ad.lifeRemaining() < overlap)
                {
                    for (int i = 0; i < rendererList.Length; i++)
                    {
                        Material material = rendererList[i].sharedMaterial;
                        // Only renderers whose shared material uses one of these four ship shaders
                        // are sliced; the others are left as they are.
                        if (material.shader == supervisor.media.starshipShaders["normal"]
                            || material.shader == supervisor.media.starshipShaders["hybrid"]
                            || material.shader == supervisor.media.starshipShaders["hybridEmission"]
                            || material.shader == supervisor.media.starshipShaders["pbr"]
                            )
                        {
                            // The slice rises from 0 to 1 over the final stretch of remaining
                            // life: with an overlap of 2 and 0.5 life left, it is (2 - 0.5) / 2 =
                            // 0.75.
                            rendererList[i].material.SetFloat("_SliceAmount", (overlap - life) / overlap);
                        }
                    }
                }
            }
        }


        public void setEmission(float newEmissionAmount)
        {
            for (int i = 0; i < rendererList.Length; i++)
            {
                Material material = rendererList[i].sharedMaterial;
                if (material.shader == supervisor.media.starshipShaders["normal"]
                    || material.shader == supervisor.media.starshipShaders["hybrid"]
                    || material.shader == supervisor.media.starshipShaders["hybridEmission"]
                    || material.shader == supervisor.media.starshipShaders["pbr"]
                    )
                {
                    rendererList[i].material.SetFloat("_Emission_amount", newEmissionAmount);

                }
            }
        }

        public void addTempMaterialRenderCommand(Material material, float duration)
        {
            // The buffer is built only on the first request for a material, so it draws the
            // renderers that were enabled at that moment, using submesh 0 and pass 0.
            if (!materialRenderCommands.ContainsKey(material))
            {
                materialRenderCommands.Add(material, new CommandBuffer());
                materialRenderCommands[material].name = material.name;
                for (int i = 0; i < rendererList.Length; i++)
                {
                    if (rendererList[i].enabled)
                    {
                        materialRenderCommands[material].DrawRenderer(rendererList[i], material, 0, 0);
                    }
                }
            }

            // Without a main camera nothing is scheduled or timed, though the buffer built above
            // is kept.
            if (Camera.main != null)
            {
                if (!tempMaterials.ContainsKey(material))
                {
                    tempMaterials.Add(material, duration + mapClockService.getMapTime());
                    Camera.main.AddCommandBuffer(CameraEvent.AfterForwardOpaque, materialRenderCommands[material]);
                }
                else
                {
                    // A repeat request while the pass is attached only moves its expiry to now
                    // plus the new duration, so the buffer is never added to the camera twice.
                    tempMaterials[material] = duration + mapClockService.getMapTime();
                }
            } else
            {
                Debug.Log("Camera.main == null");
            }
        }

        private void updateTempMaterials()
        {
            // Expired keys are gathered first and removed afterwards, because changing a
            // Dictionary while a foreach enumerates it throws an InvalidOperationException.
            temporaryMaterialKeysToRemove.Clear();
            foreach (KeyValuePair<Material, float> mat in tempMaterials)
            {
                if (mat.Value < mapClockService.getMapTime())
                {
                    temporaryMaterialKeysToRemove.Add(mat.Key);
                }
            }
            for (int i = 0; i < temporaryMaterialKeysToRemove.Count; i++)
            {
                tempMaterials.Remove(temporaryMaterialKeysToRemove[i]);
                // The buffer itself stays in materialRenderCommands, so a later request for the
                // same material reattaches it without rebuilding it.
                Camera.main.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, materialRenderCommands[temporaryMaterialKeysToRemove[i]]);
            }
        }

        public void destroy()
        {
            // This detaches every pass that is still active; the expiry table is cleared whether
            // or not a camera was found.
            if (Camera.main != null)
            {
                foreach(KeyValuePair<Material, float> mat in tempMaterials)
                {
                    Camera.main.RemoveCommandBuffer(CameraEvent.AfterForwardOpaque, materialRenderCommands[mat.Key]);
                }
            }

            tempMaterials.Clear();
        }
    }
}
