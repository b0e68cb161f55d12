/*
 * Drives a Unity orbit camera that circles an invisible focus point, and hands the camera to a
 * PlayableDirector for cutscenes. Each LateUpdate runs one of two modes. In gameplay mode the
 * focus point moves toward the average of the targets or by keyboard and mouse, follower copies of
 * position, rotation and distance ease toward those goals, and the camera is placed from the
 * followers. While the director plays, the update only keeps the cutscene tracker on its parent.
 * Setters named Instant write both the goal and its follower, so no easing happens; state can be
 * exported and imported, with targets stored by ship reference name.
 */
using System.Collections.Generic;
using JALNERO;
using JALNERO.Core;
using JALNERO.Core.DFScript.Missions.Conditions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GBInput;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical.AnimationTools;
using JALNERO.Core.Tactical.Ship;
using static JALNERO.Data.GameState.StateData.TacticalStateData;
using UnityEngine;
using UnityEngine.Playables;

public class CameraPosition : MonoBehaviour, IGameState<CameraStateData>
{
    public bool ignoreFocusSetting;
    [Header("State")]
    public List<GameObject> targetObject = new List<GameObject>();

    /// <summary>
    /// Goal orbit angles in degrees: x is pitch, held within ±85 by doRotationAboutPoint, and y is
    /// yaw; only the yaw is applied to the focus point object itself.
    /// </summary>
    public Vector3 cameraFocusPointRotation = Vector3.zero;

    /// <summary>
    /// Goal distance from the focus point; cameraDistanceFollower eases toward it and
    /// enforceDistances clamps it to the minimum and maximum limits.
    /// </summary>
    public float cameraDistance = 100f;

    /// <summary>
    /// When true, the scroll wheel changes the field of view toward cameraTargetFov instead of
    /// changing the distance.
    /// </summary>
    public bool zoomCamera;

    [Header("Settings")] public bool manageInputs;
    public bool respectMouseOverGuiIfManaged;
    public bool rotationOn;
    public bool verticalMoveOn;
    /// <summary>
    /// When true, keyboard panning moves the focus point in its own yaw-only frame; when false it
    /// moves along the camera's right and forward, which include pitch.
    /// </summary>
    public bool moveOnWorldAxis = true;

    private float movementSpeed = 800f;
    private float movementSpeedMouse = 160f;
    private float movementSpeedFastMultiplier = 4f;
    private float movementSpeedGlobalMultiplier = 1f;
    private float turnSpeed = 0.5f;
    private float zoomSpeed = 120f;

    public float maximumCameraDistance = 1000f;
    public float minimumCameraDistance = 10f;

    public float minCameraFov = 16f;
    public float maxCameraFov = 70f;

    /// <summary>
    /// How far the focus point jumped to the target average this frame; it speeds up
    /// cameraFocusPointFollower so fast targets are not left behind.
    /// </summary>
    public float cameraFocusPointSpeed;
    public Vector3 cameraFocusPointFollower;
    public Quaternion cameraFocusRotationFollower;

    /// <summary>
    /// Bounding box corners of the targets, rebuilt by setLockDistance.
    /// </summary>
    [Header("Dynamic")] public Vector3 targetsMin = Vector3.zero;
    public Vector3 targetsMax = Vector3.zero;

    public float cameraDistanceFollower = 100f;
    public bool controlCameraDistance;

    public GameObject cameraFocusPoint;
    public GameObject cameraPitchReference;
    public float cameraTargetFov = 60f;
    public bool isTravelling;

    private Vector3 storedCameraPos = Vector3.zero;
    private Quaternion storedCameraRotation = Quaternion.identity;

    public void setIgnoreFocusSetting(bool newFocus)
    {
        ignoreFocusSetting = newFocus;
    }

    public void setCameraDistanceLimits(float min, float max)
    {
        minimumCameraDistance = min;
        maximumCameraDistance = max;
    }

