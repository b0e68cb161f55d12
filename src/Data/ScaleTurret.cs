/*
 * Plain record of five scale factors for turret hull, damage and firing.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    public class ScaleTurret : GameData
    {
        public float hullScale;
        public float damageScale;
        public float reloadTimeScale;
        public float rateOfFireScale;
        public float turnRateScale;
    }
}
