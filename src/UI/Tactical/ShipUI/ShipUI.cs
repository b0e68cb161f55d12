/*
 * Draws the on-screen overlay for one ship each frame: health and boarding bars, selection group
 * number, veterancy rank, faction-coloured weight icon, mission markers with an off-screen pointer
 * arrow, and the ship's AI order lines. A manager calls setOps (and init) before Unity runs Start,
 * because Start names its line groups after ops and reads its ship data. Start builds three
 * LineGroups and subscribes to supervisor events. From then on LateUpdate places the element over
 * the ship model and calls the update helpers in a fixed order. When ops becomes null the same
 * LateUpdate tears everything down.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Supervisor;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Data;
using JALNERO.UI.Utility;
using JALNERO.UI.Utility.Line;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace JALNERO.UI.Tactical.ShipUI {
    /// <summary>
    /// Screen-space panel for a single ship, with three detail levels (detailed, simple, tiny) that
    /// updateSelectedState switches between by hover, selection and flight mode.
    /// </summary>
    public class ShipUI : MonoBehaviour {
        public OperationsControl ops;
        public TextMeshProUGUI nameText;
        public Image detailedRankImage;
        public Image detailedHealthBar;
        public Image detailedCaptureBarOuter;
        public Image detailedCaptureBarCapturing;
        public Image detailedCaptureBarDefending;
        public Text detailedCaptureNumberCapturing;
        public Text detailedCaptureNumberDefending;
        public Text detailedGroupNumber;

        public Image simpleHealthBar;

        public Image simpleCaptureBarOuter;
        public Image simpleCaptureBarCapturing;
        public Image simpleCaptureBarDefending;
        public Text simpleGroupNumber;

        public Image tinyHealthBar;
        public Text tinyGroupNumber;

        public Image missionTargetDestroy;
        public Image missionTargetProtect;
        public Image missionTargetCapture;
        public Image missionTargetApproach;
        public Image missionTargetEvacDestination;
        public Image missionTargetArrow;
        public Image itemIcon;

        public GameObject missionLabelContainer;
        public TextMeshProUGUI missionLabel;

        public GameObject detailed;
        public GameObject simple;
        public GameObject tiny;
        /// <summary>
        /// Map from targettable ship parts to their turret widgets.
        /// </summary>
        public Dictionary<ITargettablePart, TurretUI> partUIList = new Dictionary<ITargettablePart, TurretUI>();

        /// <summary>
        /// aiLines draws the order path, pulseLines draws short moving highlights along that path,
        /// and verticalLines draws the height marker shown while moving a selection.
        /// </summary>
        public LineGroup aiLines, pulseLines, verticalLines;
        /// <summary>
        /// Polylines from the last resetOrderUI call. updatePulse walks them, so they must be
        /// filled by updateOrderLines before any pulse is drawn.
        /// </summary>
        List<List<Vector3>> lineVectors;
        public GameObject shipUILine_group;

        Transform cameraTransform;
        /// <summary>
        /// Hull of the ship, fetched lazily because getHullObject may return null at first.
        /// </summary>
        public Hull h;

        /// <summary>
        /// Set from outside through setMouse while the pointer hovers the ship. It raises the panel
        /// to its most detailed state.
        /// </summary>
        public bool isActiveFromMouse;
        Ticker pulseTicker;
        float pulseDuration;
        /// <summary>
        /// Pulse timing in seconds: pulseStart and pulseEnd bound the current pulse, and pulseSize
        /// is the half-width of the bright band as a fraction of each segment.
        /// </summary>
        float pulseStart, pulseEnd, pulseSize;

        float lineGrowTime = 0.4f;
        float lineColorTime = 1f;
        /// <summary>
        /// Both values grow from 0 to 1 after the most recent order. lineScale is fed to the line
        /// widths and lineColorScale blends the colour from white to the order colour.
        /// </summary>
        float lineScale, lineColorScale;
        /// <summary>
        /// Seconds that a selected, unhovered ship keeps its order lines after any order is given.
        /// </summary>
        float linesStayAfterOrderFor = 2f;

        public TacticalSceneService sceneService;
        RectTransform screenReference;
        bool missionArrowActive = false;
        bool itemSpriteFound = false;
        bool eventsRegistered = false;
        /// <summary>
        /// Colour the off-screen arrow takes from the active mission marker.
        /// </summary>
        Color missionArrowColor = Color.white;

        VeterancyData cachedVeterancyData;
        /// <summary>
        /// The weight-class icon stays invisible within showAfterDistance world units of the
        /// camera, then fades in over fadeSpan more units.
        /// </summary>
        float showAfterDistance = 800;
        float fadeSpan = 1800;
        float distanceFromCamera;
        float newIconAlpha;
        Vector3 origin;
        Vector3 targetScreenPosition;
        Vector2 targetPositionDifference;
        /// <summary>
        /// Result of amInFrontOfCamera, refreshed at the start of each LateUpdate and read by the
        /// icon and label helpers later in the same frame.
        /// </summary>
        bool amInFrontOfCameraFlag;


        //*
        //--------------------------------------------------------------
        //					ENGINE CALLBACKS
        //--------------------------------------------------------------
        //*

        private void Awake() {
            // Hide all three panels at once so nothing flashes before the first LateUpdate picks a
            // state.
            info_detailed(false);
            info_simple(false);
            info_tiny(false);
        }

        private void Start() {
            info_detailed(false);
            info_simple(false);
            info_tiny(false);
            // Each group is parented under shipUILine_group and projected through the main camera.
            // Reading ops.name here requires setOps to have run already.
            aiLines = new LineGroup((RectTransform) shipUILine_group.transform,
                "LineFolder for " + ops.name, GameManager.mainCamera.GetComponent<Camera>());
            pulseLines = new LineGroup((RectTransform) shipUILine_group.transform,
                "LineFolder (pulses) for " + ops.name, GameManager.mainCamera.GetComponent<Camera>());
            verticalLines = new LineGroup((RectTransform) shipUILine_group.transform,
                "LineFolder (pie plate) for " + ops.name, GameManager.mainCamera.GetComponent<Camera>());
            // The ticker period is 2 seconds while a pulse lasts 0.5 seconds, so a pulse runs for
            // a quarter of each cycle and the lines stay plain for the rest.
            pulseTicker = new Ticker(0.5f*4);
            pulseDuration = 0.5f;
            pulseSize = 0.1f;
            sceneService = Service<TacticalSceneService>.GetInstance();
            cameraTransform = sceneService.getCamera().transform;

            // When the ship has no override icon name, the icon comes from its weight class.
            // Otherwise the named override icon is used.
            if (ops.databaseShip.shipData.weightClassIconOverride == "") {
                itemIcon.sprite = Service<IconService>.GetInstance().getTacticalWeightClassIcon(ops.databaseShip.shipData.weightClass);
            }
            else {
                itemIcon.sprite =Service<IconService>.GetInstance().getTacticalWeightClassOverrideIcon(ops.databaseShip.shipData.weightClassIconOverride);
            }

            // Colouring and fading are skipped when no sprite was found, so a ship without an icon
            // never gets one tinted.
            itemSpriteFound = itemIcon.sprite != null;
            // Cached so LateUpdate can detect a rank change by comparing rank indices each frame.
            cachedVeterancyData = ops.databaseShip.shipStock.veterancyData;
            setItemSpriteColour();
            registerEvents();
        }

        public void OnDisable() {
        }

        public void OnDestroy() {
            deregisterEvents();
        }

        //*
        //--------------------------------------------------------------
        //					CONSTRUCTION
        //--------------------------------------------------------------
        //*

        public void init(RectTransform screenReference) {
            this.screenReference = screenReference;
        }

        /// <summary>
        /// Order events redraw the order lines, selection group changes refresh the group number,
        /// and captures recolour the icon. The flag lets deregisterEvents run safely from both
        /// OnDestroy and the teardown in LateUpdate.
        /// </summary>
        void registerEvents() {
            Service<SupervisorService>.GetInstance().events.Order += resetOrderUI;
            Service<SupervisorService>.GetInstance().events.SelectionGroupChange += setGroupNumber;
            Service<SupervisorService>.GetInstance().events.ShipCaptured += updateFaction;
            eventsRegistered = true;
        }

        void deregisterEvents() {
            // Handlers are removed only once, even if both teardown paths run.
            if (eventsRegistered) {
               Service<SupervisorService>.GetInstance().events.Order -= resetOrderUI;
                Service<SupervisorService>.GetInstance().events.SelectionGroupChange -= setGroupNumber;
                Service<SupervisorService>.GetInstance().events.ShipCaptured -= updateFaction;
                eventsRegistered = false;
            }
        }

        /// <summary>
        /// The capture event fires for any ship, so only a capture of this panel's ship changes its
        /// icon colour.
        /// </summary>
        void updateFaction(object sender, GameEventArgs e) {
            if (e.ops==this.ops) {
                setItemSpriteColour();
            }
        }

        /// <summary>
        /// Green for the local player's own or allied faction, red for a faction it lists as an
        /// enemy, yellow for everything else. Alpha is left alone, since updateItemSprite controls
        /// it.
        /// </summary>
        void setItemSpriteColour() {
            if (itemSpriteFound) {
                if (Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction == ops.databaseShip.shipStock.getFaction() ||
                    Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.hasAlly(ops.databaseShip.shipStock.getFaction().factionId)) {
                    itemIcon.color = Color.green;
                }
                else if (Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction.hasEnemy(ops.databaseShip.shipStock.getFaction().factionId)) {
                    itemIcon.color = Color.red;
                }
                else {
                    itemIcon.color = Color.yellow;
                }
            }
        }

        void updateItemSprite() {
            // The icon is visible only in front of the camera and when the ship stock enables the
            // HUD sprite. Every other case drives alpha to 0.
            if (amInFrontOfCameraFlag && ops.databaseShip.shipStock.showHudSprite) {
                distanceFromCamera = Vector3.Distance(ops.myTransform.position,cameraTransform.position);
                if (distanceFromCamera-showAfterDistance>0) {
                    // Example: at 1700 units the alpha is (1700 - 800) / 1800 = 0.5. From 2600
                    // units on, the alpha is clamped to 1.
                    newIconAlpha = Mathf.Min((distanceFromCamera - showAfterDistance)/ fadeSpan,1);
                    // Alpha is rewritten only when it moves by more than 0.05, which avoids
                    // assigning a new colour on every frame of small distance changes.
                    if (Mathf.Abs(newIconAlpha-itemIcon.color.a)>0.05f) {
                        itemIcon.color=new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, newIconAlpha);
                    }
                }
                else {
                    if (itemIcon.color.a>0) {
                        itemIcon.color = new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, 0);
                    }
                }
            }
            else {
                if (itemIcon.color.a > 0) {
                    itemIcon.color = new Color(itemIcon.color.r, itemIcon.color.g, itemIcon.color.b, 0);
                }
            }
        }

        /// <summary>
        /// Both scales measure time since the most recent order anywhere, not since an order to
        /// this ship. Example: 0.2 s after an order, lineScale is 0.2 / 0.4 = 0.5 and
        /// lineColorScale is 0.2 / 1 = 0.2.
        /// </summary>
        void updateLineScale() {
            float temp = (Time.time -ShipUIManager.mostRecentOrder) / lineGrowTime;
            if (temp>1) {
                temp = 1;
            }

            lineScale = temp;
            //* linesColour.
            temp = (Time.time - ShipUIManager.mostRecentOrder) / lineColorTime;
            if (temp > 1) {
                temp = 1;
            }
            lineColorScale = temp;
        }

        /// <summary>
        /// A negative z in camera-local space means the ship is behind the camera plane.
        /// </summary>
        bool amInFrontOfCamera() {
            if ((cameraTransform.InverseTransformPoint(ops.transform.position).z < 0f)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each of the five mission roles shows its marker only while the ship is in front of the
        /// camera and hides it otherwise. Any active role turns on the arrow. When several roles
        /// are true, the last one checked (evacuation destination) decides the arrow colour.
        /// </summary>
        void updateMissionIcons() {
            // Reset each frame so the arrow stays off when no role is set.
            missionArrowActive = false;
            if (ops.missionInfo.amDestroyTarget) {
                if (!missionTargetDestroy.gameObject.activeSelf && amInFrontOfCameraFlag) {
                    missionTargetDestroy.gameObject.SetActive(true);
                }
                else if (missionTargetDestroy.gameObject.activeSelf && !amInFrontOfCameraFlag) {
                    missionTargetDestroy.gameObject.SetActive(false);
                }

                missionArrowActive = true;
                missionArrowColor = missionTargetDestroy.color;
            }
            else {
                if (missionTargetDestroy.gameObject.activeSelf) {
                    missionTargetDestroy.gameObject.SetActive(false);
                }
            }

            if (ops.missionInfo.amCaptureTarget) {
                if (!missionTargetCapture.gameObject.activeSelf && amInFrontOfCameraFlag) {
                    missionTargetCapture.gameObject.SetActive(true);
                }
                else if (missionTargetCapture.gameObject.activeSelf && !amInFrontOfCameraFlag) {
                    missionTargetCapture.gameObject.SetActive(false); ;
                }

                missionArrowActive = true;
                missionArrowColor = missionTargetCapture.color;
            }
            else {
                if (missionTargetCapture.gameObject.activeSelf) {
                    missionTargetCapture.gameObject.SetActive(false);
                }
            }

            if (ops.missionInfo.amProtectTarget) {
                if (!missionTargetProtect.gameObject.activeSelf && amInFrontOfCameraFlag) {
                    missionTargetProtect.gameObject.SetActive(true);
                }
                else if (missionTargetProtect.gameObject.activeSelf && !amInFrontOfCameraFlag) {
                    missionTargetProtect.gameObject.SetActive(false); ;
                }

                missionArrowActive = true;
                missionArrowColor = missionTargetProtect.color;
            }
            else {
                if (missionTargetProtect.gameObject.activeSelf) {
                    missionTargetProtect.gameObject.SetActive(false);
                }
            }

            if (ops.missionInfo.amApproachTarget) {
                if (!missionTargetApproach.gameObject.activeSelf && amInFrontOfCameraFlag) {
                    missionTargetApproach.gameObject.SetActive(true);
                }
                else if (missionTargetApproach.gameObject.activeSelf && !amInFrontOfCameraFlag) {
                    missionTargetApproach.gameObject.SetActive(false); ;
                }

                missionArrowActive = true;
                missionArrowColor = missionTargetApproach.color;
            }
            else {
                if (missionTargetApproach.gameObject.activeSelf) {
                    missionTargetApproach.gameObject.SetActive(false);
                }
            }

            if (ops.missionInfo.amEvacDestination) {
                if (!missionTargetEvacDestination.gameObject.activeSelf && amInFrontOfCameraFlag) {
                    missionTargetEvacDestination.gameObject.SetActive(true);
                }
                else if (missionTargetEvacDestination.gameObject.activeSelf && !amInFrontOfCameraFlag) {
                    missionTargetEvacDestination.gameObject.SetActive(false); ;
                }

                missionArrowActive = true;
                missionArrowColor = missionTargetEvacDestination.color;
            }
            else {
                if (missionTargetEvacDestination.gameObject.activeSelf) {
                    missionTargetEvacDestination.gameObject.SetActive(false);
                }
            }

            // Only the colour is set when the arrow is needed. Its visibility and placement are
            // decided in LateUpdate, which needs the ship's screen position.
            if (missionArrowActive) {
                missionTargetArrow.color = missionArrowColor;
            }
            else {
                if (missionTargetArrow.gameObject.activeSelf) missionTargetArrow.gameObject.SetActive(false);

            }
            
        }
        //*
        //--------------------------------------------------------------
        //					GAME LOOP
        //--------------------------------------------------------------
        //*

        private void LateUpdate() {
            // A null ops means the ship is gone. The else branch then destroys this overlay and
            // its line groups.
            if (ops != null) {
                amInFrontOfCameraFlag = amInFrontOfCamera();
                // grab the ships position, update the screen coords and pipe them to the UI
                Vector2 pos_screen_space = (Vector2) sceneService.getCamera().WorldToScreenPoint(ops.unitPrefabInfo.shipModel.transform.position);
                ((RectTransform) transform).position = pos_screen_space;

                if (h == null) {
                    h = ops.getHullObject();
                }

                // update hull display if we can
                if (h != null) {
                    // Example: hull 250 of 1000 fills every health bar to 0.25 and picks the
                    // matching hull colour. All three detail levels are updated, whichever one is
                    // showing.
                    float floatTemp = (float) h.getHull() / (float) h.getMaxHull();
                    Color colorTemp = Colors.getBarColor(floatTemp, Bars.Hull);
                    detailedHealthBar.fillAmount = floatTemp;
                    detailedHealthBar.color = colorTemp;

                    simpleHealthBar.fillAmount = floatTemp;
                    simpleHealthBar.color = colorTemp;

                    tinyHealthBar.fillAmount = floatTemp;
                    tinyHealthBar.color = colorTemp;
                }

                // The ship counts as boarded while an opposing faction is aboard or its marine
                // tickets are below the maximum.
                bool beingBoarded = ops.marines.opposingFaction != null || ops.marines.tickets < Marines.maxTickets;

                // True when this ship's own AI is on a capture job and docked to a surface. The
                // bars then show the ship it targets instead of this one.
                bool aiIsBoardingUs = ops.aiControl.state.job == Job.Capture && ops.aiControl.state.moveAction == MoveActions.DockedSurface;

                OperationsControl contestedOps = null;
                // if we are under attack, display both our capture bars, otherwise only show ours
                if (beingBoarded) {
                    contestedOps = ops;
                }
                else if (aiIsBoardingUs) {
                    contestedOps = ops.aiControl.getTargettedPart().getOps();
                }

                // update veterancy rank if applicable
                if (cachedVeterancyData.rankIndex != ops.databaseShip.shipStock.veterancyData.rankIndex) {
                    updateVeterancy();

                }

                // update boarding bars
                if ((beingBoarded || aiIsBoardingUs) && amInFrontOfCamera()) {
                    detailedCaptureBarOuter.gameObject.SetActive(true);
                    simpleCaptureBarOuter.gameObject.SetActive(true);
                    // contestedOps is non-null here because one of the two conditions assigned it.
                    // Example: tickets at 30% of maxTickets give a defending fill of 0.3 and a
                    // capturing fill of 0.7.
                    float barFillAmount =contestedOps.marines.tickets / (float)Marines.maxTickets;
                    detailedCaptureBarCapturing.fillAmount = 1 - barFillAmount;
                    detailedCaptureBarDefending.fillAmount = barFillAmount;
                    detailedCaptureBarDefending.color = contestedOps.iff.faction.mapColor;

                    simpleCaptureBarCapturing.fillAmount = 1 - barFillAmount;
                    simpleCaptureBarDefending.fillAmount = barFillAmount;
                    simpleCaptureBarDefending.color = contestedOps.iff.faction.mapColor;

                    // Marine counts are shown only for ships whose command docking mode is None.
                    // Other ships show empty numbers.
                    if (ops.databaseShip.shipStock.commandDockingMode == CommandDockingModes.None) {
                        detailedCaptureNumberCapturing.text=contestedOps.marines.opposingForce.ToString();
                        detailedCaptureNumberDefending.text=contestedOps.marines.friendlyForce.ToString();
                    }
                    else {
                        detailedCaptureNumberCapturing.text="";
                        detailedCaptureNumberDefending.text="";
                    }

                    // The capturing bar takes the opposing faction's colour only while one is
                    // known. Otherwise it keeps its previous colour.
                    if (contestedOps.marines.opposingFaction!=null) {
                        detailedCaptureBarCapturing.color = contestedOps.marines.opposingFaction.mapColor;
                        simpleCaptureBarCapturing.color = contestedOps.marines.opposingFaction.mapColor;
                    }
                }
                else {
                    detailedCaptureBarOuter.gameObject.SetActive(false);
                    simpleCaptureBarOuter.gameObject.SetActive(false);
                }

                // Order lines and pulses are rebuilt only while the AI line group is enabled,
                // which updateSelectedState decides later in the frame. A change therefore takes
                // effect on the next frame.
                if (isActiveLines())
                {
                    updateOrderLines();
                    // init a pulse
                    if (pulseTicker.tick(true)) {
                        initPulse();
                    }

                    updatePulse();
                }

                // The order matters: updateSelectedState must run before the helpers below, and
                // updateMissionIcons must run before this block because it sets missionArrowActive
                // and the arrow colour.
                updateVerticalLines();

                updateSelectedState();

                updateMissionIcons();

                updateItemSprite();

                if (missionArrowActive) {
                    // The arrow is reset to screen centre every frame because the Translate below
                    // moves it relative to where it already is.
                    missionTargetArrow.transform.position = new Vector2(Screen.width/2, Screen.height/2);
                   
                    targetScreenPosition = sceneService.getCamera().WorldToScreenPoint(ops.transform.position);
                        
                    // The arrow appears only when the ship is behind the camera or outside the
                    // screen rectangle.
                    if (targetScreenPosition.z<0 || 
                        targetScreenPosition.x<=0 || targetScreenPosition.x>=Screen.width || targetScreenPosition.y<=0 || targetScreenPosition.y>=Screen.height) {

                        origin = new Vector2(Screen.width / 2, Screen.height / 2);
                        // Behind the camera the projected point is mirrored, so both the point and
                        // the centre are negated to make the difference point the correct way.
                        if (targetScreenPosition.z<0) {
                            targetScreenPosition *= -1;
                            origin *= -1;
                        }
                        targetPositionDifference = targetScreenPosition - origin;

                        if (!missionTargetArrow.gameObject.activeSelf) {
                            missionTargetArrow.gameObject.SetActive(true);
                        }
                        // Vector2.Angle gives an unsigned angle from screen-up in the range 0 to
                        // 180. A target to the right becomes 360 minus that angle, because
                        // positive z rotation turns counterclockwise. Example: on a 1920x1080
                        // screen, a target at (2020, 540) gives a difference of (1060, 0), an
                        // angle of 90 and a rotation of 270, so the arrow points right.
                        float deg = Vector2.Angle(new Vector2(0,1), targetPositionDifference);
                        if (targetPositionDifference.x>0) {
                            deg = 360 - deg;
                        }

                        missionTargetArrow.transform.eulerAngles=new Vector3(0,0,deg);
                        // The move is along the arrow's own rotated up axis, placing it on a
                        // circle of radius 40% of the screen height around the centre.
                        missionTargetArrow.transform.Translate(0,Screen.height*.4f,0);
                    }
                    else {
                        if (missionTargetArrow.gameObject.activeSelf) {
                            missionTargetArrow.gameObject.SetActive(false);
                        }
                    }
                }
                // The label shows only for ships whose stock sets a label, and only while they are
                // in front of the camera. The text is reassigned only when it differs.
                if (ops.databaseShip.shipStock.uiLabel!="" && amInFrontOfCameraFlag) {
                    if (!missionLabelContainer.activeSelf) {
                        missionLabelContainer.SetActive(true);
                    }

                    if (missionLabel.text!=ops.databaseShip.shipStock.uiLabel) {
                        missionLabel.text = ops.databaseShip.shipStock.uiLabel;
                    }
                }
                else {
                    if (missionLabelContainer.activeSelf) {
                        missionLabelContainer.SetActive(false);
                    }
                }
            }
            else {
                // Unity destroys the object at the end of the frame, so the line groups and event
                // handlers after this call are still cleaned up.
                UnityEngine.Object.Destroy(gameObject);
                aiLines.destroy();
                pulseLines.destroy();
                verticalLines.destroy();
                deregisterEvents();
            }
        }

        void initPulse() {
            pulseStart = Time.time;
            pulseEnd = Time.time + pulseDuration;
        }

        /// <summary>
        /// For every segment between consecutive points of every order polyline, this draws a short
        /// three-point piece centred at the pulse's progress along that segment. Example: 0.25 s
        /// into a 0.5 s pulse gives pulseScale 0.5, so the piece runs from 40% to 60% of each
        /// segment's length. Once the pulse has ended, the group is still given empty lists.
        /// </summary>
        void updatePulse() {
            List<List<Vector3>> newLines = new List<List<Vector3>>();
            List<Color> pulseColors = new List<Color>();

            if (Time.time < pulseEnd) {
                float pulseScale = (Time.time - pulseStart) / pulseDuration;
                float startPulseScale = Mathf.Max(pulseScale - pulseSize, 0);
                float endPulseScale = Mathf.Min(pulseScale + pulseSize, 1);
                for (int j = 0; j < lineVectors.Count; j++) {
                    for (int i = 0; i < lineVectors[j].Count; i++) {
                        // A segment needs a previous point, so the first point of each polyline
                        // only serves as the start of the next segment.
                        if (i > 0) {
                            float lineSize = Vector3.Distance(lineVectors[j][i - 1], lineVectors[j][i]);
                            Vector3 pulseStartPos = Vector3.MoveTowards(lineVectors[j][i-1], lineVectors[j][i],lineSize*startPulseScale);
                            Vector3 pulseScalePos = Vector3.MoveTowards(lineVectors[j][i-1], lineVectors[j][i],lineSize*pulseScale);
                            Vector3 pulseEndPos = Vector3.MoveTowards(lineVectors[j][i-1], lineVectors[j][i],lineSize*endPulseScale);
                            newLines.Add(new List<Vector3>() {pulseStartPos, pulseScalePos, pulseEndPos});
                            pulseColors.Add(Colors.pulse);
                        }
                    }
                }
            }

            pulseLines.createLinesFromVector3(newLines, pulseColors, null);
        }

        /// <summary>
        /// Ships that carry wormhole traffic and have a jump destination are labelled with the
        /// destination's name instead of their own.
        /// </summary>
        public void setOps(OperationsControl ops) {
            this.ops = ops;
            if (ops.wormholeTraffic != null && ops.jumpsTo != null) {
                nameText.text = ops.jumpsTo.name;
            }
            else {
                nameText.text = ops.databaseShip.getName();
            }

            h = this.ops.getHullObject();
            // Called directly with null arguments, the same handler the selection group event
            // uses.
            setGroupNumber(null, null);
            updateVeterancy();
        }

        void updateVeterancy() {
            cachedVeterancyData = ops.databaseShip.shipStock.veterancyData;
            detailedRankImage.sprite = Service<IconService>.GetInstance().getRankIcon(ops.databaseShip.shipStock.veterancyData.rankIndex);

        }

        /// <summary>
        /// findSelectionGroup returns -1 when the ship is in no group. In that case all three
        /// number fields are blanked.
        /// </summary>
        public void setGroupNumber(object sender, GameEventArgs e) {
            int groupIndex = ShipSelection.findSelectionGroup(ops);
            if (groupIndex == -1) {
                detailedGroupNumber.text="";
                simpleGroupNumber.text="";
                tinyGroupNumber.text="";
            }
            else {
                string groupNumer=groupIndex.ToString();
                detailedGroupNumber.text=groupNumer;
                simpleGroupNumber.text=groupNumer;
                tinyGroupNumber.text=groupNumer;
            }
        }

        public void setMouse(bool mouseStatus) {
            isActiveFromMouse = mouseStatus;
        }

        /// <summary>
        /// While the mouse is in move mode, a ship whose height differs from the selection's
        /// average height by more than 2 units gets a vertical line from itself to that height. A
        /// small flat circle in the xz plane marks where the line ends.
        /// </summary>
        public void updateVerticalLines() {
            if (MousePointer.mouseMode == MouseModes.Move && Mathf.Abs(ShipSelection.averageSelectionPosition.y - ops.gameObject.transform.position.y) > 2f) {
                verticalLines.enable(true);
                Vector3 tempVec = new Vector3(ops.gameObject.transform.position.x, ShipSelection.averageSelectionPosition.y, ops.gameObject.transform.position.z);
                List<List<Vector3>> tempList = new List<List<Vector3>>() {
                    new List<Vector3>() {tempVec, ops.gameObject.transform.position},
                    FlatCircle.getCoords(tempVec, 4f, Vector3.zero, 4, FlatCircle.Plane.xz)
                };
                verticalLines.createLinesFromVector3(tempList, new List<Color>() {Colors.verticalPiePlateIndicator, Colors.verticalPiePlateIndicator }, null);
            }
            else {
                verticalLines.enable(false);
            }

        }

        /// <summary>
        /// Chooses the panel level and order-line visibility from flight mode, hover and selection.
        /// Ships of any other flight mode are left in their current state, apart from the
        /// behind-camera check at the end.
        /// </summary>
        public void updateSelectedState() {
            // check if this ship is behind the camera, in which case we don't need to display it at all.
            float dist = Vector3.Dot(ops.gameObject.transform.position - GameManager.mainCamera.transform.position, GameManager.mainCamera.transform.forward);
            if (ops.databaseShip.shipData.flightMode == FlightModes.CapitalShip) {
                if (isActiveFromMouse) {
                    info_detailed(true);
                    info_simple(false);
                    info_tiny(false);
                    info_line(true);
                }
                else if (ShipSelection.selectedShipOps.Contains(ops)) {
                    info_detailed(false);
                    info_simple(true);
                    info_tiny(false);
                    // Lines stay for linesStayAfterOrderFor seconds after the most recent order,
                    // for example until 2 s after an order given at time 10.
                    if (ShipUIManager.mostRecentOrder + linesStayAfterOrderFor > Time.time) {
                        info_line(true);
                    }
                    else {
                        info_line(false);
                    }
                }
                else {
                    info_detailed(false);
                    info_simple(false);
                    info_tiny(false);
                    info_line(false);
                }
            }
            else if (ops.databaseShip.shipData.flightMode == FlightModes.Fighter) {
                if (isActiveFromMouse) {
                    // A hovered fighter in its own squadron gets the detailed panel and lines. A
                    // lone fighter gets only the tiny panel, and its line state is not changed.
                    if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron) ) {
                        info_detailed(true);
                        info_simple(false);
                        info_tiny(false);
                        info_line(true);
                    }
                    else {
                        info_detailed(false);
                        info_simple(false);
                        info_tiny(true);
                    }

                } else if (ShipSelection.selectedShipOps.Contains(ops)) {
                    // A selected fighter shows the simple panel only when its squadron has more
                    // than one member. Otherwise it falls back to the tiny panel.
                    if (ops.formationNode.isAssignedToOwnFormation(FormationType.Squadron) && ops.formationNode.getMyFormation(FormationType.Squadron).getCount()>1) {
                        info_detailed(false);
                        info_simple(true);
                        info_tiny(false);
                        if (ShipUIManager.mostRecentOrder + linesStayAfterOrderFor > Time.time) {
                            info_line(true);
                        }
                        else {
                            info_line(false);
                        }
                    }
                    else {
                        info_detailed(false);
                        info_simple(false);
                        info_tiny(true);
                    }
                } else {
                    info_detailed(false);
                    info_simple(false);
                    info_tiny(false);
                    info_line(false);
                }
            }

            // This runs last so it overrides any panel chosen above. The line groups keep whatever
            // state was set.
            if (dist < 0) {
                info_detailed(false);
                info_simple(false);
                info_tiny(false);
            }
        }

        void updateOrderLines() {
            updateLineScale();
            resetOrderUI(null, null);
        }

        /// <summary>
        /// Serves both as the Order event handler and as the per-frame redraw. A null event comes
        /// from updateOrderLines, and events for other ships are ignored.
        /// </summary>
        void resetOrderUI(object sender, GameEventArgs e) {
            if (e == null || e.ops == ops) {
                // check for move vector...
                Color col = Color.white;
                // With no attack action, the single move path from the pather becomes the only
                // polyline. Otherwise each attack vector list is drawn in the attack colour.
                if (ops.aiControl.state.attackAction == AttackActions.None) {
                    List<Vector3> temp = ops.aiControl.pather.getAIVectors();
                    lineVectors = new List<List<Vector3>>() {temp};
                    col = Colors.move;
                }
                else {
                    lineVectors = ops.aiControl.pather.getAIAttackVectors();
                    col = Colors.attack;
                }

                List<Color> colors = new List<Color>();
                List<float> scaleList = new List<float>();

                // Every polyline gets the same blended colour and growth scale, so a new order's
                // lines start white and short and reach full colour and length after lineColorTime
                // and lineGrowTime.
                Color orderLineColor = Color.Lerp(Color.white, col, lineColorScale);
                for (int i = 0; i < lineVectors.Count; i++) {
                    
                    colors.Add(orderLineColor);
                    scaleList.Add(lineScale);
                }
                aiLines.createLinesFromVector3(lineVectors, colors, scaleList);
            }
        }

        //*
        //--------------------------------------------------------------
        //					TOGGLES
        //--------------------------------------------------------------
        //*

        #region toggles
        public void info_detailed(bool status) {
            // SetActive is called only on a real change, so calling this every frame has no effect
            // when the state already matches.
            if (detailed.activeSelf != status) {
                detailed.SetActive(status);
            }
        }

        public void info_simple(bool status) {
            if (simple.activeSelf != status) {
                simple.SetActive(status);
            }
        }

        public void info_tiny(bool status) {
            if (tiny.activeSelf != status) {
                tiny.SetActive(status);
            }
        }

        /// <summary>
        /// The move and pulse lines are toggled together. The vertical height marker is managed
        /// separately by updateVerticalLines.
        /// </summary>
        public void info_line(bool status) {
            aiLines.enable(status);
            pulseLines.enable(status);

        }

        /// <summary>
        /// The tiny panel does not count as active.
        /// </summary>
        public bool isActive() {
            return (detailed.activeSelf || simple.activeSelf);
        }

        /// <summary>
        /// Reports only the AI order line group's state, which info_line sets together with the
        /// pulse lines.
        /// </summary>
        public bool isActiveLines() {
            return aiLines.isActive();
        }
        #endregion


    }
}
