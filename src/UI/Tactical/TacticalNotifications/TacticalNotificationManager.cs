/*
 * Turns tactical notification events into on-screen notification items. Incoming data is dropped
 * when it matches something shown recently; otherwise it is queued. Update waits a short delay
 * unless the data is instant, then merges each waiting entry with every unused entry that matches
 * it into one aggregated notification and shows it for a fixed lifespan. Consumed data moves to a
 * recently-shown list that suppresses matching data until it expires, and expired items are
 * animated away each frame. At most one item at a time holds the live camera view rendered through
 * the camera controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using JALNERO.Core.Supervisor;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.Events.Args;
using JALNERO.Core.GameState;
using JALNERO.Core.Events;

namespace JALNERO.UI.Tactical.TacticalNotifications {
	public class TacticalNotificationManager : MonoBehaviour {
		public enum TacticalNotificationType {
			Unset,
			NewShip, NewEnemy,
			ShipUnderAttack,
			AbilityArrived
		}
		List<TacticalNotificationItem> activeNotifications = new List<TacticalNotificationItem>();      // currently active in the UI
		public List<TacticalNotificationData> notificationData = new List<TacticalNotificationData>();  // got this event, these are the latest
		public List<TacticalNotificationData> recentlyShownNotificationData = new List<TacticalNotificationData>();   // recently shown notifications, used to prevent spamming all the time
		private float notificationCreationDelay = 1.0f;     // time between SupervisorService event and data being consumed
		private float notificationDisplayLifespan = 10f;    // how long we see the (aggregated) notification
		private float notificationBreakTime = 10f;          // how long before the same aggregated notification can be shown again (prevent spam of same notoication)
		/// <summary>
		/// Distance under which two ship-under-attack entries count as one cluster, compared by
		/// Vector3.Distance between the subject ships' positions.
		/// </summary>
		private float attackNotificationRange = 1000f;      // cluster ranges
		public TacticalNotificationCameraController tncc;
		TacticalNotificationItem cameraNotification = null; // used to know when we should pop this notification
		public TacticalNotificationItem itemTemplate;
		/// <summary>
		/// Periodic trigger for the processing pass in Update, so delayed entries are consumed even
		/// when no new event arrives.
		/// </summary>
		Ticker ticker = new Ticker(0.25f);
		State state;
		bool updateNeeded = false;  // set when notification created and marked as dirty

		public LocalizedString yourShipsExitingHyperspaceNotification;
		public LocalizedString alliedShipsExitingHyperspaceNotification;
		public LocalizedString enemyShipsExitingHyperspaceNotification;
		public LocalizedString shipsExitingHyperspaceNotification;
		public LocalizedString yourShipsTakingFireNotification;
		public LocalizedString alliedShipsTakingFireNotification;
		public LocalizedString alliedAbilityArrivedNotification;

		/// <summary>
		/// Scratch lists filled and drained within one Update, so entries are removed from the
		/// source lists after iterating them, not during.
		/// </summary>
		private List<TacticalNotificationData> usedNotificationData = new List<TacticalNotificationData>();
		private List<TacticalNotificationData> expiredNotificationData = new List<TacticalNotificationData>();
		private List<TacticalNotificationItem> expiredNotifications = new List<TacticalNotificationItem>();

		CanvasScaler canvasScaler;
		bool cScalerFound;
		/// <summary>
		/// Local scale of the parent CanvasScaler's transform, captured once in Awake, or 1 on each
		/// axis without one; setNotificationCamera scales render texture sizes by its x.
		/// </summary>
		Vector3 cScale;

		/// <summary>
		/// Scratch fields reused by the aggregation and matching methods; each call overwrites them
		/// before reading.
		/// </summary>
		TacticalNotification newNotification;
		ShipStock aggregateNotificationShipStock;
		ShipStock newShipMatch1;
		ShipStock newShipMatch2;

		void Awake() {
			state = Service<SupervisorService>.GetInstance().match.state;
			// The template stays hidden; items are clones activated one by one.
			itemTemplate.gameObject.SetActive(false);
			canvasScaler = gameObject.GetComponentInParent<CanvasScaler>();
			if (canvasScaler != null) {
				cScalerFound = true;
				cScale = canvasScaler.transform.localScale;
			} else {
				cScalerFound = false;
				cScale = new Vector3(1f, 1f, 1f);
			}
		}

		void Start() {
			Service<SupervisorService>.GetInstance().events.TacticalNotification += tacticalNotificationHandler;
		}

		void OnDestroy() {
			Service<SupervisorService>.GetInstance().events.TacticalNotification -= tacticalNotificationHandler;
		}

		void tacticalNotificationHandler(object sender, TacticalNotificationArgs e) {
			// Only data that is not suppressed is kept. Setting updateNeeded makes the next Update
			// run its pass, though non-instant data still waits out the creation delay.
			if (notificationRecentlyShown(e.notification) == false) {
				notificationData.Add(e.notification);
				updateNeeded = true;
			}
		}

		void Update() {
			// The pass runs when the ticker fires or when new data arrived since the last pass.
			if (ticker.tick(true) || updateNeeded) {
				updateNeeded = false;
				for (int notificationIndex = 0; notificationIndex < notificationData.Count; notificationIndex++) {
					if (notificationData[notificationIndex].used == false) {
						// Example: data created at time 20 is consumed on the first pass after
						// time 21, while instant data is taken on the first pass.
						if ((notificationData[notificationIndex].dataCreatedAt + notificationCreationDelay < Time.time) || notificationData[notificationIndex].instant) {     // use a delay before creating the notification
							// Aggregation marks this entry and its matches as used, so later
							// iterations of this loop skip them and they form one item.
							newNotification = getAggregateNotification(notificationData[notificationIndex]);

							TacticalNotificationItem item = UIController.createFromTemplate<TacticalNotificationItem>(itemTemplate.gameObject, true, true);
							// The item's dieAt is now plus the lifespan, checked in the expiry
							// loop below.
							item.init(newNotification, notificationDisplayLifespan + Time.time);
							item.gameObject.SetActive(true);
							activeNotifications.Add(item);

							if (newNotification.aggregateNotificationData.useCamera) {
								// A later camera notification takes the camera over from an
								// earlier one.
								setNotificationCamera(item, newNotification);
							}
						}
					}
				}

				// Used entries move to the recently-shown list in a second pass so
				// notificationData is not modified while it is walked.
				usedNotificationData.Clear();
				for (int i = 0; i < notificationData.Count; i++) {
					if(notificationData[i].used) {
						usedNotificationData.Add(notificationData[i]);
					}
				}
				for (int i = 0; i < usedNotificationData.Count; i++) {
					notificationData.Remove(usedNotificationData[i]);                           // remove from new notification ddata
					recentlyShownNotificationData.Add(usedNotificationData[i]);                 // and move to list of recently shown notifications
				}

				// now clear the expired ones
				expiredNotificationData.Clear();
				for (int i = 0; i < recentlyShownNotificationData.Count; i++) {
					// Expiry counts from each entry's creation time, not from when it was shown:
					// data created at 100 stops suppressing matches once time passes 110.
					if(recentlyShownNotificationData[i].dataCreatedAt + notificationBreakTime < Time.time) {
						expiredNotificationData.Add(recentlyShownNotificationData[i]);
					}
				}
				for (int i = 0; i < expiredNotificationData.Count; i++) {
					recentlyShownNotificationData.Remove(expiredNotificationData[i]);
				}
			}

			// check for expired notifications
			expiredNotifications.Clear();
			// Runs every frame, independent of the ticker, so items are removed as soon as their
			// dieAt passes.
			for (int i = 0; i < activeNotifications.Count; i++) {
				if (activeNotifications[i].dieAt < Time.time) {
					expiredNotifications.Add(activeNotifications[i]);
				}
			}
			for (int i = 0; i < expiredNotifications.Count; i++) {
				expiredNotifications[i].animatedDestroy();
				activeNotifications.Remove(expiredNotifications[i]);
				// The camera is closed only when its own item expires, so it runs for that item's
				// whole lifespan.
				if(cameraNotification == expiredNotifications[i]) {   // this one
					clearNotificationCamera();
				}
			}
		}

		/// <summary>
		/// Gives the item the live camera. It shows the item's camera view, sizes a new render
		/// texture from the laid-out UI, and passes the aggregate data and texture to the camera
		/// controller. It then shows the controller's render texture in the view.
		/// </summary>
		void setNotificationCamera(TacticalNotificationItem newNotificationItem, TacticalNotification tn) {
			cameraNotification = newNotificationItem;
			newNotificationItem.cameraView.gameObject.SetActive(true);

			// need to do a layout rebuild in order to get lke size etc from the layout system
			LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)newNotificationItem.transform);
			LayoutElement cameraLayout = newNotificationItem.cameraView.GetComponent<LayoutElement>();
			VerticalLayoutGroup parentLayout = newNotificationItem.GetComponent<VerticalLayoutGroup>();
			
			// use the image size to calculate the needed render texture size
			Rect rTrect = ((RectTransform)transform).rect;
			// Width is this manager's rect width rounded up, minus the item's horizontal layout
			// padding; height is the camera element's preferred height rounded up; both are
			// multiplied by the canvas x scale. Example: width 400.3 gives 401, less padding of 10
			// and 10 gives 381, and times a scale of 1.5 gives 571. A 24-bit depth buffer is
			// requested.
			tncc.init(tn.aggregateNotificationData, new RenderTexture((int)((Math.Ceiling(rTrect.width) - (parentLayout.padding.left + parentLayout.padding.right)) * cScale.x), (int)(Math.Ceiling(cameraLayout.preferredHeight) * cScale.x), 24));

			newNotificationItem.cameraView.texture = tncc.GetRenderTexture();
		}

		void clearNotificationCamera() {
			cameraNotification = null;
			tncc.closeCamera();
		}

		/// <summary>
		/// Only new-ship, new-enemy and under-attack data can be suppressed; any other type,
		/// ability arrivals included, is always let through.
		/// </summary>
		bool notificationRecentlyShown(TacticalNotificationData tnd) {
			switch (tnd.notificationType) {
				case TacticalNotificationType.NewShip:
				case TacticalNotificationType.NewEnemy:
					for (int i = 0; i < recentlyShownNotificationData.Count; i++) {
						if (matchForNewShip(recentlyShownNotificationData[i], tnd)) {
							return true;
						}
					}
					break;
				case TacticalNotificationType.ShipUnderAttack:
					for (int i = 0; i < recentlyShownNotificationData.Count; i++) {
						if (matchForShipUnderAttack(recentlyShownNotificationData[i], tnd)) {
							return true;
						}
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// Collects the given entry plus every unused entry in notificationData that matches it by
		/// the type's rule, marks them all used and builds one notification from them. Types other
		/// than the three matched ones gather no extra entries.
		/// </summary>
		TacticalNotification getAggregateNotification (TacticalNotificationData tnd) {
			// build a list of matching non-display notoofications
			List<TacticalNotificationData> matchingNotifications = new List<TacticalNotificationData>();
			matchingNotifications.Add(tnd);

			// add similar
			switch (tnd.notificationType) {
				case TacticalNotificationType.NewShip:
				case TacticalNotificationType.NewEnemy:
					for (int i = 0; i < notificationData.Count; i++) {
						if (!notificationData[i].used && matchForNewShip(notificationData[i], tnd)) {
							matchingNotifications.Add(notificationData[i]);
						}
					}
					break;
				case TacticalNotificationType.ShipUnderAttack:
					for (int i = 0; i < notificationData.Count; i++) {
						if (!notificationData[i].used && matchForShipUnderAttack(notificationData[i], tnd)) {
							matchingNotifications.Add(notificationData[i]);
						}
					}
					break;
			}

			// set as used
			setAsUsed(matchingNotifications);

			// create and return
			return createAggregateNotification(matchingNotifications);
		}

		/// <summary>
		/// Text and focus come from the first entry only. Its subject is cast to ShipStock before
		/// the switch, so it has to be one for every type. Its faction's relation to the local
		/// player faction picks among the own, allied, enemy and neutral messages.
		/// </summary>
		TacticalNotification createAggregateNotification (List<TacticalNotificationData> matchingNotifications) {
			TacticalNotification tn = new TacticalNotification();

			aggregateNotificationShipStock = (ShipStock) matchingNotifications[0].notificationSubject;

			switch (matchingNotifications[0].notificationType) {
				case TacticalNotificationType.NewShip:
				case TacticalNotificationType.NewEnemy:
					if (aggregateNotificationShipStock.getFaction() == state.factionStates.localPlayerFaction) {
						tn.text = yourShipsExitingHyperspaceNotification.GetLocalizedString();
					} else if (aggregateNotificationShipStock.getFaction().hasAlly(state.factionStates.localPlayerFaction.factionId)) {
						tn.text = alliedShipsExitingHyperspaceNotification.GetLocalizedString();
						tn.aggregateNotificationData.notificationType = TacticalNotificationType.NewShip;
					} else if (aggregateNotificationShipStock.getFaction().hasEnemy(state.factionStates.localPlayerFaction.factionId)) {
						tn.text = enemyShipsExitingHyperspaceNotification.GetLocalizedString();
						tn.aggregateNotificationData.notificationType = TacticalNotificationType.NewEnemy;
					} else {
						tn.text = shipsExitingHyperspaceNotification.GetLocalizedString();
						tn.aggregateNotificationData.notificationType = TacticalNotificationType.NewShip;
					}
					break;
				case TacticalNotificationType.ShipUnderAttack:
					// For ships under attack, only own and allied ships get text; any other
					// faction leaves the text unassigned here.
					if (aggregateNotificationShipStock.getFaction() == state.factionStates.localPlayerFaction) {
						tn.text = yourShipsTakingFireNotification.GetLocalizedString();
					} else if (aggregateNotificationShipStock.getFaction().hasAlly(state.factionStates.localPlayerFaction.factionId)) {
						tn.text = alliedShipsTakingFireNotification.GetLocalizedString();
					}
					tn.aggregateNotificationData.notificationType = TacticalNotificationType.ShipUnderAttack;
					break;
				case TacticalNotificationType.AbilityArrived:
					// The localized string serves as a format pattern, with the entry's itemName
					// as argument {0}.
					tn.text = string.Format(alliedAbilityArrivedNotification.GetLocalizedString(), matchingNotifications[0].itemName);
					tn.aggregateNotificationData.notificationType = TacticalNotificationType.ShipUnderAttack;
					break;
			}
			tn.aggregateNotificationData.focusItem = matchingNotifications[0].focusItem;
			tn.aggregateNotificationData.focusLocation = matchingNotifications[0].focusLocation;
			tn.aggregateNotificationData.useCamera = matchingNotifications[0].useCamera;
			tn.aggregateNotificationData.instant = matchingNotifications[0].instant;
			// Copied into a new list so later changes to the source entry's list do not reach the
			// shown notification.
			tn.aggregateNotificationData.otherFocusItems = new List<ShipStock>(matchingNotifications[0].otherFocusItems);    // copy list

			return tn;
		}

		void setAsUsed (List<TacticalNotificationData> matchingNotifications) {
			for (int i = 0; i < matchingNotifications.Count; i++) {
				matchingNotifications[i].used = true;
			}
		}

		// two notifications for theose two ships from the same faction?
		bool matchForNewShip(TacticalNotificationData tnd1, TacticalNotificationData tnd2) {
			newShipMatch1 = (ShipStock)tnd1.notificationSubject;
			newShipMatch2 = (ShipStock)tnd2.notificationSubject;
			return (tnd1.notificationType == tnd2.notificationType) &&
			  (tnd1.focusItem == tnd2.focusItem) &&
			  ((newShipMatch1.getFaction() == newShipMatch2.getFaction()) || newShipMatch1.getFaction().hasAlly(newShipMatch2.getFaction().factionId));
		}

		/// <summary>
		/// Works like matchForNewShip, but instead of the focus item test the subject ships must be
		/// closer than attackNotificationRange; example: ships 800 apart match, ships 1200 apart do
		/// not.
		/// </summary>
		bool matchForShipUnderAttack(TacticalNotificationData tnd1, TacticalNotificationData tnd2) {
			newShipMatch1 = (ShipStock)tnd1.notificationSubject;
			newShipMatch2 = (ShipStock)tnd2.notificationSubject;
			return (tnd1.notificationType == tnd2.notificationType) &&
			  (Vector3.Distance(newShipMatch1.position, newShipMatch2.position) < attackNotificationRange) &&
			  ((newShipMatch1.getFaction() == newShipMatch2.getFaction()) || newShipMatch1.getFaction().hasAlly(newShipMatch2.getFaction().factionId));
		}
	}
}
