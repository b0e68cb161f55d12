/*
 * Defines the payload classes passed with game events across missions, campaigns, tactical play,
 * the starmap, modals, tutorials and cutscenes. Every class derives from EventArgs and only holds
 * data: the code raising the event creates an instance, fills the members it needs and passes it
 * along, and handlers read them back. No class has a constructor or validation, so any member left
 * unset arrives as null, false or zero.
 */
using System;
using System.Collections.Generic;
using JALNERO.Core.DFScript.Campaigns;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Conditions;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GameState.Stock.Interfaces;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Tutorial;
using JALNERO.Data;
using JALNERO.Data.DFScript;
using JALNERO.Tactical.UI.Modals;
using JALNERO.UI.CampaignManager;
using JALNERO.UI.CampaignManager.Modals;
using JALNERO.UI.Tactical;
using UnityEngine;
using UnityEngine.Timeline;

namespace JALNERO.Core.Events.Args
{
    using Campaign = JALNERO.Core.DFScript.Campaigns.Campaign;

    /// <summary>
    /// General-purpose tactical payload; eventName lets one args type serve several events, so
    /// handlers have to check it to know which case they are in.
    /// </summary>
    public class GameEventArgs : System.EventArgs
    {
        public OperationsControl ops { get; set; }
        public ShipStock ss { get; set; }
        public Faction faction { get; set; }
        public string eventName { get; set; }
    }

    /// <summary>
    /// For use by Mission scripts, for instance to
    /// set off talk bubbles. Covers PopUpMessages.
    /// </summary>
    public class MissionMessageArgs : System.EventArgs
    {
        public Mission mission { get; set; }
        public DFScriptController.CommandData missionMessageData { get; set; }
    }
    
    /// <summary>
    /// For use by Mission scripts, for instance to
    /// set off tutorial messages. Covers PopUpMessages.
    /// </summary>
    public class TutorialMessageArgs : System.EventArgs
    {
        /// <summary>
        /// Same shape as MissionMessageArgs; handlers can only tell tutorial messages from
        /// talk-bubble messages by the args type, so the two classes must not be merged.
        /// </summary>
        public Mission mission { get; set; }
        public DFScriptController.CommandData missionMessageData { get; set; }
    }

    /// <summary>
    /// For use by Mission scripts. Covers tutorial sequence.
    /// </summary>
    public class MissionArgs : System.EventArgs
    {
        public Mission mission { get; set; }
    }

    public class MissionConditionArgs : System.EventArgs
    {
        public IMissionCondition missionCondition { get; set; }
    }
    
    /// <summary>
    /// Used to notify campaigns about messages.
    /// </summary>
    public class CampaignMessageArgs : System.EventArgs
    {
        /// <summary>
        /// Campaign here resolves through the alias at the top of the namespace, because
        /// JALNERO.Core.Campaign is also a namespace (see the notification args below) and the bare
        /// name would otherwise be ambiguous.
        /// </summary>
        public Campaign campaign { get; set; }
        public DFScriptController.CommandData campaignMessageData { get; set; }
    }

    /// <summary>
    /// Used to notify campaigns about popup messages.
    /// </summary>
    public class CampaignPopUpMessageArgs : System.EventArgs
    {
        public Campaign campaign { get; set; }
        public DFScriptController.CommandData campaignPopUpMessageData { get; set; }
    }
    
    /// <summary>
    /// Used to notify campaigns about tutorial messages.
    /// </summary>
    public class CampaignTutorialMessageArgs : System.EventArgs
    {
        public Campaign campaign { get; set; }
        public DFScriptController.CommandData campaignMessageData { get; set; }
    }

    public class CampaignArgs : System.EventArgs
    {
        public Campaign campaign { get; set; }
    }

    public class CampaignConditionArgs : System.EventArgs
    {
        public ICampaignCondition campaignCondition { get; set; }
    }

    /// <summary>
    /// Used to communicate that a timer has expired.
    /// </summary>
    public class MissionTimerArgs : System.EventArgs
    {
        public MissionTimer missionTimer { get; set; }
    }

    /// <summary>
    /// Used for the order info panel notifications.
    /// </summary>
    public class GameEventArgsOrderInfo : System.EventArgs
    {
        /// <summary>
        /// All three lists and both fields start as null or default, so a raiser that leaves a list
        /// unset hands handlers a null, not an empty list.
        /// </summary>
        public List<OperationsControl> selectedOps { get; set; }
        public List<GameObject> target { get; set; } 
        public List<ITargettablePart> targetPart { get; set; }
        /// <summary>
        /// jobType and silent are public fields, not properties, so they do not show up in
        /// property-based reflection or binding the way the other members do.
        /// </summary>
        public Job jobType;
        public bool silent;
    }

    public class GameEventArgsTutorialElement : System.EventArgs
    {
        public string elementName { get; set; }
        public bool setting { get; set; }
        public UnityEngine.EventSystems.PointerEventData.InputButton mouseButton { get; set; }
        public string triggerRef { get; set; }
    }

    public class GameEventArgsBool : System.EventArgs
    {
        /// <summary>
        /// An unset flag reads as false, so raisers have to set it explicitly whenever true is
        /// meant.
        /// </summary>
        public bool setting { get; set; }
    }

    public class GameEventArgsInt : System.EventArgs
    {
        /// <summary>
        /// Defaults to 0 when not assigned.
        /// </summary>
        public int val { get; set; }
    }

