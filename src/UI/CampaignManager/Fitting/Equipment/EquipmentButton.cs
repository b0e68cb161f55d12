/*
 * Shows one turret type, module type or empty slot (null data) as a clickable entry in the fitting
 * equipment list. `init` takes the current match, builds a market-status stock item of the
 * matching kind and sets the icons, type bar, tutorial tag and lock state. A left click hands that
 * stock item to `FittingUIService` as the selection and asks the list manager to refresh. Hovering
 * passes it to the equipment area for a preview. `updateHighlightState` marks the button when the
 * service's selection has the same prefab name, and `OnDestroy` releases the stock item.
 */
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JALNERO.UI.Interfaces;

namespace JALNERO.UI.CampaignManager.Fitting.Equipment
{
    public class EquipmentButton : MonoBehaviour, IPointerClickHandler, ISelectable, IPointerEnterHandler, IPointerExitHandler
    {
        public GameDataGlobal itemData;
        /// <summary>
        /// Stock item built from `itemData` in `init`, used for hover previews, selection and
        /// highlight matching, and released in `OnDestroy`.
        /// </summary>
        private StockItemAttachable tempItem;
        public Text nameText;

        public GameObject storageContainer;
        public Text storage;
        public Text cost;
        public bool itemUnlocked = true;
        public GameObject lockedIconContainer;
        public Image equipmentIcon;
        public Image sizeIcon;
        public Image buttonImage;

        public Button button;
        public Image selectedImage;
        public EquipmentArea equipmentAreaController;
        public EquipmentList listManager;

        public string tutorialContext = "";

        public GameObject markContainer;
        public Text markNumber;

        public GameObject typeCombatBar;
        public GameObject typeSupportBar;
        public GameObject typeTechnologyBar;
        public GameObject typeIndustrialBar;
        public GameObject typeShipyardBar;
        public GameObject go;


        public Hull h;
        /// <summary>
        /// Cached in `init` so the stock constructors get the current match state and local player
        /// faction.
        /// </summary>
        private Match match;

        public JALNERO.Core.Tactical.Tutorial.TutorialElement tutorialElement;


        private void OnDestroy()
        {
            // `tempItem` stays null for an empty-slot button and for data that is neither exactly
            // `TurretData` nor exactly `ModuleData`, so there may be nothing to destroy.
            if (tempItem != null)
            {
                tempItem.destroy();
            }
        }

        /// <summary>
        /// Needs `SupervisorService` to hold a running match. It also needs `tutorialElement` and
        /// all type bars assigned, because they are used without null checks.
        /// </summary>
        public void init(GameDataGlobal initItemData)
        {
            match = Service<SupervisorService>.GetInstance().match;
            itemData = initItemData;

            // All type bars and the size icon are hidden first, so only whatever the branch below
            // turns on stays visible.
            typeCombatBar.SetActive(false);
            typeSupportBar.SetActive(false);
            typeTechnologyBar.SetActive(false);
            typeIndustrialBar.SetActive(false);
            typeShipyardBar.SetActive(false);
            sizeIcon.gameObject.SetActive(false);

            if (initItemData != null)
            {
                // The exact runtime type is compared, so a subclass of `TurretData` matches
                // neither branch.
                if (initItemData.GetType() == typeof(TurretData))
                {
                    TurretData turret = (TurretData) initItemData;
                    equipmentIcon.sprite = turret.largeIcon;
                    sizeIcon.sprite = UIController.getSizeIcon(turret.portSize.ToString());
                    sizeIcon.gameObject.SetActive(true);
                    tempItem = new TurretStock(initItemData.prefabName, match.state.factionStates.localPlayerFaction, match.state);
                    // The stock item is only a market-status template for preview and selection,
                    // not an item the faction stores.
                    tempItem.setStatus(StockItemStatus.Market);
                    // The tag joins context and prefab name with a slash, so context "fit" and
                    // prefab "laser" give "fit/laser".
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + turret.prefabName);
                }
                else if (initItemData.GetType() == typeof(ModuleData))
                {
                    ModuleData module = (ModuleData)initItemData;
                    equipmentIcon.sprite = module.icon;
                    sizeIcon.sprite = UIController.getSizeIcon(module.portSize.ToString());
                    tempItem = new ModuleStock(initItemData.prefabName, match.state.factionStates.localPlayerFaction, match.state);
                    tempItem.setStatus(StockItemStatus.Market);

                    // At most one bar becomes visible. A module type not listed here leaves all
                    // five hidden.
                    switch (module.getModuleType())
                    {
                        case PortModuleTypes.Combat: typeCombatBar.SetActive(true); break;
                        case PortModuleTypes.Industrial: typeIndustrialBar.SetActive(true); break;
                        case PortModuleTypes.Shipyard: typeShipyardBar.SetActive(true); break;
                        case PortModuleTypes.Technology: typeTechnologyBar.SetActive(true); break;
                        case PortModuleTypes.Support: typeSupportBar.SetActive(true); break;
                    }

                    tutorialElement.SetTutorialTag(tutorialContext + "/" + module.prefabName);
                }
            }
            
