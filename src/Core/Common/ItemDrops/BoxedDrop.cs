/*
 * A loot box that holds only its rarity until opened. open asks AwardFactory for a random lootable
 * type at that rarity, applies the award at once and keeps it for getAward, which returns null
 * before opening.
 */
using JALNERO.Core.Common.DropAwards;

namespace JALNERO.Core.Common.ItemDrops {
    public class BoxedDrop : IDrop, IBoxedDrop {
        private bool opened;
        private ItemDropFactory.Rarity rarity;

        public BoxedDrop(ItemDropFactory.Rarity rarity) {
            this.rarity = rarity;
        }

        public bool isOpened() {
            return opened;
        }
        
        private IAward award;

        public ItemDropFactory.Rarity getRarity() {
            return rarity;
        }

        /// <summary>
        /// The opened flag turns repeated calls into no-ops, so the award is created and applied
        /// once.
        /// </summary>
        public void open() {
            if (!isOpened()) {
                award = Service<AwardFactory>.GetInstance().create(rarity, Service<AwardFactory>.GetInstance().getRandomLootableType());

                award.applyAward();

                opened = true;
            }
        }

        public IAward getAward() {
            return award;
        }
    }
}
