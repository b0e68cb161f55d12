/*
 * Fills one editor list item for a script condition. It shows an objective or trigger badge, uses
 * the condition type as the name, and shows the localized display name of a mission the condition
 * refers to, if there is one.
 */
using JALNERO.Data.DFScript;
using JALNERO.Database.Localization;
using UnityEngine;
using TMPro;
using JALNERO.Core;
using System.Collections.Generic;

namespace JALNERO.UI.CampaignManager.Starmap.EditorInfo
{
    /// <summary>
    /// An item representing a narrative actuator (comprising a trigger or an objective).
    /// </summary>
    public class Actuator : MonoBehaviour
    {
        // Used by editor

        public GameObject objectiveType;
        public GameObject triggerType;
        public TextMeshProUGUI actuatorName;
        public TextMeshProUGUI parameterText;

        public void init(DFScriptController.ConditionData conditionData, DFScriptController scriptController)
        {
            // Only these two subclasses switch the badges; any other ConditionData leaves both
            // objects as they were.
            if(conditionData is DFScriptController.ObjectiveData)
            {
                this.objectiveType.SetActive(true);
                this.triggerType.SetActive(false);
            }
            else if(conditionData is DFScriptController.TriggerData)
            {
                this.objectiveType.SetActive(false);
                this.triggerType.SetActive(true);
            }
            this.actuatorName.text = conditionData.conditionType;
            List<string> descriptions = new List<string>();

            // The condition pool is asked which parameter holds a mission reference; null means
            // this condition type has none, so no description is added.
            string missionParameter = JALNERO.Core.DFScript.Common.ConditionInfo.getMissionParameter(conditionData, scriptController.getConditionsPool());
            if(missionParameter != null)
            {
                var mission = scriptController.getCampaignPackage().findMission(conditionData.parameterData.getValue(missionParameter));
                if(mission != null)
                {
                    descriptions.Add(Localize.GetText(mission.getTranslationKey(nameof(mission.displayName)), mission.displayName));
                }
            }
            
            // When no mission is found the list is empty and the text becomes an empty string.
            this.parameterText.text = string.Join(", ", descriptions);
        }

    }
}
