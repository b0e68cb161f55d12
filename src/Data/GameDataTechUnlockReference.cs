/*
 * Data record that names a game data entry by its prefab name.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class GameDataTechUnlockReference : GameData
    {
        public string gameDataPrefabName;
    }
}
