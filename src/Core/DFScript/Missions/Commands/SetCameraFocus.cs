/*
 * Script command that describes a camera focus. cameraFocusTarget picks the kind of target, and
 * EditorShowIf ties itemGroup to the ItemGroup choice and sourceWormhole to PresetSystemWormhole,
 * while distanceFromTarget applies to every choice.
 */
using JALNERO.Core.Attributes;
using JALNERO.Core.DFScript.Common;
using JALNERO.Core.Starmap;
using JALNERO.Data;
using UnityEngine;

namespace JALNERO.Core.DFScript.Missions.Commands
{
    using Attributes;

    /// <summary>
    /// Use to set the focus target for the camera.
    /// </summary>
    [DustFleetEditorDoc("Set the focus object for the camera.")]
    public class SetCameraFocus : BaseCommand
    {
        [ExposeInEditor]
        [MapsToParameter(0)]
        [DustFleetEditorDoc("What type of item the camera should focus on.")]
        [EditorFieldName("")]
        public CameraFocusTarget cameraFocusTarget;

        [ExposeInEditor]
        [MapsToParameter(1)]
        [DustFleetEditorDoc("The ship(s) you are focusing on.")]
        [ValidationIsRequiredField]
        [EditorFieldName("")]
        [EditorShowIf("cameraFocusTarget", CameraFocusTarget.ItemGroup)]
        public ItemGroupData itemGroup;

        /// <summary>
        /// Has no EditorFieldName, unlike its neighbours; its doc makes it depend on the mission
        /// having a starmap.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(2)]
        [DustFleetEditorDoc("The specific wormhole reference (requires a starmap to be specified for this mission)")]
        [ValidationIsRequiredField]
        [EditorShowIf("cameraFocusTarget", CameraFocusTarget.PresetSystemWormhole)] 
        public StarSystem sourceWormhole;

        /// <summary>
        /// Carries no EditorShowIf, so it is offered for every target type; its doc makes 0 select
        /// the default distance and 1 the farthest.
        /// </summary>
        [ExposeInEditor]
        [MapsToParameter(3)]
        [DustFleetEditorDoc("A value between 0 and 1, with 1 being the further away. 1 is recommended for wormholes, use 0 to use the default.")]
        [ValidationIsRequiredField]
        public float distanceFromTarget;

    }
}
