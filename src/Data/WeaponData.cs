/*
 * Holds one weapon type's settings and keeps a static table of all loaded weapons keyed by
 * prefabName.
 */
namespace JALNERO.Data
{
    using System.Collections.Generic;
    using UnityEngine;

    public class WeaponData : GameDataGlobal, IHasBlastRadius
    {
        public Sprite icon;
        public Sprite largeIcon;
        public float inaccuracy;
        public float duration;
        public float range;
        public float lifespan;
        public Fuse fuse;
        public float fuseValue;
        public Effect effectToSelf = new Effect();
        public Effect effectToOther = new Effect();
        public float blastRadius = 0;
        public float blastRadiusTime;
        public bool parentToBarrel;
        public float warmUp;
        public bool isBeam;
        public bool isMissile;
        public FlightCharacteristics flightCharacteristics = new FlightCharacteristics();
        public static Dictionary<string, WeaponData> list = new Dictionary<string, WeaponData>();

        /// <summary>
        /// Fills the static table; a repeated prefabName, or a second call, makes Dictionary.Add
        /// throw.
        /// </summary>
        public static void init()
        {
            foreach (WeaponData d in GameData.loadAll<WeaponData>())
            {
                list.Add(d.prefabName, d);
            }
        }

        /// <summary>
        /// Only effectToOther is exposed through IHasBlastRadius; no method here returns
        /// effectToSelf.
        /// </summary>
        public Effect GetEffect()
        {
            return effectToOther;
        }

        /// <summary>
        /// Returns 0 unless the data sets blastRadius, since that is its initializer.
        /// </summary>
        public float GetRadius()
        {
            return blastRadius;
        }

        public float GetRadiusTime()
        {
            return blastRadiusTime;
        }
    }
}
