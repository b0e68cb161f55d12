/*
 * Drives one tech tree node as a clickable UI item. It shows the tech's name, icon and three
 * costs, dims when none of its parents is researched, colours each cost by what the faction can
 * afford, and keeps connector objects to its parent items. init binds the item data, the owning
 * TechTreeUI and an optional displayer; spacer entries skip the tech lookup. setResearchedState
 * only flags the TechTreeUI for a connection update. updateResearchState and updateConnections
 * then rebuild the visuals from the flag and from each connector's parent. Pointer events go to
 * the displayer when one is set.
 */
using System.Collections.Generic;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Data;
using JALNERO.UI.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.TechTree
{
    public class TechTreeUIItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public ConfigurableButton configurableButton;
        public IGameDataTechUnlock techData;
        public TechTreeItemData techTreeItemData;
        private ITechTreeDataDisplayer techTreeDataDisplayer;
        private TechTreeUI techTreeUi;


        /// <summary>
        /// Other items read this through getResearchedState to colour connectors and to decide
        /// researchability. Only setResearchedState writes it.
        /// </summary>
        private bool _researched;
        /// <summary>
        /// Recomputed from the connectors' parents at the start of both update methods.
        /// </summary>
        private bool _hasResearchedParent;

        /// <summary>
        /// Written only for non-spacers by setResearchableState; OnPointerEnter reads it to decide
        /// on the glow.
        /// </summary>
        public bool isResearchable;

        public Color canAffordColor;
        public Color cannotAffordColor;
        public Color researchedColor;

        public GameObject glow;


        [Header("Elements")]
        public GameObject costsContainer;

        public GameObject researchCostContainer;
        public TextMeshProUGUI researchCostText;
        public Image researchCostImage;

        public GameObject resourceCostContainer;
        public TextMeshProUGUI resourceCostText;
        public Image resourceCostImage;

        public GameObject protomatterCostContainer;
        public TextMeshProUGUI protomatterCostText;
        public Image protomatterCostImage;

        public Image researchedImage;

        public Image backgroundColour;

        public CanvasGroup canvasGroup;

        public TutorialElement tutorialElement;

        public List<TechTreeConnector> connectors = new List<TechTreeConnector>();

        public TechTreeUIItem()
        {
        }

        public void init(TechTreeItemData techTreeItemData, TechTreeUI techTreeUi,
            ITechTreeDataDisplayer techTreeDataDisplayer = null)
        {
            this.techTreeItemData = techTreeItemData;
            this.techTreeDataDisplayer = techTreeDataDisplayer;
            this.techTreeUi = techTreeUi;


            if (!techTreeItemData.isSpacer)
            {
                // The tech is looked up here only to set the tooltip and to decide whether
                // updateInfo runs. A missing tech logs an error and skips updateInfo, leaving the
                // text, icon and costs unset. The tutorial tag is set either way.
                IGameDataTechUnlock techData =
                    (IGameDataTechUnlock)GameDataGlobal.findTech(techTreeItemData.techReference.gameDataPrefabName);
                if (techData != null)
                {
                    configurableButton.setTooltip(techData.getDescription(), false);
                    updateInfo();
                }
                else
                {
                    Debug.LogError("Missing tech: " + techTreeItemData.techReference.gameDataPrefabName);
                }

                // The tag is the fixed prefix followed by the tech's prefab name.
                tutorialElement.SetTutorialTag("starmap/techTree/item/" + techTreeItemData.techReference.gameDataPrefabName);
            }
            else
            {
                updateInfo();
            }
        }

        public bool getResearchedState()
        {
            return _researched;
        }


        /// <summary>
        /// For each connector, the child images get full alpha only when both this item and that
        /// connector's parent are researched. Otherwise they get alpha 0.35. For example, a
        /// researched item with an unresearched parent gets 0.35. The check compares alpha only, so
        /// an image already at the target alpha keeps its current RGB.
        /// </summary>
        public void updateConnectorColoursAndStates()
        {
            _hasResearchedParent = false;

            Image[] images;
            for (int index = 0; index < connectors.Count; index++)
            {
                if (connectors[index].parentItem.getResearchedState())
                {
                    _hasResearchedParent = true;
                }

                images = connectors[index].GetComponentsInChildren<Image>();

                if (_researched && connectors[index].parentItem.getResearchedState())
                {
                    for (int i = 0; i < images.Length; i++)
                    {
                        if (images[i].color.a != 1)
                        {
                            images[i].color = new Color(researchedColor.r, researchedColor.g, researchedColor.b, 1f);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < images.Length; i++)
                    {
                        if (images[i].color.a != 0.35f)
                        {
                            images[i].color = new Color(researchedColor.r, researchedColor.g, researchedColor.b, 0.35f);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the background to researchedColor or black and toggles the researched marker. Each
        /// write is guarded so unchanged values are not reassigned.
        /// </summary>
        public void updateResearchState()
        {
            if (_researched)
            {
                if (backgroundColour.color != researchedColor)
                {
                    backgroundColour.color = researchedColor;
                }

                if (!researchedImage.gameObject.activeSelf)
                {
                    researchedImage.gameObject.SetActive(true);
                }
            }
            else
            {
                if (backgroundColour.color != Color.black)
                {
                    backgroundColour.color = Color.black;
                }

                if (researchedImage.gameObject.activeSelf)
                {
                    researchedImage.gameObject.SetActive(false);
                }
            }

            _hasResearchedParent = false;
            for (int index = 0; index < connectors.Count; index++)
            {
                if (connectors[index].parentItem.getResearchedState())
                {
                    _hasResearchedParent = true;
                }
            }

            // True when the item lists no parents or at least one connector's parent is
            // researched. An item whose parentItems is filled but which has no connectors yet
            // counts as not researchable.
            var hasNoneResearchedOrResearchedParent = true;
            if (!_hasResearchedParent && techTreeItemData.parentItems.Count > 0)
            {
                hasNoneResearchedOrResearchedParent = false;
            }

            // Costs are hidden once the item is researched and shown again otherwise, undoing
            // hideCostsContainer.
            if (_researched)
            {
                if (costsContainer.activeSelf) costsContainer.SetActive(false);
            }
            else
            {
                if (!costsContainer.activeSelf) costsContainer.SetActive(true);
            }

            // This runs before setAffordableState so affordability can override interactable
            // afterwards. For example, 50 research against a cost of 80 turns interactable off and
            // colours the research cost with cannotAffordColor.
            setResearchableState(hasNoneResearchedOrResearchedParent);

            // Skipped for researched or unreachable items and when there is no faction. In those
            // cases interactable stays as setResearchableState left it.
            if (hasNoneResearchedOrResearchedParent && !_researched && techTreeUi.getTechTreeFaction() != null)
            {
                setAffordableState(
                    techTreeUi.getFactionStates().getResearch(techTreeUi.getTechTreeFaction().factionId) >=
                    techTreeItemData.researchCost,
                    techTreeUi.getFactionStates().getFunds(techTreeUi.getTechTreeFaction().factionId) >=
                    techTreeItemData.resourceCost,
                    techTreeUi.getFactionStates().getProtomatter(techTreeUi.getTechTreeFaction().factionId) >=
                    techTreeItemData.protomatterCost);
            }

            // Each cost row is shown only when its cost is above zero, so a protomatter cost of 0
            // hides that row.
            setCostsVisibility(techTreeItemData.researchCost > 0, techTreeItemData.resourceCost > 0,
                techTreeItemData.protomatterCost > 0);
        }

        /// <summary>
        /// Spacers are left unchanged. Alpha and interactable change only on a transition of
        /// interactable, to 1 when becoming researchable and to 0.4 when not.
        /// </summary>
        public void setResearchableState(bool researchable)
        {
            if (!techTreeItemData.isSpacer)
            {
                if (researchable)
                {
                    if (!canvasGroup.interactable)
                    {
                        canvasGroup.alpha = 1;
                        canvasGroup.interactable = true;
                    }
                }
                else
                {
                    if (canvasGroup.interactable)
                    {
                        canvasGroup.alpha = 0.4f;
                        canvasGroup.interactable = false;
                    }
                }

                isResearchable = researchable;
            }
        }

        /// <summary>
        /// Each container is toggled only when its state differs from the requested one.
        /// </summary>
        public void setCostsVisibility(bool researchShow, bool resourcesShow, bool protomatterShow)
        {
            if (researchShow != researchCostContainer.activeSelf) researchCostContainer.SetActive(researchShow);
            if (resourcesShow != resourceCostContainer.activeSelf) resourceCostContainer.SetActive(resourcesShow);
            if (protomatterShow != protomatterCostContainer.activeSelf)
                protomatterCostContainer.SetActive(protomatterShow);
        }

        /// <summary>
        /// The item is interactable only if all three costs are affordable. Each cost row's icon
        /// and text are coloured independently.
        /// </summary>
        public void setAffordableState(bool reseachAffordable, bool resourcesAffordable, bool protomatterAffordable)
        {
            canvasGroup.interactable = reseachAffordable && resourcesAffordable && protomatterAffordable;

            if (reseachAffordable)
            {
                researchCostImage.color = canAffordColor;
                researchCostText.color = canAffordColor;
            }
            else
            {
                researchCostImage.color = cannotAffordColor;
                researchCostText.color = cannotAffordColor;
            }

            if (resourcesAffordable)
            {
                resourceCostImage.color = canAffordColor;
                resourceCostText.color = canAffordColor;
            }
            else
            {
                resourceCostImage.color = cannotAffordColor;
                resourceCostText.color = cannotAffordColor;
            }

            if (protomatterAffordable)
            {
                protomatterCostImage.color = canAffordColor;
                protomatterCostText.color = canAffordColor;
            }
            else
            {
                protomatterCostImage.color = cannotAffordColor;
                protomatterCostText.color = cannotAffordColor;
            }
        }

        /// <summary>
        /// Unconditional; the next updateResearchState reactivates the container for unresearched
        /// items.
        /// </summary>
        public void hideCostsContainer()
        {
            costsContainer.SetActive(false);
        }

        /// <summary>
        /// Visuals are not refreshed here. TechTreeUI is told that connections need updating, and
        /// the refresh happens through the update methods.
        /// </summary>
        public void setResearchedState(bool researched)
        {
            _researched = researched;
            techTreeUi.setConnectionUpdatePending();
        }

        /// <summary>
        /// A left click goes to techTreeItemClick and a right click to techTreeItemRightClick.
        /// Other buttons, or a missing displayer, do nothing. Spacers are not filtered here.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                if (techTreeDataDisplayer != null)
                {
                    techTreeDataDisplayer.techTreeItemClick(this);
                }
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                if (techTreeDataDisplayer != null)
                {
                    techTreeDataDisplayer.techTreeItemRightClick(this);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!techTreeItemData.isSpacer)
            {
                // The glow appears only for researchable, unresearched and interactable items, so
                // an item made non-interactable by affordability gets no glow.
                if (isResearchable && !_researched && canvasGroup.interactable)
                {
                    glow.SetActive(true);
                }

                if (techTreeDataDisplayer != null)
                {
                    techTreeDataDisplayer.techTreeItemMouseEnter(this);
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!techTreeItemData.isSpacer)
            {
                // Hidden unconditionally for non-spacers, so leaving always clears any glow.
                glow.SetActive(false);

                if (techTreeDataDisplayer != null)
                {
                    techTreeDataDisplayer.techTreeItemMouseExit(this);
                }
            }
        }

        /// <summary>
        /// Fills the field techData from GameData.globalTechList, which is separate from the lookup
        /// in init, and writes the name, icon and all three cost texts. Spacers show a "Spacer"
        /// label at alpha 0.1 in the editor and are fully transparent otherwise.
        /// </summary>
        public void updateInfo()
        {
            if (!techTreeItemData.isSpacer)
            {
                techData = GameData.globalTechList[techTreeItemData.techReference.gameDataPrefabName];

                configurableButton.setText(techData.getDisplayName());
                configurableButton.setIcon(techData.getIcon());
                researchCostText.text = techTreeItemData.researchCost.ToString();
                resourceCostText.text = techTreeItemData.resourceCost.ToString();
                protomatterCostText.text = techTreeItemData.protomatterCost.ToString();
                canvasGroup.alpha = 1;
            }
            else
            {
                if (techTreeUi.isEditor())
                {
                    configurableButton.setText("Spacer");
                    configurableButton.setIcon(null);
                    canvasGroup.alpha = 0.1f;
                }
                else
                {
                    canvasGroup.alpha = 0f;
                }
            }
        }

        /// <summary>
        /// Works in two passes. The first removes connectors whose parent is null or no longer
        /// listed in parentItems by prefab name. They are collected first so the list is not
        /// changed while it is being indexed. The second adds a connector for each listed parent
        /// that has none. For example, parents [A, B] with connectors to [A, C] destroys C and adds
        /// B.
        /// </summary>
        public void createOrRemoveConnections()
        {
            var itemsToRemove = new List<TechTreeConnector>();
            for (int index = 0; index < connectors.Count; index++)
            {
                if (connectors[index].parentItem == null ||
                    !(techTreeItemData.parentItems.Contains(connectors[index].parentItem.techTreeItemData
                        .techReference.gameDataPrefabName)))
                {
                    itemsToRemove.Add(connectors[index]);
                }
            }

            for (int index = 0; index < itemsToRemove.Count; index++)
            {
                Destroy(itemsToRemove[index].gameObject);
                connectors.Remove(itemsToRemove[index]);
            }

            //Any one we need to create?
            var connectorFound = false;
            for (int index = 0; index < techTreeItemData.parentItems.Count; index++)
            {
                connectorFound = false;
                for (int index2 = 0; index2 < connectors.Count; index2++)
                {
                    if (connectors[index2].parentItem.techTreeItemData.techReference.gameDataPrefabName ==
                        techTreeItemData.parentItems[index])
                    {
                        connectorFound = true;
                    }
                }

                if (!connectorFound)
                {
                    addConnector(techTreeItemData.parentItems[index]);
                }
            }
        }

        /// <summary>
        /// Connector positions are updated before their colours are recomputed.
        /// </summary>
        public void updateConnections()
        {
            for (int index = 0; index < connectors.Count; index++)
            {
                connectors[index].updatePosition();
            }

            updateConnectorColoursAndStates();
        }

        /// <summary>
        /// Finds the parent item by prefab name through TechTreeUI. It clones the connector
        /// template under the template's own parent, then initialises the clone with the parent
        /// first and this item second.
        /// </summary>
        private void addConnector(string techPrefabName)
        {
            TechTreeUIItem tti = techTreeUi.getUiItemForTech(techPrefabName);
            TechTreeConnector connector =
                UIController.createFromTemplate<TechTreeConnector>(techTreeUi.techTreeConnectorTemplate.gameObject, true, true);
            connector.transform.SetParent(techTreeUi.techTreeConnectorTemplate.transform.parent);
            connector.init(tti, this);

            connectors.Add(connector);
        }

        public void setSelected(bool selected)
        {
            configurableButton.selectedOverlay.SetActive(selected);
        }

        /// <summary>
        /// Clearing parentItems makes every connector count as stale, so createOrRemoveConnections
        /// destroys them all. This mutates the item data itself.
        /// </summary>
        public void preDelete()
        {
            techTreeItemData.parentItems.Clear();
            createOrRemoveConnections();
        }
    }
}
