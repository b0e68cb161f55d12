/*
 * Describes one queued AI order for a ship. An order holds its job and its targets, which can be
 * objects, their OperationsControl components, parts or a fixed point. It also holds formation and
 * jump settings and the move and attack actions the AI should use. The constructor derives default
 * actions from the job, setters adjust the rest, and clone copies an order. exportStateData turns
 * object references into reference names and ids. importStateData resolves them back through
 * ShipStock and the star map, so the referenced ships and systems must exist when a save is
 * loaded.
 */
using System.Collections.Generic;

using static JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.AIStateData.JobQueueStateData;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Core.Starmap;

using UnityEngine;

namespace JALNERO.Core.Tactical.Ship.AI
{
    public class JobQueueItem : IGameState<JobQueueItemStateData>
    {
        /// <summary>
        /// Drives the constructor's default actions. Changing it later does not update aiMoveAction
        /// or aiAttackAction.
        /// </summary>
        public Job job;

        // Targets
        public List<GameObject> targets;
        /// <summary>
        /// Kept alongside targets, and both setTargets overloads rebuild one from the other so they
        /// describe the same ships as of that call. Only this set, not targets, is written out by
        /// exportStateData.
        /// </summary>
        public HashSet<OperationsControl> targetOps;
        /// <summary>
        /// On export each part is saved by its getId value. On import the text before the first '|'
        /// of that id is read as the owning ship's reference name.
        /// </summary>
        public List<ITargettablePart> targettedParts;
        public Vector3 targetPosition;
        public Quaternion targetRotation;
        /// <summary>
        /// Set by setTargetFixed, which defaults it to 2, and by the UnDockSurface job. Otherwise
        /// it stays zero.
        /// </summary>
        public float targetPositionRadius;

        // Formation data
        public FormationType formationType;
        public FormationShapes formationShape;
        /// <summary>
        /// setFormation copies this formation's type into formationType. On export only the
        /// reference name of the formation's owner ship is saved.
        /// </summary>
        public Formation formation;

        // Jump data
        public StarSystem jumpDestination;

        // Avoidance
        public bool avoidance;

        // Deletable or not
        public bool undeletable;

        // Action data
        public MoveActions aiMoveAction;
        /// <summary>
        /// In the constructor only the Attack, AttackPart and None jobs assign this.
        /// </summary>
        public AttackActions aiAttackAction;

        // Maneouvre behaviour override
        public ManeouverBehaviours maneouverBehaviourOverride;

        // Action Team data
        public ActionTeam actionTeam;

        // Is a mission order
        public bool isMissionOrder;

        /// <summary>
        /// Every item starts with empty target collections, a Wall formation, avoidance on and no
        /// manoeuvre override, and then the job picks the actions. The action team is optional and
        /// may stay null.
        /// </summary>
        public JobQueueItem(Job newJob, ActionTeam newActionTeam = null)
        {
            job = newJob;
            this.actionTeam = newActionTeam;

            targets = new List<GameObject>();
            targetOps = new HashSet<OperationsControl>();
            targettedParts = new List<ITargettablePart>();
            targetPosition = Vector3.zero;
            formationType = FormationType.Formation;
            formationShape = FormationShapes.Wall;
            maneouverBehaviourOverride = ManeouverBehaviours.Unset;
            avoidance = true;

            // Launch and any job without a case keep the enum defaults for both actions. Capture,
            // Mine and ResourceDropoff share the surface-dock queue move, and both repair jobs use
            // the ranged attack move. UnDockSurface is the only job that sets a target radius, 2
            // units.
            switch (job)
            {
                case Job.Attack:
                    aiAttackAction = AttackActions.Attack;
                    break;

                case Job.AttackPart:
                    aiAttackAction = AttackActions.Attack;
                    break;

                case Job.Capture:
                    aiMoveAction = MoveActions.DockSurfaceQueue;
                    break;

                case Job.Dock:
                    aiMoveAction = MoveActions.DockHangarQueue;
                    break;

                case Job.Formation:
                    aiMoveAction = MoveActions.Formation;
                    break;

                case Job.FormationShapeSet:
                    aiMoveAction = MoveActions.FormationShapeSet;
                    break;

                case Job.Guard:
                    aiMoveAction = MoveActions.Guard;
                    break;

                case Job.Intercept:
                    aiMoveAction = MoveActions.Intercept;
                    break;

                case Job.Jump:
                    aiMoveAction = MoveActions.JumpOutQueue;
                    break;

                case Job.Launch:
                    break;

                case Job.UnDockSurface:
                    aiMoveAction = MoveActions.UnDockSurface;
                    targetPositionRadius = 2f;
                    break;

                case Job.Mine:
                    aiMoveAction = MoveActions.DockSurfaceQueue;
                    break;

                case Job.MoveToPosition:
                    aiMoveAction = MoveActions.ToPosition;
                    // Repeats the defaults set above, so a MoveToPosition order always starts as a
                    // Wall formation.
                    formationType = FormationType.Formation;
                    formationShape = FormationShapes.Wall;
                    break;

                case Job.None:
                    aiMoveAction = MoveActions.None;
                    aiAttackAction = AttackActions.None;
                    break;

                case Job.RepairHull:
                case Job.RepairPart:
                    aiMoveAction = MoveActions.AttackRanged;
                    break;

                case Job.ResourceDropoff:
                    aiMoveAction = MoveActions.DockSurfaceQueue;
                    break;
            }
        }

