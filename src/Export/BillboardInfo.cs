/*
 * Serializable settings holders for engine billboards and shared flicker, which Unity shows and
 * saves inside components such as EngineInfo and UnitPrefabInfo. By default the billboard is on at
 * scale 50, and flicker runs between 0.75 and 1.
 */
using System;
using UnityEngine;

namespace JALNERO.Export
{
  [Serializable]
  public class BillboardInfo
  {
    public float zOffsetRange = 400;
    public float alphaRate = 0.1f;
    public float flareNominalDistance = 50;
    public float scale = 50;
    public bool useBillboard = true;
    public float zOffset;
    public LensFlare lensFlare;
    public bool setFlareFromAlpha;
    public Color color;
  }

  [Serializable]
  public class FlickerInfo
  {
    public float flickerMax = 1;
    public float flickerMin = 0.75f;
    public float flickerRate = 0.1f;
    public float flickerStart = 1;
    public float sharedAlphaRate = 0.1f;
  }
}
