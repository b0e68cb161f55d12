/*
 * Acts as a central hub that passes game-wide notifications from the code that detects a change to
 * any code listening for it, covering campaign and mission scripting, cutscenes, camera, ships and
 * orders, starmap travel, faction resources, modals, tutorials and UI. Nearly every notification
 * has the same shape: a public Fire method builds a new arguments object, copies its parameters
 * into it, and hands it to a protected virtual On method, which raises the matching event only
 * when it has subscribers. FireTacticalReady is the exception, because it raises its event with
 * null arguments. Handlers run synchronously inside the Fire call, in the order they were added,
 * so an exception from one handler reaches the caller and skips the handlers after it. The class
 * holds no fields besides the event delegates, so no state carries over from one firing to the
 * next.
 */
using JALNERO.Core.Campaign.Notifications;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Conditions;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Data;
using JALNERO.Tactical.UI.Modals;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.Tactical.TacticalNotifications;
using JALNERO.Data.DFScript;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;

#nullable enable
namespace JALNERO.Core.Events
{
    using Campaign = JALNERO.Core.DFScript.Campaigns.Campaign;

    /// <summary>
    /// Derives from Service&lt;GameEvents&gt;. Events belong to an instance, so producers and
    /// subscribers must both reach the same GameEvents object for a notification to arrive. A
    /// handler that calls another Fire method runs that second event to completion before its own
    /// event moves on to the next handler.
    /// </summary>
    public class GameEvents : Service<GameEvents>
    {
        #region campaign

        #region campaign conditions

        /// <summary>
        /// Triggers a CampaignConditionStateChange event.
        /// </summary>
        public void FireCampaignConditionStateChange(ICampaignCondition campaignCondition)
        {
            // Each firing gets a fresh arguments object, so a handler that keeps or changes it
            // cannot affect the data seen by a later firing.
            CampaignConditionArgs e = new CampaignConditionArgs();
            e.campaignCondition = campaignCondition;
            // The call goes through the virtual On method rather than invoking the event directly.
            // A derived class that overrides OnCampaignConditionStateChange can therefore see,
            // change or suppress every firing; the same holds for each On method below.
            OnCampaignConditionStateChange(e);
        }

        /// <summary>
        /// Event raised when the state of an ICampaignCondition is changed.
        /// </summary>
        public event EventHandler<CampaignConditionArgs>? CampaignConditionStateChange;
        /// <summary>
        /// With no subscribers, the null-conditional invoke makes the firing a no-op. The delegate
        /// is read once per call, so handlers added or removed while it runs take effect from the
        /// next firing.
        /// </summary>
        protected virtual void OnCampaignConditionStateChange(CampaignConditionArgs e) => CampaignConditionStateChange?.Invoke(this, e);

        #endregion

        #region campaign updates

        /// <summary>
        /// The campaign parameter is nullable and is passed through unchecked, so
        /// CampaignStateChange handlers must accept a null campaign.
        /// </summary>
        public void FireCampaignStateChange(Campaign? campaign)
        {
            CampaignArgs e = new CampaignArgs();
            e.campaign = campaign;
            OnCampaignStateChange(e);
        }

        public event EventHandler<CampaignArgs>? CampaignStateChange;
        protected virtual void OnCampaignStateChange(CampaignArgs e) => CampaignStateChange?.Invoke(this, e);

        #endregion

        #region campaign reports

        /// <summary>
        /// The battle report may be null. Nothing here checks it, so listeners decide what a
        /// missing report means.
        /// </summary>
        public void FirePostMissionReportAvailable(BattleReport? br)
        {
            PostMissionArgs e = new PostMissionArgs();
            e.battleReport = br;
            OnPostMissionReportAvailable(e);
        }
        public event EventHandler<PostMissionArgs>? PostMissionReportAvailable;
        protected virtual void OnPostMissionReportAvailable(PostMissionArgs e) => PostMissionReportAvailable?.Invoke(this, e);

        #endregion

        #endregion

        #region mission

        #region mission conditions

        /// <summary>
        /// The condition may be null. MissionConditionStateChange and
        /// MissionConditionProgressChange both carry the same MissionConditionArgs payload, so a
        /// listener can tell them apart only by which event it subscribed to.
        /// </summary>
        public void FireMissionConditionStateChange(IMissionCondition? missionCondition)
        {
            MissionConditionArgs e = new MissionConditionArgs();
            e.missionCondition = missionCondition;
            OnMissionConditionStateChange(e);
        }
        public event EventHandler<MissionConditionArgs>? MissionConditionStateChange;
        protected virtual void OnMissionConditionStateChange(MissionConditionArgs e) => MissionConditionStateChange?.Invoke(this, e);

        /// <summary>
        /// This builds the same payload as FireMissionConditionStateChange. Subscribing here rather
        /// than there is what separates progress updates from state changes.
        /// </summary>
        public void FireMissionConditionProgressChange(IMissionCondition? missionCondition)
        {
            MissionConditionArgs e = new MissionConditionArgs();
            e.missionCondition = missionCondition;
            OnMissionConditionProgressChange(e);
        }
        public event EventHandler<MissionConditionArgs>? MissionConditionProgressChange;
        protected virtual void OnMissionConditionProgressChange(MissionConditionArgs e) => MissionConditionProgressChange?.Invoke(this, e);

        #endregion

        #region mission updates

        /// <summary>
        /// The mission may be null and is forwarded as given in MissionArgs.
        /// </summary>
        public void FireMissionStateChange(Mission? mission)
        {
            MissionArgs e = new MissionArgs();
            e.mission = mission;
            OnMissionStateChange(e);
        }

        public event EventHandler<MissionArgs>? MissionStateChange;
        protected virtual void OnMissionStateChange(MissionArgs e) => MissionStateChange?.Invoke(this, e);

        /// <summary>
        /// Both the script command data and the mission it belongs to travel together, so a
        /// listener can tell which mission issued the message. The mission may be null.
        /// </summary>
        public void FireMissionMessage(Mission? mission, DFScriptController.CommandData cm)
        {
            MissionMessageArgs e = new MissionMessageArgs();
            e.missionMessageData = cm;
            e.mission = mission;
            OnMissionMessage(e);
        }

        public event EventHandler<MissionMessageArgs>? MissionMessage;
        protected virtual void OnMissionMessage(MissionMessageArgs e) => MissionMessage?.Invoke(this, e);

        /// <summary>
        /// Both parameters are optional. A caller may therefore fire this with no clip at all, and
        /// listeners must check audioFile for null before trying to play it.
        /// </summary>
        public void FireMissionMessageAudio(string sourceInfo = "", AudioClip? audioFile = null)
        {
            MessageAudioArgs e = new MessageAudioArgs();
            e.sourceInfo = sourceInfo;
            e.audioFile = audioFile;
            OnMissionMessageAudio(e);
        }

