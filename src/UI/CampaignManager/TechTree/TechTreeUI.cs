/*
 * Builds and maintains a tech tree display with one row GameObject per treeLevel, cloned from
 * disabled templates. The init overloads rebuild the display from scratch. The State overload also
 * marks each item researched or not for a faction. updateIcons brings an existing display in line
 * with edited data: it removes deleted items and their parent links, adds missing rows and items,
 * refreshes the rest, and reorders siblings. Connector work is deferred:
 * setConnectionUpdatePending only sets a flag, and the next LateUpdate rebuilds connectors,
 * research states and layout in one pass. techTreeUiItems maps each data item to its UI item.
 */
using JALNERO.Core.GameState;
using JALNERO.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.TechTree
{
    public class TechTreeUI : MonoBehaviour {
        //------------ IMPORTANT ---------------- 
        //Items must be added in the correct order to rows, otherwise the connetions wont be made properly.
        public GameObject techTreeRowTemplate;
        public TechTreeUIItem itemTemplate;

        protected TechTreeData techTreeData;

        private ITechTreeDataDisplayer techTreeDataDisplayer;

        public TechTreeConnector techTreeConnectorTemplate;

        protected bool connectionUpdatePending = false;

        protected List<GameObject> techTreeRows = new List<GameObject>();
        protected Dictionary<TechTreeItemData, TechTreeUIItem> techTreeUiItems = new Dictionary<TechTreeItemData, TechTreeUIItem>();

        private Faction forFaction;
        private FactionStates factionStates;

        private TechTreeUIItem newlyCreatedItem;

        private List<TechTreeItemData> itemsThatHaveBeenDeleted = new List<TechTreeItemData>();

        #region inititalise
        /// <summary>
        /// The templates are hidden so that only their clones appear. addRow and createFromTemplate
        /// produce active copies.
        /// </summary>
        public virtual void Awake() {
            techTreeRowTemplate.SetActive(false);

            itemTemplate.gameObject.SetActive(false);

            techTreeConnectorTemplate.gameObject.SetActive(false);

        }

        /// <summary>
        /// The base view returns false. Subclasses may override it.
        /// </summary>
        public virtual bool isEditor() {
            return false;
        }

        public virtual void init(TechTreeData techTreeData, ITechTreeDataDisplayer techTreeDataDisplayer = null) {

            // Clears the previous display so that calling init again does not leave old rows or
            // connectors behind.
            cleanUp();

            this.techTreeData = techTreeData;
            this.techTreeDataDisplayer = techTreeDataDisplayer;

            int techTreeLevel = 0;

            List<TechTreeItemData> itemsToAdd = new List<TechTreeItemData>();
            GameObject currentRow = null;

            // Adds one row per level until every data item has a UI item. For example, items at
            // levels 0, 1 and 3 produce rows 0 to 3, with row 2 left empty. An item whose level is
            // never reached keeps the counts unequal until the 100-level cap. A duplicate data
            // item makes the dictionary Add throw.
            while(techTreeData.techTreeItems.Count > techTreeUiItems.Count && techTreeLevel < 100) {
                itemsToAdd.Clear();

                currentRow = addRow();

                for(int i = 0; i < techTreeData.techTreeItems.Count; i++) {
                    if(techTreeData.techTreeItems[i].treeLevel == techTreeLevel) {
                        itemsToAdd.Add(techTreeData.techTreeItems[i]);
                    }
                }
                for(int i = 0; i < itemsToAdd.Count; i++) {
                    // Cost containers are hidden for items built through init. Items added later
                    // by updateIcons keep theirs.
                    addItemToRow(currentRow, itemsToAdd[i]).hideCostsContainer();
                }

                techTreeLevel++;

            }

            if(techTreeLevel >= 100) {
                Debug.LogError("Stopped building tech tree, max iteration count reached");
            }

            // Forces the layout now so positions are valid when connectors are computed.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
            setConnectionUpdatePending();
        }

        public virtual void init(State state, TechTreeData techTreeData, ITechTreeDataDisplayer techTreeDataDisplayer = null, Faction forFaction = null, FactionStates factionStates = null) {
            init(techTreeData, techTreeDataDisplayer);

            // Researched flags are set only when a faction is given. Spacer items are skipped and
            // their techReference is not read.
            if(forFaction != null) {
                foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                    if(!uiItems.Key.isSpacer) {
                        uiItems.Value.setResearchedState(state.tech.isUnlocked(forFaction, GameDataGlobal.findTech(uiItems.Key.techReference.gameDataPrefabName)));
                    }
                }
            }

            // These are assigned after the base init runs, so during that call they still hold the
            // values from the previous init.
            this.forFaction = forFaction;
            this.factionStates = factionStates;
        }

        public Faction getTechTreeFaction() {
            return this.forFaction;
        }

        public FactionStates getFactionStates() {
            return factionStates;
        }

        #endregion inititalise

        #region updates

        /// <summary>
        /// The order matters. Connectors must exist before the layout rebuild, and
        /// updateConnections reads positions only after it. Clearing the flag at the end merges
        /// several requests made in one frame into a single pass.
        /// </summary>
        private void LateUpdate() {
            if(connectionUpdatePending) {



                foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                    uiItems.Value.createOrRemoveConnections();
                }

                foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                    uiItems.Value.updateResearchState();
                }

                // Rebuilds the parent of the row template, which is where addRow places every row.
                LayoutRebuilder.ForceRebuildLayoutImmediate(techTreeRowTemplate.transform.parent as RectTransform);

                foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                    uiItems.Value.updateConnections();
                }

                connectionUpdatePending = false;
            }
        }

        public virtual void updateIcons() {

            // Deleted keys are collected first because removing entries from a dictionary while
            // enumerating it throws.
            itemsThatHaveBeenDeleted.Clear();
            foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                if(!techTreeData.techTreeItems.Contains(uiItems.Key)) {
                    itemsThatHaveBeenDeleted.Add(uiItems.Key);
                }
            }
            for(int i = 0; i < itemsThatHaveBeenDeleted.Count; i++) {
                // A deleted non-spacer tech's prefab name is removed from every remaining item's
                // parentItems, so no item keeps naming a parent that is gone.
                if(!itemsThatHaveBeenDeleted[i].isSpacer) {
                    for(int j = 0; j < techTreeData.techTreeItems.Count; j++) {
                        if(!techTreeData.techTreeItems[j].isSpacer) {
                            if(techTreeData.techTreeItems[j].parentItems.Contains(itemsThatHaveBeenDeleted[i].techReference.gameDataPrefabName)) {
                                techTreeData.techTreeItems[j].parentItems.Remove(itemsThatHaveBeenDeleted[i].techReference.gameDataPrefabName);
                            }
                        }
                    }
                }
                // preDelete runs before the object is destroyed. Unity destroys it at the end of
                // the frame, but the dictionary entry is removed immediately.
                techTreeUiItems[itemsThatHaveBeenDeleted[i]].preDelete();
                Destroy(techTreeUiItems[itemsThatHaveBeenDeleted[i]].gameObject);
                techTreeUiItems.Remove(itemsThatHaveBeenDeleted[i]);
            }

            // Rows are added first so that every item's treeLevel has a row to be filled.
            for(int j = 0; j < techTreeData.techTreeItems.Count; j++) {
                while(techTreeData.techTreeItems[j].treeLevel >= techTreeRows.Count) {
                    addRow();
                }
            }
            // Missing items are created in their level's row, and existing ones refresh their
            // info.
            for(int i = 0; i < techTreeRows.Count; i++) {
                for(int j = 0; j < techTreeData.techTreeItems.Count; j++) {
                    if(techTreeData.techTreeItems[j].treeLevel == i) {
                        if(!techTreeUiItems.ContainsKey(techTreeData.techTreeItems[j])) {
                            addItemToRow(techTreeRows[i], techTreeData.techTreeItems[j]);
                        } else {
                            techTreeUiItems[techTreeData.techTreeItems[j]].updateInfo();
                        }
                    }
                }
            }
            // Sibling order follows each item's index in the full data list, so on-screen order
            // within a row matches the data order. Every data item has a UI item by now, so the
            // lookup finds each one.
            for(int i = 0; i < techTreeRows.Count; i++) {
                for(int j = 0; j < techTreeData.techTreeItems.Count; j++) {
                    techTreeUiItems[techTreeData.techTreeItems[j]].transform.SetSiblingIndex(j);
                }
            }

            setConnectionUpdatePending();
        }

        /// <summary>
        /// Returns the first non-spacer item whose prefab name matches, or null if none does.
        /// </summary>
        public TechTreeUIItem getUiItemForTech(string techPrefabName) {
            foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                if (!uiItems.Key.isSpacer)
                {
                    if (uiItems.Key.techReference.gameDataPrefabName == techPrefabName)
                    {
                        return uiItems.Value;
                    }
                }
            }
            return null;
        }

        public void updateSelectedStates() {
            // Without a displayer there is no selection, and the selected flags are left as they
            // are.
            if(techTreeDataDisplayer != null) {
                foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                    if(techTreeDataDisplayer.getSelectedItemData() == uiItems.Key) {
                        uiItems.Value.setSelected(true);
                    } else {
                        uiItems.Value.setSelected(false);
                    }
                }
            }
        }

        #endregion updates

        #region helper_methods

        /// <summary>
        /// The item is parented to the row before init. Adding a data item that is already mapped
        /// throws.
        /// </summary>
        private TechTreeUIItem addItemToRow(GameObject currentRow, TechTreeItemData ttid) {
            newlyCreatedItem = UIController.createFromTemplate<TechTreeUIItem>(itemTemplate.gameObject, true, true);
            newlyCreatedItem.transform.SetParent(currentRow.transform);
            newlyCreatedItem.init(ttid, this, techTreeDataDisplayer);
            techTreeUiItems.Add(ttid, newlyCreatedItem);
            return newlyCreatedItem;
        }

        /// <summary>
        /// Connector objects are destroyed directly. Items are children of the rows, so destroying
        /// a row also destroys its items.
        /// </summary>
        public void cleanUp() {
            foreach(KeyValuePair<TechTreeItemData, TechTreeUIItem> uiItems in techTreeUiItems) {
                for(int i = 0; i < uiItems.Value.connectors.Count; i++) {
                    Destroy(uiItems.Value.connectors[i].gameObject);
                }
            }
            for(int i = 0; i < techTreeRows.Count; i++) {
                Destroy(techTreeRows[i]);
            }
            techTreeRows.Clear();
            techTreeUiItems.Clear();
        }

        /// <summary>
        /// Each clone is placed under the template's parent and activated. The method is virtual so
        /// subclasses can change how rows are made.
        /// </summary>
        protected virtual GameObject addRow() {
            techTreeRows.Add(Instantiate(techTreeRowTemplate, techTreeRowTemplate.transform.parent));
            techTreeRows[techTreeRows.Count - 1].gameObject.SetActive(true);
            return techTreeRows[techTreeRows.Count - 1];
        }

        /// <summary>
        /// Only sets the flag. The work runs in the next LateUpdate.
        /// </summary>
        public void setConnectionUpdatePending() {
            connectionUpdatePending = true;
        }

        #endregion helper_methods
    }
}
