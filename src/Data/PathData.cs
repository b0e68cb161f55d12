/*
 * Data record pairing a faction id with an ordered list of path node identifiers.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    [JSONOutputSkip("prefabName", "displayName", "tradeCost")]
    public class PathData: GameData
    {
        public int factionId = 0;
        
        public List<String> pathNodeIdentifiers = new List<string>();
    }
}
