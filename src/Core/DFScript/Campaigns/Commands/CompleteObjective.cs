/*
 * Script command data naming one objective to mark completed. It holds only that reference, in
 * parameter slot 0, and has no logic.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data.DFScript;
using UnityEngine;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
  [DustFleetEditorDoc("Mark an objective as completed. This will trigger the onComplete event for that objective.")]
  public class CompleteObjective : BaseCommand
  {
    [DustFleetEditorDoc("The objective to complete")]
    [ExposeInEditor]
    [MapsToParameter(0)]
    [ValidationIsRequiredField]
    [EditorFieldName("Objective")]
    public DFScriptController.ObjectiveData campaignObjective;
  }
}
