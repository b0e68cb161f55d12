/*
 * Defines drop types and rarities and builds drops. Only LootBox produces an object, a BoxedDrop;
 * Reward returns null.
 */
using System;

namespace JALNERO.Core.Common.ItemDrops {
    public class ItemDropFactory {
        public enum Type {
            LootBox,
            Reward
        }

        public enum Rarity {
            Common,
            Uncommon,
            Rare
        }
        
        public static IDrop create (Type type, Rarity rarity) {
            switch (type) {
                case (Type.LootBox): return new BoxedDrop(rarity);
            }

            return null;
        }
    }
}
