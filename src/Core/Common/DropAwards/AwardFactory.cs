/*
 * Builds rewards as IAward objects. The rarity overload turns a Random request into one of the
 * types that the match's tech state allows. It then builds that award, and falls back to a
 * ResourceAward of the same rarity when the award found nothing to grant. The mission overload
 * builds awards from named prefabs or fixed values and returns null instead of falling back.
 * BoxedDrop and UnboxedDrop pair the rarity overload with getRandomLootableType.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState;
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.Common.DropAwards {
    public class AwardFactory : Service<AwardFactory> {
        public IAward create (ItemDropFactory.Rarity rarity, AwardType type) {
            IAward newAwardRandom = null;
            AwardType finalType;

            // Random picks uniformly from getAllowedDropTypes, so random drops follow the current
            // tech state. The integer Range excludes its upper bound, so every index from 0 to
            // Count-1 can come up.
            if (type == AwardType.Random) {
                List<AwardType> possibleAwardsForTech = Service<SupervisorService>.GetInstance().match.state.tech.getAllowedDropTypes();
                finalType = possibleAwardsForTech[UnityEngine.Random.Range(0, possibleAwardsForTech.Count)];
            } else {
                finalType = type;
            }

            switch (finalType) {
                case (AwardType.TurretBlueprintAward):
                    newAwardRandom = new TurretBlueprintAward(rarity);

                    break;
                case (AwardType.HullBlueprintAward):
                    newAwardRandom = new HullBlueprintAward(rarity);

                    break;
                case (AwardType.ModuleBlueprintAward):
                    newAwardRandom = new ModuleBlueprintAward(rarity);

                    break;
                case (AwardType.ResourceAward):
                    newAwardRandom = new ResourceAward(rarity);
                    break;
                case (AwardType.ResearchAward):
                    newAwardRandom = new ResearchAward(rarity);
                    break;
                case (AwardType.ProtomatterAward):
                    newAwardRandom = new ProtomatterAward(rarity);
                    break;
            }

            // An award reports itself unfulfilled when it found no content, for example no hull
            // candidate at this rarity. A ResourceAward of the same rarity is returned in its
            // place.
            if (!newAwardRandom.isFulfilled()) {
                newAwardRandom = new ResourceAward(rarity);
            }

            return newAwardRandom;
        }

        public IAward create (JALNERO.Data.MissionData.MissionRewardData data, StarSystem location = null) {
            IAward newAwardRandom = null;
            
            switch (data.rewardType) {
                case (AwardType.TurretBlueprintAward):
                    newAwardRandom = new TurretBlueprintAward(data.rewardPrefabName);
                    break;
                case (AwardType.HullBlueprintAward):
                    newAwardRandom = new HullBlueprintAward(data.rewardPrefabName);
                    break;
                case (AwardType.ModuleBlueprintAward):
                    newAwardRandom = new ModuleBlueprintAward(data.rewardPrefabName);
                    break;
                case (AwardType.ResourceAward):
                    newAwardRandom = new ResourceAward(data.value);
                    break;
                case (AwardType.ResearchAward):
                    newAwardRandom = new ResearchAward(data.value);
                    break;
                case (AwardType.ProtomatterAward):
                    newAwardRandom = new ProtomatterAward(data.value);
                    break;
                case (AwardType.ShipAward):
                    newAwardRandom = new ShipAward(data.shipPresetData, location);
                    break;
            }

            // There is no fallback here: a reward whose prefab or data did not resolve yields
            // null, so callers must handle a null award.
            if (!newAwardRandom.isFulfilled()) {
                return null;
            }

            return newAwardRandom;
        }

        /// <summary>
        /// Enum.GetValues lists members by underlying value, and Range(0, 2) yields 0 or 1. The
        /// result is therefore TurretBlueprintAward or HullBlueprintAward, with equal chance.
        /// </summary>
        public AwardType getRandomLootableType () {
            int selection = UnityEngine.Random.Range(0, 2);

            return (AwardType)System.Enum.GetValues(typeof(AwardType)).GetValue(selection);
        }

        /// <summary>
        /// getRandomLootableType picks by position, so inserting a member ahead of
        /// HullBlueprintAward changes which types it returns.
        /// </summary>
        public enum AwardType {
            TurretBlueprintAward,
            HullBlueprintAward,
            ModuleBlueprintAward,
            ResourceAward,
            ShipAward,
            ResearchAward,
            ProtomatterAward,
            Random
        }
    }
}
