/*
 * Tutorial command with one required flag that switches guided mode on or off; in guided mode only
 * highlighted items and message buttons accept clicks.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Supervisor;

namespace JALNERO.Core.DFScript.Campaigns.Commands
{
    [DustFleetEditorDoc("Guided mode allows only highlighted items and message buttons to be clicked.")]
    [HideEditorFields("delay")]
    [CampaignCommandRequiresManager]
    public class TutorialSetGuidedMode : BaseCommand
    {
        [DustFleetEditorDoc("Switch guided mode on to only allow highlighted items and message buttons to be clickable.")]
        [ExposeInEditor]
        [MapsToParameter(0)]
        [ValidationIsRequiredField]
        [EditorFieldName("Guided mode")]
        public bool guidedMode;
    }
}
