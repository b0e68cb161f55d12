/*
 * One row in the objectives panel: init stores the objective, and updateDetails copies its current
 * text into the printer. The pointer handlers do nothing.
 */
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using JALNERO.UI.Animation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager
{
    public class ObjectiveDetailsItemUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        public ObjectiveDetailsUI objectiveDetailsUI;
        public ICampaignObjective campaignObjectiveData;
        public TextPrinter description;
        public StarSystem target;

        private void Awake() {
        }

        public void init(ICampaignObjective campaignObjectiveData) {
            this.campaignObjectiveData = campaignObjectiveData;
        }

        /// <summary>
        /// Must follow init, since it reads the stored objective and refreshes only when called.
        /// </summary>
        public void updateDetails() {
            this.description.text = campaignObjectiveData.getText();
        }

        public void OnPointerEnter(PointerEventData data) {
        }

        public void OnPointerExit(PointerEventData data) {
        }

        public void OnPointerClick(PointerEventData data) {
        }
    }
}
