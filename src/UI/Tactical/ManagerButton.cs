using JALNERO.Core.Supervisor;
using UnityEngine;

namespace JALNERO.UI.Tactical
{
    internal class ManagerButton : MonoBehaviour
    {
        /// <summary>
        /// Leaves the battle by switching the supervisor to Manager mode, passing a null
        /// ManagerPayload.
        /// </summary>
        public void goToManager()
        {
            Service<SupervisorService>.GetInstance().setGameMode(SupervisorService.GameMode.Manager, (ManagerPayload)null);
        }
    }
}