    public void setCameraMovementSpeedMultiplier(float m)
    {
        movementSpeedGlobalMultiplier = m;
    }

    public void switchToFirstPersonPivot()
    {
        // With the distance at 0 and the focus point on the camera, rotating turns the view in
        // place rather than orbiting, and scrolling changes the field of view.
        moveOnWorldAxis = false;
        zoomCamera = true;
        clearCameraFocus();
        cameraDistance = 0f;
        cameraFocusPoint.transform.position = transform.position;
        transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Targets are saved by their ship stock reference name, so only targets that carry an
    /// OperationsControl are written and others are dropped.
    /// </summary>
    public CameraStateData exportStateData()
    {
        CameraStateData csd = new CameraStateData();

        csd.cameraDistance = cameraDistance;
        csd.cameraFocusPointRotation = cameraFocusPointRotation;
        csd.cameraFocusPosition = cameraFocusPoint.transform.position;
        csd.minimumCameraDistance = minimumCameraDistance;
        csd.maximumCameraDistance = maximumCameraDistance;
        csd.moveOnWorldAxis = moveOnWorldAxis;
        csd.zoomCamera = zoomCamera;
        csd.cameraFov = thisCamera.fieldOfView;

        OperationsControl ops = null;

        for (int i = 0; i < targetObject.Count; i++)
        {
            ops = targetObject[i].GetComponent<OperationsControl>();
            if (ops != null)
            {
                csd.targetObject.Add(ops.databaseShip.shipStock.refName);
            }
        }

        return csd;
    }

    /// <summary>
    /// Followers are left as they are, so after import the gameplay update eases the camera toward
    /// the restored pose. Reference names with no matching ShipStock are skipped.
    /// </summary>
    public void importStateData(CameraStateData csd)
    {
        cameraDistance = csd.cameraDistance;
        cameraFocusPointRotation = csd.cameraFocusPointRotation;
        cameraFocusPoint.transform.position = csd.cameraFocusPosition;
        minimumCameraDistance = csd.minimumCameraDistance;
        maximumCameraDistance = csd.maximumCameraDistance;
        zoomCamera = csd.zoomCamera;
        thisCamera.fieldOfView = csd.cameraFov;
        cameraTargetFov = csd.cameraFov;

        ShipStock ss = null;

        targetObject.Clear();

        for (int i = 0; i < csd.targetObject.Count; i++)
        {
            ss = ShipStock.findByRefName(csd.targetObject[i]);

            if (ss != null)
            {
                targetObject.Add(ss.ops.gameObject);
            }
        }
    }

    private Camera thisCamera;
    private PlayableDirector playableDirector;
    private Animator animator;

    private bool cutscenePlaying;
    private GameObject cutsceneParentTracker;
    private Transform cutsceneParent;
    private bool cutsceneSkipTime;

    /// <summary>
    /// Creates the focus point and makes sure a PlayableDirector and Animator exist, with
    /// playOnAwake off so cutscenes start only through playCutscene.
    /// </summary>
    private void Awake()
    {
        thisCamera = GetComponent<Camera>();

        createFocusPoint();

        cameraTargetFov = thisCamera.fieldOfView;

        playableDirector = gameObject.GetComponent<PlayableDirector>();
        if (playableDirector == null)
        {
            playableDirector = gameObject.AddComponent<PlayableDirector>();
        }

        playableDirector.playOnAwake = false;

        animator = gameObject.GetComponent<Animator>();
        if (animator == null)
        {
            animator = gameObject.AddComponent<Animator>();
        }
        
        // The tracker is a root object the camera is parented to during cutscenes, so moving it
        // carries the whole camera.
        cutsceneParentTracker = new GameObject();
        cutsceneParentTracker.name = "Cutscene Parent Tracker";
        cutsceneParentTracker.transform.SetParent(transform);
        cutsceneParentTracker.transform.SetParent(null);
    }

    public bool isCutscenePlaying()
    {
        return cutscenePlaying;
    }

    /// <summary>
    /// The tracker is first reset to the origin; with no args.parent it stays there, so the scene
    /// plays in world space.
    /// </summary>
    public void playCutscene(CutsceneArgs args)
    {
        resetCutsceneTracker();
        storeCameraState();
        cutsceneParent = null;
        if (args.parent != null)
        {
            cutsceneParent = args.parent.transform;
        }

        cutsceneSkipTime = args.skipTime;

        if (!args.parentForWholeScene)
        {
            //Parent was defined, but we were told not to parent the whole scene
            //Track position of the parent instead
            updateCutsceneTracker();
            // Clearing the parent after one update stops gameCutsceneModeUpdate from following it,
            // which leaves the tracker fixed at the parent's starting pose; with
            // parentForWholeScene set, the tracker follows the parent every frame.
            cutsceneParent = null;
        }

        transform.SetParent(cutsceneParentTracker.transform);

        DFAnimationScene.configure(args, playableDirector, gameObject);

        // LateUpdate notices when the director leaves the Playing state and calls exitCutscene
        // itself.
        playableDirector.Play();
        cutscenePlaying = true;
    }

    /// <summary>
    /// Called by LateUpdate when the director stops, or directly with interrupt set to cut playback
    /// short.
    /// </summary>
    public void exitCutscene(bool interrupt = false)
    {
        //Unparent at the end of the cutscene
        transform.SetParent(null);

        restoreCameraState();

        double diff = 0f;

        if (interrupt)
        {
            // Remaining time in seconds when cut short: a 12 s asset interrupted at 9 s gives 3,
            // while a natural end reports 0. The value goes to the cutscene-ended event along with
            // the skip flag.
            diff = playableDirector.playableAsset.duration - playableDirector.time;
        }

        // A binding may be a GameObject or an Animator; either way, a bound ship's
        // OperationsControl has its animation override turned off so it returns to normal control.
        foreach (PlayableBinding pb in playableDirector.playableAsset.outputs)
        {
            var obj = playableDirector.GetGenericBinding(pb.sourceObject);

            if (obj is GameObject)
            {
                OperationsControl ops = ((GameObject)obj).GetComponent<OperationsControl>();
                if (ops != null)
                {
                    ops.deactivateAnimationOverride();
                }
            }
            else if (obj is Animator)
            {
                OperationsControl ops = ((Animator)obj).gameObject.GetComponent<OperationsControl>();
                if (ops != null)
                {
                    ops.deactivateAnimationOverride();
                }
            }
        }

        playableDirector.playableAsset = null;

        cutscenePlaying = false;

        // Zeroes cameraFocusPointSpeed for this frame, so the follower glides from the restored
        // pose toward the targets instead of jumping.
        targetHasBeenSetThisFrame = true;
        
        Service<SupervisorService>.GetInstance().events.FireCutsceneEnded(diff, cutsceneSkipTime);
        Debug.Log(diff);
    }

    private void storeCameraState()
    {
    }

    private void restoreCameraState()
    {
        Debug.Log(transform.rotation.eulerAngles);
        Debug.Log(cameraFocusPointRotation);

        // The rotation follower is set to the camera's rotation turned round to face back along the
        // orbit, and the distance follower to 0, so gameplay smoothing starts from the camera's last pose.
        cameraFocusRotationFollower = transform.rotation * Quaternion.Euler(0f, 180f, 0f);
        cameraFocusPointFollower = transform.position;
        cameraDistanceFollower = 0;
    }

    /// <summary>
    /// Maps 0 to the minimum and 1 to the maximum distance; with limits 10 and 1000, 0.5 gives 10 +
    /// 990 × 0.5 = 505. Values outside 0 to 1 are later clamped by enforceDistances.
    /// </summary>
    public void setCameraDistanceByFraction(float distance)
    {
        cameraDistance = ((maximumCameraDistance - minimumCameraDistance) * distance) + minimumCameraDistance;
    }

    /// <summary>
    /// Writing the follower as well skips the easing, so the camera jumps to this distance on the
    /// next update.
    /// </summary>
    public void setCameraDistanceInstant(float distance)
    {
        cameraDistanceFollower = distance;
        cameraDistance = distance;
    }

    /// <summary>
    /// Only the goal changes, so cameraFocusPointFollower eases to it over the following frames.
    /// </summary>
    public void setCameraPosition(Vector3 position)
    {
        cameraFocusPoint.transform.position = position;
    }

    public void setCameraPositionInstant(Vector3 position)
    {
        cameraFocusPoint.transform.position = position;
        cameraFocusPointFollower = position;
    }

    public void setCameraRotationInstant(Vector3 rotation)
    {
        cameraFocusPoint.transform.eulerAngles = rotation;
        cameraFocusPointRotation = rotation;
    }
    
    /// <summary>
    /// Raises the group-focus camera event, then hands the ships' GameObjects to the list overload.
    /// </summary>
    public void setCameraFocus(List<OperationsControl> targetOps)
    {
        Service<SupervisorService>.GetInstance().events.FireCameraAction(targetOps, CameraActionType.ItemGroupFocus);
        List<GameObject> objs = new List<GameObject>();
        for (int i = 0; i < targetOps.Count; i++)
        {
            objs.Add(targetOps[i].gameObject);
        }

        setCameraFocus(objs);
    }
    
    public void setCameraFocus(List<GameObject> target)
    {
        // Copies the list so later changes by the caller don't alter the targets; the flag keeps
        // the focus point's jump to the new average from speeding up the follower this frame.
        targetObject = new List<GameObject>(target);

        targetHasBeenSetThisFrame = true;
    }

    public void clearCameraFocus()
    {
        targetObject.Clear();
    }

    /// <summary>
    /// Sets the minimum distance to the larger of 10 and the biggest target ship radius, plus the
    /// diagonal of the targets' bounding box, and pushes the goal distance out to it. Two ships of
    /// radius 30 at (0,0,0) and (30,0,40) give 30 + 50 = 80; with no targets the result is 10. It
    /// runs each gameplay frame unless focus is ignored, so it overrides the minimum set by
    /// setCameraDistanceLimits.
    /// </summary>
    public void setLockDistance()
    {
        targetsMin = Vector3.zero;
        targetsMax = Vector3.zero;
        minimumCameraDistance = 10f;
        lockDistanceMinRadius = 10f;

        for (int i = 0; i < targetObject.Count; i++)
        {
            // Seeding from the first target keeps the box from always including the origin.
            if (i == 0)
            {
                targetsMin = targetObject[i].transform.position;
                targetsMax = targetObject[i].transform.position;
            }

            targetsMin = Vector3.Min(targetsMin, targetObject[i].transform.position);
            targetsMax = Vector3.Max(targetsMax, targetObject[i].transform.position);

            // For targets with OperationsControl, the ship radius sets the floor.
            targetOps = targetObject[i].GetComponent<OperationsControl>();

            if (targetOps != null && lockDistanceMinRadius < targetOps.shipData.radius)
            {
                lockDistanceMinRadius = targetOps.shipData.radius;
            }
        }

        lockDistanceMinRadius += Vector3.Distance(targetsMin, targetsMax);

        if (lockDistanceMinRadius > cameraDistance)
        {
            cameraDistance = lockDistanceMinRadius;
        }
        minimumCameraDistance = lockDistanceMinRadius;
    }

    /// <summary>
    /// Called after the camera has been placed, so a clamp only shows as the distance follower
    /// eases to it on later frames.
    /// </summary>
    public void enforceDistances()
    {
        if (cameraDistance > maximumCameraDistance)
        {
            cameraDistance = maximumCameraDistance;
        }
        else if (cameraDistance < minimumCameraDistance)
        {
            cameraDistance = minimumCameraDistance;
        }
    }

    /// <summary>
    /// Moves the focus point straight to the average of the surviving targets and records how far
    /// it jumped. With no targets, or with focus ignored, the speed is 0 and the point stays where
    /// panning left it.
    /// </summary>
    public void updateFocusPointPosition()
    {
        if ((targetObject.Count > 0) && !ignoreFocusSetting)
        {
            targetPositionTotal = Vector3.zero;

            // Removing destroyed objects first keeps them out of the sum and makes the divisor
            // equal the live count.
            targetObject.RemoveAll(item => item == null);

            for (int i = 0; i < targetObject.Count; i++)
            {
                targetPositionTotal = targetPositionTotal + targetObject[i].transform.position;
            }

            targetPositionAverage = targetPositionTotal / (float) targetObject.Count;

            cameraFocusPointSpeed = Vector3.Distance(cameraFocusPoint.transform.position, targetPositionAverage);

            cameraFocusPoint.transform.position = targetPositionAverage;
        }
        else
        {
            cameraFocusPointSpeed = 0;
        }
        if (targetHasBeenSetThisFrame)
        {
            cameraFocusPointSpeed = 0;
        }
    }

    private Vector3 targetPositionAverage = Vector3.zero;
    private Vector3 targetPositionTotal = Vector3.zero;
    private float lockDistanceMinRadius = 10f;

    /// <summary>
    /// The focus point is a separate root object rather than a child, so it moves independently of
    /// the camera; a zero rotation defaults to 45 degrees of yaw.
    /// </summary>
    private void createFocusPoint()
    {
        cameraFocusPoint = new GameObject();
        cameraFocusPoint.name = "Camera Focus Point";
        if (cameraFocusPointRotation == Vector3.zero)
        {
            cameraFocusPointRotation = new Vector3(0f, 45, 0f);
        }
    }

    /// <summary>
    /// Runs after the other updates, so targets have already moved before the camera follows them.
    /// If the director has stopped while cutscenePlaying is still set, exitCutscene runs once and
    /// the gameplay update follows in the same frame. The set-this-frame flag is cleared last, so
    /// it covers exactly one update.
    /// </summary>
    private void LateUpdate()
    {
        if (playableDirector.state != PlayState.Playing)
        {
            if (cutscenePlaying)
            {
                exitCutscene();
            }

            gamePlayModeUpdate();
        }
        else
        {
            gameCutsceneModeUpdate();
        }

        targetHasBeenSetThisFrame = false;
    }

    void gamePlayModeUpdate()
    {
        targetObject.RemoveAll(item => item == null);

        // Fewer than two targets turns controlCameraDistance off.
        if (targetObject.Count < 2)
        {
            if (controlCameraDistance)
            {
                controlCameraDistance = false;
            }
        }

        if (!ignoreFocusSetting)
        {
            updateFocusPointPosition();
        }

        if (manageInputs)
        {
            // A drag already in progress keeps reading the buttons even over the GUI, so releasing
            // there still ends it. The left button rotates and the right button moves the focus
            // point; each release raises the matching event.
            if ((respectMouseOverGuiIfManaged && !GBInputManager.isOverGUI) || (!respectMouseOverGuiIfManaged) ||
                rotationOn || verticalMoveOn)
            {
                if (Input.GetKey(KeyCode.Mouse0))
                {
                    rotationOn = true;
                }
                else
                {
                    rotationOn = false;
                }

                if (Input.GetKey(KeyCode.Mouse1))
                {
                    verticalMoveOn = true;
                }
                else
                {
                    verticalMoveOn = false;
                }

                if (Input.GetKeyUp(KeyCode.Mouse0))
                {
                    Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Rotate);
                }

                if (Input.GetKeyUp(KeyCode.Mouse1))
                {
                    Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.VerticalStrafe);
                }
            }
        }

