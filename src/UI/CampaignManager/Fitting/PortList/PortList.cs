/*
 * Keeps a horizontally scrolling list of `PortButton`s, one per port key of the selected ship,
 * with separate turret and module containers. It also draws a diagram line from the item selector
 * to the hovered or selected port in the 3D view. `updateList`, run on every `PortFitting` event
 * through `updateFromFitting`, creates buttons for new ports, re-initialises existing ones and
 * queues stale keys in `toRemove`. `Update` destroys the queued buttons, redraws the line and, two
 * frames after a rebuild, decides whether scroll arrows are needed. `init` must set the ship
 * selection controller before the first `Update`, which uses it unguarded.
 */
using System.Collections.Generic;
using System.Linq;
using JALNERO;
using JALNERO.UI.CampaignManager.Fitting;
using JALNERO.UI.Common.ItemView;
using JALNERO.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using JALNERO.UI.Animation;
using JALNERO.Core;
using JALNERO.Core.GameState;
using JALNERO.Core.Supervisor;
using JALNERO.Data;
using JALNERO.Database.Localization;
using JALNERO.Core.Events.Args;

namespace JALNERO.UI.CampaignManager.Fitting.PortList
{
    public class PortList : MonoBehaviour
    {
        public GameObject portListItemTemplateTurret;
        public GameObject portListItemTemplateModule;

        public GameObject moduleListContainer;
        public GameObject turretListContainer;

        /// <summary>
        /// Maps each listed port key to its button. `toRemove` collects keys whose buttons the next
        /// `Update` destroys.
        /// </summary>
        public Dictionary<ReplaceMe, PortButton> listedPorts = new Dictionary<ReplaceMe, PortButton>();
        public List<ReplaceMe> toRemove = new List<ReplaceMe>();

        public DiagramLine diagramLine;
        public DiagramLine diagramLine_fromHardpointButton;
        public DiagramLine diagramLine_toInfoBox;

        public RectTransform rt;
        public RectTransform container;
        public RectTransform cameraViewport;
        public RectTransform cameraViewportImage;
        public RectTransform fittingItemSelectorContainer;

        [Header("Scroll area stuff")]
        private int buttonCheckNeeded;
        public ScrollRect scrollRect;
        public GameObject leftArrow;
        public GameObject rightArrow;
        public RectTransform listContainer;
        public RectTransform viewport;
        public GameObject divider;

        private IFittingShipSelectionController fittingShipSelectionController;
        private Canvas canvas;
        private RectTransform canvasRect;

        /// <summary>
        /// Every created port button is added here so `updateSelectedStates` can refresh its
        /// highlight. Entries leave only when `Update` removes their port.
        /// </summary>
        public List<ISelectable> selectables = new List<ISelectable>();

        private Vector2 port3dPosition;

        private void Awake()
        {
            portListItemTemplateTurret.SetActive(false);
            portListItemTemplateModule.SetActive(false);

            // The root canvas scale is used below to convert between screen and canvas positions.
            canvas = gameObject.GetComponentInParent<Canvas>().rootCanvas;
            canvasRect = canvas.GetComponent<RectTransform>();
        }

        public IFittingShipSelectionController getFittingController()
        {
            return fittingShipSelectionController;
        }

        public void init(IFittingShipSelectionController ssc)
        {
            Debug.Log("SET");
            fittingShipSelectionController = ssc;
        }

        void Start()
        {
            Service<SupervisorService>.GetInstance().events.PortFitting += updateFromFitting;
            rt = (RectTransform) transform;
        }

        void OnDestroy()
        {
            Service<SupervisorService>.GetInstance().events.PortFitting -= updateFromFitting;
        }

        private void Update()
        {
            // Removal happens here rather than in `updateList`, because that method enumerates
            // `listedPorts` and a dictionary cannot be changed during enumeration.
            for (int i = 0; i < toRemove.Count; i++)
            {
                ISelectable selectable = listedPorts[toRemove[i]].GetComponent<PortButton>();
                UIController.removeButton(listedPorts[toRemove[i]].gameObject);
                selectables.Remove(selectable);
                listedPorts.Remove(toRemove[i]);
            }
            if (toRemove.Count > 0)
            {
                toRemove.Clear();
                // The layout is rebuilt at once so the scroll area reflects the removed buttons,
                // then it scrolls back to the left edge.
                LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) scrollRect.transform);
                scrollRect.horizontalNormalizedPosition = 0;
            }

            // The diagram line is drawn only while both a ship and a port are selected.
            if (fittingShipSelectionController.getSelectedShip() != null && fittingShipSelectionController.getSelectedPort() != null)
            {
                updateDiagramLine();
            }
            else
            {
                diagramLine.gameObject.SetActive(false);
            }

