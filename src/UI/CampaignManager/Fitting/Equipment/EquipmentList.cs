using JALNERO.UI.Interfaces;
using JALNERO.Core;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using JALNERO.Service;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Events.Args;
using JALNERO.UI.Common;

namespace JALNERO.UI.CampaignManager.Fitting.Equipment
{
    /// <summary>
    /// List of equipment the player can fit, one button per GameData, filtered to the selected
    /// port.
    /// </summary>
    public class EquipmentList : MonoBehaviour
    {
        public Dictionary<GameData,EquipmentButton> listedEquipment = new Dictionary<GameData, EquipmentButton>();
        public List<GameData> toRemove = new List<GameData>();
        public List<ISelectable> selectables = new List<ISelectable>();
        public GameObject turretListItemTemplate;
        ShipData.Slot fittingSlot;
        public EquipmentButton emptyButton;

        private IFittingShipSelectionController selectedShipDataSource;

        private void Awake()
        {
            turretListItemTemplate.SetActive(false);
            emptyButton.init(null);
        }

        public void init(IFittingShipSelectionController selectedShipDataSource)
        {
            this.selectedShipDataSource = selectedShipDataSource;
        }

        /// <summary>
        /// Buttons marked in updateList are removed here, in the next Update, since updateList
        /// marks them while it enumerates listedEquipment.
        /// </summary>
        private void Update()
        {
            for (int i = 0; i < toRemove.Count; i++)
            {
                // Every key in toRemove must still be in listedEquipment; updateList adds each key
                // at most once.
                var equipmentButton = listedEquipment[toRemove[i]].GetComponent<EquipmentButton>();
                UIController.removeButton(listedEquipment[toRemove[i]].gameObject);
                selectables.Remove(equipmentButton);
                listedEquipment.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }

        /// <summary>
        /// Populate list with the tradeable turrets and modules that are available in the tech tree
        /// </summary>
        public void updateList()
        {
            // Turrets come first, then modules, and only those whose prefab name appears among the
            // tech tree's references.
            List<GameDataGlobal> data = new List<GameDataGlobal>();
            List<string> availableTechNames = ServiceLocator.GetInstance<SupervisorService>()
                .match.state.tech.getAllTechTreeItems()
                .Where(x => x.techReference != null)
                .Select(x=>x.techReference.gameDataPrefabName).ToList();

            var turrets = TurretData.getTradeableTurrets().Where(tt => availableTechNames.Contains(tt.getPrefabName())).ToList();
            var modules = ModuleData.getTradeableModules().Where(tt => availableTechNames.Contains(tt.getPrefabName())).ToList();

            for (int i = 0; i < turrets.Count; i++)
            {
                data.Add(turrets[i]);
            }
            for (int i = 0; i < modules.Count; i++)
            {
                data.Add(modules[i]);
            }

            for (int i = 0; i < data.Count; i++)
            {
                if (!listedEquipment.ContainsKey(data[i]))
                {
                    var equipmentButton = UIController.createFromTemplate(turretListItemTemplate, true).GetComponent<EquipmentButton>();
                    selectables.Add(equipmentButton);
                    equipmentButton.init(data[i]);
                    listedEquipment.Add(data[i], equipmentButton);
                }
                else
                {
                    // Buttons that already exist are kept and only refresh their locked state, so
                    // existing buttons are not rebuilt.
                    listedEquipment[data[i]].updateLockedState();
                }
            }

            //Remove things that aren't on the list.

            foreach (var item in listedEquipment)
            {
                if (!data.Contains(item.Key))
                {
                    if (!toRemove.Contains(item.Key))
                    {
                        toRemove.Add(item.Key);
                    }
                }
            }

            if (FittingUIService.selectedFittingPort != null)
            {
                filter(FittingUIService.selectedFittingPort);
            }
            updateSelectedStates(null, null);
        }

        /// <summary>
        /// Shows only modules with a matching module type for module ports and only turrets small
        /// enough for turret ports; every other button is hidden.
        /// </summary>
        private void filter(global::ReplaceMe fittingPort)
        {

            //Available
            foreach (KeyValuePair<GameData, EquipmentButton> equip in listedEquipment)
            {

                //If the port is a Module && the data type is ModuleData && the port has a compatible type
                if (fittingPort.subsystemType == SubsystemTypes.Module && (equip.Key.GetType() == typeof(ModuleData) && compatibleType((IGameDataAttachable)equip.Key, fittingPort)))
                {
                    equip.Value.gameObject.SetActive(true);
                }
                //If the prot is a Turret && the data type is TurretData && the turret size is small enough for the port.
                else if (fittingPort.subsystemType == SubsystemTypes.Turret && (equip.Key.GetType() == typeof(TurretData) && compatibleSize((IGameDataAttachable)equip.Key, fittingPort)))
                {
                    equip.Value.gameObject.SetActive(true);
                }
                else
                {
                    equip.Value.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Wheather or not the equipment is small enough to fit into the chosen port.
        /// </summary>
        /// <returns><c>true</c>, if size was compatibled, <c>false</c> otherwise.</returns>
        /// <param name="data">Equipment to check.</param>
        /// <param name="fittingPort">Port to check.</param>
        public bool compatibleSize(IGameDataAttachable data, global::ReplaceMe fittingPort)
        {
            PortSizes cardData = data.getPortSize();
            int portSize = (int)fittingPort.portSize;
            // Depends on the PortSizes order: a turret fits when its size value is no larger than
            // the port's. Station equipment never fits.
            if ((int)cardData <= portSize && data.forStation() == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether or not the equipment is the same module type as what the port is capable of using.
        /// </summary>
        /// <returns><c>true</c>, if type was compatibled, <c>false</c> otherwise.</returns>
        /// <param name="data">Equipment to check.</param>
        /// <param name="fittingPort">Port.</param>
        public bool compatibleType(IGameDataAttachable data, global::ReplaceMe fittingPort)
        {
            // Allowed module types come from the selected ship's slot for this port number;
            // station equipment is always rejected.
            fittingSlot = selectedShipDataSource.getSelectedShip().getGameData<ShipData>().getSlot(fittingPort.portNumber);
            bool result = fittingSlot.portModuleType.Contains(data.getModuleType());
            return result && (data.forStation() == false);
        }

        public void updateSelectedStates(object sender, GameEventArgs e)
        {
            emptyButton.updateHighlightState();
            for (int i = 0; i < selectables.Count; i++)
            {
                selectables[i].updateHighlightState();
            }
        }
    }
}