        // Closes 8 × dt of the gap each frame, which at 50 fps is 16% per frame.
        cameraDistanceFollower = Mathf.Lerp(cameraDistanceFollower, cameraDistance, 8f * Time.unscaledDeltaTime);

        //Use position poll to determine if camera looking at point should snuggle up to it during rapid movements
        distanceToLerp = Mathf.Max(10 * Time.unscaledDeltaTime, (10 + cameraFocusPointSpeed) * Time.unscaledDeltaTime);

        cameraFocusPointFollower = Vector3.Lerp(cameraFocusPointFollower, cameraFocusPoint.transform.position, distanceToLerp);

        cameraFocusRotationFollower = Quaternion.Slerp(cameraFocusRotationFollower,
            Quaternion.Euler(cameraFocusPointRotation), 10 * Time.unscaledDeltaTime);

        if (rotationOn)
        {
            doRotationAboutPoint();
        }

        // The focus point keeps only the yaw, so world-axis panning stays level whatever the
        // pitch.
        cameraFocusPoint.transform.rotation = Quaternion.Euler(0, cameraFocusPointRotation.y, 0);

        if (verticalMoveOn)
        {
            doVerticalMove();
        }

        // Scaled by the current distance, so a notch moves a fixed fraction of it: wheel 0.1 at
        // distance 100 and dt 0.02 gives -0.1 × 100 × 120 × 0.02 = -24. Positive values zoom out.
        scrollWheelInput = -Input.GetAxis("Mouse ScrollWheel") * (cameraDistance * zoomSpeed * Time.unscaledDeltaTime);

