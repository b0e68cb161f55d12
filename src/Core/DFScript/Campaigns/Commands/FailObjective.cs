/*
 * Script command data naming one objective to mark failed. It holds only that reference, in
 * parameter slot 0, and has no logic.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Mark an objective as failed. This will trigger the onFail event for that objective.")]
  public class FailObjective : BaseCommand
  {
    [DustFleetEditorDoc("The objective to fail")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
