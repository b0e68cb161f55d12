/*
 * Shows a withdraw button once the local player has no eligible ships left in the tactical system
 * after at least one of their ships has left or been destroyed. Pressing it starts a cancellable
 * countdown that fails the playable mission when it runs out. Ship add, destroy and leave events
 * all feed one recount that toggles the button. The button and cancel handlers switch between the
 * two UI containers and start or stop the countdown that Update drives. The leave flag is state
 * that the recount reads but only the destroy and leave handler sets.
 */
using UnityEngine;
using JALNERO;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using TMPro;
using JALNERO.Core.Events.Args;

namespace Assets.Script.Fleet.Game.Tactical
{
    public class WithdrawController : MonoBehaviour
    {
        public GameObject withdrawContainer;
        public GameObject withdrawCancelContainer;
        public TextMeshProUGUI withdrawCancelCounter;

        private int countdownSize = 5;

        private MapController mapController;

        private float countdownStartAt;
        private bool countdownInProgress;

        private int currentCountdownValue;

        private bool shipsHaveLeftOrBeenDestroyed;

        public void Awake()
        {
            withdrawContainer.SetActive(false);

            mapController = FindObjectOfType<MapController>();

            // ShipDestroyed and ShipLeave share one handler, so both can set the leave flag;
            // OnDestroy removes the same three subscriptions.
            Service<SupervisorService>.GetInstance().events.NewShip += shipAddHandler;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed += shipLeaveHandler;

            Service<SupervisorService>.GetInstance().events.ShipLeave += shipLeaveHandler;
        }

        public void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.NewShip -= shipAddHandler;
            Service<SupervisorService>.GetInstance().events.ShipDestroyed -= shipLeaveHandler;
            Service<SupervisorService>.GetInstance().events.ShipLeave -= shipLeaveHandler;
        }

        public void withdrawButtonHandler()
        {
            withdrawCancelContainer.SetActive(true);
            withdrawContainer.SetActive(false);

            countdownInProgress = true;
            // Update measures elapsed game time from this timestamp rather than counting frames.
            countdownStartAt = Time.time;
        }

        public void withdrawCancelHandler()
        {
            withdrawCancelContainer.SetActive(false);
            withdrawContainer.SetActive(true);

            countdownInProgress = false;
        }

        public void Update()
        {
            if (countdownInProgress)
            {
                // Whole seconds left: with countdownSize 5 and 2.7 s elapsed, 5 - floor(2.7) = 3,
                // and the value reaches 0 after 5 full seconds.
                currentCountdownValue = countdownSize - (Mathf.FloorToInt(Time.time - countdownStartAt));
                withdrawCancelCounter.text = currentCountdownValue.ToString();
                if (currentCountdownValue<=0)
                {
                    doWithdraw();

                    withdrawCancelContainer.SetActive(false);
                }
            }
        }

        private void doWithdraw()
        {
            // Withdrawing is recorded by setting the playable mission's state to Failed.
            Service<SupervisorService>.GetInstance().match.state.getTacticalSystem().getPlayableMission().setMissionState(JALNERO.Core.DFScript.ConditionCompletionState.Failed);
        }

        private void shipAddHandler(object sender, GameEventArgs e)
        {
            shipChangeHandler(sender, e);
        }
        private void shipLeaveHandler(object sender, GameEventArgs e)
        {
            // Only ships of the local player's faction set the flag; departures of other factions
            // still trigger the recount below.
            if(e.ss.getFaction()== Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction)
            {
                shipsHaveLeftOrBeenDestroyed = true;
            }
            shipChangeHandler(sender, e);
        }
        private void shipChangeHandler(object sender, GameEventArgs e)
        {
            JALNERO.Core.Starmap.StarSystem sys = Service<SupervisorService>.GetInstance().match.state.getTacticalSystem();
            if(sys!=null)
            {
                var shipsList = JALNERO.Core.GameState.Stock.ShipStock.getStock(sys.activePlayerShips);

                var shipCount = 0;
                for (var i = 0; i < shipsList.Count; i++)
                {
                    // Stations, unselectable ships and fighters are not counted, so a player left
                    // with only those can still withdraw.
                    if (!shipsList[i].getGameData<JALNERO.Data.ShipData>().isStation && shipsList[i].getGameData<JALNERO.Data.ShipData>().isSelectable && shipsList[i].getGameData<JALNERO.Data.ShipData>().weightClass != JALNERO.Core.WeightClass.Fighter)
                    {
                        shipCount++;
                    }
                }
                // Both conditions are needed, so an empty fleet does not show the button before
                // any local ship has left or been destroyed.
                if (shipCount<=0 && shipsHaveLeftOrBeenDestroyed)
                {
                    withdrawContainer.SetActive(true);
                }
                else
                {
                    withdrawContainer.SetActive(false);
                }
            }
        }
    }
}
