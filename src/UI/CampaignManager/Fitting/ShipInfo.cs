/*
 * Fills a ship summary panel from either a live ShipStock or a ShipPresetData. Both paths set the
 * stat list, name and icon and pass a stock or loadout to the strong, weapon, module and icon
 * lists. Only the stock path can show a rank. The preset path has no ship instance, so it builds a
 * LoadoutData through the current match's loadout manager and feeds the lists from that.
 */
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.UI.Common.BarStats;
using JALNERO.UI.Tactical.ShipList.Ship;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Fitting
{
    public class ShipInfo : MonoBehaviour
    {
        [Header("Options")]
        public bool showRank;

        [Header("Elements")]
        public StatListController statListController;
        public StrongList strongList;

        public WeaponList weaponList;

        public ModuleList moduleList;

        public IconList iconList;

        public TMPro.TextMeshProUGUI shipName;

        public Image shipIcon;

        public GameObject rankContainer;
        public Image rankIcon;
        public TMPro.TextMeshProUGUI rankName;

        public void populateShipData(ShipStock shipStock)
        {
            State match = SupervisorService.GetInstance().match.state;
            ShipData shipData = shipStock.getGameData<ShipData>();
            if (statListController != null)
            {
                // The stat table includes the ship's static buffs from its systems. The other
                // optional arguments are passed as null.
                List<StatData> data = shipData.getStatTableAsText(true, null, null, null, shipStock.getSystems().staticBuffs);
                statListController.init(data);
            }

            if (shipName)
            {
                // A ship with loadout data takes its name from the loadout manager. Otherwise it
                // uses the ship type's display name.
                if (shipStock.loadoutData != null)
                {
                    shipName.text = match.loadoutManager.getName(shipStock.loadoutData, shipData);
                }
                else
                {
                    shipName.text = shipData.getDisplayName();
                }
            }

            if (shipIcon)
            {
                shipIcon.sprite = shipData.sprite;
            }

            strongList.init(shipStock);
            weaponList.init(shipStock);
            moduleList.init(shipStock);
            iconList.init(shipStock);
            if (showRank)
            {
                // The rank comes from accumulated xp. Rank index 0 hides the container, so only
                // ranks above the first show an icon and localized name, with the rank's
                // displayName used as the fallback text.
                VeterancyData rank = VeterancyData.getRankFromXp(shipStock.getXp());
                if (rank.rankIndex > 0)
                {
                    rankIcon.sprite = IconService.GetInstance().getRankIcon(rank.rankIndex);
                    rankName.text = JALNERO.Database.Localization.Localize.GetText(rank.getTranslationKey("displayName"), rank.displayName);
                    rankContainer.SetActive(true);
                }
                else
                {
                    rankContainer.SetActive(false);
                }
            }
            else
            {
                if (rankContainer != null)
                {
                    rankContainer.SetActive(false);
                }
            }
           
        }
        
        public void populateShipData(ShipPresetData shipPresetData)
        {
            State match = SupervisorService.GetInstance().match.state;
            // The preset names its ship type by prefab name, which is resolved through the global
            // game data lookup.
            ShipData shipData = GameDataGlobal.find<ShipData>(shipPresetData.shipPrefabName);
            if (statListController != null)
            {
                // Uses append with a "default" key rather than the init used for stock ships.
                statListController.append(shipData, new string[] {"default"});
            }

            if (shipName)
            {
                shipName.text = shipData.getDisplayName();
            }

            if (shipIcon)
            {
                shipIcon.sprite = shipData.sprite;
            }

            // Each call builds a new loadout from the preset, and the four lists read it in place
            // of a ship stock.
            LoadoutData loadoutData = match.loadoutManager.Create(shipPresetData);

            strongList.init(loadoutData);
            weaponList.init(loadoutData);
            moduleList.init(loadoutData);
            iconList.init(loadoutData);
            if (rankContainer != null)
            {
                rankContainer.SetActive(false);
            }
        }
    }
}
