/*
 * Moves and rotates a fleet icon along the line between two starmap hubs while the fleet is
 * between systems. init has to run before the first Update. It stores the fleet, tints the icon
 * with the faction's map colour, and looks up the hubs for the fleet's previous and current
 * locations. Update then reads those fields every frame, placing the icon from the fleet's
 * remaining distance and turning it to face the destination.
 */
using JALNERO.Core.Starmap;
using JALNERO.UI.CampaignManager.Starmap.Hubs;
using UnityEngine;
using UnityEngine.UI;

namespace JALNERO.UI.CampaignManager.Starmap
{
    public class FleetIconHyperspaceTransit : MonoBehaviour
    {
        public Image icon;
        private StarFleet starFleet;
        private Hub from, to;
        public StarmapUI starmap;
        private Vector2 scale;

        private void Update()
        {
            float fullDistance = Vector2.Distance(from.starSystem.coords, to.starSystem.coords);
            // This is the share of the hop still left, not the share travelled. Lerp runs from the
            // destination hub toward the origin hub, so 0 puts the icon on the destination. For
            // example, a full distance of 10 with 4 left gives 0.4, which places the icon 40% of
            // the way back from the destination.
            float distancePercent = starFleet.distanceToNextNode / fullDistance;
            transform.position = Vector3.Lerp(to.transform.position, from.transform.position, distancePercent);

            // Vector2.Angle is unsigned (0 to 180), so the sign is restored here. When the
            // destination lies to the right, the angle becomes 360 minus it. For example, due
            // right gives 90, which becomes 270, and a z rotation of 270 turns the up vector to
            // the right.
            float angle = Vector2.Angle(new Vector2(0, 1), to.transform.position - from.transform.position);
            if (to.starSystem.coords.x > from.starSystem.coords.x)
            {
                angle = 360 - angle;
            }

            transform.eulerAngles = new Vector3(0, 0, angle);
        }

        public void init(StarFleet starFleet)
        {
            this.starFleet = starFleet;
            icon.color = starFleet.faction.mapColor;
            from = starmap.findHub(starFleet.previousLocation);
            to = starmap.findHub(starFleet.location);

            CanvasScaler cs = gameObject.GetComponentInParent<CanvasScaler>();
            if (cs != null)
            {
                scale = cs.transform.localScale;
            }
            else
            {
                scale = new Vector2(1, 1);
            }
        }
    }
}
