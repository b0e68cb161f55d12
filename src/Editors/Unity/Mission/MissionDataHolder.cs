/*
 * Scene component that holds campaign, star system and mission data as strings, plus a runMission
 * flag, all editable in the Unity inspector.
 */
using JALNERO.Core.GameState;
using UnityEngine;


namespace JALNERO.Editors.Unity.Mission
{
  public class MissionDataHolder: MonoBehaviour
  {
    public string campaignData;
    public string starSystemData;
    public string missionData;
    public bool runMission;
  }
}
