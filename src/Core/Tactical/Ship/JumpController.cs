/*
 * Runs a ship's hyperspace jump out of, or into, a star system over jumpTime seconds of map time.
 * update() starts a jump out once the AI has a jump destination, has closed to within the ship's
 * radius of its target with the JumpOut move action, and the target's wormhole traffic allows
 * another jump. For the length of the jump it eases jumpOffset from 0 to
 * -StarSystem.jumpMaxOffset, then removes the ship. A jump in is started from outside by
 * initJumpIn, which eases the offset from jumpMaxOffset back to 0 and then sends the ship forward.
 * oldJumpOffset keeps the previous frame's value.
 */
using JALNERO.Core.GameState;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship.AI;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using UnityEngine;
namespace JALNERO.Core.Tactical.Ship
{
    public class JumpController : IGameState<JumpControllerStateData>
	{
		public bool jumpOutConfirmed;
		public bool jumpInConfirmed;
		public float jumpTime = 1;
		public float jumpStartTime;
		public float jumpEndTime;
		public float jumpMaxRate = 1000;
		public float jumpRate;
		public float jumpOffset;
		public float oldJumpOffset;
		public StarSystem jumpingTo;
		public OperationsControl ops;
		private MapClockService mapClockService;

		public JumpController(OperationsControl ops)
		{
			this.ops = ops;
            this.mapClockService = Service<MapClockService>.GetInstance();
        }

		public void update()
		{
            // This check runs only while neither jump is active, so a jump cannot restart partway
            // through.
            if (ops.aiControl.activeGC.jobQueueItem.jumpDestination != null && !jumpOutConfirmed && !jumpInConfirmed)
            {
                if (ops.aiControl.metrics.distanceToTarget < ops.radius && ops.aiControl.state.moveAction == MoveActions.JumpOut && ops.aiControl.getSingleTargetOps().jumpsTo.localWormholeOps.wormholeTraffic.hasEnoughTimePassedSinceLastJump())
                {
                    initJumpOut();
                }
            }
            else if(jumpOutConfirmed)
			{
                if (this.mapClockService.getMapTime() <= jumpEndTime)
				{
					//Lerp will interpolate between the 2 times over the duration.
                    oldJumpOffset = jumpOffset;
					// Mathf.Lerp clamps t to 0..1. With jumpStartTime 10, jumpTime 1 and map time
					// 10.5, t is 0.5, giving an offset of -0.5 * jumpMaxOffset.
					jumpOffset = Mathf.Lerp(0f, -StarSystem.jumpMaxOffset ,((mapClockService.getMapTime() - jumpStartTime) /jumpTime));
				}
				else
				{
					jumpOutComplete();
				}

			}
            else if (jumpInConfirmed)
            {
                if (this.mapClockService.getMapTime() <= jumpEndTime)
                {
                    //Lerp will interpolate between the 2 times over the duration.
                    oldJumpOffset = jumpOffset;
                    // This mirrors the jump out. At t 0.25 the offset is 0.75 * jumpMaxOffset, and
                    // it reaches 0 when jumpEndTime passes.
                    jumpOffset = Mathf.Lerp(StarSystem.jumpMaxOffset, 0, ((mapClockService.getMapTime() - jumpStartTime) / jumpTime));
                }
                else
                {
                    jumpInComplete();
                }
            }
        }

        /**
         * triggers animation for jump out offset
         * at end - calls jumpOutComplete and removes ship from game world
         */
        private void initJumpOut()
		{
            jumpStartTime = this.mapClockService.getMapTime();
            // The end time is fixed here, so update() compares plain map times and never tracks
            // elapsed time on its own.
            jumpEndTime = jumpStartTime + jumpTime;
			jumpOutConfirmed = true;
            OperationsControl oc = ops.aiControl.getSingleTargetOps();
            // The jump is recorded on the target wormhole's traffic, and this ship is taken off
            // that wormhole's exit queue.
            oc.jumpsTo.localWormholeOps.wormholeTraffic.jumpUse();
            oc.jumpsTo.localWormholeOps.wormholeTraffic.exitTraffic.removeFromQueue(ops);
            jumpingTo = oc.jumpsTo;
			ops.formationNode.unregister();
			Debug.Log("init jump out");
		}

