/*
 * Tutorial command that turns highlighting on or off for either a tagged UI element or a starmap
 * hub, with an optional trigger that clears the highlight. Which target field the editor shows
 * depends on targetType, and clearOnTrigger is shown only while highlighted is true.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Campaigns.Conditions;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.DFScript.Common.ProxyTypes;
using JALNERO.Core.Supervisor;
using JALNERO.Data.DFScript;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Sets element to highlight/not highlight")]
    [HideEditorFields("delay")]
    [CampaignCommandRequiresManager]
    public class TutorialSetElementHighlight : BaseCommand
    {
        /// <summary>
        /// Decides which of the next two fields the editor shows. Both fields keep their slots, 1
        /// and 2, whichever one is visible.
        /// </summary>
        [MapsToParameter(0)]
        [EditorFieldName("Target item type")]
        [ExposeInEditor]
        public TutorialElementType targetType;

        [DustFleetEditorDoc("The element name")]
        [ExposeInEditor]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Element name")]
        [EditorShowIf("targetType", TutorialElementType.TutorialElementTag)]
        public string elementName;
        
        [ExposeInEditor]
        [MapsToParameter(2)]
        [EditorFieldName("The starmap hub to highlight")]
        [EditorShowIf("targetType", TutorialElementType.Hub)]
        public StarSystemAny starSystem;
        
        /// <summary>
        /// Fills slot 3. Its value also decides whether clearOnTrigger is offered in the editor.
        /// </summary>
        [DustFleetEditorDoc("It's highlighted state")]
        [ExposeInEditor]
        [MapsToParameter(3)]
        [ValidationIsRequiredField]
        [EditorFieldName("Highlighted")]
        public bool highlighted;
        
        [DustFleetEditorDoc("A trigger that the highlight relates to. Highlight will clear if trigger is completed or failed")]    
        [ExposeInEditor]
        [MapsToParameter(4)]
        [EditorShowIf("highlighted", true)]
        public DFScriptController.TriggerData clearOnTrigger;
    }
}
