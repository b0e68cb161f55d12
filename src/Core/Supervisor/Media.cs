/*
 * Builds lookup tables of starship shaders and a material once, at construction, keyed by short
 * style names such as "normal" or "outline".
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNERO.Core.Supervisor {
  public class Media {
    public Dictionary<string, Shader> starshipShaders = new Dictionary<string, Shader>();
    public Dictionary<string, Material> starshipMaterials = new Dictionary<string, Material>();

    public Media() {
      // Shader.Find gives null for a shader it cannot find, so an entry can hold null;
      // Dictionary.Add throws if a key is added twice.
      starshipShaders.Add("normal", Shader.Find("JALNOTO/Starship"));
      starshipShaders.Add("outline", Shader.Find("Shader Graphs/Outline"));
      starshipShaders.Add("pbr", Shader.Find("Shader Graphs/JALNOTOStarship3PBR"));
      starshipShaders.Add("hybrid", Shader.Find("Shader Graphs/JALNOTOStarship3"));
      starshipShaders.Add("hybridEmission", Shader.Find("Shader Graphs/JALNOTOStarship3EmissionNoPBR"));
      starshipShaders.Add("schematic", Shader.Find("JALNOTO/Schematic"));

      starshipMaterials.Add("outline", Resources.Load<Material>("Materials/Outline"));
    }
  }
}
