/*
 * Holds a ship prefab's part, collider and engine references and sets the prefab up on Awake.
 * Inside a match it attaches and inits an OperationsControl. When activate is false, that
 * controller is left disabled with its turrets off. Outside a match it strips physics and audio
 * components instead, and getOps then returns null.
 */
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.Export.UnitPrefab
{
  public class UnitPrefabInfo : MonoBehaviour
  {
    public string prefabName = "";
    public GameObject shipModel;
    public GameObject bankPart;
    public GameObject turretFollower;
    public Collider pathfindingCollider;
    public Collider pathfindingDestinationCollider;

    [Header("Update via 'populate' button")]
    public GameObject engineContainer;
    public EngineInfo[] engines;
    public bool enableEngineFlicker = true;
    public FlickerInfo engineFlickerInfo = new FlickerInfo();
    public bool activate = true;

    private OperationsControl ops;

    private void Awake()
    {
      if (Service<SupervisorService>.GetInstance().match != null)
      {
        ops = gameObject.AddComponent<OperationsControl>();
        ops.init(this, !activate);
        if (!activate)
        {
          ops.enabled = false;
          // Start is called by hand because Unity does not call Start on a disabled component, and
          // deactivateTurrets runs only after it.
          ops.Start();
          ops.deactivateTurrets();
        }
      } else
      {
        // The true argument also reaches inactive children, and Destroy removes each component at
        // the end of the frame.
        foreach (Rigidbody rb in gameObject.GetComponentsInChildren<Rigidbody>(true))
        {
          Destroy(rb);
        }
        foreach (AudioSource asrc in gameObject.GetComponentsInChildren<AudioSource>(true))
        {
          Destroy(asrc);
        }
      }
    }

    public OperationsControl getOps()
    {
      return ops;
    }
  }
}
