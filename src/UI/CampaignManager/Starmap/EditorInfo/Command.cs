/*
 * Fills one editor list item for a script command. It shows the command name and, when the command
 * pool gives a mission parameter that resolves to a mission, that mission's localized display
 * name.
 */
using JALNERO.Data.DFScript;
using JALNERO.Database.Localization;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using JALNERO.Core;

namespace JALNERO.UI.CampaignManager.Starmap.EditorInfo
{
    /// <summary>
    /// An item representing a command in the narrative editor.
    /// </summary>
    public class Command : MonoBehaviour
    {
        // Used by editor

        
        public TextMeshProUGUI commandName;
        public TextMeshProUGUI parameterText;

        public void init(DFScriptController.CommandData commandData, DFScriptController scriptController)
        {
            this.commandName.text = commandData.command;
            List<string> descriptions = new List<string>();

            // A null parameter name means this command type refers to no mission, so no
            // description is added.
            string missionParameter = JALNERO.Core.DFScript.Common.CommandInfo.getMissionParameter(commandData, scriptController.getCommandPool());
            if(missionParameter != null)
            {
                var mission = scriptController.getCampaignPackage().findMission(commandData.parameterData.getValue(missionParameter));
                if(mission != null)
                {
                    descriptions.Add(Localize.GetText(mission.getTranslationKey(nameof(mission.displayName)), mission.displayName));
                }
            }
            
            // Descriptions are joined with ", "; when no mission is found, the text is empty.
            this.parameterText.text = string.Join(", ", descriptions);
        }

    }
}
