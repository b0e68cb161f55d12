/*
 * Data record carrying just a faction id on top of GameData.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class FactionReference : GameData
    {
        public int factionId = 0;
    }
}
