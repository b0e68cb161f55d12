/*
 * Lists a ship's module slots as buttons and lets the player change what each slot holds. init
 * clears and rebuilds one button per slot of subsystem type Module, keyed by slot id. Each button
 * shows either the fitted module or a dimmed placeholder naming the allowed module types. Clicking
 * a slot stores it in selectedSlot and opens AvailableModuleList for it, which later calls
 * insertNewModule. insertNewModule replaces the attachment in selectedSlot, rebuilds the buttons
 * and fires fitting and highlight events, so selectModule must run first. Two helpers read Unity
 * Localization string tables and fall back to given text.
 */
using JALNERO.UI.Buttons;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using JALNERO.UI.Common.BarStats;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap.ModuleEditor
{
    public class ModuleList : MonoBehaviour
    {
        public GameObject moduleTemplate;
        /// <summary>
        /// Keyed by slot id. Dictionary.Add throws if two Module slots share an id, and
        /// insertNewModule looks up its highlight target here.
        /// </summary>
        public Dictionary<int, ConfigurableButton> buttons = new Dictionary<int, ConfigurableButton>();
        public AvailableModuleList availableModuleList;
        public GameObject statListContainer;
        public StatListController statListController;
        public Sprite noModuleIcon;

        private JALNERO.Core.GameState.Stock.ShipStock shipStock;
        /// <summary>
        /// Slot chosen by the last selectModule call, and the one insertNewModule replaces.
        /// </summary>
        private int selectedSlot;
        private JALNERO.Core.Match match;
        /// <summary>
        /// Static, so every instance shares these tables. Each is created on its first lookup after
        /// localization has finished initialising.
        /// </summary>
        private static LocalizedStringTable strategicStrings;
        private static LocalizedStringTable statStrings;

        public void init(JALNERO.Core.GameState.Stock.ShipStock shipStock)
        {
            // The stat panel and the module popup are hidden on every rebuild, so neither keeps
            // showing data for a slot whose button is about to be destroyed.
            statListContainer.gameObject.SetActive(false);
            match = JALNERO.Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().match;

            this.shipStock = shipStock;

            moduleTemplate.SetActive(false);
            availableModuleList.gameObject.SetActive(false);
            clearList();

            List<JALNERO.Data.ShipData.Slot> slots = shipStock.getGameData<JALNERO.Data.ShipData>().slots;

            for (int dmi = 0; dmi < slots.Count; dmi++)
            {
                if (slots[dmi].subsystemType == JALNERO.Core.SubsystemTypes.Module)
                {
                    ConfigurableButton button = UIController.createFromTemplate<ConfigurableButton>(moduleTemplate, true, true);
                    // Null when the slot is empty, which selects the placeholder branch below.
                    JALNERO.Core.GameState.Stock.ModuleStock module = shipStock.getAttachment<JALNERO.Core.GameState.Stock.ModuleStock>(slots[dmi].slotId);
                    if (module != null)
                    {
                        JALNERO.Data.ModuleData data = module.getGameData<JALNERO.Data.ModuleData>();
                        button.setIcon(data.icon);
                        button.setIconColor(Color.white);
                        button.setTooltip(JALNERO.Database.Localization.Localize.GetText(data.getTranslationKey("displayName"), data.displayName), false);
                        button.setMouseEnterAction(buttonMouseOver, slots[dmi].slotId);
                        button.setMouseExitAction(buttonMouseExit, null);
                        button.GetComponent<PortContentsDisplay>().init(module);
                        // Modules that can't be removed get a button that can't be clicked, with a
                        // note added to the tooltip. useToolTipEvenWhenDisabled keeps the tooltip
                        // showing anyway.
                        button.button.interactable = data.canBeRemoved;
                        if (!data.canBeRemoved)
                        {
                            button.setTooltip(JALNERO.Database.Localization.Localize.GetText(data.getTranslationKey("displayName"), data.displayName) + "\n(" + getTranslatedStrategicText("cannotChangeModule") + ")", false);
                        }
                        button.useToolTipEvenWhenDisabled = true;
                    }
                    else
                    {
                        button.setIcon(noModuleIcon);
                        button.setIconColor(new Color(1, 1, 1, 0.2f));
                        // Joins the localized names of the slot's allowed types with ", ". For two
                        // types A and B, the keys are "moduleTypeA" and "moduleTypeB", and the
                        // result is "nameA, nameB". A type with no entry falls back to its enum
                        // name.
                        string getPortModuleName = "";
                        for (int i = 0; i < slots[dmi].portModuleType.Count; i++)
                        {
                            if (i > 0)
                            {
                                getPortModuleName += ", ";
                            }
                            getPortModuleName += getTranslatedStatText("moduleType" + slots[dmi].portModuleType[i], slots[dmi].portModuleType[i].ToString());
                        }
                        button.setTooltip(getPortModuleName, false);
                        button.GetComponent<PortContentsDisplay>().init(slots[dmi], shipStock);
                    }
                    // Set for filled and empty slots alike, so either kind of slot opens the
                    // module popup.
                    button.setPrimaryAction(selectModule, slots[dmi].slotId);
                    buttons.Add(slots[dmi].slotId, button);
                }
            }
        }

        /// <summary>
        /// Casts the button's payload back to a slot id. It passes the fitted module's data, or
        /// null when the slot is empty, so the popup can mark it and refuse to buy it again.
        /// </summary>
        public void selectModule(object data)
        {
            selectedSlot = (int)data;
            Debug.Log("Slot selected " + selectedSlot);
            JALNERO.Core.GameState.Stock.ModuleStock existingItem = shipStock.getAttachment<JALNERO.Core.GameState.Stock.ModuleStock>(selectedSlot);
            JALNERO.Data.ModuleData existingItemData = null;
            if (existingItem != null)
            {
                existingItemData = existingItem.getGameData<JALNERO.Data.ModuleData>();
            }
            availableModuleList.init(this, buttons[selectedSlot], shipStock.getGameData<JALNERO.Data.ShipData>(), selectedSlot, existingItemData);
        }

        /// <summary>
        /// Empties the port, then attaches a new ModuleStock built from the module's prefab name
        /// and the ship's faction. init then rebuilds every button. That is why the highlight below
        /// is looked up after init: it must find the new button for selectedSlot and not the one
        /// just destroyed.
        /// </summary>
        public void insertNewModule(JALNERO.Data.ModuleData moduleData)
        {
            shipStock.clearPort(selectedSlot);
            shipStock.attachItem(new JALNERO.Core.GameState.Stock.ModuleStock(moduleData.getPrefabName(), shipStock.getFaction(), match.state), selectedSlot);
            init(shipStock);
            JALNERO.Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().events.FireStationPortFitting(shipStock);
            JALNERO.Service<JALNERO.Core.Supervisor.SupervisorService>.GetInstance().events.FireUIEffect(buttons[selectedSlot].gameObject, JALNERO.Core.Events.Args.GameEventArgsHighlightElement.HighlightType.Confirm, true);
        }

        /// <summary>
        /// Only filled slots show stats. Hovering an empty slot leaves the panel as it is.
        /// </summary>
        public void buttonMouseOver(object data)
        {
            int slotId = (int)data;
            JALNERO.Core.GameState.Stock.ModuleStock module = shipStock.getAttachment<JALNERO.Core.GameState.Stock.ModuleStock>(slotId);
            if (module != null)
            {
                JALNERO.Data.ModuleData moduleData = module.getGameData<JALNERO.Data.ModuleData>();
                statListController.init(new List<JALNERO.UI.Common.BarStats.StatData>() { new JALNERO.UI.Common.BarStats.StatData() { name = moduleData.getDisplayName(), statType = JALNERO.UI.Common.BarStats.StatData.StatType.SectionHeader } });
                statListController.append(moduleData, null);
                statListContainer.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Hides the stat panel that buttonMouseOver showed.
        /// </summary>
        public void buttonMouseExit(object data)
        {
            statListContainer.gameObject.SetActive(false);
        }
        private void clearList()
        {
            foreach (KeyValuePair<int, ConfigurableButton> data in buttons)
            {
                Destroy(data.Value.gameObject);
            }
            buttons.Clear();
        }

        /// <summary>
        /// Returns the key itself both when localization isn't ready yet and when the "Strategic"
        /// table has no entry for it.
        /// </summary>
        public string getTranslatedStrategicText(string key)
        {

            if (!LocalizationSettings.InitializationOperation.IsDone)
            {
                Debug.Log("Localization not initialized yet");
                return key;
            }
            if (strategicStrings == null)
            {
                strategicStrings = new LocalizedStringTable("Strategic");
            }
            var entry = strategicStrings.GetTable().GetEntry(key);
            if (entry == null)
            {
                return key;
            }
            return entry.LocalizedValue;
        }

        /// <summary>
        /// Unlike the strategic helper, this one returns ifNotFound for a missing entry. It still
        /// returns the key while localization is initialising.
        /// </summary>
        public string getTranslatedStatText(string key, string ifNotFound)
        {

            if (!LocalizationSettings.InitializationOperation.IsDone)
            {
                Debug.Log("Localization not initialized yet");
                return key;
            }
            if (statStrings == null)
            {
                statStrings = new LocalizedStringTable("Stats");
            }
            var entry = statStrings.GetTable().GetEntry(key);
            if (entry == null)
            {
                return ifNotFound;
            }
            return entry.LocalizedValue;
        }
    }
}