		/**
		 * triggers animation for jump in offset, visual effect
		 * at end - calls jumpInComplete
		 */
		public void initJumpIn(StarSystem arrivedFrom)
		{
            jumpStartTime = this.mapClockService.getMapTime();
            jumpEndTime = jumpStartTime + jumpTime;
			jumpInConfirmed = true;
			// Arrival clears the stock's queued-jump flag.
			ops.databaseShip.shipStock.jumpQueued = false;

            GameObject flash = Object.Instantiate(Resources.Load("Prefabs/MiscFX/Hyperspace Flash")) as GameObject;
			flash.transform.parent = ops.transform;
			// The flash is parented ahead of the ship, at 1.2 radii along local z. Its scale is
			// the radius, but never below 15: radius 10 gives 15, and radius 40 gives 40.
			flash.transform.localPosition = new Vector3(0f,0f,ops.radius*1.2f);
			flash.transform.localScale = new Vector3(Mathf.Max(ops.radius,15f),Mathf.Max(ops.radius,15f),1f);

			// Both offsets start at the maximum, so the first eased frame continues from full
			// offset and does not jump from 0.
			oldJumpOffset = StarSystem.jumpMaxOffset;
			jumpOffset = StarSystem.jumpMaxOffset;

			// jumpInComplete reads this to find the arrival wormhole's spawn point.
			ops.arrivedFrom = arrivedFrom;

			Debug.Log("init jump in");

		}

		private void jumpOutComplete()
		{
            GameObject flash = Object.Instantiate(Resources.Load("Prefabs/MiscFX/Hyperspace Flash")) as GameObject;
			// This flash is placed in world space and left unparented, because the ship's
			// GameObject is destroyed a few lines later.
			flash.transform.position = ops.transform.position;
			flash.transform.localScale = new Vector3(Mathf.Max(ops.radius,15f),Mathf.Max(ops.radius,15f),1f);

			jumpOffset = 0f;
			oldJumpOffset = 0f;
			jumpOutConfirmed = false;
			// The ship is converted back to stock before preDestroy and leaveGameArea run, and its
			// GameObject is destroyed after them.
			ops.convertToStock();

			ops.preDestroy(false);
			ops.leaveGameArea(false);

			Object.Destroy(ops.gameObject);
            if (this.ops.databaseShip.shipStock.temporary)
            {
                this.ops.databaseShip.shipStock.destroy();
            }
		}

		private void jumpInComplete()
		{
			jumpInConfirmed = false;
			jumpOffset = 0f;
			oldJumpOffset = 0f;
			// This gives the arriving ship its movement speed along its own forward axis.
			ops.shipControl.setMovementRateVector(ops.transform.TransformVector(new Vector3(0,0,ops.flightCharacteristicsCache.getMovementSpeed())));
            if(ops.aiControl.isIdle())
            {
                // Only an idle ship clears the spawn point around the wormhole it arrived from,
                // using its own radius.
                ops.clearSpawnPoint(ops.arrivedFrom.localWormholeOps.wormholeTraffic.spawnPoint, ops.radius);
            }
			Debug.Log("Jump in complete");
		}

		public JumpControllerStateData exportStateData()
		{
			JumpControllerStateData jcsd = new JumpControllerStateData();
			jcsd.jumpOutConfirmed = this.jumpOutConfirmed;
			jcsd.jumpInConfirmed = this.jumpInConfirmed;
			jcsd.jumpStartTime = this.jumpStartTime;
			jcsd.jumpEndTime = this.jumpEndTime;
			jcsd.jumpRate = this.jumpRate;
			jcsd.jumpOffset = this.jumpOffset;
			jcsd.oldJumpOffset = this.oldJumpOffset;
			if(jumpingTo!=null) //can be null in edge cases
			{
				// The destination is saved by refName, and importStateData turns it back into a
				// StarSystem.
				jcsd.jumpingTo = jumpingTo.refName;
			}
			return jcsd;
		}

		public void importStateData(JumpControllerStateData jcsd)
		{
			this.jumpOutConfirmed = jcsd.jumpOutConfirmed;
			this.jumpInConfirmed = jcsd.jumpInConfirmed;
			this.jumpStartTime = jcsd.jumpStartTime;
			this.jumpEndTime = jcsd.jumpEndTime;
			this.jumpRate = jcsd.jumpRate;
			this.jumpOffset = jcsd.jumpOffset;
			this.oldJumpOffset = jcsd.oldJumpOffset;
			if(jcsd.jumpingTo != "")
			{
				// The name is looked up in the match's star map.
				jumpingTo = this.ops.match.state.starMap.findByRefName(jcsd.jumpingTo);
			}
		}
	}
}