            if (buttonCheckNeeded > 0)
            {
                buttonCheckNeeded--;
            }
            if (buttonCheckNeeded == 1)
            {
                // The arrows appear only when the list is wider than its viewport.
                if (viewport.rect.width < listContainer.rect.width)
                {
                    leftArrow.SetActive(true);
                    rightArrow.SetActive(true);
                }
                else
                {
                    leftArrow.SetActive(false);
                    rightArrow.SetActive(false);
                }
            }
        }

        private void updateDiagramLine()
        {
            Camera cam = Service<ItemViewService>.GetInstance().getCamera();
            diagramLine.gameObject.SetActive(true);
            if (fittingShipSelectionController.getHoverPort() != null)
            {
                // A hovered port takes precedence over the selected port as the line's end.
                port3dPosition = cam.GetComponent<Camera>().WorldToScreenPoint(fittingShipSelectionController.getHoverPort().transform.position);
            }
            else
            {
                port3dPosition = cam.GetComponent<Camera>().WorldToScreenPoint(fittingShipSelectionController.getSelectedPort().transform.position);
            }
            // Offsets the projected point by the viewport image position divided by the canvas x
            // scale, which is used for both axes. An image at (200, 100) with scale 2 adds (100,
            // 50).
            port3dPosition += new Vector2(cameraViewportImage.position.x / canvasRect.localScale.x, cameraViewportImage.position.y / canvasRect.localScale.x);
            diagramLine.fromIsFromUi = true;
            // The line starts 76 canvas units below the selector container, scaled to screen
            // units. At scale 0.5 that is 38 pixels below.
            diagramLine.from = new Vector2(fittingItemSelectorContainer.position.x, fittingItemSelectorContainer.position.y - (76f * canvasRect.localScale.x));
            diagramLine.to = port3dPosition;
        }

        
        /// <summary>
        /// Rebuilds the list before refreshing highlights, so newly created buttons are included.
        /// </summary>
        public void updateFromFitting(object sender, GameEventArgs e)
        {
            updateList(null,null);
            updateSelectedStates();
        }

        public void updateList(object sender, GameEventArgs e)
        {
            // The arrows stay hidden until the delayed check in `Update` decides again.
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);

            foreach (KeyValuePair<global::ReplaceMe, PortButton> listedPort in listedPorts)
            {
                // A port is stale when no ship is selected or the ship no longer has it. Keys
                // already queued are skipped, so repeated calls before `Update` do not queue them
                // twice.
                if (!toRemove.Contains(listedPort.Key) && ((fittingShipSelectionController.getSelectedShip() == null) || 
                    !fittingShipSelectionController.getSelectedShipPorts().Contains(listedPort.Key)))
                {
                    toRemove.Add(listedPort.Key);
                }
            }

            // Every port of the selected ship is counted, whether newly added or already listed,
            // so a container is hidden only when the ship has no port of that kind.
            int moduleCount = 0;
            int turretCount = 0;
            if (fittingShipSelectionController.getSelectedShip() != null)
            {
                for (int i = 0; i < fittingShipSelectionController.getSelectedShipPorts().Length; i++)
                {
                    GameObject template;
                    // Unlisted ports get a new button from the template for their subsystem type.
                    // Every non-turret type uses the module template.
                    if (!listedPorts.ContainsKey(fittingShipSelectionController.getSelectedShipPorts()[i]))
                    {
                        if (fittingShipSelectionController.getSelectedShipPorts()[i].subsystemType == SubsystemTypes.Turret)
                        {
                            template = portListItemTemplateTurret;
                            turretCount++;
                        }
                        else
                        {
                            template = portListItemTemplateModule;
                            moduleCount++;
                        }

                        PortButton portButton = UIController.createFromTemplate(template, true).GetComponent<PortButton>();
                        selectables.Add(portButton);
                        portButton.init(fittingShipSelectionController.getSelectedShipPorts()[i], fittingShipSelectionController);
                        listedPorts.Add(fittingShipSelectionController.getSelectedShipPorts()[i], portButton);
                    }
                    else
                    {
                        if (fittingShipSelectionController.getSelectedShipPorts()[i].subsystemType == SubsystemTypes.Turret) turretCount++; else moduleCount++;
                        // Already-listed buttons are re-initialised so they reflect the current
                        // fitting.
                        listedPorts[fittingShipSelectionController.getSelectedShipPorts()[i]].init(fittingShipSelectionController.getSelectedShipPorts()[i], fittingShipSelectionController);
                    }
                }

                turretListContainer.SetActive(turretCount > 0);
                moduleListContainer.SetActive(moduleCount > 0);
                // The divider shows only when both the turret and module containers are visible.
                divider.SetActive(turretListContainer.activeSelf && moduleListContainer.activeSelf);
            }
            
            // Starts the two-frame wait before the scroll-arrow check.
            buttonCheckNeeded = 3;
        }
        

        /// <summary>
        /// Buttons queued for removal still get refreshed here until the next `Update` drops them.
        /// </summary>
        public void updateSelectedStates()
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                selectables[i].updateHighlightState();
            }
        }
    }
}
