/*
 * Fills the battle report page. For the local player's faction it lists destroyed, surviving and
 * scrapped ships, and for the enemy it lists destroyed and surviving ships, each grouped into one
 * row per ship type with a count. It also sets the system name, shows a "none" label for each
 * empty list and chooses which navigation buttons appear. Every row it creates is tracked in
 * listItems, so the next init or exit can destroy it.
 */
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class BattleReportUI : MonoBehaviour
    {
        public BattleReport battleReport;
        public TextPrinter systemName;
        public GameObject leftDestroyedShipListContainer;
        public GameObject rightDestroyedShipListContainer;
        public GameObject leftDestroyedNoneLabel;
        public GameObject rightDestroyedNoneLabel;
        public GameObject leftSurvivingShipListContainer;
        public GameObject rightSurvivingShipListContainer;
        public GameObject leftSurvivingNoneLabel;
        public GameObject rightSurvivingNoneLabel;
        public GameObject leftScrappedShipListBox;
        public GameObject leftScrappedShipListContainer;
        public GameObject leftScrappedNoneLabel;
        public Image leftShipListTitleBG;
        public Image rightShipListTitleBG;
        public GameObject shipListItemTemplate;
        public GameObject backButton;
        public GameObject nextButton;
        public GameObject closeButton;
        /// <summary>
        /// Holds every row created by setUpList across all five lists; it is destroyed and cleared
        /// before each refill.
        /// </summary>
        public List<BattleReportShipItem> listItems;
        public Match match;


        /// <summary>
        /// Hides the row template so only clones made by setUpList are visible. Falls back to the
        /// supervisor's match and creates the row list when the inspector left them empty.
        /// </summary>
        void Awake()
        {
            if(this.match == null)
                this.match = Service<SupervisorService>.GetInstance().match;
            if (this.listItems is null)
                this.listItems = new List<BattleReportShipItem>();
            this.shipListItemTemplate.SetActive(false);
        }

        public void init(BattleReport battleReport)
        {
            // Repeats the Awake fallback so a match is available even if init is called before
            // Awake has run.
            if (this.match == null)
                this.match = Service<SupervisorService>.GetInstance().match;
            for (int n = 0; n < this.listItems.Count; n++)
            {
                Destroy(this.listItems[n].gameObject);
            }
            this.listItems.Clear();
            this.exit();
            this.battleReport = battleReport;

            // The player lists are looked up per faction, keyed by the local player's faction,
            // while the enemy lists are single lists. The bool argument tints the rows red (true)
            // or white (false).
            this.setUpList(this.leftDestroyedShipListContainer, battleReport.lostShips[this.match.state.factionStates.localPlayerFaction], true);

            this.setUpList(this.leftSurvivingShipListContainer, battleReport.survivingShips[this.match.state.factionStates.localPlayerFaction], false);

            this.setUpList(this.rightDestroyedShipListContainer, battleReport.lostEnemyShips, true);

            this.setUpList(this.rightSurvivingShipListContainer, battleReport.survivingEnemyShips, false);

            this.setUpList(this.leftScrappedShipListContainer, battleReport.scrappedShips[this.match.state.factionStates.localPlayerFaction], true);

            if (battleReport.mission != null && battleReport.mission.location != null)
            {
                // Builds a translation key from the star map entry for the mission's location plus
                // "/displayName", and passes the location's plain name as the second argument to
                // Localize.GetText.
                string missionTitle = battleReport.mission.missionData.getCampaignPackage().starmapData.getStarmapDataTranslationKey(battleReport.mission.location.refName) + "/displayName";
                this.systemName.setText(Localize.GetText(missionTitle, battleReport.mission.location.name));
            }

            // The back button only leads to the mission report, so it is hidden when that page is
            // skipped and shown again otherwise.
            if (battleReport.autoBattle || battleReport.mission == null || !battleReport.mission.missionData.showMissionReport)
            {
                this.backButton.SetActive(false);
            }
            else
            {
                this.backButton.SetActive(true);
            }

            // With no scrapped ships, the whole scrapped box is hidden and only its "none" label
            // shows. The other lists keep their containers and only toggle their labels.
            if (this.battleReport.scrappedShips[this.match.state.factionStates.localPlayerFaction].Count == 0)
            {
                this.leftScrappedShipListBox.SetActive(false);
                this.leftScrappedNoneLabel.SetActive(true);
            }
            else
            {
                this.leftScrappedShipListBox.SetActive(true);
                this.leftScrappedNoneLabel.SetActive(false);
            }
            this.leftDestroyedNoneLabel.SetActive(battleReport.lostShips[this.match.state.factionStates.localPlayerFaction].Count == 0);
            this.leftSurvivingNoneLabel.SetActive(battleReport.survivingShips[this.match.state.factionStates.localPlayerFaction].Count == 0);

            this.rightDestroyedNoneLabel.SetActive(battleReport.lostEnemyShips.Count == 0);
            this.rightSurvivingNoneLabel.SetActive(battleReport.survivingEnemyShips.Count == 0);

            // When none of the four loot drop flags is set, Close replaces Next and gets the
            // "missionreport/close" tutorial tag. Any single flag that is set keeps Next and hides
            // Close.
            if (!this.match.state.campaignPackage.campaignData.lootDropHulls &&
                !this.match.state.campaignPackage.campaignData.lootDropModules &&
                !this.match.state.campaignPackage.campaignData.lootDropResources &&
                !this.match.state.campaignPackage.campaignData.lootDropTurrets)
            {
                this.nextButton.SetActive(false);
                this.closeButton.SetActive(true);
                this.closeButton.GetComponent<TutorialElement>().SetTutorialTag("missionreport/close");
            }
            else
            {
                this.nextButton.SetActive(true);
                this.closeButton.SetActive(false);
            }
        }
        
        /// <summary>
        /// Counts ships by their ShipData, then creates one row per distinct type under
        /// listContainer. For example, ships of types A, A, B give two rows, "x2" and "x1", in the
        /// dictionary's enumeration order. Rows are appended to listItems rather than replacing it,
        /// so callers must clear old rows first, as init does.
        /// </summary>
        public void setUpList(GameObject listContainer, List<ShipStock> ships, bool destroyed)
        {
            Dictionary<JALNERO.Data.ShipData, int> itemCount = new Dictionary<JALNERO.Data.ShipData, int>();
            {
                JALNERO.Data.ShipData shipData;
                for (int i = 0; i < ships.Count; i++)
                {
                    shipData = ships[i].getGameData<JALNERO.Data.ShipData>();

                    if (!itemCount.ContainsKey(shipData))
                    {
                        itemCount.Add(shipData, 1);
                    }
                    else
                    {
                        itemCount[shipData] += 1;
                    }
                }
            }
            
            foreach (KeyValuePair<JALNERO.Data.ShipData, int> kvPair in itemCount)
            {
                BattleReportShipItem item = UIController.createFromTemplate<BattleReportShipItem>(this.shipListItemTemplate, true, true);
                item.transform.SetParent(listContainer.transform, false);
                item.init(kvPair.Key, kvPair.Value, destroyed);
                this.listItems.Add(item);
            }
        }

        /// <summary>
        /// Destroys every row made by setUpList and empties the list; init calls it before
        /// refilling.
        /// </summary>
        public void exit()
        {
            for (int n = 0; n < this.listItems.Count; n++)
            {
                Destroy(this.listItems[n].gameObject);
            }
            this.listItems.Clear();
        }
        
    }
}