        if (scrollWheelInput > 0)
        {
            controlCameraDistance = false;
        }

        if (!ignoreFocusSetting)
        {
            setLockDistance();
        }

        if (!zoomCamera)
        {
            if ((scrollWheelInput < 0 || scrollWheelInput > 0) &&
                !GBInputManager.isOverGUI)
            {
                cameraDistance += scrollWheelInput;
                Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Zoom);
            }
        }
        else
        {
            // In zoom mode the same value shifts the target field of view, which is clamped to its
            // range; the lens then eases there at 3 × dt.
            cameraTargetFov += scrollWheelInput;

            cameraTargetFov = Mathf.Clamp(cameraTargetFov, minCameraFov, maxCameraFov);

            thisCamera.fieldOfView = Mathf.Lerp(thisCamera.fieldOfView, cameraTargetFov, (Time.unscaledDeltaTime * 3));
        }

        // Places the camera at the eased focus point, turns it to the eased orbit angles, backs it
        // out along its own z by the eased distance, then turns it to face the point.
        transform.position = cameraFocusPointFollower;
        transform.rotation = cameraFocusRotationFollower;

        transform.Translate(0, 0, cameraDistanceFollower);
        transform.LookAt(cameraFocusPointFollower);

        enforceDistances();

        // Zeroes any roll left by LookAt.
        transform.eulerAngles = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0f);

        // Base pan speed, times four while ScrollFast is held, times the global multiplier; at 800
        // this pans 16 units in a 0.02 s frame.
        finalMovementSpeed = movementSpeed;

        if (GBInputManager.get("ScrollFast"))
        {
            finalMovementSpeed *= movementSpeedFastMultiplier;
        }

        finalMovementSpeed *= movementSpeedGlobalMultiplier;

        if (GBInputManager.get("ScrollUp"))
        {
            if (moveOnWorldAxis)
            {
                cameraFocusPoint.transform.Translate(0, 0, Time.unscaledDeltaTime * -finalMovementSpeed);
            }
            else
            {
                cameraFocusPoint.transform.position +=
                    -transform.forward * (Time.unscaledDeltaTime * -finalMovementSpeed);
            }

            // Any keyboard pan drops the targets, so the focus point stays where the user moved
            // it.
            clearCameraFocus();
            Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Strafe);
        }
        else if (GBInputManager.get("ScrollDown"))
        {
            if (moveOnWorldAxis)
            {
                cameraFocusPoint.transform.Translate(0, 0, Time.unscaledDeltaTime * finalMovementSpeed);
            }
            else
            {
                cameraFocusPoint.transform.position += transform.forward *
                                                       (Time.unscaledDeltaTime * -finalMovementSpeed);
            }

            clearCameraFocus();
            Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Strafe);
        }

        if (GBInputManager.get("ScrollLeft"))
        {
            if (moveOnWorldAxis)
            {
                cameraFocusPoint.transform.Translate(Time.unscaledDeltaTime * finalMovementSpeed, 0, 0);
            }
            else
            {
                cameraFocusPoint.transform.position +=
                    transform.right * (Time.unscaledDeltaTime * -finalMovementSpeed);
            }

            clearCameraFocus();
            Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Strafe);
        }
        else if (GBInputManager.get("ScrollRight"))
        {
            if (moveOnWorldAxis)
            {
                cameraFocusPoint.transform.Translate(Time.unscaledDeltaTime * -finalMovementSpeed, 0, 0);
            }
            else
            {
                cameraFocusPoint.transform.position += -transform.right *
                                                       (Time.unscaledDeltaTime * -finalMovementSpeed);
            }

            clearCameraFocus();
            Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Strafe);
        }
    }

    void gameCutsceneModeUpdate()
    {
        updateCutsceneTracker();
    }

    /// <summary>
    /// Called at cutscene start so a previous parent's pose does not carry over.
    /// </summary>
    void resetCutsceneTracker()
    {
        cutsceneParentTracker.transform.position = Vector3.zero;
        cutsceneParentTracker.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Copies the parent's pose onto the tracker; with no parent it does nothing.
    /// </summary>
    void updateCutsceneTracker()
    {
        if (cutsceneParent != null)
        {
            cutsceneParentTracker.transform.position = cutsceneParent.position;
            cutsceneParentTracker.transform.rotation = cutsceneParent.rotation;
        }
    }

    private bool targetHasBeenSetThisFrame;

    /// <summary>
    /// Mouse movement times turnSpeed turns the goal angles. Pitch stays within ±85 degrees, so the
    /// camera never reaches straight above or below the point, where LookAt would lose its up
    /// direction.
    /// </summary>
    public void doRotationAboutPoint()
    {
        horizontalRotation = turnSpeed * Input.GetAxis("Mouse X");
        verticalRotation = turnSpeed * Input.GetAxis("Mouse Y");
        cameraFocusPointRotation.x -= verticalRotation;
        cameraFocusPointRotation.y += horizontalRotation;
        if (cameraFocusPointRotation.x > 85f)
        {
            cameraFocusPointRotation.x = 85f;
        }
        else if (cameraFocusPointRotation.x < -85f)
        {
            cameraFocusPointRotation.x = -85f;
        }
    }

    /// <summary>
    /// Moves the focus point in its yaw-only frame by mouse movement scaled by 160 and the global
    /// multiplier, and drops the targets; this happens only when both mouse axes report movement.
    /// </summary>
    public void doVerticalMove()
    {
        horizontalMove = movementSpeedMouse * Input.GetAxis("Mouse X") * movementSpeedGlobalMultiplier;
        verticalMove = movementSpeedMouse * Input.GetAxis("Mouse Y") * movementSpeedGlobalMultiplier;
        if (horizontalMove != 0 && verticalMove != 0)
        {
            cameraFocusPoint.transform.Translate(Time.unscaledDeltaTime * horizontalMove,
                Time.unscaledDeltaTime * verticalMove, 0);
            clearCameraFocus();
        }
    }

    private JALNERO.Core.Tactical.Ship.OperationsControl targetOps;
    private float finalMovementSpeed = 0f;
    private float scrollWheelInput = 0f;
    private float horizontalRotation;
    private float verticalRotation;
    private float horizontalMove;
    private float verticalMove;
    private float distanceToLerp;
}
