/*
 * Briefly overlays an order-specific material on the targets of orders as visual feedback. The
 * constructor loads one material per order kind from Resources and subscribes to the supervisor's
 * attack, capture, move and general order events; the finalizer unsubscribes them. Each handler
 * skips silent orders and passes its material to setOrderMaterial. setOrderMaterial applies it to
 * the surfaces of target ships and to the shaders of turrets on target parts.
 */
namespace JALNERO.Core.Tactical.UI
{
    using UnityEngine;
    using JALNERO.Data;
    using JALNERO.Core.Supervisor;
    using JALNERO.Core.Tactical.Ship;
    using JALNERO.Core.Tactical.Ship.AI;
    using UnityEngine.UI;

    public class HighlighterController
    {
        private Material attackOrderMaterial;
        private Material captureOrderMaterial;
        private Material guardOrderHullMaterial;
        private Material mineOrderHullMaterial;
        private Material moveOrderHullMaterial;
        private Material repairOrderHullMaterial;

        public HighlighterController()
        {
            this.attackOrderMaterial = Resources.Load<Material>("Materials/GUI/attackOrderHullEffect");
            this.captureOrderMaterial = Resources.Load<Material>("Materials/GUI/captureOrderHullEffect");
            this.guardOrderHullMaterial = Resources.Load<Material>("Materials/GUI/guardOrderHullEffect");
            this.mineOrderHullMaterial = Resources.Load<Material>("Materials/GUI/mineOrderHullEffect");
            this.moveOrderHullMaterial = Resources.Load<Material>("Materials/GUI/moveOrderHullEffect");
            this.repairOrderHullMaterial = Resources.Load<Material>("Materials/GUI/repairOrderHullEffect");
            Service<SupervisorService>.GetInstance().events.AttackOrderGiven += this.attackOrderHandler;
            Service<SupervisorService>.GetInstance().events.CaptureOrderGiven += this.captureOrderHandler;
            Service<SupervisorService>.GetInstance().events.GeneralOrderGiven += this.generalOrderHandler;
            Service<SupervisorService>.GetInstance().events.MoveOrderGiven += this.moveOrderHandler;
        }

		~HighlighterController()
		{
            Service<SupervisorService>.GetInstance().events.AttackOrderGiven -= this.attackOrderHandler;
            Service<SupervisorService>.GetInstance().events.CaptureOrderGiven -= this.captureOrderHandler;
            Service<SupervisorService>.GetInstance().events.GeneralOrderGiven -= this.generalOrderHandler;
            Service<SupervisorService>.GetInstance().events.MoveOrderGiven -= this.moveOrderHandler;
        }

        private void attackOrderHandler(object sender, Events.Args.GameEventArgsOrderInfo e)
        {
            if (!e.silent)
                this.setOrderMaterial(e, this.attackOrderMaterial);
        }

        private void captureOrderHandler(object sender, Events.Args.GameEventArgsOrderInfo e)
        {
            if (!e.silent)
                this.setOrderMaterial(e, this.captureOrderMaterial);
        }

        private void moveOrderHandler(object sender, Events.Args.GameEventArgsOrderInfo e)
        {
            if (!e.silent)
                this.setOrderMaterial(e, this.moveOrderHullMaterial);
        }

        private void generalOrderHandler(object sender, Events.Args.GameEventArgsOrderInfo e)
        {
            if (!e.silent)
            {
                // Dock, intercept, launch and resource drop-off share the move material, and hull
                // and part repair share the repair material. Any other job type gets no highlight.
                switch (e.jobType)
                {
                    case Job.Dock:
                    case Job.Intercept:
                    case Job.Launch:
                    case Job.ResourceDropoff:
                        this.setOrderMaterial(e, this.moveOrderHullMaterial);
                        break;
                    case Job.Guard:
                        this.setOrderMaterial(e, this.guardOrderHullMaterial);
                        break;
                    case Job.Mine:
                        this.setOrderMaterial(e, this.mineOrderHullMaterial);
                        break;
                    case Job.RepairHull:
                    case Job.RepairPart:
                        this.setOrderMaterial(e, this.repairOrderHullMaterial);
                        break;
                }
            }
        }

        /// <summary>
        /// Either target list may be null and is then skipped. Ships get a duration argument of 0.3
        /// and turret parts 0.5.
        /// </summary>
        private void setOrderMaterial(Events.Args.GameEventArgsOrderInfo e, Material m)
        {
            if (null != e.target)
            {
                OperationsControl op;
                for (var i = 0; i < e.target.Count; i++)
                {
                    // Targets without an OperationsControl on that object are skipped.
                    op = e.target[i].GetComponent<OperationsControl>();
                    if (null != op)
                        op.surface.addTempMaterialRenderCommand(m, 0.3f);
                }
            }
            if (null != e.targetPart)
            {
                TurretController t;
                for (var i = 0; i < e.targetPart.Count; i++)
                {
                    // Parts are resolved through their GameObject; a part with no TurretController
                    // there gets no highlight.
                    t = e.targetPart[i].getGameObject().GetComponent<TurretController>();
                    if (null != t)
                        t.shaderController.addTempMaterialRenderCommand(m, 0.5f);
                }
            }
        }
    }
}
