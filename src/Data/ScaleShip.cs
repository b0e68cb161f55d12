/*
 * Plain record of five scale factors for ship hull, inertia and speed.
 */
using JALNERO.Core.Attributes;

namespace JALNERO.Data
{
    public class ScaleShip : GameData
    {
        public float hullScale;
        public float turnInertiaScale;
        public float movementInertiaScale;
        public float movementSpeedScale;
        public float turnSpeedScale;
    }
}
