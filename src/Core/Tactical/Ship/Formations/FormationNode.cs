/*
 * Tracks, for one ship, the three formation levels it can belong to: squadron, formation and group
 * formation. For each level the ship owns a Formation of its own and holds a pointer to the one it
 * is currently assigned to, which starts as its own. assignTo and assignToOwn move the ship
 * between formations by removing it from the old one and adding it to the new, keeping each
 * Formation's ship list in step with the assigned pointer. putInFormation gathers a list of ships
 * onto the first ship's formation, and saved state records each assigned formation by its owning
 * ship's reference name.
 */
using JALNERO.Core.Tactical.Ship.AI;
using System;
using System.Collections.Generic;

namespace JALNERO.Core.Tactical.Ship.Formations
{
    [Serializable]
    public class FormationNode
    {
        Formation mySquadron;

        Formation myFormation;

        Formation myFormationGroup;

        Formation assignedSquadron;
        Formation assignedFormation;
        Formation assignedFormationGroup;

        OperationsControl ops;

        /// <summary>
        /// Cached once; the foreach loops below walk the levels in enum value order, which decides
        /// what counts as lowest or higher.
        /// </summary>
        Array formationEnumValues;

        public FormationNode(OperationsControl ops)
        {
            this.ops = ops;
            mySquadron = new Formation();
            // Every level starts assigned to the ship's own formation, so isAssignedToOwnFormation
            // is true for all three after construction.
            assignedSquadron = mySquadron;
            
            myFormation = new Formation();
            assignedFormation = myFormation;

            myFormationGroup = new Formation();
            assignedFormationGroup = myFormationGroup;

            formationEnumValues = Enum.GetValues(typeof(FormationType));
        }

        /// <summary>
        /// The owned formations receive their ship and level type only here, not in the
        /// constructor.
        /// </summary>
        public void init() {
            mySquadron.init(ops, FormationType.Squadron);
            myFormation.init(ops, FormationType.Formation);
            myFormationGroup.init(ops, FormationType.GroupFormation);
        }

        public Formation getMyFormation(FormationType type)
        {
            switch (type)
            {
                case FormationType.Squadron:
                    return mySquadron;
                case FormationType.Formation:
                    return myFormation;
                case FormationType.GroupFormation:
                    return myFormationGroup;
                default:
                    // Any other FormationType gives null.
                    return null;
            }
        }

        public Formation getAssignedFormation(FormationType type)
        {
            switch (type)
            {
                case FormationType.Squadron:
                    return assignedSquadron;
                case FormationType.Formation:
                    return assignedFormation;
                case FormationType.GroupFormation:
                    return assignedFormationGroup;
                default:
                    return null;
            }
        }

        public void setCollidersDirty()
        {
            // Only the own squadron is marked; the other two levels are not touched.
            mySquadron.collidersDirty = true;
        }

        public void assignTo(Formation f, int insertIndex = -1)
        {
            // Assigning to the formation already held does nothing, so the ship is never added to
            // it twice.
            if (getAssignedFormation(f.formationType) != f)
            {
                // The ship leaves the previous formation of the same level before joining the new
                // one at insertIndex, whose default of -1 is passed straight to addShip.
                getAssignedFormation(f.formationType).removeShip(ops);
                f.addShip(ops, insertIndex);
                switch (f.formationType)
                {
                    case FormationType.Squadron:
                        assignedSquadron = f;
                        break;
                    case FormationType.Formation:
                        assignedFormation = f;
                        break;
                    case FormationType.GroupFormation:
                        assignedFormationGroup = f;
                        break;
                }
            }
        }

        public void assignToOwn(FormationType fType)
        {
            // First leaves a foreign formation of this level; nulling the pointer makes the check
            // below always switch back to the own formation.
            if (getAssignedFormation(fType) != null && 
                getAssignedFormation(fType) != getMyFormation(fType))
            {
                getAssignedFormation(fType).removeShip(ops);

                switch (fType)
                {
                    case FormationType.Squadron:
                        assignedSquadron = null;
                        break;
                    case FormationType.Formation:
                        assignedFormation = null;
                        break;
                    case FormationType.GroupFormation:
                        assignedFormationGroup = null;
                        break;
                }
            }

            // Only when the ship is not already on its own formation is it added, so repeated
            // calls do not add it again.
            if (getAssignedFormation(fType) != getMyFormation(fType))
            {
                switch (fType)
                {
                    case FormationType.Squadron:
                        UnityEngine.Debug.Log("Assigning to own squadron for: " + ops.databaseShip.shipStock.getPrefabName());
                        assignedSquadron = mySquadron;
                        break;
                    case FormationType.Formation:
                        assignedFormation = myFormation;
                        break;
                    case FormationType.GroupFormation:
                        assignedFormationGroup = myFormationGroup;
                        break;
                }
                // NOTE: this adds ourselves to the formation of the type selected.
                getMyFormation(fType).addShip(ops, -1);
            }
        }

        public void unregister()
        {
            // Each level is pulled back to the own formation through assignTo, which leaves any
            // foreign one and joins the own one, before that own formation is unregistered.
            assignTo(mySquadron);
            mySquadron.unRegister();

            assignTo(myFormation);
            myFormation.unRegister();

            assignTo(myFormationGroup);
            myFormationGroup.unRegister();
        }

