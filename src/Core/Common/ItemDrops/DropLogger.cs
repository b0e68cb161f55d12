/*
 * Collects drops in the order they are added. getList returns the live list itself, so changes
 * made by callers alter the log.
 */
using System.Collections.Generic;

namespace JALNERO.Core.Common.ItemDrops {
    public class DropLogger {
        public void add(IDrop newDrop) {
            collectedDrops.Add(newDrop);
        }
        
        public List<IDrop> getList()
        {
            return collectedDrops;
        }
        
        List<IDrop> collectedDrops = new List<IDrop>();
        
    }
}
