/*
 * Builds and switches tabs for the campaign's tech trees. The first init call stores the state,
 * sorts the trees by their order value, creates a click handler if none was assigned and clones
 * one tab per tree from a hidden template. Later calls only reselect the last chosen tab.
 * Selecting an index dims every other tab, rebuilds the tree view for the local player's faction
 * and highlights the chosen tab. With one tree or fewer no tabs are made, so selection only
 * redraws the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using JALNERO.UI.CampaignManager.Fitting.Loadouts;
using JALNERO.UI.CampaignManager.LoadoutEditor;
using JALNERO.UI.CampaignManager.TechTree;
using JALNERO.UI.Common.ItemView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Modals
{
    public class TechTreeController : MonoBehaviour
    {
        public TechTreeUI techTreeUi;
        public TechTreeClickHandler techTreeDataClickHandler;
        public StrategicUIAudio strategicUIAudio;
        public GameObject tabsContainer;
        public TechTreeTabButton button;
        
        private State state;
        private List<TechTreeTabButton> buttons = new List<TechTreeTabButton>();
        private List<Data.TechTreeData> techTreesInOrder;
        private bool firstInitComplete = false;
        /// <summary>
        /// Index into techTreesInOrder. It is kept across init calls so that reopening shows the
        /// same tree.
        /// </summary>
        private int lastSelectedTechTree = 0;

        /// <summary>
        /// Only the first call builds the tabs; later calls just show the remembered tree again.
        /// </summary>
        public void init(State state)
        {
            if (!firstInitComplete)
            {
                firstInit(state);
                firstInitComplete = true;
                return;
            }
            
            selectTechTree(lastSelectedTechTree);
        }
        
        public void selectTechTree(int index)
        {
            for (int a = 0; a < buttons.Count; a++)
            {
                if (a != index)
                {
                    buttons[a].setActiveMode(false);
                }
            }
            
            techTreeUi.init(state, techTreesInOrder[index], techTreeDataClickHandler, state.factionStates.localPlayerFaction, state.factionStates);
            // With one tree or fewer the buttons list stays empty, so this guard skips
            // highlighting.
            if (buttons.Count > 0)
                buttons[index].setActiveMode(true);
            lastSelectedTechTree = index;
        }

        public void firstInit(State state)
        {
            this.state = state;
            techTreesInOrder = state.campaignPackage.techTreeData.OrderBy(x => x.order).ToList();
            if (techTreeDataClickHandler == null)
            {
                techTreeDataClickHandler = new TechTreeClickHandler();
                techTreeDataClickHandler.init(state, strategicUIAudio);    
            }
            
            // The template stays hidden; only its clones are shown.
            button.gameObject.SetActive(false);
            
            if (techTreesInOrder.Count <= 1)
            {
                tabsContainer.SetActive(false);
            }
            else
            {
                tabsContainer.SetActive(true);
                for (int a = 0; a < techTreesInOrder.Count; a++)
                {
                    TechTreeTabButton newButton = UIController.createFromTemplate<TechTreeTabButton>(button.gameObject);
                    // The tab label comes from Localize.GetText, using the tree's translation key
                    // for displayName together with its displayName.
                    newButton.tabText.text =
                        Localize.GetText(techTreesInOrder[a].getTranslationKey("displayName"), techTreesInOrder[a].displayName);
                    // Each clone keeps its index and a reference back to this controller, so a
                    // click calls selectTechTree with the right position.
                    newButton.tabIndex = a;
                    newButton.techTreeController = this;
                    newButton.setActiveMode(false);
                    buttons.Add(newButton);
                }
            }

            selectTechTree(lastSelectedTechTree);
        }
    }
}