        public event EventHandler<MessageAudioArgs>? MissionMessageAudio;
        protected virtual void OnMissionMessageAudio(MessageAudioArgs e) => MissionMessageAudio?.Invoke(this, e);

        #endregion

        #region timers

        /// <summary>
        /// Activate, deactivate and finish all send the same MissionTimerArgs holding one nullable
        /// timer. Only the event raised tells a listener which transition happened.
        /// </summary>
        public void FireMissionTimerActivate(MissionTimer? missionTimer)
        {
            MissionTimerArgs e = new MissionTimerArgs();
            e.missionTimer = missionTimer;
            OnMissionTimerActivate(e);
        }

        public event EventHandler<MissionTimerArgs>? MissionTimerActivate;
        protected virtual void OnMissionTimerActivate(MissionTimerArgs e) => MissionTimerActivate?.Invoke(this, e);

        /// <summary>
        /// Mirrors FireMissionTimerActivate. The timer passed in should be the same object that was
        /// activated if listeners match the two by reference.
        /// </summary>
        public void FireMissionTimerDeactivate(MissionTimer? missionTimer)
        {
            MissionTimerArgs e = new MissionTimerArgs();
            e.missionTimer = missionTimer;
            OnMissionTimerDeactivate(e);
        }

        public event EventHandler<MissionTimerArgs>? MissionTimerDeactivate;
        protected virtual void OnMissionTimerDeactivate(MissionTimerArgs e) => MissionTimerDeactivate?.Invoke(this, e);

        /// <summary>
        /// The third timer transition raises MissionTimerFinish. It is a separate event, so a
        /// listener that only cares about expiry need not filter the activate and deactivate
        /// firings.
        /// </summary>
        public void FireMissionTimerFinish(MissionTimer? missionTimer)
        {
            MissionTimerArgs e = new MissionTimerArgs();
            e.missionTimer = missionTimer;
            OnMissionTimerFinish(e);
        }

        public event EventHandler<MissionTimerArgs>? MissionTimerFinish;
        protected virtual void OnMissionTimerFinish(MissionTimerArgs e) => MissionTimerFinish?.Invoke(this, e);

        #endregion

        #region cutscenes

        /// <summary>
        /// Carries a parent object and the parentForWholeScene flag but no track data. It raises
        /// its own SimpleCutsceneCommand event rather than CutsceneCommand, so the two kinds of
        /// cutscene request reach separate subscribers.
        /// </summary>
        public void FireSimpleCutsceneCommand(TimelineAsset? cutscene, GameObject? parent, bool parentForWholeScene,
            bool skipTime)
        {
            CutsceneArgs e = new CutsceneArgs();
            e.cutscene = cutscene;
            e.parent = parent;
            e.parentForWholeScene = parentForWholeScene;
            e.skipTime = skipTime;

            OnSimpleCutsceneCommand(e);
        }

        public event EventHandler<CutsceneArgs>? SimpleCutsceneCommand;
        protected virtual void OnSimpleCutsceneCommand(CutsceneArgs e) => SimpleCutsceneCommand?.Invoke(this, e);

        /// <summary>
        /// Fills animationTrackItems, a map from string keys to ship lists, and leaves
        /// animationTrackBindings unassigned. The overload below does the reverse, and both raise
        /// CutsceneCommand, so a handler must check which of the two fields is set to know how to
        /// bind the timeline.
        /// </summary>
        public void FireCutsceneCommand(TimelineAsset? cutscene, bool skipTime,
            Dictionary<string, List<ShipStock>>? animationTrackItems)
        {
            CutsceneArgs e = new CutsceneArgs();
            e.cutscene = cutscene;
            e.skipTime = skipTime;
            e.animationTrackItems = animationTrackItems;

            OnCutsceneCommand(e);
        }

        /// <summary>
        /// Unlike the overload above, the cutscene here is non-nullable. The bindings are plain
        /// Unity Objects handed over in list order, leaving animationTrackItems unassigned.
        /// </summary>
        public void FireCutsceneCommand(TimelineAsset cutscene, bool skipTime, List<Object>? playableBindings)
        {
            CutsceneArgs e = new CutsceneArgs();
            e.cutscene = cutscene;
            e.skipTime = skipTime;
            e.animationTrackBindings = playableBindings;

            OnCutsceneCommand(e);
        }

        public event EventHandler<CutsceneArgs>? CutsceneCommand;
        protected virtual void OnCutsceneCommand(CutsceneArgs e) => CutsceneCommand?.Invoke(this, e);

        /// <summary>
        /// No cutscene reference is attached. Listeners get only the remaining time in seconds and
        /// the skipTime flag, so they must already know which cutscene has ended.
        /// </summary>
        public void FireCutsceneEnded(double secondsRemaining, bool skipTime)
        {
            CutsceneArgs e = new CutsceneArgs();
            e.secondsRemaining = secondsRemaining;
            e.skipTime = skipTime;

            OnCutsceneEnded(e);
        }

        public event EventHandler<CutsceneArgs>? CutsceneEnded;
        protected virtual void OnCutsceneEnded(CutsceneArgs e) => CutsceneEnded?.Invoke(this, e);

        /// <summary>
        /// Sends a bare GameEventArgs with no fields set, so the event itself is the whole message.
        /// </summary>
        public void FireCutsceneSkip()
        {
            GameEventArgs e = new GameEventArgs();

            OnCutsceneSkip(e);
        }

        public event EventHandler<GameEventArgs>? CutsceneSkip;
        protected virtual void OnCutsceneSkip(GameEventArgs e) => CutsceneSkip?.Invoke(this, e);

        #endregion

        #endregion

        #region camera

        /// <summary>
        /// The ship list may be null. The actionType value tells the camera listener what to do
        /// with the ships that are supplied.
        /// </summary>
        public void FireCameraAction(List<OperationsControl>? ops, CameraActionType actionType)
        {
            GameEventArgsCamera e = new GameEventArgsCamera();
            e.ops = ops;
            e.actionType = actionType;

            OnCameraAction(e);
        }

        public event EventHandler<GameEventArgsCamera>? CameraAction;
        protected virtual void OnCameraAction(GameEventArgsCamera e) => CameraAction?.Invoke(this, e);

        #endregion

        #region ship actions

