/*
 * Tutorial command that sets a named tutorial element visible or hidden. Both fields are required
 * and fill parameter slots 0 and 1, and the command is marked as needing the campaign manager.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Sets element to visible/invisible")]
    [HideEditorFields("delay")]
    [CampaignCommandRequiresManager]
    public class TutorialSetElementVisibility : BaseCommand
    {
        [DustFleetEditorDoc("The element name")]
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Element name")]
        public string elementName;
        
        [DustFleetEditorDoc("It's visibility")]
        [ExposeInEditor]
        [MapsToParameter(1)]
        [ValidationIsRequiredField]
        [EditorFieldName("Visibility")]
        public bool visibility;
    }
}
