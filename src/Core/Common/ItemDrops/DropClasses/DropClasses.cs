/*
 * Declares two classes, ResourcesAward and Upgrade, neither of which has any members.
 */
using JALNERO.Core.Common.DropAwards;
using JALNERO.Database.Localization;
using JALNERO.Data;
using JALNERO.Core.Supervisor;

using UnityEngine;

namespace JALNERO.Core.Common.ItemDrops.DropClasses {
    public class ResourcesAward {
    }
        
    public class Upgrade {
    }
}
