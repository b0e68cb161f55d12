/*
 * Shows a warning when a location has an active ship generator, filling a localized format string
 * with the number of turns until it spawns; otherwise it hides itself.
 */
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;
using JALNERO.Core.Starmap;
using UnityEngine.Localization;
using JALNERO.Core.Supervisor;
using TMPro;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class MissionSpawnInfo : MonoBehaviour
    {
        // Used by editor.

        
        public TextMeshProUGUI shipGeneratorDescription;
        public LocalizedStringTable strategicStrings;

        public void init(StarSystem location)
        {
            // If there's a strategic AI fleet yet to spawn at the location, display a warning
            if(location.shipGenerator != null && location.shipGenerator.isActive())
            {
                // The enemyDeployScheduleWarning entry is read from strategicStrings, and the turn
                // count is passed as its first format argument.
                this.shipGeneratorDescription.text = string.Format(strategicStrings.GetTable().GetEntry("enemyDeployScheduleWarning").LocalizedValue,
                                                            location.shipGenerator.getTurnsUntilSpawn());
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
