/*
 * A drop whose award is applied as soon as the drop is constructed, using either a supplied award
 * or a random lootable one.
 */
using JALNERO.Core.Common.DropAwards;

namespace JALNERO.Core.Common.ItemDrops {
    public class UnboxedDrop : IDrop {
        private ItemDropFactory.Rarity rarity;        
        private IAward award;

        /// <summary>
        /// rarity is never assigned, so the factory receives the enum default, Common.
        /// </summary>
        public UnboxedDrop() {
            award = Service<AwardFactory>.GetInstance().create(rarity, Service<AwardFactory>.GetInstance().getRandomLootableType());
            award.applyAward();
        }

        public UnboxedDrop(IAward newAward) {
            award = newAward;
            award.applyAward();
        }

        public IAward getAward() {
            return award;
        }
    }
}
