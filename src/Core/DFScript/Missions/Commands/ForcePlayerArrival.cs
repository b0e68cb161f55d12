/*
 * Parameterless script command: it declares no fields, so its command name is its whole payload.
 */
using JALNERO.Core.Attributes;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Cause all player ships in hyperspace to enter the map. Sometimes useful for story or tutorial missions.")]
    public class ForcePlayerArrival : JALNERO.Core.DFScript.Common.BaseCommand
    {
    }
}