        /// <summary>
        /// Gets the existing targets.
        /// </summary>
        /// <returns>The existing targets.</returns>
        public List<GameObject> getExistingTargets()
        {
            // Unity's overloaded equality makes destroyed GameObjects compare equal to null, so
            // targets destroyed since they were set are left out. The stored list itself is not
            // changed.
            List<GameObject> existingTargets = new List<GameObject>();

            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i] != null)
                {
                    existingTargets.Add(targets[i]);
                }
            }

            return existingTargets;
        }

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public JobQueueItem clone()
        {
            // Building through the constructor recomputes aiMoveAction and aiAttackAction from the
            // job and resets the manoeuvre override to Unset rather than copying them. The target
            // collections are new containers holding the same references, so editing the clone's
            // lists leaves this item's lists alone. Formation, jump destination and action team
            // remain shared objects.
            JobQueueItem jqi = new JobQueueItem(job, actionTeam);
            jqi.targets = new List<GameObject>(targets);
            jqi.targetOps = new HashSet<OperationsControl>(targetOps);
            jqi.targettedParts = new List<ITargettablePart>(targettedParts);
            jqi.targetPosition = targetPosition;
            jqi.targetRotation = targetRotation;
            jqi.targetPositionRadius = targetPositionRadius;
            jqi.formationType = formationType;
            jqi.formationShape = formationShape;
            jqi.formation = formation;
            jqi.jumpDestination = jumpDestination;
            jqi.avoidance = avoidance;
            jqi.undeletable = undeletable;
            jqi.isMissionOrder = isMissionOrder;

            return jqi;
        }

        /// <summary>
        /// Sets the targets
        /// </summary>
        /// <param name="newTargets">New targets.</param>
        public void setTargets(List<GameObject> newTargets)
        {
            // The caller's list is stored itself, not copied. targetOps is then rebuilt from it
            // with one GetComponent lookup per entry.
            targets = newTargets;
            targetOps.Clear();
            for (int i = 0; i < targets.Count; i++)
            {
                targetOps.Add(targets[i].GetComponent<OperationsControl>());
            }
        }

        /// <summary>
        /// Sets the targets via Ops
        /// </summary>
        /// <param name="newTargets">New targets.</param>
        public void setTargets(List<OperationsControl> newTargets)
        {
            // Building a HashSet drops duplicate entries, and targets is refilled in the set's
            // enumeration order. The result can differ in length and order from the list passed
            // in.
            targetOps = new HashSet<OperationsControl>(newTargets);
            targets.Clear();

            foreach(OperationsControl ops in targetOps)
            {
                targets.Add(ops.gameObject);
            }
        }

        /// <summary>
        /// Stores a fixed point and the radius kept with it. Callers that pass no radius get 2
        /// units.
        /// </summary>
        public void setTargetFixed(Vector3 newTargetFixed, float newTargetFixedRadius = 2f)
        {
            targetPosition = newTargetFixed;
            targetPositionRadius = newTargetFixedRadius;
        }

        public void setTargettedParts(List<ITargettablePart> newTargettedParts)
        {
            targettedParts = newTargettedParts;
        }

        public void setFormationShapeData(FormationType newFormationType, FormationShapes newFormationShape)
        {
            formationType = newFormationType;
            formationShape = newFormationShape;
        }

        public void setFormation(Formation newFormation)
        {
            // formationType is taken from the formation and replaces any type set through
            // setFormationShapeData. newFormation must not be null.
            formation = newFormation;
            formationType = newFormation.formationType;
        }

        public void setJumpDestination(StarSystem newJumpDestination)
        {
            jumpDestination = newJumpDestination;
        }

        public void setAvoidance(bool newAvoidance)
        {
            avoidance = newAvoidance;
        }

        public void setUndeletable(bool newUndeletable)
        {
            undeletable = newUndeletable;
        }

        private void setOpsList()
        {
        }

        public void setManeouverBehaviourOverride(ManeouverBehaviours overrideSetting)
        {
            this.maneouverBehaviourOverride = overrideSetting;
        }

        #region Statedata
        /// <summary>
        /// Object references are flattened to names: each target ship and the formation's owner by
        /// its ShipStock refName, each part by getId, and the jump destination by its refName.
        /// Formation, jump destination and action team are only written when set, so the data keeps
        /// its defaults otherwise.
        /// </summary>
        public JobQueueItemStateData exportStateData()
        {
            JobQueueItemStateData sd = new JobQueueItemStateData();

            sd.job = job;

            foreach (OperationsControl op in targetOps)
            {
                sd.targetOps.Add(op.databaseShip.shipStock.refName);
            }

            for (int i = 0; i < targettedParts.Count; i++)
            {
                sd.targettedParts.Add(targettedParts[i].getId());
            }

            sd.targetPosition = targetPosition;
            sd.targetRotation = targetRotation;

            sd.targetPositionRadius = targetPositionRadius;

            sd.formationType = formationType;
            sd.formationShape = formationShape;

            if (formation != null)
            {
                sd.formation = formation.getOwner().databaseShip.shipStock.refName;
            }

            if (jumpDestination != null)
            {
                sd.jumpDestination = jumpDestination.refName;
            }

            sd.avoidance = avoidance;
            sd.undeletable = undeletable;

            sd.isMissionOrder = isMissionOrder;

            sd.aiMoveAction = aiMoveAction;
            sd.aiAttackAction = aiAttackAction;
            sd.maneouverBehaviourOverride = maneouverBehaviourOverride;

            if(actionTeam != null)
            {
                sd.actionTeamStateData = actionTeam.exportStateData();
            }

            return sd;
        }

        /// <summary>
        /// The target collections are appended to, not cleared, so this expects a freshly
        /// constructed item. Saved names that no longer resolve through ShipStock are skipped, so a
        /// loaded order can have fewer targets or parts than were saved.
        /// </summary>
        public void importStateData(JobQueueItemStateData jqisd)
        {
            job = jqisd.job;

            ShipStock sStock = null;
            for (int i = 0; i < jqisd.targetOps.Count; i++)
            {
                sStock = ShipStock.findByRefName(jqisd.targetOps[i]);
                if (sStock != null)
                {
                    targetOps.Add(sStock.ops);
                    targets.Add(sStock.ops.gameObject);
                }
            }

            for (int i = 0; i < jqisd.targettedParts.Count; i++)
            {
                // The segment before the first '|' names the owning ship. The full id is then
                // passed to that ship's assembler to find the part.
                sStock = ShipStock.findByRefName(jqisd.targettedParts[i].Split('|')[0]);
                if (sStock != null)
                {
                    targettedParts.Add(sStock.ops.assembler.getTargettablePart(jqisd.targettedParts[i]));
                }
            }

            targetPosition = jqisd.targetPosition;
            targetRotation = jqisd.targetRotation;

            targetPositionRadius = jqisd.targetPositionRadius;

            formationType = jqisd.formationType;
            formationShape = jqisd.formationShape;

            // formationType is restored first because the owner's formation node is asked for its
            // formation of that type.
            if (jqisd.formation != "")
            {
                formation = ShipStock.findByRefName(jqisd.formation).ops.formationNode.getMyFormation(formationType);
            }

            // Resolved through the current match's star map, so the match state must already be
            // loaded when orders are imported.
            jumpDestination = Service<SupervisorService>.GetInstance().match.state.starMap.findByRefName(jqisd.jumpDestination);

            avoidance = jqisd.avoidance;
            undeletable = jqisd.undeletable;

            isMissionOrder = jqisd.isMissionOrder;

            aiMoveAction = jqisd.aiMoveAction;
            aiAttackAction = jqisd.aiAttackAction;
            maneouverBehaviourOverride = jqisd.maneouverBehaviourOverride;

            if(jqisd.actionTeamStateData != null)
            {
                // The action team is rebuilt as a new object from its own saved data, not
                // re-linked to an existing team.
                actionTeam = new ActionTeam(null);
                actionTeam.importStateData(jqisd.actionTeamStateData);
            }
        }
        #endregion
    }
}
