/*
 * One tech-tree tab. A click passes its stored index to the owning controller, and setActiveMode
 * shows one of the two visual objects and hides the other.
 */
using JALNERO.UI.CampaignManager.LoadoutEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class TechTreeTabButton :  MonoBehaviour, IPointerClickHandler
    {
        public TextMeshProUGUI tabText;
        /// <summary>
        /// Set by TechTreeController when the tab is cloned; it matches the tree's position in the
        /// sorted list.
        /// </summary>
        public int tabIndex = 0;
        public TechTreeController techTreeController;

        public GameObject activeGO;
        public GameObject inActiveGO;

        public void OnPointerClick(PointerEventData eventData)
        {
            techTreeController.selectTechTree(tabIndex);
        }

        public void setActiveMode(bool active)
        {
            activeGO.SetActive(active);
            inActiveGO.SetActive(!active);
        }
    }
}
