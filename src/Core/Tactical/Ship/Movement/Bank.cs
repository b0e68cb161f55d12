/*
 * Rolls a ship's bank part around its local Z axis so the model leans into turns toward the next
 * waypoint. The constructor records whether the prefab has such a part. On each call, update gets
 * a target angle from getBankTarget. It then steers bankRate toward that angle with acceleration,
 * braking and a speed cap, adds bankRate into bankAmount and writes the result to the part.
 * exportStateData and importStateData carry only bankAmount and bankRate, so the part's rotation
 * is rebuilt on the next update.
 */
using JALNERO.Data;
using JALNERO.Data.GameState;
using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData;
using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.Movement {
    public class Bank : GameState.IGameState<BankStateData> {
        private OperationsControl ops;
        private Transform partToBankTransform;
        private bool partToBankExists;
        private float bankAmount;
        private float bankRate;

        public Bank(OperationsControl ops) {
            this.ops = ops;
            // Without a bank part, update does nothing and the ship never rolls.
            if (ops.unitPrefabInfo.bankPart != null) {
                partToBankExists = true;
                partToBankTransform = ops.unitPrefabInfo.bankPart.transform;
            }
        }

        public BankStateData exportStateData() {
            BankStateData data =  new BankStateData {
                bankAmount = bankAmount,
                bankRate=bankRate
            };
            return data;
        }

        public void importStateData(BankStateData bsd) {
            bankAmount = bsd.bankAmount;
            bankRate = bsd.bankRate;
        }

        /// <summary>
        /// Banks only while a next waypoint exists and the angle to the target marker exceeds 20
        /// degrees in either direction. The result is that angle capped at bankMax with its sign
        /// flipped: an angle of 35 with bankMax 30 gives -30, and -25 gives 25. The local
        /// bankAmount here does not touch the field.
        /// </summary>
        public float getBankTarget() {
            if (ops.aiControl.pather.getNextWaypoint(true) != null && Mathf.Abs(ops.shipControl.angleToTargetMarker[1]) > 20f) {
                float bankAmount = Mathf.Min(Mathf.Abs(ops.shipControl.angleToTargetMarker[1]), ops.databaseShip.shipData.flightCharacteristics.bankMax);
                if (ops.shipControl.angleToTargetMarker[1] > 0) {
                    bankAmount = -bankAmount;
                }
                return bankAmount;
            }
            return 0;
        }

        public void update() {
            if (partToBankExists) {
                // loop ship banking through game steps to make it consistent at high game speeds, unscaled delta is used instead of
                // trying to be calculate the amount a physics time scale that can change between frames.
                float deltaTime;
				int timeMultipliers;
				// At a time scale of 3.4 this runs 3 steps of unscaled delta, roughly matching the
				// scaled time; at 1 or below, one scaled step is used.
				if (Time.timeScale > 1f) {
					deltaTime = Time.unscaledDeltaTime;
					timeMultipliers = Mathf.RoundToInt(Time.timeScale);
				} else {
					deltaTime = Time.deltaTime;
					timeMultipliers = 1;
				}
				for(int i = 0; i < timeMultipliers; i++) {
                    
                    float currentBank = partToBankTransform.localRotation.eulerAngles.z;
                    float deltaBankTarget = getBankTarget()-currentBank;
                    // eulerAngles.z lies in 0..360, so the difference is wrapped into -180..180 to
                    // go the short way round: a target of -30 with current 350 gives -380,
                    // corrected to -20.
                    if (deltaBankTarget > 180) {
                        deltaBankTarget -= 360;
                    } else if (deltaBankTarget < -180) {
                        deltaBankTarget += 360;
                    }
                    float deltaBankTargetAbs = Mathf.Abs(deltaBankTarget);
                    float turnSpeed = ops.flightCharacteristicsCache.getTurnSpeed();
                    // The speed change per step is the larger of the current speed and
                    // turnSpeed/turnInertia, times delta.
                    float thrust = Mathf.Max(Mathf.Abs(bankRate),turnSpeed/ops.flightCharacteristicsCache.getTurnInertia())*deltaTime;
                    // Estimates the angle needed to stop from the current rate, bankRate squared
                    // times inertia over turnSpeed; rate 10, turnSpeed 20 and inertia 2 give 10
                    // degrees.
                    float brakingThrust = Mathf.Abs(bankRate/turnSpeed*ops.flightCharacteristicsCache.getTurnInertia()*bankRate);

                    // Snaps to rest when within 0.05 degrees of the target and the rate is below
                    // one step of thrust.
                    if (deltaBankTargetAbs < 0.05f && Mathf.Abs(bankRate) < thrust) {
                        bankRate = 0;
                    } else if (deltaBankTargetAbs > brakingThrust) {
                        if (deltaBankTarget < 0) {
                            if (bankRate > -turnSpeed) {
                                bankRate -= thrust;
                            }
                            if (bankRate < -turnSpeed) {
                                bankRate = -turnSpeed;
                            }
                        } else if (deltaBankTarget > 0) {
                            if (bankRate < turnSpeed) {
                                bankRate += thrust;
                            }
                            if (bankRate > turnSpeed) {
                                bankRate = turnSpeed;
                            }
                        }                                        
                    } else {
                        if (deltaBankTarget > 0 && bankRate > 0 ) {
                            if (bankRate > -turnSpeed) {
                                bankRate -= thrust;
                            }
                            if (bankRate < -turnSpeed) {
                                bankRate = -turnSpeed;
                            }
                        } else if (deltaBankTarget < 0 && bankRate < 0) {
                            if (bankRate < turnSpeed) {
                                bankRate += thrust;
                            }
                            if (bankRate > turnSpeed) {
                                bankRate = turnSpeed;
                            } 
                        }  
                    }

                    // bankAmount keeps accumulating without wrapping; Quaternion.Euler accepts any
                    // angle.
                    bankAmount += bankRate*deltaTime;
                    partToBankTransform.localRotation = Quaternion.Euler(0,0,bankAmount);
                }
                
            }
        }
    }
}