        /// <summary>
        /// Triggers event when a new ship is present - ships are created at mission start
        /// and should also be created as and when new ships come into play (ie over time)
        /// </summary>
        public void FireNewShip(OperationsControl ops, ShipStock ss)
        {
            // Both the runtime ship control and its stock record are supplied by the caller, so
            // listeners get both without looking one up from the other.
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;
            e.ss = ss;

            OnNewShip(e);
        }

        public event EventHandler<GameEventArgs>? NewShip;
        protected virtual void OnNewShip(GameEventArgs e) => NewShip?.Invoke(this, e);

        /// <summary>
        /// The ShipStock is read through ops.databaseShip before any handler runs. As a result, ops
        /// and its databaseShip must be non-null, or the call throws before ShipLeave is raised.
        /// </summary>
        public void FireShipLeave(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;
            e.ss = ops.databaseShip.shipStock;

            OnShipLeave(e);
        }

        public event EventHandler<GameEventArgs>? ShipLeave;
        protected virtual void OnShipLeave(GameEventArgs e) => ShipLeave?.Invoke(this, e);

        /// <summary>
        /// Fills ss the same way as FireShipLeave and has the same precondition on
        /// ops.databaseShip, but raises ShipDestroyed instead.
        /// </summary>
        public void FireShipDestroyed(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;
            e.ss = ops.databaseShip.shipStock;

            OnShipDestroyed(e);
        }

        public event EventHandler<GameEventArgs>? ShipDestroyed;
        protected virtual void OnShipDestroyed(GameEventArgs e) => ShipDestroyed?.Invoke(this, e);

        /// <summary>
        /// Sets only ops, and ss is not assigned. Listeners that need the stock record must reach
        /// it through ops, unlike ShipDestroyed, where it is filled for them.
        /// </summary>
        public void FireTurretDestroyed(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;

            OnTurretDestroyed(e);
        }

        public event EventHandler<GameEventArgs>? TurretDestroyed;
        protected virtual void OnTurretDestroyed(GameEventArgs e) => TurretDestroyed?.Invoke(this, e);

        /// <summary>
        /// Like FireTurretDestroyed, this carries only ops, with no stock record attached.
        /// </summary>
        public void FireShipCaptured(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;

            OnShipCaptured(e);
        }

        public event EventHandler<GameEventArgs>? ShipCaptured;
        protected virtual void OnShipCaptured(GameEventArgs e) => ShipCaptured?.Invoke(this, e);


        /// <summary>
        /// Carries only the ShipStock. The request and post events share this payload, and nothing
        /// in this class orders them, so the calling code decides when each one fires.
        /// </summary>
        public void FireDeployQueueAddRequest(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnDeployQueueAddRequest(e);
        }

        public event EventHandler<GameEventArgs>? DeployQueueAddRequest;
        protected virtual void OnDeployQueueAddRequest(GameEventArgs e) => DeployQueueAddRequest?.Invoke(this, e);

        /// <summary>
        /// Same payload as FireDeployQueueAddRequest, raised on DeployQueueAddPost.
        /// </summary>
        public void FireDeployQueueAddPost(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnDeployQueueAddPost(e);
        }

        public event EventHandler<GameEventArgs>? DeployQueueAddPost;
        protected virtual void OnDeployQueueAddPost(GameEventArgs e) => DeployQueueAddPost?.Invoke(this, e);

        /// <summary>
        /// Start and complete each carry only the launching ship's control. Nothing here ties the
        /// two firings together, so listeners match them through the ops reference.
        /// </summary>
        public void FireLaunchStart(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;

            OnLaunchStart(e);
        }

        public event EventHandler<GameEventArgs>? LaunchStart;
        protected virtual void OnLaunchStart(GameEventArgs e) => LaunchStart?.Invoke(this, e);

        public void FireLaunchComplete(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;

            OnLaunchComplete(e);
        }

        public event EventHandler<GameEventArgs>? LaunchComplete;
        protected virtual void OnLaunchComplete(GameEventArgs e) => LaunchComplete?.Invoke(this, e);

        /// <summary>
        /// Sends empty args. Nothing about the new selection travels with the event, so listeners
        /// read the current selection from wherever they normally track it.
        /// </summary>
        public void FireSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? SelectionChange;
        protected virtual void OnSelectionChange(GameEventArgs e) => SelectionChange?.Invoke(this, e);

        /// <summary>
        /// The fitting, shipyard, manager-fitting, port and turret selection events each work like
        /// FireSelectionChange. Each has its own event, so a listener hears only the screen it
        /// subscribed to.
        /// </summary>
        public void FireFittingShipSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnFittingShipSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? FittingShipSelectionChange;
        protected virtual void OnFittingShipSelectionChange(GameEventArgs e) =>
            FittingShipSelectionChange?.Invoke(this, e);

        public void FireShipyardShipSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnShipyardShipSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? ShipyardShipSelectionChange;
        protected virtual void OnShipyardShipSelectionChange(GameEventArgs e) =>
            ShipyardShipSelectionChange?.Invoke(this, e);

        public void FireManagerFittingSystemSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnManagerFittingSystemSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? ManagerFittingSystemSelectionChange;
        protected virtual void OnManagerFittingSystemSelectionChange(GameEventArgs e) =>
            ManagerFittingSystemSelectionChange?.Invoke(this, e);

        public void FireFittingPortSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnFittingPortSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? FittingPortSelectionChange;
        protected virtual void OnFittingPortSelectionChange(GameEventArgs e) =>
            FittingPortSelectionChange?.Invoke(this, e);

        public void FireFittingTurretSelectionChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnFittingTurretSelectionChange(e);
        }

        public event EventHandler<GameEventArgs>? FittingTurretSelectionChange;
        protected virtual void OnFittingTurretSelectionChange(GameEventArgs e) =>
            FittingTurretSelectionChange?.Invoke(this, e);

        /// <summary>
        /// The port, station port, starmap new ship and hangar fitting events each pass a single
        /// ShipStock in ss and nothing else.
        /// </summary>
        public void FirePortFitting(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnPortFitting(e);
        }

        public event EventHandler<GameEventArgs>? PortFitting;
        protected virtual void OnPortFitting(GameEventArgs e) => PortFitting?.Invoke(this, e);

        public void FireStationPortFitting(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnStationPortFitting(e);
        }

        public event EventHandler<GameEventArgs>? StationPortFitting;
        protected virtual void OnStationPortFitting(GameEventArgs e) => StationPortFitting?.Invoke(this, e);

        public void FireStarmapNewShip(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnStarmapNewShip(e);
        }

        public event EventHandler<GameEventArgs>? StarmapNewShip;
        protected virtual void OnStarmapNewShip(GameEventArgs e) => StarmapNewShip?.Invoke(this, e);

