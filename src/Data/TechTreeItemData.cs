/*
 * Describes one tech tree node: its unlock state, the tech it refers to, resource, protomatter and
 * research costs with a canBeResearched switch, parent item names, a tree level, a spacer flag and
 * a refName given a fresh GUID for each new instance.
 */
using JALNERO.Core.Attributes;
using JALNERO.Data.GameState;
using System.Collections.Generic;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "tradeCost")]
    public class TechTreeItemData : GameData
    {
        public bool isSpacer;

        [ExposeInEditor]
        public bool unlocked;

        [ExposeInEditor]
        public GameDataTechUnlockReference techReference;

        [ExposeInEditor]
        [EditorShowIf("canBeResearched", true)]
        public int resourceCost;
        
        [ExposeInEditor]
        [EditorShowIf("canBeResearched", true)]
        public int protomatterCost;

        [ExposeInEditor]
        public bool canBeResearched = true;

        [ExposeInEditor]
        [EditorShowIf("canBeResearched", true)]
        public int researchCost = 10;
        
        public List<string> parentItems = new List<string>();
        public int treeLevel;

        public string refName = System.Guid.NewGuid().ToString();
    }
}
