/*
 * Grants a hull (ShipData) blueprint to the local player's faction through the match's Tech state.
 * The hull is chosen at construction, either at random by rarity or by prefab name, and fulfilled
 * records whether one was found. applyAward then adds the hull and keeps the returned level for
 * getDescription and wasNew.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;
using JALNERO.Database.Localization;

namespace JALNERO.Core.Common.DropAwards {
    public class HullBlueprintAward : IAward {
	    bool _isApplied;

	    ShipData hull;

	    public bool fulfilled = false;
	    public HullBlueprintAward (ItemDropFactory.Rarity rarity) {
		    List<GameDataLootable> lootables = new List<GameDataLootable>();

		    var tech = Service<SupervisorService>.GetInstance().match.state.tech;
		    Faction localPlayerFaction = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;

		    // A hull becomes a candidate only when its tech level for the local faction is at or
		    // above getMaxTechLevel.
		    foreach (KeyValuePair<string, ShipData> h in ShipData.list) {
			    if (tech.getLevel(localPlayerFaction, h.Value) >= tech.getMaxTechLevel()) {
				    lootables.Add(h.Value);
			    }
		    }

		    hull = GameDataLootable.getRandomWithRarity<ShipData>(rarity, lootables);

		    if (hull != null) {
			    fulfilled = true;
		    }
	    }

        public HullBlueprintAward(string prefabName) {
            hull = GameDataGlobal.find<ShipData>(prefabName);

            if (hull != null) {
                fulfilled = true;
            }
        }

	    public bool isFulfilled() {
		    return fulfilled;
	    }

	    public bool isApplied () {
		    return _isApplied;
	    }
	    
	    public void applyAward () {
		    Tech tech = Service<SupervisorService>.GetInstance().match.state.tech;
		    // tech.add returns the level now reached; wasNew treats level 1 as a first unlock.
		    awardedLevel = tech.add(Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction, hull);

            _isApplied = true;
        }

	    public Sprite getIcon() {
		    return hull.renderedSprite;
	    }

	    public string getName() {
            return Localize.GetText(hull.getTranslationKey("displayName"), hull.displayName);
	    }

        /// <summary>
        /// This stays zero until applyAward runs, so the description reads "Lvl 0" before that.
        /// </summary>
        int awardedLevel;
        public string getDescription() {
            return "UPGRADE (Lvl " + awardedLevel.ToString() + ")";
        }

        public bool wasNew() {
            return awardedLevel == 1;
        }
    }
}
