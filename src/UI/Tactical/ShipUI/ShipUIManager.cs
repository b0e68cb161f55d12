/*
 * Creates and tracks the on-screen detail UI for each ship in a tactical scene. Outside the editor
 * it listens for new-ship events and replays one for every ship already active at start, queuing
 * them all. Update turns at most one queued event per frame into a ShipUI, plus a TurretUI for
 * each visible targettable part. The manager also records when the selection last received an
 * order, and passes mouse hover to a ship's UI and the rest of its squadron.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.GameState.Stock;
using JALNERO.Data;
using System;
using JALNERO.Core;
using JALNERO.Core.Events;
using JALNERO.Core.Events.Args;
using JALNERO;

namespace JALNERO.UI.Tactical.ShipUI
{
    public class ShipUIManager : MonoBehaviour {

        /// <summary>
        /// Keyed by the ship's OperationsControl. createUIItem adds each entry, and the hover
        /// methods look entries up here.
        /// </summary>
        private Dictionary<OperationsControl, JALNERO.UI.Tactical.ShipUI.ShipUI> shipUIItems = new Dictionary<OperationsControl, JALNERO.UI.Tactical.ShipUI.ShipUI>();
        public GameObject shipDetailedUITemplate;
        public GameObject turretDetailedUITemplate;
        public GameObject shipUI_group;
        public GameObject shipUITurret_group;
        public GameObject shipUILine_group;
        private Queue<GameEventArgs> queuedCreationEvents = new Queue<GameEventArgs>();
        /// <summary>
        /// Static, so the Time.time of the latest order to a selected ship is shared and can be
        /// read without a reference to a manager.
        /// </summary>
        public static float mostRecentOrder;

        RectTransform screenReference;

        /// <summary>
        /// When set, no supervisor events are subscribed or fired, and OnDestroy skips
        /// unsubscribing to match.
        /// </summary>
        public bool inEditor = false;

        private GameEventArgs dequeuedUiItem;

        void Start () {
            screenReference = (RectTransform) transform;

            if (!inEditor) {
                // Subscribing before the FireNewShip loop lets those replayed events for existing
                // ships reach queueUIItem as well.
                Service<SupervisorService>.GetInstance().events.NewShip += queueUIItem;
                Service<SupervisorService>.GetInstance().events.Order += updateOrderGivenTime;

                IList<ShipStock> ships = ShipStock.getStock(StockManager.activeShips);
                for (int i=0; i<ships.Count; i++) {
                    OperationsControl ops = ships[i].createdGameObject.GetComponent<OperationsControl>();
                    Service<SupervisorService>.GetInstance().events.FireNewShip(ops, ops.assembler.ss);
                }
            }
        }

        void OnDestroy() {
            if (!inEditor) {
                Service<SupervisorService>.GetInstance().events.NewShip -= queueUIItem;
                Service<SupervisorService>.GetInstance().events.Order -= updateOrderGivenTime;
            }
        }

        void Update() {
            // Handling one event per frame spreads the cost of building UI when many ships arrive
            // at once.
            if (queuedCreationEvents.Count > 0) {
                GameEventArgs ops = queuedCreationEvents.Dequeue();
                // Events without an ops are dropped once dequeued.
                if (ops.ops != null) {
                    createUIItem(ops);
                }
            }
        }


        public void updateOrderGivenTime(object sender, GameEventArgs e) {
            if (ShipSelection.selectedShipOps.Contains(e.ops)) {
                mostRecentOrder = Time.time;
                Debug.Log("ORDER RECEIVED ("+ ShipSelection.selectedShipOps.Count.ToString() +")");
            }
        }

        private void queueUIItem(object sender, GameEventArgs e) {
            queuedCreationEvents.Enqueue(e);
        }

        private void createUIItem(GameEventArgs e) {
            OperationsControl ops = e.ops;
            GameObject go = UIController.createFromTemplate(shipDetailedUITemplate, true, true);
            JALNERO.UI.Tactical.ShipUI.ShipUI shipUI = go.GetComponent<JALNERO.UI.Tactical.ShipUI.ShipUI>();
            shipUI.init(screenReference);
            // Dictionary.Add throws on a duplicate key, so each ops must produce only one creation
            // event.
            shipUIItems.Add(ops, shipUI);
            shipUI.setOps(ops);
            go.transform.SetParent(shipUI_group.transform);

            shipUI.shipUILine_group = shipUILine_group;

            ITargettablePart[] targetableParts = e.ops.assembler.getTargettableParts();
            for (int i = 0; i < targetableParts.Length; i++) {
                // Only targettable parts that are also IVisiblePart get a turret marker.
                if (targetableParts[i] is IVisiblePart) {
                    GameObject goW = UIController.createFromTemplate(turretDetailedUITemplate, true, true);
                    TurretUI turretUI = goW.GetComponent<TurretUI>();
                    turretUI.setSubsystem(e.ops, targetableParts[i], shipUI);
                    shipUI.partUIList.Add(targetableParts[i], turretUI);
                    goW.transform.SetParent(shipUITurret_group.transform);
                }
            }
        }

        public void mouseEnter(OperationsControl ops) {
            // A ship with no UI entry is ignored, and in that case its squadron is not updated
            // either.
            if (shipUIItems.ContainsKey(ops)) {
                shipUIItems[ops].setMouse(true);
                setSquadronMouseEnter(ops);
            }
        }

        public void mouseExit(OperationsControl ops) {
            if (shipUIItems.ContainsKey(ops)) {
                shipUIItems[ops].setMouse(false);
                setSquadronMouseExit(ops);
            }
        }

        public void setSquadronMouseEnter(OperationsControl ops) {
            // Every other ship in this ship's Squadron formation takes on the hover state; the
            // caller has already set the ship itself.
            Formation f = ops.formationNode.getAssignedFormation(FormationType.Squadron);
            for (int i = 0; i < f.ships.Count; i++) {
                if (f.ships[i] != ops) {
                    shipUIItems[f.ships[i]].setMouse(true);
                }
            }
        }

        public void setSquadronMouseExit(OperationsControl ops) {
            Formation f = ops.formationNode.getAssignedFormation(FormationType.Squadron);
            for (int i = 0; i < f.ships.Count; i++) {
                if (f.ships[i] != ops) {
                    shipUIItems[f.ships[i]].setMouse(false);
                }
            }
        }
    }
}
