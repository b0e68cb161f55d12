/*
 * Data record that names a ShipData entry by its prefab name.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class ShipDataReference : GameData
    {
        public string shipDataPrefabName;
    }
}
