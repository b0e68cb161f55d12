/*
 * Declares an empty MissionItem class in the Items namespace; it has no fields or methods and
 * carries no behavior.
 */
using JALNERO.Core.DFScript.Missions.Triggers;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using static JALNERO.Data.MissionData;
using static JALNERO.Data.GameState.StateData.TacticalStateData.MissionStateData;
using JALNERO.Core.DFScript.Missions.Items;

namespace JALNERO.Core.DFScript.Missions.Items
{
    public class MissionItem
    {
    }
}
