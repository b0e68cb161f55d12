/*
 * Shows a compact mission summary for the selected star system and hides itself when the system
 * has no playable mission. On request it opens the full MissionInfo modal for that system.
 * HubDataManager calls init on each rebuild.
 */
using UnityEngine;

using UnityEngine.UI;

using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.Database.Localization;
using TMPro;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class MissionMiniInfoController : MonoBehaviour
    {
        public GameObject missionButton;
        public GameObject battleButton;

        public MissionSpawnInfo missionSpawnInfo;
        public TextMeshProUGUI missionInfoMessage;

        StarSystem location;

        public void init(StarSystem location)
        {
            this.location = location;
            JALNERO.Core.DFScript.Missions.Mission mission = location.getPlayableMission();
            if (mission != null)
            {
                missionButton.GetComponent<Button>().interactable = true;
                missionInfoMessage.gameObject.SetActive(false);
                missionSpawnInfo.init(location);
                gameObject.SetActive(true);
            }
            else
            {
                missionInfoMessage.gameObject.SetActive(false);
                missionSpawnInfo.gameObject.SetActive(false);
                gameObject.SetActive(false);

            }

            // The battle button replaces the mission button on contested systems. This runs even
            // when the panel was just hidden.
            if (location.isContested())
            {
                missionButton.SetActive(false);
                battleButton.SetActive(true);
            }
            else
            {
                battleButton.SetActive(false);
                missionButton.SetActive(true);
            }

        }

        public void viewDetails()
        {
            // Uses the location saved by the last init.
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.MissionInfo, location);
        }

    }

}