            // This also runs for null data, but `updateLockedState` then changes nothing, leaving
            // the lock icon and interactivity as the prefab set them.
            updateLockedState();
        }

        public void updateLockedState()
        {
            if (itemData != null)
            {
                // The item counts as locked when the match's tech state says the local player
                // faction has not unlocked it. The check is repeated on every call, so calling it
                // again after an unlock enables the button.
                if (!Service<SupervisorService>.GetInstance().match.state.tech.isUnlocked(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, itemData))
                {
                    // The mark container is hidden in both branches.
                    markContainer.SetActive(false);
                    lockedIconContainer.SetActive(true);
                    button.interactable = false;
                }
                else
                {
                    lockedIconContainer.SetActive(false);
                    button.interactable = true;
                    markContainer.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A count of zero or less hides the stock display entirely. For example, 3 shows "3" and 0
        /// shows nothing.
        /// </summary>
        public void setStock(int storage)
        {
            if (storage > 0)
            {
                this.storageContainer.SetActive(true);
                this.storage.text = storage.ToString();
            }
            else
            {
                this.storageContainer.SetActive(false);
            }
        }

        public void Update()
        {
        }

        // Selecting and using items

        public void OnPointerClick(PointerEventData data)
        {
            // Only left clicks act. Locked buttons, whose `Button` is not interactable, ignore
            // clicks.
            if (data.button == PointerEventData.InputButton.Left)
            {
                if (button.interactable)
                {
                    if (itemData == null)
                    {
                        FittingUIService.selectEmpty();
                    }
                    else if (itemData.GetType() == typeof(TurretData))
                    {
                        // The cast holds because `init` built a `TurretStock` whenever the data is
                        // exactly `TurretData`.
                        FittingUIService.selectTurret((TurretStock)tempItem);
                    }
                    else
                    {
                        // Any non-null, non-turret data is treated as a module.
                        FittingUIService.selectModule((ModuleStock)tempItem);
                    }

                    // After the selection changes, the list manager refreshes the buttons'
                    // selection states.
                    listManager.updateSelectedStates(null, null);
                }
            }
        }

        public void OnPointerEnter(PointerEventData data)
        {
            // For an empty-slot button `tempItem` is null, so the preview receives null.
            equipmentAreaController.newItemPreview(tempItem);
        }

        public void OnPointerExit(PointerEventData data)
        {
            equipmentAreaController.newItemPreviewReset();
        }

        /// <summary>
        /// An empty-slot button lights up when nothing is selected. Any other button lights up when
        /// the selected equipment has the same prefab name, so a different stock instance of the
        /// same type still counts.
        /// </summary>
        public void updateHighlightState()
        {
            bool active = false;
            if (tempItem == null)
            {
                active = FittingUIService.selectedEquipment == null;
            }
            else if (FittingUIService.selectedEquipment != null)
            {
                active = FittingUIService.selectedEquipment.getPrefabName() == tempItem.getPrefabName();
            }

            if (active)
            {
                selectedImage.gameObject.SetActive(true);
            }
            else
            {
                selectedImage.gameObject.SetActive(false);
            }
        }
    }
}
