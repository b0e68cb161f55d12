/*
 * Grants the local player a turret blueprint as a drop award. A turret is chosen either by rarity
 * from a list built from the player's tech levels, or by prefab name, and the public fulfilled
 * flag reports whether one was found. applyAward adds the turret to the player's tech and stores
 * the returned level. getDescription and wasNew read that level, so they give level 0 and false
 * until the award is applied.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards
{
    public class TurretBlueprintAward : IAward
    {
        private bool _isApplied = false;
        private TurretData turret;
        public bool fulfilled = false;
        private int awardedLevel;

        public TurretBlueprintAward(Common.ItemDrops.ItemDropFactory.Rarity rarity)
        {
            List<GameDataLootable> upgradableItems = new List<GameDataLootable>();
            Tech tech = Service<SupervisorService>.GetInstance().match.state.tech;

            foreach (var weapon in TurretData.list)
            {
                if (tech.getLevel(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, weapon.Value) >= tech.getMaxTechLevel()) upgradableItems.Add(weapon.Value);
            }

            // The rarity draw uses only the list built above; a null result leaves fulfilled
            // false.
            turret = GameDataLootable.getRandomWithRarity<TurretData>(rarity, upgradableItems);
            if (turret != null)
            {
                fulfilled = true;
            }
                
        }

        public TurretBlueprintAward(string prefabName)
        {
            // A prefab name with no matching turret leaves turret null and fulfilled false.
            turret = GameDataGlobal.find<TurretData>(prefabName);

            if (turret != null)
            {
                fulfilled = true;
            }
        }

        public bool isFulfilled()
        {
            return fulfilled;
        }

        public bool isApplied()
        {
            return _isApplied;
        }

        public void applyAward()
        {
            Tech tech = Service<SupervisorService>.GetInstance().match.state.tech;
            // awardedLevel keeps the level that Tech.add returns; a result of 1 is what wasNew
            // reports as new.
            awardedLevel = tech.add(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, turret);

            _isApplied = true;
        }

        public Sprite getIcon()
        {
            // The icon does not come from TurretData; it is the large icon of the WeaponData named
            // by the turret's weaponIntName.
            return GameDataGlobal.find<WeaponData>(turret.weaponIntName).largeIcon;
        }

        public string getName()
        {
            return Localize.GetText((turret).getTranslationKey("displayName"), (turret).displayName);
        }

        public string getDescription()
        {
            return "UPGRADE (Lvl " + awardedLevel + ")";
        }

        public bool wasNew()
        {
            return awardedLevel == 1 ? true : false;
        }
    }
}
