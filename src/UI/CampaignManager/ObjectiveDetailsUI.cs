/*
 * Lists the active objectives of a campaign as clones of a hidden template row. init subscribes
 * once to campaign condition changes, sets the title and adds a row for each active objective.
 * Each state change destroys every row and re-runs init with the stored campaign, so the list is
 * rebuilt from scratch rather than patched.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using JALNERO.UI.CampaignManager.Starmap.HubData;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager
{
    public class ObjectiveDetailsUI : MonoBehaviour
    {
        public TextPrinter campaignTitle;

        private Campaign campaign;

        public ObjectiveDetailsItemUI odTemplate;

        private Dictionary<ICampaignObjective, ObjectiveDetailsItemUI> objectiveIndicators = new();

        private bool listenersStarted = false;

        /// <summary>
        /// The template stays hidden, so only its clones appear in the list.
        /// </summary>
        private void Awake() {
            this.odTemplate.gameObject.SetActive(false);
        }

        void startListening() {
            if (!this.listenersStarted) {
                Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange += this.stateChangeHandler;
                this.listenersStarted = true;
                Debug.Log("Objectives UI listening...");
            }
        }

        /// <summary>
        /// Unsubscribes only if init ever subscribed, so a panel destroyed before init leaves the
        /// event alone.
        /// </summary>
        void OnDestroy() {
            if (listenersStarted) {
                Service<SupervisorService>.GetInstance().events.CampaignConditionStateChange -= this.stateChangeHandler;
            }
        }

        public void stateChangeHandler(System.Object sender, CampaignConditionArgs args) {
            Debug.Log("Objectives UI state change detected...");
            this.removeAllObjectives();
        }

        /// <summary>
        /// Dictionary.Add throws on a key already present, so an objective can have only one row
        /// between clears. For that reason removeAllObjectives clears the map before init rebuilds
        /// it.
        /// </summary>
        public void addObjective(ICampaignObjective objective) {
            var item = UIController.createFromTemplate(this.odTemplate.gameObject, true).GetComponent<ObjectiveDetailsItemUI>();
            this.objectiveIndicators.Add(objective, item);
            item.init(objective);
            item.updateDetails();
        }

        public void removeAllObjectives() {
            foreach (KeyValuePair<ICampaignObjective, ObjectiveDetailsItemUI> pair in this.objectiveIndicators) {
                Destroy(pair.Value.gameObject);
            }

            this.objectiveIndicators.Clear();
            this.init(this.campaign);
        }

        public void init(Campaign campaign) {
            this.startListening();
            this.campaign = campaign;

            // A null campaign shows the fallback title and no rows.
            if (this.campaign != null) {
                this.campaignTitle.text = Localize.GetText(campaign.campaignData.getTranslationKey("displayName"), campaign.campaignData.displayName);

                foreach (KeyValuePair<string, ICampaignObjective> pair in this.campaign.objectives) {
                    if (pair.Value.isActive()) {
                        this.addObjective(pair.Value);
                    }
                }
            }
            else {
                this.campaignTitle.text = "No campaign";
            }
        }
    }
}
