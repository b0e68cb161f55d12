/*
 * Shows a popup of modules that the local player's faction has unlocked and that fit one ship
 * slot, and charges funds when the player picks one. ModuleList.selectModule calls init with the
 * slot's button. init moves the popup to that button, rebuilds the module buttons from a hidden
 * template and tints the frame for the slot. Clicking a module runs selectModule, which checks
 * funds and the current fitting, then hides the popup, hands the module to
 * ModuleList.insertNewModule and deducts its trade cost. Hovering a module fills the stat panel
 * with its cost and stats.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNERO.UI.CampaignManager.Fitting.PortList;
using System.Collections.Generic;
using JALNERO.Core.Extensions;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI.Buttons;
using JALNERO.Core.Supervisor;

namespace JALNERO.UI.CampaignManager.Starmap.ModuleEditor
{
    public class AvailableModuleList : MonoBehaviour
    {
        public GameObject moduleTemplate;
        /// <summary>
        /// Buttons built by the last init call. clearList destroys and empties them, and their
        /// count decides whether the list container or the "no modules" message is shown.
        /// </summary>
        public List<ConfigurableButton> buttons;
        private JALNERO.Core.Match match;
        public StatListController statListController;
        public ModuleList moduleList;
        public GameObject availableModuleListContainer;
        public GameObject noModulesAvailableMessage;
        private CanvasScaler canvasScaler;
        private bool canvasScaleFound;
        /// <summary>
        /// Canvas scale set by initScale and used to turn the button's rect offset into a world
        /// offset. It is (1, 1) when no CanvasScaler exists in the parents.
        /// </summary>
        private Vector2 scale;
        public AudioClip acceptedNoise;
        public AudioClip notAcceptedNoise;
        public AudioSource audioSource;

        /// <summary>
        /// Module data already fitted in the slot, or null for an empty slot. Candidates are
        /// compared to it by reference, both to mark the current one and to refuse buying it again.
        /// </summary>
        private JALNERO.Data.ModuleData existingItem;

        public Image[] colorSettableItems;

        public void init(ModuleList moduleList, ConfigurableButton button, JALNERO.Data.ShipData shipData, int slotId, JALNERO.Data.ModuleData existingItem)
        {
            initScale();
            this.existingItem = existingItem;
            // r.y is the rect's bottom edge relative to its pivot. For example, a centred button
            // 80 high gives r.y = -40, and with a canvas scale of 0.5 the popup sits 20 units
            // below the button's centre.
            Rect r = button.transform.RectTransform().rect;
            transform.position = new Vector3(button.transform.position.x, button.transform.position.y + (r.y * scale.y), button.transform.position.z);
            Debug.Log(r.xMin);
            match = JALNERO.Service<SupervisorService>.GetInstance().match;
            this.moduleList = moduleList;
            List<JALNERO.Core.PortModuleTypes> availableSubsystemTypes = shipData.getSlot(slotId).portModuleType;

            moduleTemplate.SetActive(false);
            // Clearing first keeps buttons from an earlier slot from piling up when the popup is
            // reopened for another slot.
            clearList();
            List<JALNERO.Data.ModuleData> modulesAvailable = match.state.tech.getAllUnlockedModules(match.state.factionStates.localPlayerFaction);
            ConfigurableButton newButton;

            // Each frame image takes the colour of the slot's first allowed module type but keeps
            // its own alpha.
            for (int c = 0; c < colorSettableItems.Length; c++)
            {
                Color col = Colors.getModuleColour(shipData.getSlot(slotId).portModuleType[0]);
                colorSettableItems[c].color = new Color(col.r, col.g, col.b, colorSettableItems[c].color.a);
            }
            if (modulesAvailable.Count > 0)
            {
                for (int i = 0; i < modulesAvailable.Count; i++)
                {
                    // A module is listed only if all three hold: its type is one the slot allows,
                    // its station flag matches the ship's isStation, and canBeFitted is true.
                    if (availableSubsystemTypes.Contains(modulesAvailable[i].moduleType) && shipData.isStation == modulesAvailable[i].station && modulesAvailable[i].canBeFitted == true)
                    {
                        newButton = UIController.createFromTemplate<ConfigurableButton>(moduleTemplate, true, true);
                        newButton.setIcon(modulesAvailable[i].icon);
                        newButton.setTooltip(JALNERO.Database.Localization.Localize.GetText(modulesAvailable[i].getTranslationKey("displayName"), modulesAvailable[i].displayName), false);
                        newButton.setPrimaryAction(selectModule, modulesAvailable[i]);
                        newButton.setMouseEnterAction(buttonMouseOver, modulesAvailable[i]);
                        newButton.setMouseExitAction(buttonMouseExit, null);
                        // Modules the faction can't afford are still listed and clickable, but
                        // their icon is dimmed to 20% alpha. selectModule refuses them later.
                        if (match.state.factionStates.getFunds(match.state.factionStates.localPlayerFaction.factionId) < modulesAvailable[i].tradeCost)
                        {
                            newButton.setIconColor(new Color(1, 1, 1, 0.2f));
                        }
                        newButton.GetComponent<PortContentsDisplay>().init(modulesAvailable[i]);

                        if (modulesAvailable[i] == existingItem)
                        {
                            newButton.selectedOverlay.SetActive(true);
                        }

                        buttons.Add(newButton);
                    }
                }
            }
            // The stat panel stays hidden until a module is hovered.
            noModulesAvailableMessage.SetActive(buttons.Count == 0);
            availableModuleListContainer.SetActive(buttons.Count > 0);
            statListController.gameObject.SetActive(false);
            gameObject.SetActive(true);

        }

        /// <summary>
        /// Accepts the choice only if it differs from the fitted module and the faction's funds are
        /// at least its trade cost. With funds of 100, a cost of 100 passes and a cost of 101 plays
        /// the refusal sound. The popup is hidden and the module inserted before the cost is taken,
        /// by adding its negative to funds.
        /// </summary>
        public void selectModule(object data)
        {
            JALNERO.Data.ModuleData chosenData = (JALNERO.Data.ModuleData)data;

            if (existingItem != chosenData && match.state.factionStates.getFunds(match.state.factionStates.localPlayerFaction.factionId) >= chosenData.tradeCost)
            {
                audioSource.PlayOneShot(acceptedNoise);
                gameObject.SetActive(false);
                moduleList.insertNewModule(chosenData);
                match.state.factionStates.addToFunds(match.state.factionStates.localPlayerFaction.factionId, -chosenData.tradeCost, false);
            }
            else
            {
                audioSource.PlayOneShot(notAcceptedNoise);
            }
        }
        /// <summary>
        /// Destroys each button's GameObject and then empties the list, so a later init starts from
        /// no buttons.
        /// </summary>
        private void clearList()
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                Destroy(buttons[i].gameObject);
            }
            buttons.Clear();
        }
        /// <summary>
        /// Shows a header row with the module's name and trade cost, red when funds are short, then
        /// appends the module's own stats through the stat list controller.
        /// </summary>
        public void buttonMouseOver(object data)
        {
            JALNERO.Data.ModuleData chosenData = (JALNERO.Data.ModuleData)data;
            if (chosenData != null)
            {
                statListController.init(new List<JALNERO.UI.Common.BarStats.StatData>() { new JALNERO.UI.Common.BarStats.StatData() {
                    name = chosenData.getDisplayName(),
                    stringValue = chosenData.tradeCost.ToString(),
                    statType = JALNERO.UI.Common.BarStats.StatData.StatType.SectionHeaderWithStat, 
                    valueColor = match.state.factionStates.getFunds(match.state.factionStates.localPlayerFaction.factionId) < chosenData.tradeCost ? Color.red : Color.white,
                    icon = JALNERO.Service<JALNERO.Core.IconService>.GetInstance().getStatIcon("resources-64")
                    }});
                statListController.append(chosenData, null);
                statListController.gameObject.SetActive(true);
            }
        }

        public void buttonMouseExit(object data)
        {

        }

        /// <summary>
        /// Looks up the CanvasScaler in the parents once and caches it. The scale is reread from
        /// that object's localScale on every call, so a canvas rescale is picked up the next time
        /// init runs.
        /// </summary>
        public void initScale()
        {
            if (canvasScaler == null)
            {
                canvasScaler = gameObject.GetComponentInParent<CanvasScaler>();
            }
            if (canvasScaler != null)
            {
                canvasScaleFound = true;
            }
            else
            {
                canvasScaleFound = false;
            }
            if (canvasScaleFound)
            {
                scale = canvasScaler.transform.localScale;
            }
            else
            {
                scale = new Vector2(1, 1);
            }
        }
    }
}
