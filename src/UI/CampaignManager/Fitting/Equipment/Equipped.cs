/*
 * Shows the type and subtype of the selected port, reading both the port and the ship through the
 * selection controller. clear hides the panel. init must run before updateSelf, because updateSelf
 * reads everything through that controller.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNERO.UI.Animation;
using UnityEngine.Localization;
using JALNERO.Database.Localization;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Core;

namespace JALNERO.UI.CampaignManager.Fitting.Equipment
{
    public class Equipped : MonoBehaviour
    {
        public TurretStock ts;
        public TextPrinter portTypeText;
        public TextPrinter portSubtypeText;
        public LocalizedStringTable statStrings;

        private IFittingShipSelectionController selectedShipDataSource;
        List<string> portModuleTypeName;

        public void init(IFittingShipSelectionController selectedShipDataSource)
        {
            this.selectedShipDataSource = selectedShipDataSource;
        }

        public void clear()
        {
            this.gameObject.SetActive(false);
        }

        public void updateSelf()
        {
            this.gameObject.SetActive(true);
            var port = selectedShipDataSource.getSelectedPort();
            // The port name is only a starting value. Each handled subsystem type overwrites it,
            // so it stays shown only for other types, and the subtype text is then left unchanged.
            portTypeText.text = port.portName;
            switch (port.subsystemType)
            {
                case SubsystemTypes.Turret:
                    portTypeText.text = Localize.GetTranslatedText("turret", statStrings, "Turret");
                    // The subtype key is "portSize" plus the size name, and the untranslated size
                    // name is the fallback.
                    portSubtypeText.text = Localize.GetTranslatedText("portSize" + port.portSize.ToString(), statStrings, port.portSize.ToString());
                    break;
                case SubsystemTypes.Module:
                    portTypeText.text = Localize.GetTranslatedText("module", statStrings, "Module");
                    // Module ports list every allowed module type of the ship's slot for that
                    // port, joined with " / ". For example, two types A and B give "A / B".
                    var fittingSpot = selectedShipDataSource.getSelectedShip().getGameData<JALNERO.Data.ShipData>().getSlot(port.portNumber);
                    portModuleTypeName = new List<string>();
                    for (int i = 0; i < fittingSpot.portModuleType.Count; i++)
                    {
                        portModuleTypeName.Add(Localize.GetTranslatedText("moduleType"+fittingSpot.portModuleType[i].ToString(), statStrings, fittingSpot.portModuleType[i].ToString()));
                    }
                    portSubtypeText.text = string.Join(" / ", portModuleTypeName);
                    break;
            }
        }
    }
}
