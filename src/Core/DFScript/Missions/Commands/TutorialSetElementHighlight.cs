/*
 * Declares a command that sets a named element's highlight state, with two required mapped
 * parameters.
 */
using UnityEngine;
using JALNERO.Core.DFScript.Common;
using static JALNERO.Data.DFScript.DFScriptController;
using JALNERO.Core.DFScript;
using JALNERO.Core.Starmap;
using JALNERO.Core.Attributes;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    [DustFleetEditorDoc("Sets element to highlight/not highlight")]
    public class TutorialSetElementHighlight: BaseCommand
    {
        /// <summary>
        /// Index 0: the element name. It is null by default, so it is never filled automatically.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("The element name")]
        [MapsToParameter(index: 0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Element name")]
        public string elementName; // string

        /// <summary>
        /// Index 1: a bool, filled as "False" when missing and fewer than two parameters are
        /// stored.
        /// </summary>
        [ExposeInEditor]
        [DustFleetEditorDoc("It's highlighted state")]
        [MapsToParameter(index: 1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Highlighted")]
        public bool highlighted; // bool
    }
}
