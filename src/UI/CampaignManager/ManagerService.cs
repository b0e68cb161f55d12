/*
 * Holds the star system chosen for ship management, shared between UI controllers through the
 * service instance; it is null until set.
 */
using JALNERO.Core.Starmap;

namespace JALNERO.UI.CampaignManager {
    public class ManagerService : Service<ManagerService> {
        private StarSystem shipManageSystem;

        public void setShipManageSystem(StarSystem system) {
            shipManageSystem = system;
        }

        public StarSystem getShipManageSystem() {
            return shipManageSystem;
        }
    }
}
