/*
 * Fills one equipment detail panel for the selected fitting port: name, description, stat lists,
 * cost, and the add or remove button. Two instances work as a pair. One is marked as showing the
 * item currently attached and the other shows a candidate; they are linked through otherSide and
 * otherSideContainer. updateSelf clears the old stat rows and picks a populate method by the
 * item's type. It then sets button visibility and cost text by comparing the shown item with what
 * the selected ship has on the selected port. Prices come from tradeCost, with the attached item's
 * tradeCost counted as a refund against a purchase.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.Core.GameState.Stock;
using JALNERO.UI.Animation;
using UnityEngine.UI;
using JALNERO.Database.Localization;
using JALNERO.Core;
using TMPro;
using UnityEngine.Localization;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using JALNERO.UI.Common.BarStats;
using JALNERO.Service;
using JALNERO.Core.Supervisor;
using JALNERO.Data;

namespace JALNERO.UI.CampaignManager.Fitting.Equipment
{
    public class EquipmentInfo : MonoBehaviour
    {
        public EquipmentArea equipmentArea;
        public TextPrinter nameText;
        public TextPrinter descriptionText;
        public PortContentsDisplay portContentsDisplay;
        public GameObject container;
        public GameObject statItemTemplate;
        public GameObject statHeaderTemplate;
        public List<GameObject> listedStats = new List<GameObject>();
        public StatListController statListItemController;
        public StatListController statListWeaponController;
        public Button addButton;
        public Button removeButton;
        public TextMeshProUGUI addButtonValue;
        public TextMeshProUGUI removeButtonValue;
        public TextMeshProUGUI costText;
        public Image costIcon;

        /// <summary>
        /// The item this panel displays. Null means the port is empty (current panel) or nothing
        /// was chosen (candidate panel).
        /// </summary>
        public StockItemAttachable showingEquipment;
        /// <summary>
        /// if this is the current attached equipment
        /// </summary>
        public bool isCurrentEquip;
        /// <summary>
        /// The other information panel
        /// </summary>
        public EquipmentInfo otherSide;

        /// <summary>
        /// The panel on the other side of this one.
        /// </summary>
        public GameObject otherSideContainer;

        public LocalizedStringTable strategicStringTable;


        public void updateSelf(StockItemAttachable selectedEquipment)
        {
            showingEquipment = selectedEquipment;
            // Pins the stat panel, which is the template's parent, to y 125 and keeps its x.
            var portPanel = (RectTransform)statItemTemplate.transform.parent;
            statItemTemplate.transform.parent.localPosition = new Vector2(portPanel.localPosition.x, 125);
            container.SetActive(true);
            // Cost is hidden during the rebuild and shown again near the end of updateSelf.
            costText.gameObject.SetActive(false);
            costIcon.gameObject.SetActive(false);

            for (int i = 0; i < listedStats.Count; i++)
            {
                // Earlier rows are destroyed, and Destroy takes effect at the end of the frame.
                // The list is cleared at once so it can be refilled now.
                Destroy(listedStats[i]);
            }
            listedStats.Clear();
            // Dispatch goes by exact runtime type, so only TurretStock takes the turret path. Any
            // other non-null item is cast to ModuleStock in populateModuleData.
            if (showingEquipment == null)
            {
                populateNoData();
            }
            else if (showingEquipment.GetType() == typeof(TurretStock))
            {
                populateTurretData();
            }
            else
            {
                populateModuleData();
            }

            //hide add / remove button if its going to do nothing.

            if (isCurrentEquip == false)
            {
                // Reads what the selected ship has on the selected port. This requires
                // FittingUIService.selectedFittingPort to be set.
                StockItemAttachable currentEquipment = equipmentArea.loadoutEditorController.getSelectedShip().getAttachment<StockItemAttachable>(FittingUIService.selectedFittingPort.portNumber);

                // Buttons are offered only when this panel shows the item the fitting service
                // holds as selected. Otherwise both are hidden.
                if (showingEquipment == FittingUIService.selectedEquipment) 
                {
                    //need to compare if current equipment attached and previous are the same.
                    if (((showingEquipment == null || currentEquipment == null) && showingEquipment != currentEquipment) ||
                    (showingEquipment != null && currentEquipment != null && showingEquipment.getPrefabName() != currentEquipment.getPrefabName()))
                    {
                        // This branch is reached when exactly one side is null or the two prefab
                        // names differ, meaning the choice would change the port. For example, an
                        // empty choice against an attached turret gives remove mode. The same
                        // prefab, or both sides empty, hides both buttons.
                        setEquipButtonMode();
                    }
                    else
                    {
                        addButton.gameObject.SetActive(false);
                        removeButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    addButton.gameObject.SetActive(false);
                    removeButton.gameObject.SetActive(false);

                }

            }

            else
            {
                // The current panel hides add here, and the check at the end may turn it back on.
                addButton.gameObject.SetActive(false);
            }


            costText.gameObject.SetActive(true);
            costIcon.gameObject.SetActive(true);

            if (!isCurrentEquip)
            {
                // The candidate panel shows a nonzero refund beside the price. For example, a
                // price of 300 with an attached item worth 120 reads "300  (-120)".
                int refund = getRefundCost();
                if (refund != 0)
                {
                    if (showingEquipment != null)
                    {
                        costText.text = showingEquipment.getCost().ToString() + "  (-" + refund.ToString() + ")";
                    }
                    else
                    {
                        // Choosing empty costs nothing, so only the refund is shown.
                        costText.text = "0" + "  (-" + refund.ToString() + ")";
                    }
                }
                else
                {
                    if (showingEquipment != null)
                    {
                        costText.text = showingEquipment.getCost().ToString();
                    }
                    else
                    {
                        costText.text = "0";
                    }
                }
            }
            else
            {
                // The current panel shows only the plain cost; when nothing is attached it
                // shows "0".
                if (showingEquipment != null)
                {
                    costText.text = showingEquipment.getCost().ToString();
                }
                else
                {
                    costText.text = "0";
                }
            }


            //If this is the current equipment panel & there is currently not the choose this option up, show it
            if (isCurrentEquip && !otherSideContainer.activeSelf)
            {
                // The current panel offers its add (change) action only while the candidate panel
                // is closed. doChangeButton and closeChangeButton toggle the same pair.
                addButton.gameObject.SetActive(true);
            }

        }

        /// <summary>
        /// Shows add with the net price for an item, or remove with a cost of 0 when the candidate
        /// is empty.
        /// </summary>
        public void setEquipButtonMode()
        {
            if (showingEquipment != null)
            {
                GameData stockItemData;
                if (showingEquipment.GetType() == typeof(TurretStock))
                {
                    // This uses the same exact-type test as updateSelf, so anything that is not a
                    // TurretStock is cast to ModuleStock.
                    stockItemData = ((TurretStock)showingEquipment).getGameData<TurretData>();
                }
                else
                {
                    stockItemData = ((ModuleStock)showingEquipment).getGameData<ModuleData>();
                }
                addButton.gameObject.SetActive(true);
                removeButton.gameObject.SetActive(false);
                // The label shows the net price. For example, tradeCost 300 minus a refund of 120
                // gives 180, and the result is negative when the attached item is worth more.
                addButtonValue.text = getPurchaseCostIncludingRefund(stockItemData).ToString();
            }
            else
            {
                //Set the remove button stuff
                addButton.gameObject.SetActive(false);
                removeButton.gameObject.SetActive(true);
                removeButtonValue.text = "0";
            }
        }

        //Check if the local faction can afford this equipment
        public bool canAfford(GameData stockItemData)
        {
            // Compares the net price with the local faction's funds, and equal funds count as
            // affordable. For example, a net price of 180 with 180 funds returns true.
            if (getPurchaseCostIncludingRefund(stockItemData) > ServiceLocator.GetInstance<SupervisorService>().match.state.factionStates.getFunds(ServiceLocator.GetInstance<SupervisorService>().match.state.factionStates.localPlayerFaction.factionId))
            {
                return false;
            }
            return true;
        }

        //Get the refund for the equipment currently attached to the selected port
        public int getRefundCost()
        {
            // The refund is the tradeCost of what the selected ship has on the selected port. It
            // is 0 when the port is empty or holds neither a turret nor a module.
            StockItemAttachable selectedAttachable = equipmentArea.loadoutEditorController.getSelectedShip().getAttachment<StockItemAttachable>(FittingUIService.selectedFittingPort.portNumber);
            int refundCost = 0;
            if (selectedAttachable != null)
            {
                if (selectedAttachable is TurretStock)
                {
                    refundCost = ((TurretStock)selectedAttachable).getGameData<TurretData>().tradeCost;
                }
                else if (selectedAttachable is ModuleStock)
                {
                   refundCost = ((ModuleStock)selectedAttachable).getGameData<ModuleData>().tradeCost;
                }
            }

            return refundCost;
        }

        //Get the purchase cost of the equipment with the refund
        public int getPurchaseCostIncludingRefund(GameData stockItemData)
        {
            int stockItemCost;
            // Null data stands for the empty choice and is priced 0, so the result is just the
            // negated refund.
            if (stockItemData != null)
            {
                stockItemCost = stockItemData.tradeCost;
            }
            else
            {
                stockItemCost = 0;
            }
            return stockItemCost - getRefundCost();
        }

        public void populateNoData()
        {
            nameText.text = Localize.GetTranslatedText("empty", strategicStringTable);
            if (isCurrentEquip)
            {
                descriptionText.text = Localize.GetTranslatedText("noModuleEquipped", strategicStringTable);
            }
            else
            {
                descriptionText.text = Localize.GetTranslatedText("noModuleSelected", strategicStringTable);
            }
            // Both stat lists are reset with null and hidden, so no rows from the previous item
            // remain.
            statListItemController.init(null);
            statListWeaponController.init(null);
            statListItemController.gameObject.SetActive(false);
            statListWeaponController.gameObject.SetActive(false);
            // With no item, the contents display is built from the port and the ship instead.
            portContentsDisplay.init(FittingUIService.selectedFittingPort, equipmentArea.loadoutEditorController.getSelectedShip());
        }

        public void populateModuleData()
        {
            portContentsDisplay.init(showingEquipment);
            ModuleData md = ((ModuleStock)showingEquipment).getGameData<ModuleData>();
            statListItemController.gameObject.SetActive(true);
            statListWeaponController.gameObject.SetActive(false);

            statListItemController.init(md);
            statListWeaponController.init(null);

            // Name and description come from the module's translation keys, with its own text as
            // the fallback.
            nameText.text = Localize.GetText(md.getTranslationKey("displayName"), md.displayName).ToUpper();
            descriptionText.text = Localize.GetText(md.getTranslationKey("description"), md.description);
        }

        public void populateTurretData()
        {
            portContentsDisplay.init(showingEquipment);
            TurretData td = ((TurretStock)showingEquipment).getGameData<TurretData>();
            statListItemController.gameObject.SetActive(true);
            statListWeaponController.gameObject.SetActive(true);

            statListItemController.init(td);
            // The turret's weapon stats are looked up by weaponIntName and shown in the second
            // stat list.
            WeaponData wd = GameDataGlobal.find<WeaponData>(td.weaponIntName);
            statListWeaponController.init(wd);

            nameText.text = Localize.GetText(td.getTranslationKey("displayName"), td.displayName.ToUpper());
            descriptionText.text = Localize.GetText(td.getTranslationKey("description"), td.description);
        }

        /// <summary>
        /// User Interaction click the buy button.
        /// </summary>
        public void doAttachButton()
        {
            // An empty choice, or a type that is neither TurretStock nor ModuleStock, passes null
            // to attachItem.
            IGameDataAttachable attachData;
            if (showingEquipment == null)
            {
                attachData = null;
            }
            else if (showingEquipment.GetType() == typeof(TurretStock))
            {
                attachData = ((TurretStock)showingEquipment).getGameData<TurretData>();
            }
            else if (showingEquipment.GetType() == typeof(ModuleStock))
            {
                attachData = ((ModuleStock)showingEquipment).getGameData<ModuleData>();
            }
            else
            {
                attachData = null;
            }

            FittingUIService.attachItem(attachData, FittingUIService.selectedFittingPort.portNumber, equipmentArea.loadoutEditorController.getSelectedShip());
            // After attaching, a port fitting event is fired for the same ship.
            JALNERO.Service.ServiceLocator.GetInstance<SupervisorService>().events.FirePortFitting(equipmentArea.loadoutEditorController.getSelectedShip());
        }


        public void doChangeButton()
        {
            // Opens the candidate panel and hides this panel's add button. closeChangeButton
            // reverses both.
            otherSideContainer.SetActive(true);
            addButton.gameObject.SetActive(false);
        }

        public void closeChangeButton()
        {
            otherSideContainer.SetActive(false);
            addButton.gameObject.SetActive(true);
        }

    }
}
