/*
 * Script command that describes a spawn of one item group at a set position and rotation, with a
 * layout mode for spreading its ships. The class also carries an EditorFunction attribute that
 * pairs a Select action with selectSpawn. positioning decides which of radius, noise and
 * randomSeed apply, through EditorShowIf lists of enum member names. randomSeed also shows when
 * randomiseRotation is true or noise is non-zero.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Data;
using System;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;
    /// <summary>
    /// Use to spawn an item group in space at a specific position.
    /// </summary>
    [DustFleetEditorDoc("Spawns the named item group at a specific position.")]
    [EditorFunction("Select", "selectSpawn")]
    public class SpawnItemGroupAtPosition : BaseCommand
    {


        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("The item group to spawn")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public ItemGroupData itemGroup;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("Position to spawn at")]
        [EditorFieldName("")]
        public Vector3 position;

        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("Rotation to spawn at")]
        public Vector3 rotation;

        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("Faction owner")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        public Faction faction;

        [ExposeInEditor]
        [MapsToParameter(4)]
        [DustFleetEditorDoc("Check this box to allow ships to be given new orders by their player or AI player, overriding standing orders")]
        public bool allowNewOrders = true;
        
        /// <summary>
        /// Unlike the same field on SpawnItemGroup, this one is marked required; 1f is full hull.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(5)]
        [DustFleetEditorDoc("How much hull the ships start with (0.0 - 1.0)")]
        [ValidationIsRequiredField]
        public float startingHull = 1f;

        [ExposeInEditor]
        [MapsToParameter(6)]
        [DustFleetEditorDoc("How this group should be organised during placement")]
        public CommandPositionTypes positioning;

        /// <summary>
        /// The EditorShowIf list holds member names as plain strings, so renaming a
        /// CommandPositionTypes member breaks the match without a compile error.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(7)]
        [DustFleetEditorDoc("For circle or random positioning, how big it should be.")]
        [EditorShowIf("positioning", new string[] {"Circle","VerticalCircle","RandomRadius","Line"})]
        public float radius;

        /// <summary>
        /// Its list leaves out RandomRadius, which the radius list includes, so noise is offered
        /// for one fewer layout than radius.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(8)]
        [DustFleetEditorDoc("For circle or random positioning, how big it should be.")]
        [EditorShowIf("positioning", new string[] {"Circle","VerticalCircle","Line"})]
        public float noise;

        [ExposeInEditor]
        [MapsToParameter(9)]
        [DustFleetEditorDoc("Rotate the ships randomly. Good for asteroids.")]
        public bool randomiseRotation;

        /// <summary>
        /// Carries three EditorShowIf attributes: the Random or RandomRadius layouts,
        /// randomiseRotation set to true, and noise not equal to 0f. Its doc ties the seed to
        /// position and rotation only when they need randomness.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(10)]
        [DustFleetEditorDoc("Random seed for position (if needed) and rotation (if needed)")]
        [EditorShowIf("positioning", new string[] {"Random","RandomRadius"})]
        [EditorShowIf("randomiseRotation",true)]
        [EditorShowIf("noise","!=",0f)]
        public int randomSeed;

        /// <summary>
        /// Initialised to an empty string, so it is not null when no track is named.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(11)]
        [DustFleetEditorDoc("The name of the animation track that this item will use")]
        public string animationTrackName = "";

        /// <summary>
        /// Defaults to true, as on SpawnItemGroup.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(12)]
        [DustFleetEditorDoc("These ships are only created for the mission, and are deleted afterwords. Recommended as true.")]
        public bool temporaryForMission = true;


    }


}
