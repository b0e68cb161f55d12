/*
 * Shows the localized name and stat table of one hovered ship or turret in the tech unlock view.
 */
using System.Collections.Generic;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.UI.Animation;
using JALNERO.UI.Common.BarStats;
using UnityEngine;

namespace JALNERO.UI.CampaignManager.Fitting.TechUnlocks
{
    public class TechUnlockData : MonoBehaviour
    {
        public StatListController statListController;


        public TextPrinter itemName;



        public void initStats(GameData gameData)
        { 
            itemName.setText(Localize.GetText(gameData.getTranslationKey("displayName"),  gameData.displayName));
            if (gameData is ShipData shipData)
            {
                // Ship and turret data have their own stat table calls. Module data only updates
                // the name, and the stat list keeps its previous content.
                List<StatData> data = shipData.getStatTableAsText(true, null, null, null, null);
                statListController.init(data);
            }
            else if (gameData is TurretData turretData)
            {
                List<StatData> data = turretData.getStatTableAsText(true, null);
                statListController.init(data);
            }
        }
    }
}