        public bool isAssignedToOwnFormation(FormationType fType)
        {
            return getAssignedFormation(fType) == getMyFormation(fType);
        }

        public bool isAssignedToOwnFormations()
        {
            return isAssignedToOwnFormation(FormationType.Squadron) && isAssignedToOwnFormation(FormationType.Formation) && isAssignedToOwnFormation(FormationType.GroupFormation);
        }

        public FormationNode getSquadronLeader()
        {
            // Returns the node of whichever ship owns the assigned squadron.
            return getAssignedFormation(FormationType.Squadron).getOwner().formationNode;
        }

        public Formation getLowestFormationAssignment()
        {
            Formation fs = null;
            // Returns the first level, in enum order, whose assigned formation is not the ship's
            // own; when all three are its own, falls back to the own Formation-level formation.
            foreach (FormationType i in formationEnumValues)
            {
                if (!isAssignedToOwnFormation(i))
                {
                    return getAssignedFormation(i);
                }
            }
            if (fs == null)
            {
                fs = getMyFormation(FormationType.Formation);
            }
            return fs;
        }

        /// <summary>
        /// Assigns the ships in the list to formations with the given FormationType -formationType*
        /// </summary>
        /// <param name="opsList"></param>
        /// <returns></returns>
        public static Formation putInFormation(List<OperationsControl> opsList, FormationShapes shape = FormationShapes.Line, FormationType fType = FormationType.Formation)
        {
            // The first ship is the anchor: it returns to its own formation of fType, which takes
            // the shape, and every later ship joins that formation. For ships A, B and C with
            // Line, A goes back to its own formation, B and C are assigned to it, and A's
            // formation is returned; an empty list returns null.
            for (int i = 0; i < opsList.Count; i++)
            {
                if (i == 0)
                {
                    opsList[i].formationNode.assignToOwn(fType);
                    opsList[i].formationNode.getMyFormation(fType).setShape(shape);
                } else
                {
                    // No insert index is given, so each ship joins at addShip's default position
                    // of -1.
                    opsList[i].formationNode.assignTo(opsList[0].formationNode.getMyFormation(fType));
                }
            }
            if (opsList.Count > 0)
            {
                return opsList[0].formationNode.getMyFormation(fType);
            } else
            {
                return null;
            }
        }

        public void inheritHigherFormationAssignmentsFrom(OperationsControl ops, FormationType fType)
        {
            // Levels up to and including fType are skipped; only those after it in enum order are
            // copied from ops, and only where ops is on a foreign formation.
            bool resumeAssignment = true;
            foreach (FormationType i in formationEnumValues)
            {
                if (!resumeAssignment)
                {
                    if (!ops.formationNode.isAssignedToOwnFormation(i))
                    {
                        // Joins at ops's own position in that formation: if ops sits at index 2,
                        // this ship is inserted at index 2.
                        int myIndex = ops.formationNode.getAssignedFormation(i).ships.IndexOf(ops);
                        assignTo(ops.formationNode.getAssignedFormation(i), myIndex);
                    }
                }
                if (i == fType)
                {
                    resumeAssignment = false;
                }
            }
        }

        public JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData exportStateData()
        {
            // Assigned formations are saved as the reference name of their owning ship; import
            // turns each name back into that ship's own formation of the same level.
            return new JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData()
            {
                mySquadron = mySquadron.exportStateData(),
                myFormation = myFormation.exportStateData(),
                myFormationGroup = myFormationGroup.exportStateData(),

                assignedSquadron = assignedSquadron.getOwner().databaseShip.shipStock.refName,
                assignedFormation = assignedFormation.getOwner().databaseShip.shipStock.refName,
                assignedFormationGroup = assignedFormationGroup.getOwner().databaseShip.shipStock.refName
            };
        }

        public void importStateData(JALNERO.Data.GameState.ShipStateData.ShipTacticalStateData.FormationNodeStateData fnsd)
        {
            mySquadron.importStateData(fnsd.mySquadron);
            myFormation.importStateData(fnsd.myFormation);
            myFormationGroup.importStateData(fnsd.myFormationGroup);

            // An empty name leaves the current pointer unchanged.
            if (fnsd.assignedSquadron != "")
            {
                // Only the pointer is set here; unlike assignTo, addShip is not called and the
                // previous formation is not left.
                assignedSquadron = JALNERO.Core.GameState.Stock.ShipStock.findByRefName(fnsd.assignedSquadron).ops.formationNode.mySquadron;
            }
            if (fnsd.assignedFormation != "")
            {
                assignedFormation = JALNERO.Core.GameState.Stock.ShipStock.findByRefName(fnsd.assignedFormation).ops.formationNode.myFormation;
            }
            if (fnsd.assignedFormationGroup != "")
            {
                assignedFormationGroup = JALNERO.Core.GameState.Stock.ShipStock.findByRefName(fnsd.assignedFormationGroup).ops.formationNode.myFormationGroup;
            }
        }
    }
}
