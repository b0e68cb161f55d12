/*
 * Attaches one engine's billboard settings, starting from BillboardInfo defaults, to an engine
 * object.
 */
using UnityEngine;

namespace JALNERO.Export.UnitPrefab
{
  public class EngineInfo : MonoBehaviour
  {
    public BillboardInfo billboardInfo = new BillboardInfo();
  }
}
