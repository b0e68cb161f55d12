/*
 * Moves a dropped loot box and hands its item to the battle report when a player ship collects it.
 * When emitted, it drifts from the source ship towards a random nearby point while slowing down.
 * On each check tick it looks for the first player ship, other than the source, within pickup
 * range. Once bound, it accelerates towards that ship and, on reaching it, logs the item and
 * destroys itself. A follower point trails the real target so target changes don't snap the
 * motion.
 */
using JALNERO.Core.Common.ItemDrops;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Data;
using UnityEngine;
using ItemFactory = JALNERO.Core.Common.ItemDrops.ItemDropFactory;

namespace JALNERO.Core.Tactical.Drops
{
    public class ItemDropBox : MonoBehaviour
    {
        private static float emitSpeed = 
            100;
            
        private static float maxSpeed =
            5000;

        /// <summary>
        /// Lerp factor per second. At 60 frames per second each frame moves speed about 1%
        /// (0.65/60) of the way to its goal, so 100 becomes roughly 98.9 after one frame.
        /// </summary>
        private static float speedChange =
            0.65f;

        /// <summary>
        /// Measured from the ship's surface: centre distance minus the ship radius.
        /// </summary>
        private static float pickupStartDistance =
            400;

        /// <summary>
        /// Measured to the bound ship's own position, not to the follower point.
        /// </summary>
        private static float pickupEndDistance =
            10;

        private Ticker checkTick;

        public ItemFactory.Type type;

        public ItemFactory.Rarity rarity;

        private BattleReportService victoryService;
       
        public GameObject boundTo;

        public ShipStock spawnedFrom;

        private IDrop item;

        public float speed;

        private Vector3 targetPoint = 
            Vector3.zero;


        private Vector3 targetPointFollower = 
            Vector3.zero;

        
        private void Awake()
        {
            checkTick = new Ticker(0.25f);
            victoryService = Service<BattleReportService>.GetInstance();
            // Awake runs at instantiation, so type and rarity must already be set on the prefab;
            // later changes to those fields don't change the item.
            item = ItemFactory.create(type, rarity);
        }

        public void emitFromShip(OperationsControl ops)
        {
            // Recorded so the ship that dropped the box is skipped in the pickup search.
            spawnedFrom = ops.databaseShip.shipStock;
            transform.position = ops.transform.position;


            float scale = ops.shipData.radius;


            // Random point in a cube of half-width equal to the ship radius; radius 40 gives
            // offsets from -40 to 40 on each axis. Snapping puts the follower there at once.
            setTargetPoint(
                transform.position + new Vector3(
                    Random.Range(-scale, scale),
                    Random.Range(-scale, scale),
                    Random.Range(-scale, scale)
                ),
                true
            );
            // Starting speed is 50 to 100.
            speed = ItemDropBox.emitSpeed * Random.Range(0.5f, 1f);
        }

        private void Update()
        {
            // Nothing moves or gets collected while the battle report has no location.
            if (victoryService.location == null)
            {
                return;
            }

            updateTargetPoint();
            
            // If the bound ship's object is destroyed, boundTo reads as null and the box drifts
            // towards the last ship position again.
            if (boundTo == null)
            {
                
                // Speed eases towards zero and never turns negative.
                if (speed > 0)
                {
                    speed = Mathf.Lerp(speed, 0, ItemDropBox.speedChange * Time.deltaTime);
                    transform.position = Vector3.MoveTowards(
                        transform.position,
                        getTargetPointFollower(),
                        speed * Time.deltaTime
                    );
                }
                

                if (!checkTick.tick(true))
                {
                    return;
                }

                bool found = false;

                var ships = ShipStock.getStock(victoryService.location.activePlayerShips);

                for (int i = 0; i < ships.Count; i++)
                {
                    // Only the first qualifying ship binds the box. Example: radius 150 and centre
                    // distance 500 give 350, inside the 400 pickup range.
                    if (!found
                        && ships[i] != spawnedFrom
                        && Vector3.Distance(ships[i].position, transform.position) 
                        - ships[i].getGameData<ShipData>().radius 
                        < ItemDropBox.pickupStartDistance
                        && ships[i].createdGameObject != null
                    )
                    {
                        boundTo = ships[i].createdGameObject;
                        found = true;
                    }
                }
            }
            else
            {
                
                // Speed eases towards 5000 while chasing the trailing follower point.
                speed = Mathf.Lerp(speed, ItemDropBox.maxSpeed, ItemDropBox.speedChange * Time.deltaTime);

                transform.position = Vector3.MoveTowards(
                    transform.position,
                    getTargetPointFollower(),
                    speed * Time.deltaTime
                );


                if (Vector3.Distance(getTargetPoint(), transform.position) < ItemDropBox.pickupEndDistance)
                {
                    victoryService.getBattleReport().dropLogger.add(item);
                    Destroy(gameObject);
                }
            }
        }

        private void updateTargetPoint()
        {
            if (boundTo != null)
            {
                targetPoint = boundTo.transform.position;
            }

            // The follower moves at most 1000 units per second, so binding to a distant ship turns
            // the box smoothly instead of jumping.
            targetPointFollower =
                Vector3.MoveTowards(targetPointFollower, targetPoint, 1000 * Time.deltaTime);
        }

        public void setTargetPoint(Vector3 newTarget, bool snap = false)
        {
            targetPoint = newTarget;

            if (snap)
            {
                targetPointFollower = newTarget;
            }
        }

        public Vector3 getTargetPointFollower() => targetPointFollower;
        public Vector3 getTargetPoint() => targetPoint;
    }
}
