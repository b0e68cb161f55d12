/*
 * Per-ship cutscene settings, passed to a ship's operations control when its animation override is
 * activated: movement, turret aim and firing, engines and invulnerability.
 */
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship
{
    public class AnimationOverrides : MonoBehaviour
    {
        public enum TurretAnimationMode
        {
            GameControlled,
            KeyFramed,
            UseFollower
        }
        
        public enum TurretFireMode
        {
            GameControlled,
            ForceFire,
            HoldFire
        }
        
        public bool animationOverrideMovement;

        public TurretAnimationMode turretAnimation;

        public TurretFireMode turretsFire;

        public bool engines;

        public bool invulnerable;
    }
}
