/*
 * Describes one ship ability as plain data: how it starts and what it targets, its duration,
 * radius, recharge time, start delay, activation cost, what it launches, and the visual effect it
 * plays. The tactical effect and the strategic effect are each a nested object. A second
 * AbilityData can be nested for a radius effect. Fields tagged with StatInfo are paired with a
 * stat name, and the timed ones carry an "s" unit.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using UnityEngine;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.UI.Common.BarStats;

namespace JALNERO.Data
{
    /// <summary>
    /// displayName and tradeCost are not declared in this class, so they must reach it through
    /// GameDataGlobal.
    /// </summary>
    [JSONOutputSkip("displayName", "tradeCost")]
    public class AbilityData : GameDataGlobal
    {
        public enum Start
        {
            Wormhole,
            Target
        }

        public enum Target
        {
            Ship,
            Space
        }

        public enum AppliesTo
        {
            Self,
            Ally,
            Enemy,
            None
        }

        public enum RadiusSelectFaction
        {
            None,
            Allies,
            Enemies,
            AlliesAndSelf,
            EnemiesAndSelf,
            All
        }

        public enum VFXLocation
        {
            None,
            FirePoints,
            EnginePoints,
            Hull,
            Center,
            Turrets
        }

        public Start              start;
        public string             spawnModuleActivate;
        
        [StatInfo("duration", "s", null, "duration", StatData.StatType.Item)]
        public float              duration;
        public Target             target;
        [StatInfo("radius", "", null, "", StatData.StatType.Item)]
        public float              radius;
        [StatInfo("factionAffected", "", null, "", StatData.StatType.Item)]
        public RadiusSelectFaction radiusSelectFaction;
        /// <summary>
        /// The field is named chargeTime, but its stat name is "rechargeTime" and its fourth
        /// argument is "reloadTime", so searching for one name won't find the others.
        /// </summary>
        [StatInfo("rechargeTime", "s", null, "reloadTime", StatData.StatType.Item)]
        public float              chargeTime;
        public float              initialiseDelay;
        public VFXLocation        vfxLocation;
        public Material           applyMaterial;
        /// <summary>
        /// The type is AbilityData itself, so abilities can nest to any depth; a null value means
        /// there is no radius ability.
        /// </summary>
        [StatUnpack("radiusEffect")]
        public AbilityData        radiusAbility;
        [StatInfo("activationCost", "", null, "resources-64", StatData.StatType.Item)]
        public int                activationCost;

        [StatInfo("launches", "", null, "launches", StatData.StatType.Item)]
        public ItemGroupData.ItemData spawnInfo = new ItemGroupData.ItemData();

        /// <summary>
        /// effect and strategicEffect are created with the instance, so code that reads a fresh
        /// ability gets an empty Effect rather than null.
        /// </summary>
        [StatUnpack("")]
        public Effect       effect = new Effect();
        [StatUnpack("")]
        public StrategicEffect strategicEffect = new StrategicEffect();
        
        public string       vfx              = "";
        public float        fxDuration       = 1;
        /// <summary>
        /// The default of None means the ability applies to no faction until data sets it.
        /// </summary>
        public AppliesTo    appliesTo        = AppliesTo.None;
        [StatInfo("typeAffected", "", null, "", StatData.StatType.Item)]
        public List<WeightClass> radiusSelectWeight = new List<WeightClass>();

        /// <summary>
        /// Unless data replaces this list, an ability is tied to the Attack and AttackPart jobs.
        /// </summary>
        public List<Job> orderType = new List<Job>()
        {
            Job.Attack,
            Job.AttackPart
        };
    }
}
