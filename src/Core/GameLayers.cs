/*
 * Holds the layer masks the game uses for ships, missiles and pathfinding colliders, looked up by
 * layer name, plus static references to shared scene objects. GameManager exposes one GameLayers
 * instance built when the class is first used.
 */
using UnityEngine;

namespace JALNERO.Core {
    public class GameLayers {
        public LayerMask ships;
        public LayerMask missiles;
        public LayerMask pathfindingColliders;
        public LayerMask pathfindingDestinationColliders;
        public LayerMask excludingPathfindingDestinationColliders;

        public GameLayers() {
            ships = LayerMask.GetMask("Default");
            missiles = LayerMask.GetMask("Missile");
            pathfindingColliders = LayerMask.GetMask("PathfindingCollider");
            pathfindingDestinationColliders = LayerMask.GetMask("PathfindingDestinationCollider");
        }
    }

    public class GameManager {
        /// <summary>
        /// Built during static initialization, so the named layers must exist in the project's
        /// layer settings; LayerMask.GetMask returns an empty mask for a missing name.
        /// </summary>
        public static GameLayers layers = new GameLayers();
        
        public static GameObject mainCamera;

        public static JALNERO.UI.Tactical.ShipUI.ShipUIManager shipUIManager;

        public static GameObject gameUIPanel;
    }
}
