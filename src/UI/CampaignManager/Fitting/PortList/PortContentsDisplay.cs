/*
 * Renders the contents of one fitting port or one item as icon, size badge, power markers and
 * module-type bars or labels. Each init overload first calls reset to hide the optional pieces,
 * then turns on only what applies. A mounted module shows its own type bar, while an empty module
 * port shows a label for every module type the slot accepts. The slot overload reads the ship's
 * attachment itself. The ReplaceMe overload looks up the slot and defers to it, and the item and
 * data overloads render a stock item or bare game data. Each overload ends by tagging
 * tutorialElement with tutorialContext, a slash and a port number or prefab name.
 */
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Data;
using JALNERO.Database.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting.PortList
{
    public class PortContentsDisplay : MonoBehaviour
    {
        public Text text;
        public Image weaponIcon;
        public Image healthBar;
        public Image healthBarBG;
        public Image buttonImage;
        public Button button;
        public Image sizeIcon;

        public GameObject usesPowerOverlay;
        public GameObject lowPowerImage;

        public Sprite noTurret;
        public Sprite noModule;

        public Text markNumber;
        public GameObject markNumberContainer;
        public GameObject typeCombatBar;
        public GameObject typeSupportBar;
        public GameObject typeIndustrialBar;
        public GameObject typeShipyardBar;
        public GameObject typeTechnologyBar;
        public GameObject typeLabelContainer;
        public GameObject typeCombatLabel;
        public GameObject typeSupportLabel;
        public GameObject typeIndustrialLabel;
        public GameObject typeShipyardLabel;
        public GameObject typeTechnologyLabel;

        public TutorialElement tutorialElement;
        public string tutorialContext = "portButton";


        /// <summary>
        /// Returns the view to a blank state so leftovers from an earlier port do not show. The
        /// type bars and labels are toggled without a null check. The mark container, power images
        /// and size icon are only touched when assigned.
        /// </summary>
        private void reset()
        {
            if (markNumberContainer != null)
            {
                markNumberContainer.SetActive(false);
            }

            typeCombatBar.SetActive(false);
            typeSupportBar.SetActive(false);
            typeIndustrialBar.SetActive(false);
            typeShipyardBar.SetActive(false);
            typeTechnologyBar.SetActive(false);
            typeLabelContainer.SetActive(false);
            typeCombatLabel.SetActive(false);
            typeSupportLabel.SetActive(false);
            typeIndustrialLabel.SetActive(false);
            typeShipyardLabel.SetActive(false);
            typeTechnologyLabel.SetActive(false);
            if (lowPowerImage != null)
            {
                lowPowerImage.SetActive(false);
            }

            if (usesPowerOverlay != null)
            {
                usesPowerOverlay.SetActive(false);
            }

            if (sizeIcon != null)
            {
                sizeIcon.gameObject.SetActive(false);
            }
        }

        public void init(ShipData.Slot slot, ShipStock selectedShip)
        {
            reset();
            if (slot.subsystemType == SubsystemTypes.Turret)
            {
                // slot.slotId is the index that both the turret and module lookups use on the
                // selected ship.
                TurretStock ts = selectedShip.getAttachment<TurretStock>(slot.slotId);
                if (ts != null)
                {
                    displayTurret(ts);
                }
                else
                {
                    if (weaponIcon != null)
                    {
                        weaponIcon.sprite = noTurret;
                    }

                    if (sizeIcon != null)
                    {
                        // An empty turret slot still shows the slot's port size, turned to a
                        // string for the icon lookup. The size icon's object is not activated
                        // here.
                        sizeIcon.sprite = UIController.getSizeIcon(slot.portSize.ToString());
                    }
                }
            }
            else if (slot.subsystemType == SubsystemTypes.Module)
            {
                ModuleStock ms = ModuleStock.getAttachment(selectedShip, slot.slotId);
                if (ms != null)
                {
                    displayModule(ms);
                }
                else
                {
                    // An empty module port lists what it accepts. For each entry in
                    // slot.portModuleType, its bar is hidden and its label shown. For example, a
                    // slot allowing Combat and Support ends with those two labels visible and
                    // everything else hidden by reset.
                    typeLabelContainer.SetActive(true);
                    if (weaponIcon != null)
                    {
                        weaponIcon.sprite = noModule;
                    }

                    for (int i = 0; i < slot.portModuleType.Count; i++)
                    {
                        switch (slot.portModuleType[i])
                        {
                            case PortModuleTypes.Combat:
                                typeCombatBar.SetActive(false);
                                typeCombatLabel.SetActive(true);
                                break;
                            case PortModuleTypes.Support:
                                typeSupportBar.SetActive(false);
                                typeSupportLabel.SetActive(true);
                                break;
                            case PortModuleTypes.Industrial:
                                typeIndustrialBar.SetActive(false);
                                typeIndustrialLabel.SetActive(true);
                                break;
                            case PortModuleTypes.Shipyard:
                                typeShipyardBar.SetActive(false);
                                typeShipyardLabel.SetActive(true);
                                break;
                            case PortModuleTypes.Technology:
                                typeTechnologyBar.SetActive(false);
                                typeTechnologyLabel.SetActive(true);
                                break;
                        }
                    }
                }
            }

            if (tutorialElement != null)
            {
                // The tag is the context plus the slot id, for example "portButton/3" for slot 3
                // with the default context.
                tutorialElement.SetTutorialTag(tutorialContext + "/" + slot.slotId);
            }
        }

        /// <summary>
        /// rm.portNumber picks the slot from the ship's ShipData. A null rm leaves the display in
        /// its reset state with no text or tag change.
        /// </summary>
        public void init(ReplaceMe rm, ShipStock selectedShip)
        {
            reset();
            if (rm != null)
            {
                ShipData.Slot slot = selectedShip.getGameData<ShipData>().getSlot(rm.portNumber);
                // The slot overload sets a tag from slotId. The tag set below from rm.portNumber
                // is applied afterwards and so is the one left in place.
                init(slot, selectedShip);
                if (text != null)
                {
                    text.text = rm.portName;
                }

                if (tutorialElement != null)
                {
                 
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + rm.portNumber);
                }
            }
        }

        /// <summary>
        /// Shows an item apart from any port, such as a candidate for fitting. The tag uses the
        /// item's prefab name. Items that are neither turrets nor modules leave the display blank
        /// and untagged.
        /// </summary>
        public void init(StockItemAttachable item)
        {
            reset();
            if (item is TurretStock)
            {
                displayTurret((TurretStock) item);
                if (tutorialElement != null)
                {
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + item.getPrefabName());
                }
            }
            else if (item is ModuleStock)
            {
                displayModule((ModuleStock) item);
                if (tutorialElement != null)
                {
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + item.getPrefabName());
                }
            }
        }


        /// <summary>
        /// Same as the stock-item overload but for static game data, so no powered state is known
        /// and the low-power image stays hidden.
        /// </summary>
        public void init(GameData item)
        {
            reset();
            if (item is TurretData)
            {
                displayTurret((TurretData) item);
                if (tutorialElement != null)
                {
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + ((TurretData) item).getPrefabName());
                }
            }
            else if (item is ModuleData)
            {
                displayModule((ModuleData) item);
                if (tutorialElement != null)
                {
                    tutorialElement.SetTutorialTag(tutorialContext + "/" + ((ModuleData) item).getPrefabName());
                }
            }
        }


        /// <summary>
        /// A stock turret displays exactly like its TurretData.
        /// </summary>
        public void displayTurret(TurretStock ts)
        {
            TurretData td = ts.getGameData<TurretData>();
            displayTurret(td);
        }


        public void displayTurret(TurretData td)
        {
            if (weaponIcon != null)
            {
                weaponIcon.sprite = td.largeIcon;
            }

            if (sizeIcon != null)
            {
                sizeIcon.gameObject.SetActive(true);
                // For turrets the size badge comes from the turret's own port size, not the
                // slot's.
                sizeIcon.sprite = UIController.getSizeIcon(td.getPortSize().ToString());
            }
        }

        public void displayModule(ModuleStock ms)
        {
            ModuleData td = ms.getGameData<ModuleData>();
            displayModule(td);
            // Only stock modules carry isPowered, so the low-power marker is only possible here
            // and not from the ModuleData overload.
            if (ms.isPowered == false && lowPowerImage != null)
            {
                lowPowerImage.SetActive(true);
            }
        }

        public void displayModule(ModuleData md)
        {
            if (weaponIcon != null)
            {
                weaponIcon.sprite = md.icon;
            }

            // A negative powerNetwork value in the module's strategic effect marks it as drawing
            // power, which shows the power overlay.
            if (md.ability.strategicEffect.powerNetwork < 0)
            {
                if (usesPowerOverlay != null)
                {
                    usesPowerOverlay.SetActive(true);
                }
            }

            // A fitted module shows the bar for its single type and hides that type's label, the
            // reverse of the empty-port case.
            switch (md.moduleType)
            {
                case PortModuleTypes.Combat:
                    typeCombatBar.SetActive(true);
                    typeCombatLabel.SetActive(false);
                    break;
                case PortModuleTypes.Industrial:
                    typeIndustrialBar.SetActive(true);
                    typeIndustrialLabel.SetActive(false);
                    break;
                case PortModuleTypes.Shipyard:
                    typeShipyardBar.SetActive(true);
                    typeShipyardLabel.SetActive(false);
                    break;
                case PortModuleTypes.Technology:
                    typeTechnologyBar.SetActive(true);
                    typeTechnologyLabel.SetActive(false);
                    break;
                case PortModuleTypes.Support:
                    typeSupportBar.SetActive(true);
                    typeSupportLabel.SetActive(false);
                    break;
            }
        }
    }
}
