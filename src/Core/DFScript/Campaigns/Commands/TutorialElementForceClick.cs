/*
 * Tutorial command that requests a generated click on a named tutorial element with a chosen mouse
 * button. It is marked as needing the campaign manager and hides the delay field.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Campaigns.Conditions;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;
using UnityEngine.EventSystems;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Generate a click on a tutorial element")]
    [HideEditorFields("delay")]
    [CampaignCommandRequiresManager]
    public class TutorialElementForceClick : BaseCommand
    {
        [DustFleetEditorDoc("The tutorial element to generate the click on")]
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Element name")]
        public string elementName;
        
        /// <summary>
        /// Uses Unity's PointerEventData.InputButton, so the choices are Left, Right and Middle.
        /// </summary>
        [DustFleetEditorDoc("Which mouse button to use")]
        [ExposeInEditor]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Mouse button")]
        public PointerEventData.InputButton mouseButton;
    }
}
