/*
 * A sliding modal that holds one BuildManagerUIController per shipyard, each cloned from a hidden
 * template by addBuildUi. open and close do not change visibility themselves: they fire a tactical
 * modal change event with BuildQueues or None. The panel slides into view when it becomes enabled.
 * closeModal slides it back up and then deactivates it. toggle chooses between open and close by
 * whether the panel is currently active.
 */
using System.Collections.Generic;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.ShipBuild;
using JALNERO.Tactical.UI.Modals;
using JALNERO.UI.Tactical.ShipBuild;
using UnityEngine;

namespace JALNERO.UI.Tactical.StationManager
{
    public class BuildQueuesUI : MonoBehaviour
    {
        public BuildManagerUIController queueItemTemplate;
        
        private List<StarSystem> neighbouringSystems;
        private List<BuildManagerUIController> queues;
        
        public void Awake()
        {
            // The template is hidden so that only its clones appear.
            queueItemTemplate.gameObject.SetActive(false);
        }

        public void OnEnable()
        {
            // The panel starts one screen height up and slides to its rest position over 0.2 s.
            gameObject.transform.localPosition = new Vector3(0, Screen.height, 0);
            // Cancelling first drops any running close tween, so its completion callback cannot
            // deactivate the panel after it reopens.
            LeanTween.cancel(gameObject);
            LeanTween.moveLocal(gameObject, Vector3.zero, 0.2f);
        }

        public void closeModal()
        {
            LeanTween.cancel(gameObject);
            LeanTween.moveLocal(gameObject, new Vector3(0, Screen.height, 0), 0.2f).setOnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }

        public void toggle()
        {
            if (gameObject.activeSelf)
            {
                close();
            }
            else
            {
                open();
            }
        }

        public void open()
        {
            Service<SupervisorService>.GetInstance().events.FireTacticalModalChange(TacticalModalManager.TacticalModalTypes.BuildQueues, null);
        }

        public void close()
        {
            Service<SupervisorService>.GetInstance().events.FireTacticalModalChange(TacticalModalManager.TacticalModalTypes.None, null);
        }

        public void addBuildUi(ShipStock shipyard, BuildManager buildManager)
        {
            // Each shipyard gets its own clone of the template.
            BuildManagerUIController buildManagerUi = UIController.createFromTemplate<BuildManagerUIController>(queueItemTemplate.gameObject, true, true);
            buildManagerUi.init(shipyard, buildManager);
            
            // The list is created on the first add.
            if (queues == null)
            {
                queues = new List<BuildManagerUIController>();
            }
            
            queues.Add(buildManagerUi);
        }
    }
}
