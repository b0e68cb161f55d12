/*
 * Declares a guided-mode command with a single required bool parameter.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.DFScript;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    /// <summary>
    /// The HideEditorFields attribute below names the inherited delay field.
    /// </summary>
    [DustFleetEditorDoc("Guided mode allows only highlighted items and message buttons to be clicked.")]
    [HideEditorFields("delay")]
    public class TutorialSetGuidedMode: BaseCommand
    {
        /// <summary>
        /// Index 0 and the only mapped member, so getParameterCount reports 1. A missing value is
        /// filled as "False".
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("Switch guided mode on to only allow highlighted items and message buttons to be clickable.")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Guided mode")]
        public bool guidedMode; // bool
    }
}
