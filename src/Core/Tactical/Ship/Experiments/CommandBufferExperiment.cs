/*
 * When the A key is released, loads a material from Resources and adds a command buffer to the
 * main camera that draws the ship model's mesh again with that material right after forward opaque
 * geometry.
 */
using JALNERO.Export.UnitPrefab;
using UnityEngine;
using UnityEngine.Rendering;

namespace JALNERO.Core.Tactical.Ship.Experiments
{

    public class CommandBufferExperiment : MonoBehaviour
    {
        public void Update()
        {
            if (Input.GetKeyUp(KeyCode.A))
            {
                Material mat = Resources.Load<Material>("Materials/FX/abilityVfx/polarizeHull/hullFx");
                addMaterialRenderCommand(mat);
            }
        }

        public void addMaterialRenderCommand(Material material)
        {
            // A new buffer is created and added on every key release, so repeated presses stack
            // extra draws of the same mesh.
            CommandBuffer commandBuffer = new CommandBuffer();
            Renderer moduleRenderer = gameObject.GetComponent<UnitPrefabInfo>().shipModel.GetComponent<MeshRenderer>();

            if (moduleRenderer != null)
            {
                commandBuffer.name = material.name;
                // Only submesh 0 of the renderer is drawn with the material.
                commandBuffer.DrawRenderer(moduleRenderer, material, 0);

                if (Camera.main != null)
                {
                    Camera.main.AddCommandBuffer(CameraEvent.AfterForwardOpaque, commandBuffer);
                }
            }
        }
    }
}
