/*
 * Grants the local player a module blueprint as a drop award. A module is chosen either by rarity
 * from a list built from the player's tech levels, or by prefab name, and the public fulfilled
 * flag reports whether one was found. applyAward adds the module to the player's tech and keeps
 * the level that Tech.add returns. getDescription and wasNew both read that stored level, so they
 * show level 0 and false until the award has been applied.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards
{
    public class ModuleBlueprintAward : IAward
    {
        private bool _isApplied = false;
        private ModuleData module;
        public bool fulfilled = false;
        private int awardedLevel;

        public ModuleBlueprintAward(Common.ItemDrops.ItemDropFactory.Rarity rarity)
        {
            List<GameDataLootable> upgradableItems = new List<GameDataLootable>();
            Tech tech = Service<SupervisorService>.GetInstance().match.state.tech;
            Faction lpf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;

            foreach (var item in ModuleData.list)
            {
                // Modules the local player already holds at the maximum tech level are left out
                // of the pick below, which is drawn by rarity.
                if (tech.getLevel(lpf, item.Value) >= tech.getMaxTechLevel()) upgradableItems.Add(item.Value);
            }

            // getRandomWithRarity draws only from the list built above; if it returns null,
            // fulfilled stays false.
            module = GameDataLootable.getRandomWithRarity<ModuleData>(rarity, upgradableItems);
            if (module != null)
            {
                fulfilled = true;
            }
        }

        public ModuleBlueprintAward(string prefabName)
        {
            // A prefab name with no matching module leaves module null and fulfilled false.
            module = GameDataGlobal.find<ModuleData>(prefabName);

            if (module != null)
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
            // awardedLevel holds the level that Tech.add returns for the local player's faction;
            // wasNew treats a result of exactly 1 as a first-time unlock, and any other value,
            // including the 0 held before applying, as not new.
            awardedLevel = tech.add(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, module);

            _isApplied = true;
        }

        public Sprite getIcon()
        {
            return module.icon;
        }

        public string getName()
        {
            return Localize.GetText((module).getTranslationKey("displayName"), (module).displayName);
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