        public void FireHangarFitting(ShipStock ss)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = ss;

            OnHangarFitting(e);
        }

        public event EventHandler<GameEventArgs>? HangarFitting;
        protected virtual void OnHangarFitting(GameEventArgs e) => HangarFitting?.Invoke(this, e);

        /// <summary>
        /// Empty payload. Listeners rebuild the command palette from their own state.
        /// </summary>
        public void FireCommandPaletteUpdate()
        {
            GameEventArgs e = new GameEventArgs();

            OnCommandPaletteUpdate(e);
        }

        public event EventHandler<GameEventArgs>? CommandPaletteUpdate;
        protected virtual void OnCommandPaletteUpdate(GameEventArgs e) => CommandPaletteUpdate?.Invoke(this, e);

        #endregion

        #region mouse events

        /// <summary>
        /// Enter and exit carry no ship identity, so listeners cannot tell from the event which
        /// ship the pointer crossed.
        /// </summary>
        public void FireMouseEnterShip()
        {
            GameEventArgs e = new GameEventArgs();

            OnMouseEnterShip(e);
        }

        public event EventHandler<GameEventArgs>? MouseEnterShip;
        protected virtual void OnMouseEnterShip(GameEventArgs e) => MouseEnterShip?.Invoke(this, e);

        public void FireMouseExitShip()
        {
            GameEventArgs e = new GameEventArgs();

            OnMouseExitShip(e);
        }

        public event EventHandler<GameEventArgs>? MouseExitShip;
        protected virtual void OnMouseExitShip(GameEventArgs e) => MouseExitShip?.Invoke(this, e);

        /// <summary>
        /// Carries only the ship control that received the order. The kind of order is not part of
        /// this payload.
        /// </summary>
        public void FireOrder(OperationsControl ops)
        {
            GameEventArgs e = new GameEventArgs();
            e.ops = ops;

            OnOrder(e);
        }

        public event EventHandler<GameEventArgs>? Order;
        protected virtual void OnOrder(GameEventArgs e) => Order?.Invoke(this, e);

        /// <summary>
        /// Fires a UI toggle event with a string that determines what the event is
        /// e.g. toggle targeting panel, toggle menu etc
        /// </summary>
        /// <param name="label"></param>
        public void FireToggle(string label)
        {
            // The label is the only field set. Every Toggle subscriber receives every label and
            // must compare eventName itself to decide whether to react.
            GameEventArgs e = new GameEventArgs();
            e.eventName = label;

            OnToggle(e);
        }

        public event EventHandler<GameEventArgs>? Toggle;
        protected virtual void OnToggle(GameEventArgs e) => Toggle?.Invoke(this, e);

        #endregion

        #region starmap actions

        /// <summary>
        /// On arrival the departure system may be null while the arrival system may not.
        /// FireStarmapLeave flips which end is nullable, and both share GameEventStarmapTravelArgs.
        /// </summary>
        public void FireStarmapArrive(StarFleet f, StarSystem? depart, StarSystem arrive)
        {
            GameEventStarmapTravelArgs e = new GameEventStarmapTravelArgs();
            e.fleet = f;
            e.depart = depart;
            e.arrive = arrive;

            OnStarmapArrive(e);
        }

        public event EventHandler<GameEventStarmapTravelArgs>? StarmapArrive;
        protected virtual void OnStarmapArrive(GameEventStarmapTravelArgs e) => StarmapArrive?.Invoke(this, e);

        /// <summary>
        /// Here the destination may be null, so listeners cannot assume they know where the fleet
        /// is heading.
        /// </summary>
        public void FireStarmapLeave(StarFleet f, StarSystem depart, StarSystem? arrive)
        {
            GameEventStarmapTravelArgs e = new GameEventStarmapTravelArgs();
            e.fleet = f;
            e.depart = depart;
            e.arrive = arrive;

            OnStarmapLeave(e);
        }

        public event EventHandler<GameEventStarmapTravelArgs>? StarmapLeave;
        protected virtual void OnStarmapLeave(GameEventStarmapTravelArgs e) => StarmapLeave?.Invoke(this, e);

        /// <summary>
        /// The location may be null. The fleet and its last system are both supplied so listeners
        /// can clear the fleet from that system.
        /// </summary>
        public void FireStarFleetDisbanded(StarFleet f, StarSystem? location)
        {
            GameEventStarmapArgs e = new GameEventStarmapArgs();
            e.fleet = f;
            e.location = location;

            OnStarFleetDisbanded(e);
        }

        public event EventHandler<GameEventStarmapArgs>? StarFleetDisbanded;
        protected virtual void OnStarFleetDisbanded(GameEventStarmapArgs e) => StarFleetDisbanded?.Invoke(this, e);

        /// <summary>
        /// Only location is set, and fleet is left unassigned, even though this uses the same args
        /// type as FireStarFleetDisbanded.
        /// </summary>
        public void FireStarmapChange(StarSystem? location)
        {
            GameEventStarmapArgs e = new GameEventStarmapArgs();
            e.location = location;

            OnStarmapChange(e);
        }

        public event EventHandler<GameEventStarmapArgs>? StarmapChange;
        protected virtual void OnStarmapChange(GameEventStarmapArgs e) => StarmapChange?.Invoke(this, e);

        #endregion

        #region notifications

        /// <summary>
        /// Fired when an action button is pressed on a notification, used by the
        /// components on those buttons to request action from the controller
        /// </summary>
        public void FireNotificationAction(Notification n)
        {
            // Carries the notification whose button was pressed, letting the listening controller
            // act on that specific entry.
            GameEventNotificationArgs e = new GameEventNotificationArgs();
            e.notification = n;

            OnNotificationAction(e);
        }

        public event EventHandler<GameEventNotificationArgs>? NotificationAction;
        protected virtual void OnNotificationAction(GameEventNotificationArgs e) => NotificationAction?.Invoke(this, e);

        /// <summary>
        /// Triggered when a new notification is raised
        /// </summary>
        /// <param name="notification"></param>
        public void FireNewNotification(Notification notification)
        {
            // Uses GameEventNewNotificationArgs rather than the GameEventNotificationArgs used for
            // actions. Listeners for new notifications and for button presses therefore subscribe
            // to different types.
            GameEventNewNotificationArgs e = new GameEventNewNotificationArgs();

            e.notification = notification;

            OnNewNotification(e);
        }

        public event EventHandler<GameEventNewNotificationArgs>? NewNotification;
        protected virtual void OnNewNotification(GameEventNewNotificationArgs e) => NewNotification?.Invoke(this, e);

        #endregion

        #region faction

        /// <summary>
        /// Funds, research, protomatter and command points each send the same GameEventArgs with
        /// only faction set. The event raised says which resource changed, and the new amount has
        /// to be read from the faction.
        /// </summary>
        public void FireFundsChange(Faction f)
        {
            GameEventArgs e = new GameEventArgs();
            e.faction = f;

            OnFundsChange(e);
        }

        public event EventHandler<GameEventArgs>? FundsChange;
        protected virtual void OnFundsChange(GameEventArgs e) => FundsChange?.Invoke(this, e);

        public void FireResearchChange(Faction f)
        {
            GameEventArgs e = new GameEventArgs();
            e.faction = f;

            OnResearchChange(e);
        }

        public event EventHandler<GameEventArgs>? ResearchChange;
        protected virtual void OnResearchChange(GameEventArgs e) => ResearchChange?.Invoke(this, e);

        public void FireProtomatterChange(Faction f)
        {
            GameEventArgs e = new GameEventArgs();
            e.faction = f;

            OnProtomatterChange(e);
        }

        public event EventHandler<GameEventArgs>? ProtomatterChange;
        protected virtual void OnProtomatterChange(GameEventArgs e) => ProtomatterChange?.Invoke(this, e);

        public void FireCommandPointsChange(Faction f)
        {
            GameEventArgs e = new GameEventArgs();
            e.faction = f;

            OnCommandPointsChange(e);
        }

        public event EventHandler<GameEventArgs>? CommandPointsChange;
        protected virtual void OnCommandPointsChange(GameEventArgs e) => CommandPointsChange?.Invoke(this, e);

        #endregion

        #region modals

        /// <summary>
        /// The modal data is typed as object, so a listener must cast modalDataObject according to
        /// modalType. A mismatch between the two shows up only at that cast in the listener.
        /// </summary>
        public void FireCampaignModalChange(ModalManager.ModalTypes modalType, object? modalData)
        {
            GameEventModalArgs e = new GameEventModalArgs();
            e.modalType = modalType;
            e.modalDataObject = modalData;

            OnCampaignModalChange(e);
        }

        public event EventHandler<GameEventModalArgs>? CampaignModalChange;
        protected virtual void OnCampaignModalChange(GameEventModalArgs e) => CampaignModalChange?.Invoke(this, e);

        /// <summary>
        /// The tactical counterpart uses its own enum and args type, so campaign and tactical modal
        /// listeners never receive each other's requests.
        /// </summary>
        public void FireTacticalModalChange(TacticalModalManager.TacticalModalTypes modalType, object? modalData)
        {
            GameEventTacticalModalArgs e = new GameEventTacticalModalArgs();
            e.modalType = modalType;
            e.modalDataObject = modalData;

            OnTacticalModalChange(e);
        }

        public event EventHandler<GameEventTacticalModalArgs>? TacticalModalChange;
        protected virtual void OnTacticalModalChange(GameEventTacticalModalArgs e) => TacticalModalChange?.Invoke(this, e);

        #endregion

        #region shipyard

        /// <summary>
        /// The ShipStock whose build-queue entry changed goes in ss; no queue position or count is
        /// passed.
        /// </summary>
        public void FireBuildQueueChange(ShipStock shipStock)
        {
            GameEventArgs e = new GameEventArgs();
            e.ss = shipStock;

            OnBuildQueueChange(e);
        }

        public event EventHandler<GameEventArgs>? BuildQueueChange;
        protected virtual void OnBuildQueueChange(GameEventArgs e) => BuildQueueChange?.Invoke(this, e);

        #endregion

        #region selection

        /// <summary>
        /// Empty payload, so listeners must query the selection groups themselves.
        /// </summary>
        public void FireSelectionGroupChange()
        {
            GameEventArgs e = new GameEventArgs();

            OnSelectionGroupChange(e);
        }

        public event EventHandler<GameEventArgs>? SelectionGroupChange;
        protected virtual void OnSelectionGroupChange(GameEventArgs e) => SelectionGroupChange?.Invoke(this, e);

        #endregion

        #region turn

        /// <summary>
        /// Turn, TurnProcessingComplete and TurnComplete each send empty args. This class does not
        /// enforce their order; the caller decides the sequence.
        /// </summary>
        public void FireTurn()
        {
            GameEventArgs e = new GameEventArgs();

            OnTurn(e);
        }

        public event EventHandler<GameEventArgs>? Turn;
        protected virtual void OnTurn(GameEventArgs e) => Turn?.Invoke(this, e);

        public void FireTurnProcessingComplete()
        {
            GameEventArgs e = new GameEventArgs();

            OnTurnProcessingComplete(e);
        }

        public event EventHandler<GameEventArgs>? TurnProcessingComplete;
        protected virtual void OnTurnProcessingComplete(GameEventArgs e) => TurnProcessingComplete?.Invoke(this, e);

        public void FireTurnComplete()
        {
            GameEventArgs e = new GameEventArgs();

            OnTurnComplete(e);
        }

        public event EventHandler<GameEventArgs>? TurnComplete;
        protected virtual void OnTurnComplete(GameEventArgs e) => TurnComplete?.Invoke(this, e);

        #endregion

        #region starmap

        /// <summary>
        /// Empty payload, kept apart from StarmapChange, which carries a location.
        /// </summary>
        public void FireStarmapMove()
        {
            GameEventArgs e = new GameEventArgs();

            OnStarmapMove(e);
        }

        public event EventHandler<GameEventArgs>? StarmapMove;
        protected virtual void OnStarmapMove(GameEventArgs e) => StarmapMove?.Invoke(this, e);

        #endregion

        #region shipyards

        /// <summary>
        /// Passes the shipyard through its IShipyard interface, so listeners see only what that
        /// interface exposes.
        /// </summary>
        public void FireShipyardBuildStart(IShipyard shipyard)
        {
            GameEventShipyardArgs e = new GameEventShipyardArgs();
            e.shipyard = shipyard;

            OnShipyardBuildStart(e);
        }

        public event EventHandler<GameEventShipyardArgs>? ShipyardBuildStart;
        protected virtual void OnShipyardBuildStart(GameEventShipyardArgs e) => ShipyardBuildStart?.Invoke(this, e);

        #endregion

        #region system

        /// <summary>
        /// Empty args. The loaded state itself is read by listeners from wherever it was stored.
        /// </summary>
        public void FireStateLoad()
        {
            GameEventArgs e = new GameEventArgs();

            OnStateLoad(e);
        }

        public event EventHandler<GameEventArgs>? StateLoad;
        protected virtual void OnStateLoad(GameEventArgs e) => StateLoad?.Invoke(this, e);

        /// <summary>
        /// Empty args, so listeners only learn that the interrupt key was pressed.
        /// </summary>
        public void FireInterruptKeyPress()
        {
            GameEventArgs e = new GameEventArgs();

            OnInterruptKeyPress(e);
        }

        public event EventHandler<GameEventArgs>? InterruptKeyPress;
        protected virtual void OnInterruptKeyPress(GameEventArgs e) => InterruptKeyPress?.Invoke(this, e);

        #endregion

        #region orders

        /// <summary>
        /// Trigger when ships have been successfully selected by the player via click, bounding box, or group
        /// </summary>
        /// <param name="ops"></param>
        public void FireShipsSelected(List<OperationsControl> ops)
        {
            // The selected ships go in as one list in ops. This uses GameEventArgsOps, which holds
            // a list, not the single-ship GameEventArgs.
            GameEventArgsOps e = new GameEventArgsOps();
            e.ops = ops;

            OnShipsSelected(e);
        }

        public event EventHandler<GameEventArgsOps>? ShipsSelected;
        protected virtual void OnShipsSelected(GameEventArgsOps e) => ShipsSelected?.Invoke(this, e);

        /// <summary>
        /// The target list is optional and defaults to null. A move with no target objects reaches
        /// listeners with target null.
        /// </summary>
        public void FireMoveOrderGiven(List<OperationsControl> selectedOps, List<GameObject>? target = null)
        {
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = target;

            OnMoveOrderGiven(e);
        }

        public event EventHandler<GameEventArgsOrderInfo>? MoveOrderGiven;
        protected virtual void OnMoveOrderGiven(GameEventArgsOrderInfo e) => MoveOrderGiven?.Invoke(this, e);

        public void FireAttackOrderGiven(List<OperationsControl> selectedOps, List<GameObject> target,
            bool silent = false)
        {
            // For example, two selected ships attacking one hull object arrive as selectedOps with
            // two entries and target with one, jobType Attack, and targetPart null.
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = target;
            // targetPart is cleared explicitly so listeners can tell this overload from the
            // part-targeting one by which list is non-null.
            e.targetPart = null;
            e.jobType = Job.Attack;
            e.silent = silent;

            OnAttackOrderGiven(e);
        }

        public void FireAttackOrderGiven(List<OperationsControl> selectedOps, List<ITargettablePart> targetPart,
            bool silent = false)
        {
            // Mirrors the object-target overload, but with target cleared, targetPart set and
            // jobType AttackPart. Both overloads raise AttackOrderGiven.
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = null;
            e.targetPart = targetPart;
            e.jobType = Job.AttackPart;
            e.silent = silent;

            OnAttackOrderGiven(e);
        }

        public event EventHandler<GameEventArgsOrderInfo>? AttackOrderGiven;
        protected virtual void OnAttackOrderGiven(GameEventArgsOrderInfo e) => AttackOrderGiven?.Invoke(this, e);

        /// <summary>
        /// Same layout as the attack overloads, except the caller supplies jobType, and the target
        /// list here may be null.
        /// </summary>
        public void FireGeneralOrderGiven(List<OperationsControl> selectedOps, List<GameObject>? target, Job jobType,
            bool silent = false)
        {
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = target;
            e.targetPart = null;
            e.jobType = jobType;
            e.silent = silent;

            OnGeneralOrderGiven(e);
        }

        /// <summary>
        /// The part-targeting variant: target is cleared and targetPart holds the parts. The
        /// caller's jobType is passed through unchanged.
        /// </summary>
        public void FireGeneralOrderGiven(List<OperationsControl> selectedOps, List<ITargettablePart> targetPart,
            Job jobType, bool silent = false)
        {
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = null;
            e.targetPart = targetPart;
            e.jobType = jobType;
            e.silent = silent;

            OnGeneralOrderGiven(e);
        }

        public event EventHandler<GameEventArgsOrderInfo>? GeneralOrderGiven;

        protected virtual void OnGeneralOrderGiven(GameEventArgsOrderInfo e) => GeneralOrderGiven?.Invoke(this, e);

        /// <summary>
        /// Unlike the attack and general overloads, no jobType is assigned here. Listeners identify
        /// a capture by the CaptureOrderGiven event rather than by a field in the args.
        /// </summary>
        public void FireCaptureOrderGiven(List<OperationsControl> selectedOps, List<GameObject> target,
            bool silent = false)
        {
            GameEventArgsOrderInfo e = new GameEventArgsOrderInfo();
            e.selectedOps = selectedOps;
            e.target = target;
            e.targetPart = null;
            e.silent = silent;

            OnCaptureOrderGiven(e);
        }

        public event EventHandler<GameEventArgsOrderInfo>? CaptureOrderGiven;

        protected virtual void OnCaptureOrderGiven(GameEventArgsOrderInfo e) => CaptureOrderGiven?.Invoke(this, e);


        /// <summary>
        /// Triggered when docking is completed by all ships - used to check if we can trigger retreat
        /// </summary>
        /// <param name="source"></param>
        /// <param name="ops"></param>
        public void FireDockingCompleted(OperationsControl source, List<OperationsControl> ops)
        {
            // Carries both the ship that reported completion, in source, and the full list of
            // ships involved, in ops.
            GameEventArgsOps e = new GameEventArgsOps();
            e.ops = ops;
            e.source = source;

            OnDockingCompleted(e);
        }

        public event EventHandler<GameEventArgsOps>? DockingCompleted;
        protected virtual void OnDockingCompleted(GameEventArgsOps e) => DockingCompleted?.Invoke(this, e);

        #endregion

        #region manager

        /// <summary>
        /// Triggers when a fleet launch has occurred to change the screen over to the loadout 
        /// </summary>
        /// <param name="starSystem"></param>
        public void FireLaunchLoadoutScreen(StarSystem starSystem)
        {
            // The star system goes in location of a GameEventManagerTabSwitchArgs, and that
            // location is all the loadout screen receives.
            GameEventManagerTabSwitchArgs e = new GameEventManagerTabSwitchArgs();
            e.location = starSystem;

            OnLaunchLoadoutScreen(e);
        }

        public event EventHandler<GameEventManagerTabSwitchArgs>? LaunchLoadoutScreen;
        protected virtual void OnLaunchLoadoutScreen(GameEventManagerTabSwitchArgs e) => LaunchLoadoutScreen?.Invoke(this, e);

        #endregion

        #region campaign script controller

        /// <summary>
        /// Pairs the script command with the campaign that ran it, in campaignMessageData and
        /// campaign.
        /// </summary>
        public void FireCampaignMessage(Campaign campaign, DFScriptController.CommandData cm)
        {
            CampaignMessageArgs e = new CampaignMessageArgs();
            e.campaignMessageData = cm;
            e.campaign = campaign;
            OnCampaignMessage(e);
        }

        public event EventHandler<CampaignMessageArgs>? CampaignMessage;
        protected virtual void OnCampaignMessage(CampaignMessageArgs e) => CampaignMessage?.Invoke(this, e);

        /// <summary>
        /// Uses separate args and event types from FireCampaignMessage. A pop-up message never
        /// reaches CampaignMessage subscribers, and the reverse also holds.
        /// </summary>
        public void FireCampaignPopUpMessage(Campaign campaign, DFScriptController.CommandData cm)
        {
            CampaignPopUpMessageArgs e = new CampaignPopUpMessageArgs();
            e.campaignPopUpMessageData = cm;
            e.campaign = campaign;
            OnCampaignPopUpMessage(e);
        }

        public event EventHandler<CampaignPopUpMessageArgs>? CampaignPopUpMessage;

        protected virtual void OnCampaignPopUpMessage(CampaignPopUpMessageArgs e) => CampaignPopUpMessage?.Invoke(this, e);

        #endregion

        #region tutorials

        /// <summary>
        /// Triggered by a mission script - switches for guided mode (if it has tutorials available)
        /// </summary>
        /// <param name="enabled"></param>
        public void FireTutorialSetGuidedMode(bool enabled)
        {
            // The flag travels in GameEventArgsBool.setting, the same args type that
            // FirePauseStateChange uses.
            GameEventArgsBool e = new GameEventArgsBool();
            e.setting = enabled;
            OnTutorialSetGuidedMode(e);
        }

        public event EventHandler<GameEventArgsBool>? TutorialSetGuidedMode;
        protected virtual void OnTutorialSetGuidedMode(GameEventArgsBool e) => TutorialSetGuidedMode?.Invoke(this, e);

        /// <summary>
        /// Triggered by the tutorial controller for components to be made glow or not glow (visually identify them)
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="highlight"></param>
        /// <param name="triggerRef"></param>
        public void FireTutorialElementHighlight(string elementName, bool highlight, string triggerRef)
        {
            // In this event setting means highlight on or off. triggerRef is passed through so
            // listeners can tell which trigger asked for the change.
            GameEventArgsTutorialElement e = new GameEventArgsTutorialElement();
            e.elementName = elementName;
            e.setting = highlight;
            e.triggerRef = triggerRef;
            OnTutorialElementHighlight(e);
        }

        public event EventHandler<GameEventArgsTutorialElement>? TutorialElementHighlight;
        protected virtual void OnTutorialElementHighlight(GameEventArgsTutorialElement e) => TutorialElementHighlight?.Invoke(this, e);

        /// <summary>
        /// triggered by the tutorial mission control - calls a ProcessClick on the name specified component
        /// </summary>
        public void FireTutorialElementForceClick(string elementName, PointerEventData.InputButton button)
        {
            // Only elementName and mouseButton are filled, and setting is not assigned. The three
            // tutorial element events share this args type, so each listener reads only the fields
            // its own event sets.
            GameEventArgsTutorialElement e = new GameEventArgsTutorialElement();
            e.elementName = elementName;
            e.mouseButton = button;
            OnTutorialElementForceClick(e);
        }

        public event EventHandler<GameEventArgsTutorialElement>? TutorialElementForceClick;
        protected virtual void OnTutorialElementForceClick(GameEventArgsTutorialElement e) => TutorialElementForceClick?.Invoke(this, e);

        public void FireTutorialElementVisiblity(string elementName, bool visible)
        {
            // Here setting means visible or hidden, so the same field carries a different meaning
            // than in TutorialElementHighlight.
            GameEventArgsTutorialElement e = new GameEventArgsTutorialElement();
            e.elementName = elementName;
            e.setting = visible;
            OnTutorialElementVisiblity(e);
        }

        public event EventHandler<GameEventArgsTutorialElement>? TutorialElementVisiblity;
        protected virtual void OnTutorialElementVisiblity(GameEventArgsTutorialElement e) => TutorialElementVisiblity?.Invoke(this, e);

        public void FireTutorialMessage(Mission mission, DFScriptController.CommandData cd)
        {
            // Unlike FireMissionMessage, the mission is non-nullable here and the message goes to
            // a separate TutorialMessage event.
            TutorialMessageArgs e = new TutorialMessageArgs();
            e.mission = mission;
            e.missionMessageData = cd;
            OnTutorialMessage(e);
        }

        public event EventHandler<TutorialMessageArgs>? TutorialMessage;
        protected virtual void OnTutorialMessage(TutorialMessageArgs e) => TutorialMessage?.Invoke(this, e);

        public void FireCampaignTutorialMessage(Campaign campaign, DFScriptController.CommandData cd)
        {
            // The campaign-level tutorial message, carrying the command data in
            // campaignMessageData next to its campaign.
            CampaignTutorialMessageArgs e = new CampaignTutorialMessageArgs();
            e.campaign = campaign;
            e.campaignMessageData = cd;
            OnCampaignTutorialMessage(e);
        }

        public event EventHandler<CampaignTutorialMessageArgs>? CampaignTutorialMessage;
        protected virtual void OnCampaignTutorialMessage(CampaignTutorialMessageArgs e) => CampaignTutorialMessage?.Invoke(this, e);

        public void FireTutorialClick(TutorialElement tutorialItemGameObject, PointerEventData pointerEventData)
        {
            // tutorialTag is copied when the event fires, so the element must be non-null. A tag
            // changed on the element afterwards does not change what this firing reports.
            GameEventTutorialArgs e = new GameEventTutorialArgs();
            e.tutorialElement = tutorialItemGameObject;
            e.tutorialItemTag = tutorialItemGameObject.tutorialTag;
            e.pointerEventData = pointerEventData;

            OnTutorialClick(e);
        }

        public event EventHandler<GameEventTutorialArgs>? TutorialClick;
        protected virtual void OnTutorialClick(GameEventTutorialArgs e) => TutorialClick?.Invoke(this, e);

        public void FireNewTutorialElement(TutorialElement tutorialItemGameObject)
        {
            // Carries the element and its tag but no pointer data; the new, destroyed and click
            // events share GameEventTutorialArgs.
            GameEventTutorialArgs e = new GameEventTutorialArgs();
            e.tutorialElement = tutorialItemGameObject;
            e.tutorialItemTag = tutorialItemGameObject.tutorialTag;
            OnNewTutorialElement(e);
        }

        public event EventHandler<GameEventTutorialArgs>? NewTutorialElement;
        protected virtual void OnNewTutorialElement(GameEventTutorialArgs e) => NewTutorialElement?.Invoke(this, e);

        public void FireDestroyedTutorialElement(TutorialElement tutorialItemGameObject)
        {
            // The tag is copied before listeners run, so it is still available in the payload even
            // if the element is torn down during handling.
            GameEventTutorialArgs e = new GameEventTutorialArgs();
            e.tutorialElement = tutorialItemGameObject;
            e.tutorialItemTag = tutorialItemGameObject.tutorialTag;
            OnDestroyedTutorialElement(e);
        }

        public event EventHandler<GameEventTutorialArgs>? DestroyedTutorialElement;
        protected virtual void OnDestroyedTutorialElement(GameEventTutorialArgs e) => DestroyedTutorialElement?.Invoke(this, e);

        #endregion

        #region UI effects

        /// <summary>
        /// show defaults to true. Callers remove an effect by firing again with the same element
        /// and highlight type and show set to false.
        /// </summary>
        public void FireUIEffect(GameObject element, GameEventArgsHighlightElement.HighlightType highlightType,
            bool show = true)
        {
            GameEventArgsHighlightElement e = new GameEventArgsHighlightElement();
            e.element = element;
            e.highlightType = highlightType;
            e.show = show;

            OnUIEffect(e);
        }

        public event EventHandler<GameEventArgsHighlightElement>? UIEffect;
        protected virtual void OnUIEffect(GameEventArgsHighlightElement e) => UIEffect?.Invoke(this, e);

        /// <summary>
        /// Uses StarmapArgs, not the GameEventStarmapArgs used by FireStarmapChange. The location
        /// may be null, and listeners must accept a hub change with no system.
        /// </summary>
        public void FireStarmapHubChange(StarSystem? location)
        {
            StarmapArgs e = new StarmapArgs();
            e.location = location;
            OnStarmapHubChange(e);
        }

        public event EventHandler<StarmapArgs>? StarmapHubChange;
        protected virtual void OnStarmapHubChange(StarmapArgs e) => StarmapHubChange?.Invoke(this, e);

        #endregion

        #region tactical notification

        public void FireTacticalNotification(TacticalNotificationData tacticalNotification)
        {
            // Wraps one TacticalNotificationData in TacticalNotificationArgs with no further
            // fields.
            TacticalNotificationArgs e = new TacticalNotificationArgs();
            e.notification = tacticalNotification;

            OnTacticalNotification(e);
        }

        public event EventHandler<TacticalNotificationArgs>? TacticalNotification;
        protected virtual void OnTacticalNotification(TacticalNotificationArgs e) => TacticalNotification?.Invoke(this, e);

        /// <summary>
        /// The withdrawing faction goes in f, and the system it leaves may be null.
        /// </summary>
        public void FireTacticalWithdrawl(Faction f, StarSystem? from)
        {
            GameEventWithdrawArgs e = new GameEventWithdrawArgs();
            e.f = f;
            e.location = from;
            OnTacticalWithdrawl(e);
        }

        public event EventHandler<GameEventWithdrawArgs>? TacticalWithdrawl;
        protected virtual void OnTacticalWithdrawl(GameEventWithdrawArgs e) => TacticalWithdrawl?.Invoke(this, e);

        #endregion

        #region mod

        public void FireScriptControllerDataChange(DFScriptController md, DFScriptController.CommandData? cd = null)
        {
            // The command data is optional and defaults to null, so listeners must handle a change
            // reported for the whole script controller with no single command attached.
            ViaEditorEventArgsScriptControllerData e = new ViaEditorEventArgsScriptControllerData();
            e.scriptController = md;
            e.commandData = cd;
            OnScriptControllerDataChange(e);
        }

        public event EventHandler<ViaEditorEventArgsScriptControllerData>? ScriptControllerDataChange;
        protected virtual void OnScriptControllerDataChange(ViaEditorEventArgsScriptControllerData e) =>
            ScriptControllerDataChange?.Invoke(this, e);

        #endregion

        #region combat

        public void FireTacticalReady()
        {
            // Unlike every other Fire method, this builds no args object at all.
            OnTacticalReady();
        }

        public event EventHandler? TacticalReady;
        /// <summary>
        /// Invokes with null as the event args, so TacticalReady handlers receive null and must not
        /// read anything from their second parameter.
        /// </summary>
        protected virtual void OnTacticalReady() => TacticalReady?.Invoke(this, null);

        #endregion

        #region promotion

        public void FireRankChange(ShipStock shipStock)
        {
            // The ShipStock whose rank changed goes in ss; no old or new rank is passed, so
            // listeners read it from the stock.
            GameEventArgs e = new GameEventArgs();
            e.ss = shipStock;
            OnRankChange(e);
        }

        public event EventHandler<GameEventArgs>? RankChange;
        protected virtual void OnRankChange(GameEventArgs e) => RankChange?.Invoke(this, e);

        #endregion

        #region input category

        public void FireInputCategoryEnableChange(string categoryName)
        {
            // Only the category name is sent, not whether it became enabled or disabled. Listeners
            // look that up themselves.
            GameEventArgsInputCategory e = new GameEventArgsInputCategory();
            e.categoryName = categoryName;
            OnInputCategoryEnableChange(e);
        }

        public event EventHandler<GameEventArgsInputCategory>? InputCategoryEnableChange;
        protected virtual void OnInputCategoryEnableChange(GameEventArgsInputCategory e) =>
            InputCategoryEnableChange?.Invoke(this, e);

        #endregion

        #region HUD ore event

        public void FireOreDrop(Faction f, int amount)
        {
            // Nothing here checks the sign or range of amount before it reaches listeners, so any
            // int the caller passes is forwarded unchanged.
            GameEventArgsOreDrop e = new GameEventArgsOreDrop();
            e.faction = f;
            e.amount = amount;
            OnOreDrop(e);
        }

        public event EventHandler<GameEventArgsOreDrop>? OreDrop;
        protected virtual void OnOreDrop(GameEventArgsOreDrop e) => OreDrop?.Invoke(this, e);

        #endregion

        #region GUI
        public void FirePauseStateChange(bool newState)
        {
            // The new pause state goes in setting, so listeners get the state to apply rather than
            // a toggle.
            GameEventArgsBool e = new GameEventArgsBool();
            e.setting = newState;
            OnPauseStateChange(e);
        }

        public event EventHandler<GameEventArgsBool>? PauseStateChange;
        protected virtual void OnPauseStateChange(GameEventArgsBool e) => PauseStateChange?.Invoke(this, e);
        #endregion
    }
}