    public class GameEventArgsCamera : System.EventArgs
    {
        public List<OperationsControl> ops { get; set; }
        public CameraActionType actionType { get; set; }
    }

    public class MessageAudioArgs : System.EventArgs
    {
        public string sourceInfo { get; set; }
        public AudioClip audioFile { get; set; }
    }

    public class TacticalNotificationArgs : System.EventArgs
    {
        public JALNERO.UI.Tactical.TacticalNotifications.TacticalNotificationData notification { get; set; }
    }

    public class GameEventArgsHighlightElement : System.EventArgs
    {
        /// <summary>
        /// The first member maps to 0, so an args object whose highlightType is never set reads as
        /// Confirm.
        /// </summary>
        public enum HighlightType
        {
            Confirm,
            Attention
        }

        public GameObject element { get; set; }
        public HighlightType highlightType { get; set; }
        /// <summary>
        /// Not set means false.
        /// </summary>
        public bool show { get; set; }
    }

    //Event Args for use in the Starmap UI
    public class GameEventStarmapArgs : EventArgs
    {
        public StarFleet fleet { get; set; }
        public StarSystem location { get; set; }
        public string eventName { get; set; }
    }

    public class StarmapArgs : EventArgs
    {
        public StarSystem location { get; set; }
    }

    public class GameEventWithdrawArgs : EventArgs
    {
        /// <summary>
        /// Single-letter name kept as declared; it carries the faction alongside the star system.
        /// </summary>
        public Faction f { get; set; }
        public StarSystem location { get; set; }
    }

    public class GameEventStarmapTravelArgs : EventArgs
    {
        public StarFleet fleet { get; set; }
        /// <summary>
        /// depart and arrive are separate references, so a handler can read both ends of the trip
        /// from one event.
        /// </summary>
        public StarSystem depart { get; set; }
        public StarSystem arrive { get; set; }
        public string eventName { get; set; }
    }

    public class GameEventManagerTabSwitchArgs : EventArgs
    {   
        public StarSystem location { get; set; }
    }

    public class GameEventModalArgs : EventArgs
    {
        public ModalManager.ModalTypes modalType { get; set; }
        /// <summary>
        /// Typed as object, so handlers have to cast it to whatever data type goes with modalType;
        /// a null here casts to null.
        /// </summary>
        public object modalDataObject { get; set; }
        public string eventName { get; set; }
    }

    public class GameEventTacticalModalArgs : EventArgs
    {
        public TacticalModalManager.TacticalModalTypes modalType { get; set; }
        /// <summary>
        /// Works like the campaign modal payload above, but keyed by the tactical modal enum.
        /// </summary>
        public object modalDataObject { get; set; }
        public string eventName { get; set; }
    }
    
    public class GameEventNewNotificationArgs : EventArgs
    {
        /// <summary>
        /// Same shape as GameEventNotificationArgs; the args type itself is what tells a
        /// new-notification event apart from other notification events.
        /// </summary>
        public Core.Campaign.Notifications.Notification notification { get; set; }
        public string eventName { get; set; }
    }

    public class GameEventNotificationArgs : EventArgs
    {
        public Core.Campaign.Notifications.Notification notification { get; set; }
        public string eventName { get; set; }
    }

    public class GameEventShipyardArgs : EventArgs
    {
        public IShipyard shipyard { get; set; }
    }

    public class GameEventArgsOps : EventArgs
    {
        public OperationsControl source { get; set; }
        public List<OperationsControl> ops { get; set; }
    }

    public class GameEventTutorialArgs : EventArgs
    {
        public string tutorialItemTag { get; set; }
        public TutorialElement tutorialElement { get; set; }
        public UnityEngine.EventSystems.PointerEventData pointerEventData { get; set; }
    }

    public class GameEventArgsOreDrop : EventArgs
    {
        /// <summary>
        /// The amount is a plain int with no range check, so zero or a negative value goes through
        /// unchanged.
        /// </summary>
        public int amount { get; set; }
        public Faction faction { get; set; }
    }
    
    public class GameEventArgsInputCategory : EventArgs
    {
        public string categoryName { get; set; }
    }

    public class CutsceneArgs : EventArgs
    {
        public TimelineAsset cutscene { get; set; }
        public GameObject parent { get; set; }
        public bool parentForWholeScene { get; set; }
        public bool skipTime { get; set; }
        /// <summary>
        /// A double in seconds, set independently of skipTime; nothing here keeps the two
        /// consistent.
        /// </summary>
        public double secondsRemaining { get; set; }
        
        /// <summary>
        /// Public fields with no initializer, so both stay null unless the raiser assigns them;
        /// handlers iterating them need a null check.
        /// </summary>
        public Dictionary<string, List<ShipStock>> animationTrackItems;
        public List<UnityEngine.Object> animationTrackBindings;
    }

    public class PostMissionArgs : EventArgs
    {
        public BattleReport battleReport {get;set;}
    }
    
    public class ViaEditorEventArgsScriptControllerData : EventArgs
    {
        /// <summary>
        /// Pairs the script controller with one of its CommandData entries so a handler can resolve
        /// the command against the controller that owns it.
        /// </summary>
        public DFScriptController scriptController { get; set; }
        public DFScriptController.CommandData commandData { get; set; }
    }
}
