/*
 * Caches faction-coloured copies of prefab materials. storeMaterials must first record each
 * prefab's shared materials by renderer name. getMaterials then builds, once per faction and
 * prefab, copies with the faction's line and area colours set. applyMaterials assigns those cached
 * arrays to the matching renderers of an instance.
 */
using System.Collections.Generic;
using JALNERO.Data;
using UnityEngine;

public class MaterialsManager
{
    /// <summary>
    /// Maps prefab name to renderer GameObject name to that renderer's original shared materials.
    /// </summary>
    public static Dictionary<string, Dictionary<string, Material[]>> baseMaterials =
        new Dictionary<string, Dictionary<string, Material[]>>();

    public static Dictionary<Faction, Dictionary<string, Dictionary<string, List<Material>>>> sharedMaterials =
        new Dictionary<Faction, Dictionary<string, Dictionary<string, List<Material>>>>();

    public static void applyMaterials(GameObject obj, Faction f, string prefabName)
    {
        Dictionary<string, List<Material>> materials = getMaterials(f, prefabName);

        foreach (Renderer r in obj.GetComponentsInChildren<Renderer>())
        {
            // Renderers are matched by GameObject name, so children without an entry keep their
            // materials; every instance of one faction and prefab shares the same Material
            // objects.
            if (materials.ContainsKey(r.gameObject.name))
            {
                r.materials = materials[r.gameObject.name].ToArray();
            }
        }
    }

    //Returns singleton objects, not computationally expensive for repeated calls
    public static Dictionary<string, List<Material>> getMaterials(Faction f, string prefabName)
    {
        if (!sharedMaterials.ContainsKey(f))
        {
            sharedMaterials.Add(f, new Dictionary<string, Dictionary<string, List<Material>>>());
        }

        // An unknown prefab is cached as an empty map, so the error is logged once per faction and
        // later applies change nothing.
        if (!sharedMaterials[f].ContainsKey(prefabName))
        {
            sharedMaterials[f].Add(prefabName, prepareMaterials(f, prefabName));
        }

        return sharedMaterials[f][prefabName];
    }

    //Computationally expensive call
    public static Dictionary<string, List<Material>> prepareMaterials(Faction f, string prefabName)
    {
        if (!baseMaterials.ContainsKey(prefabName))
        {
            Debug.Log("<color=red>Error:</color> Unable to find base material for " + prefabName);
            return new Dictionary<string, List<Material>>();
        }

        Dictionary<string, List<Material>> newMats = new Dictionary<string, List<Material>>();

        foreach (KeyValuePair<string, Material[]> keyMats in baseMaterials[prefabName])
        {
            List<Material> mats = new List<Material>();

            //Prepare new material for the factions
            for (int i = 0; i < keyMats.Value.Length; i++)
            {
                // Copying keeps the tint off the prefab's shared material; each colour is set only
                // if the shader has that property.
                Material mat = new Material(keyMats.Value[i]);

                if (mat.HasProperty("_Lines1"))
                {
                    mat.SetColor("_Lines1", f.line1);
                }

                if (mat.HasProperty("_Lines2"))
                {
                    mat.SetColor("_Lines2", f.line2);
                }

                if (mat.HasProperty("_Areas"))
                {
                    mat.SetColor("_Areas", f.areas);
                }

                mats.Add(mat);
            }

            newMats.Add(keyMats.Key, mats);
        }

        return newMats;
    }

    public static void storeMaterials(string prefabName, GameObject go)
    {
        Debug.Log("Storing material for: " + prefabName);

        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

        // Dictionary.Add throws if this prefab name was stored before.
        baseMaterials.Add(prefabName, new Dictionary<string, Material[]>());

        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] newMats = renderers[i].sharedMaterials;

            // When two renderers share a name, the first one found keeps the entry.
            if (!baseMaterials[prefabName].ContainsKey(renderers[i].gameObject.name))
            {
                baseMaterials[prefabName].Add(renderers[i].gameObject.name, newMats);
            }
        }
    }
}
