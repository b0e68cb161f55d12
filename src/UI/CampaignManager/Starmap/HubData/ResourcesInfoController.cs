/*
 * Shows a location's unmined value and switches between an available container and a depleted
 * container.
 */
using JALNERO.Data;
using JALNERO.Core.Starmap;
using JALNERO.Database.Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALNERO.UI.CampaignManager.Starmap.HubData
{
    public class ResourcesInfoController : MonoBehaviour
    {
        // Used by editor.
        public TextMeshProUGUI resourcesCount;
        public TextMeshProUGUI resourcesDepletedCount;
        public GameObject resourcesAvailableContainer;
        public GameObject resourcesDepletedContainer;

        public void init(StarSystem location)
        {
            // The same value fills both labels, so whichever container is shown carries it.
            float avgUnminedValue = location.getUnminedValue();
            this.resourcesCount.text = location.getUnminedValue().ToString();
            this.resourcesDepletedCount.text = location.getUnminedValue().ToString();
            // Zero or below counts as depleted; for example, 0 shows the depleted container and
            // 0.5 shows the available one.
            if(avgUnminedValue <= 0)
            {
                this.resourcesAvailableContainer.SetActive(false);
                this.resourcesDepletedContainer.SetActive(true);
            }
            else
            {
                this.resourcesAvailableContainer.SetActive(true);
                this.resourcesDepletedContainer.SetActive(false);
            }
        }
    }
}
