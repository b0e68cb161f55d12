/*
 * Fills the mission details view for a star system and handles its actions. init shows the
 * playable mission's name, description, rewards, recommendations and spawn info, or an unavailable
 * message, then chooses between the battle buttons and the start-mission button. launchMission
 * fades out before switching to tactical mode. autoResolveBattle settles the fight at once and
 * raises the events that refresh the starmap and show the battle report.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections.Generic;

using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Menu;
using JALNERO.UI.Animation;
using JALNERO.Data;
using JALNERO.Database.Localization;
using TMPro;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Campaign;
using JALNERO.UI;
using JALNERO.Core;
using JALNERO.UI.CampaignManager.Modals;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class MissionInfoController : MonoBehaviour
    {
        public GameObject missionInfoContainer;
        public TextPrinter victoryName;
        public TextPrinter victoryDescription;


        public GameObject startMissionButton;
        public GameObject startBattleButton;
        public GameObject autoResolveButton;

        public GameObject missionInfoScroller;

        public GameObject missionDescriptionContainer;
        public GameObject missionDescriptionUnavailableContainer;

        public MissionRewardInfo missionRewardInfo;
        public MissionRecommendationInfo missionRecommendationInfo;
        public MissionSpawnInfo missionSpawnInfo;


        /// <summary>
        /// Set by init and used by the launch and auto-resolve actions, so init must run before
        /// either of them.
        /// </summary>
        StarSystem location;

        public Fader fader;



        public void init(StarSystem location)
        {
            this.location = location;
            JALNERO.Core.DFScript.Missions.Mission mission = location.getPlayableMission();


            if (mission != null)
            {
                missionInfoContainer.SetActive(true);
                victoryName.text = Localize.GetText(mission.missionData.getTranslationKey("displayName"), mission.missionData.displayName);
                victoryDescription.text = Localize.GetText(mission.missionData.getTranslationKey("description"), mission.missionData.description);
                missionInfoScroller.SetActive(true);

                missionRewardInfo.gameObject.SetActive(true);
                missionRewardInfo.init(mission.missionData);

                missionRecommendationInfo.gameObject.SetActive(true);
                missionRecommendationInfo.init(mission.missionData);

                missionDescriptionContainer.SetActive(true);
                missionDescriptionUnavailableContainer.SetActive(false);

                // The scroller is hidden when both panels turned themselves off during their init
                // calls. MissionRecommendationInfo does that when the mission previews no tech.
                if (!missionRewardInfo.gameObject.activeSelf && !missionRecommendationInfo.gameObject.activeSelf)
                {
                    missionInfoScroller.SetActive(false);
                }

                missionSpawnInfo.init(location);
            }
            else
            {
                missionSpawnInfo.gameObject.SetActive(false);
                missionRewardInfo.gameObject.SetActive(false);
                missionRecommendationInfo.gameObject.SetActive(false);

                missionDescriptionContainer.SetActive(false);
                missionDescriptionUnavailableContainer.SetActive(true);
                missionInfoContainer.SetActive(true);
            }



            List<StarFleet> sfl;
            if (mission != null)
            {
                // Collects the local player's fleets at the system that could take the mission.
                // For the two populate modes without a station, the main station fleet is left
                // out. With no mission, the list is empty.
                if (mission.missionData.populateMode == MissionData.PopulateMode.MissionItemsAndAsteroidsNoStation ||
                   mission.missionData.populateMode == MissionData.PopulateMode.MissionItemsOnlyNoStation)
                {
                    sfl = location.getFleets(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, true, true).FindAll(x => !x.isMainStationFleet());
                }
                else
                {
                    sfl = location.getFleets(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, true, true);
                }
            }
            else
            {
                sfl = new List<StarFleet>();
            }




            // A contested system offers battle and auto-resolve instead of a mission. Otherwise
            // Start Mission needs both a mission and at least one eligible fleet. For example, a
            // no-station mission where only the main station fleet is present hides the button.
            if (location.isContested())
            {
                startBattleButton.SetActive(true);
                autoResolveButton.SetActive(true);
                startMissionButton.SetActive(false);
            }
            else
            {
                startBattleButton.SetActive(false);
                autoResolveButton.SetActive(false);
                if (sfl.Count > 0 && mission != null)
                {
                    startMissionButton.SetActive(true);
                }
                else
                {
                    startMissionButton.SetActive(false);
                }
            }
        }

        public void launchMission()
        {
            fader.fadeOut(launchMissionAfterFade);
        }

        /// <summary>
        /// Runs as the fader's callback. The payload carries the location and an export of the
        /// current match state as its restart state, and then the game switches to tactical mode.
        /// </summary>
        public void launchMissionAfterFade()
        {
            TacticalPayload tp = new TacticalPayload(location);
            tp.setRestartState(Service<SupervisorService>.GetInstance().match.state.exportStateData());
            Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.Tactical, tp);
        }

        public void autoResolveBattle()
        {
            AutoBattle ab = new AutoBattle(location);
            BattleReport report = ab.doIt();

            PostBattleController pbc = new PostBattleController();
            pbc.cleanUp(report);
            // The report is cleaned up before any event fires. StarmapChange is the event
            // HubDataManager listens to for refreshing its panel, and the battle report modal and
            // the post-mission report follow it.
            Service<SupervisorService>.GetInstance().events.FireStarmapChange(report.location);
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.BattleReport, report);
            Service<SupervisorService>.GetInstance().events.FirePostMissionReportAvailable(report);
        }

        public void close()
        {
            // Closing clears the active campaign modal.
            Service<SupervisorService>.GetInstance().events.FireCampaignModalChange(ModalManager.ModalTypes.None, null);
        }
    }
}
