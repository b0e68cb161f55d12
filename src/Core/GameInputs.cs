/*
 * Turns each frame's keyboard and mouse input into game actions. The update method routes it by
 * game mode: tactical play, tactical with orders locked, tactical cutscene, or manager mode. In
 * tactical play, the current mouse mode kept in MousePointer acts as a state machine. Held
 * modifier keys switch modes, and presses, drags and releases of Select and GiveOrder become
 * selections, box selections, camera focus and orders sent through ShipSelection. Drag endpoints,
 * camera-drag flags and the cached map controller persist in static fields between calls, so the
 * press, hold and release of one drag must arrive in successive update calls. The hover mode is
 * recomputed at the end of each tactical frame and is read by the next GiveOrder release.
 */
using Cinemachine;
using System.Collections.Generic;
using System.Linq;
using JALNERO.Console;
using JALNERO.Core.DFScript.Missions;
using JALNERO.Core.DFScript.Missions.Conditions;
using JALNERO.Core.GameState;
using JALNERO.Core.GBInput;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.PhotoMode;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using JALNERO.Data.GameState;
using JALNERO.Sys;
using JALNERO.UI;
using JALNERO.UI.SystemMenus;
using UnityEngine;
using UnityEngine.Events;

namespace JALNERO.Core {
	class GameInputs {

		/// <summary>
		/// Set once a GiveOrder drag exceeds the bounding-box distance, and cleared on GiveOrder
		/// release. While it is set, the release issues no order and a vertical-scroll drag cannot
		/// begin.
		/// </summary>
		private static bool rotationActive = false;
		/// <summary>
		/// Set once a ScrollVertical drag exceeds the bounding-box distance while no rotation is
		/// active. While it is set, SelectFocus does not recenter the camera.
		/// </summary>
		private static bool verticalScrollActive = false;
		/// <summary>
		/// Resolved once when the class is first used. Its visibility gates all mode-specific input
		/// in update.
		/// </summary>
		private static ConsoleController consoleController = Service<ConsoleController>.GetInstance();
		/// <summary>
		/// Overwritten every tactical frame with the held state of BoxFocus and read only on the
		/// next line. It carries nothing between frames.
		/// </summary>
		private static bool focusPressed = false;
		/// <summary>
		/// Refreshed at the start of every update call. It stays null until the first call, and
		/// updateTactical, getMousePointerForAbility and setMouseHoverState read faction data from
		/// it.
		/// </summary>
		private static GameState.State state = null;
		/// <summary>
		/// Found lazily on the first tactical frame. Unity's overloaded null check is true for a
		/// destroyed object, so a replacement is looked up after the old one is destroyed.
		/// updateTacticalNoOrders and setMouseHoverState dereference it without a check.
		/// </summary>
		private static MapController mapController = null;


		/// <summary>
		/// Screenshot, console and demo-reset keys are handled before the console check, so they
		/// work even while the console is open. The console toggle runs before that check, so a
		/// frame that opens the console already sends no gameplay input.
		/// </summary>
		public static void update(bool cutsceneActive = false, bool tacticalOrdersAllowed = true) {
			state = Service<SupervisorService>.GetInstance().match.state;
			if(GBInputManager.getUp("Screenshot")){
				string savedPath = PhotoModeController.CaptureScreenshot();
				Debug.Log("Screenshot saved to: " + savedPath);
			}

            if (GBInputManager.getUp("Console")) {
				consoleController.toggleVisibility();
			}

			// FindObjectOfType with true also searches inactive objects, so a pause menu that is
			// currently hidden is still found.
			if (Service<SystemService>.GetInstance().runAsDemo() && GBInputManager.getDown("ResetGame")) {
				PauseMenuController pauseMenu = UnityEngine.Object.FindObjectOfType<PauseMenuController>(true);
				if (pauseMenu != null) {
					pauseMenu.quickResetToMenu();
				}
			}
			// While the console is shown, no game-mode handler runs, so typed console text never
			// triggers orders.
			if (!consoleController.amVisible) {
				if (Service<SupervisorService>.GetInstance().getGameMode() == SupervisorService.GameMode.Tactical) {
					// This is the only place mapController is assigned. The tactical handlers
					// therefore rely on update having run in tactical mode first.
					if (mapController == null) {
						mapController = UnityEngine.Object.FindObjectOfType<JALNERO.Core.Tactical.MapController>();
					}
					// A cutscene takes precedence over tacticalOrdersAllowed. With cutsceneActive
					// true, only the skip key is read, whatever the orders flag is.
					if (!cutsceneActive) {
						if (tacticalOrdersAllowed)
							updateTactical();
						else
							updateTacticalNoOrders();
					} else
						updateTacticalCutscene();
				} else if (Service<SupervisorService>.GetInstance().getGameMode() == SupervisorService.GameMode.Manager) {
					// Manager mode reads only Escape. Any other game mode gets no mode-specific
					// input.
					updateCampaign();
				}
			}
		}

		public static void updateCampaign() {
			//kills the interrupt menu
			if (Input.GetKeyUp(KeyCode.Escape)) {
				Service<SupervisorService>.GetInstance().events.FireInterruptKeyPress();
			}
		}

		public static void setCampaignMouseMode(MouseModes newMouseMode) {
			MousePointer.mouseMode = newMouseMode;
		}

		/// <summary>
		/// setMouseHoverState resets this every tactical frame, so a value set here lasts only
		/// until the next updateTactical call.
		/// </summary>
		public static void setCampaignMouseHoverMode(MouseModes newMouseMode) {
			MousePointer.mouseHoverMode = newMouseMode;
		}

		/// <summary>
		/// Escape only fires the skip event. Selection and camera input are ignored for the whole
		/// cutscene.
		/// </summary>
		public static void updateTacticalCutscene() {
			//skips the cutscene
			if(Input.GetKeyUp(KeyCode.Escape)){
				Service<SupervisorService>.GetInstance().events.FireCutsceneSkip();
			}
		}

		/// <summary>
		/// Used when orders are locked. Only the interrupt key and photo-mode controls are read;
		/// selection, hover and order handling are skipped.
		/// </summary>
		public static void updateTacticalNoOrders() {
			//kills the interrupt menu
			if (Input.GetKeyUp(KeyCode.Escape) && !MapController.IsPhotoModeActive()) {
				// Escape does not open the interrupt menu during photo mode; ClosePhotoMode is
				// used to leave it instead.
				Service<SupervisorService>.GetInstance().events.FireInterruptKeyPress();
			}

			// Photo mode controls
			if (MapController.IsPhotoModeActive()) {
				// Toggle photo mode off
				if (GBInputManager.getUp("PhotoModeOn") || GBInputManager.getUp("ClosePhotoMode")) {
					// Either PhotoModeOn or ClosePhotoMode exits, so the key that entered photo
					// mode also leaves it.
					mapController.endPhotoMode();
				}
				
				// Take screenshot
				if (GBInputManager.getUp("TakePhoto")) {
					// Photo capture and frame advance run as coroutines on the photo-mode
					// controller, so they can span several frames without blocking input.
					mapController.gameplayUiReferences.photoModeController.StartCoroutine(
						mapController.gameplayUiReferences.photoModeController.TakePhoto());
				}

				// Frame advance
				if (GBInputManager.getUp("FrameAdvance")) {
					mapController.gameplayUiReferences.photoModeController.StartCoroutine(
						mapController.gameplayUiReferences.photoModeController.FrameAdvance());
				}
				// Camera movement and rotation during photo mode
				if (GBInputManager.getDown("GiveOrder") || GBInputManager.getDown("ScrollVertical")) {
					// Records the drag origin so checkCameraMovementControls can measure drag
					// distance. Select is not tracked here, so box selection cannot start in photo
					// mode.
					MousePointer.movementStart = Input.mousePosition;
					MousePointer.movementEnd = Input.mousePosition;
				}
				if (GBInputManager.get("GiveOrder") || GBInputManager.get("ScrollVertical")) {
					MousePointer.movementEnd = Input.mousePosition;
				}
				// Lets the camera rotate and strafe vertically during photo mode, using the same
				// drag thresholds as normal play.
				checkCameraMovementControls();
			}
		}

		/// <summary>
		/// Steps run in a fixed order each frame: system keys, mode modifiers and group hotkeys,
		/// drag tracking, hover, Select clicks, GiveOrder orders, box-select preview and commit,
		/// camera drag flags, rectangle normalisation, and finally the hover mode for the next
		/// frame. Moving the camera step before order handling would clear rotationActive before
		/// the release check at the GiveOrder block reads it.
		/// </summary>
		public static void updateTactical() {
			//kills the interrupt menu
			if(Input.GetKeyUp(KeyCode.Escape)){
				Service<SupervisorService>.GetInstance().events.FireInterruptKeyPress();
			}

			// The speed hotkeys work only when the campaign reports it is running from the editor.
			// They pass 1 or -1 to setGameSpeed.
			if (state.campaign.campaignData.getRunningFromEditor()) {
				if (Input.GetKeyUp(KeyCode.KeypadPlus)) {
					Service<SupervisorService>.GetInstance().match.setGameSpeed(1);
				}
				if (Input.GetKeyUp(KeyCode.KeypadMinus)) {
					Service<SupervisorService>.GetInstance().match.setGameSpeed(-1);
				}
			}

            if (GBInputManager.getUp("ToggleUI")) {
                MapController.toggleUI();
            }

			if (GBInputManager.getUp("PhotoModeOn")) {
				mapController.startPhotoMode();
			}

			// Mode modifiers, order hotkeys, group assignment and SelectFocus need at least one
			// selected ship. Group selection further down does not.
			if (ShipSelection.selectedShipOps.Count > 0) {
				if (ShipSelection.canGiveOrders()) {

					//check attack mode
					if (MousePointer.mouseMode != MouseModes.Attack && GBInputManager.get("OrderAttack")) {
						// Holding the key enters the mode, and releasing it returns to Ready.
						// While inHoldMode is on (a box drag has started), releasing the key keeps
						// the mode, so the box can still be committed as an attack when Select is
						// released.
						MousePointer.setMode(MouseModes.Attack);
					} else if (!MousePointer.inHoldMode && MousePointer.mouseMode == MouseModes.Attack && !GBInputManager.get("OrderAttack")) {
						MousePointer.setMode(MouseModes.Ready);
					}

					//check turret attack mode
					if (MousePointer.mouseMode != MouseModes.AttackTurrets && GBInputManager.get("OrderAttackTurrets")) {
						MousePointer.setMode(MouseModes.AttackTurrets);
					} else if (!MousePointer.inHoldMode && MousePointer.mouseMode == MouseModes.AttackTurrets && !GBInputManager.get("OrderAttackTurrets")) {
						MousePointer.setMode(MouseModes.Ready);
					}

					//toggle TryFocus camera
					focusPressed = GBInputManager.get("BoxFocus");
					if (focusPressed) {
						MousePointer.setMode(MouseModes.Focus);
					} else if (MousePointer.mouseMode == MouseModes.Focus) {
						MousePointer.setMode(MouseModes.Ready);
					}

					//check repair mode
					if (ShipSelection.canRepair()) {
						// Repair mode can only be entered or left while the selection can repair.
						// If repair becomes unavailable while in Repair mode, the mode stays until
						// a click resets it.
						if (MousePointer.mouseMode != MouseModes.Repair && GBInputManager.get("OrderRepair")) {
							MousePointer.setMode(MouseModes.Repair);
						} else if (!MousePointer.inHoldMode && MousePointer.mouseMode == MouseModes.Repair && !GBInputManager.get("OrderRepair")) {
							MousePointer.setMode(MouseModes.Ready);
						}
					}

					//check guard mode
					if (MousePointer.mouseMode != MouseModes.Guard && GBInputManager.get("OrderGuard")) {
						MousePointer.setMode(MouseModes.Guard);
					} else if (!MousePointer.inHoldMode && MousePointer.mouseMode == MouseModes.Guard && !GBInputManager.get("OrderGuard")) {
						MousePointer.setMode(MouseModes.Ready);
					}

					// check buttons for orders
					if (GBInputManager.getUp("OrderDock")) {
						// The dock order gets an empty target list, unlike the click-based orders,
						// which pass the ship under the pointer.
						ShipSelection.giveOrders(new List<GameObject>(), Job.Dock, true);
					}

                    if (GBInputManager.getUp("OrderMineNearest")) {
                        ShipSelection.giveMineNearestOrders(true);
                    }

					if (GBInputManager.getUp("OrderDetonate")) {
						ShipSelection.detonate();
					}

					//assign Groups
					if (GBInputManager.getUp("AssignGroup1")) {
						// The ten assign hotkeys map one-to-one onto group numbers 1 to 10.
						ShipSelection.assignSelectionGroup(1);
					}

					if (GBInputManager.getUp("AssignGroup2")) {
						ShipSelection.assignSelectionGroup(2);
					}

					if (GBInputManager.getUp("AssignGroup3")) {
						ShipSelection.assignSelectionGroup(3);
					}

					if (GBInputManager.getUp("AssignGroup4")) {
						ShipSelection.assignSelectionGroup(4);
					}

					if (GBInputManager.getUp("AssignGroup5")) {
						ShipSelection.assignSelectionGroup(5);
					}

					if (GBInputManager.getUp("AssignGroup6")) {
						ShipSelection.assignSelectionGroup(6);
					}

					if (GBInputManager.getUp("AssignGroup7")) {
						ShipSelection.assignSelectionGroup(7);
					}

					if (GBInputManager.getUp("AssignGroup8")) {
						ShipSelection.assignSelectionGroup(8);
					}

					if (GBInputManager.getUp("AssignGroup9")) {
						ShipSelection.assignSelectionGroup(9);
					}

					if (GBInputManager.getUp("AssignGroup10")) {
						ShipSelection.assignSelectionGroup(10);
					}
				}

				//center camera on command ships
				if (GBInputManager.getUp("SelectFocus") && !verticalScrollActive) {
					// Prefers the ship behind the first hovered button when it has operations,
					// otherwise the whole selection. Recentering is suppressed while a
					// vertical-scroll drag is active.
					if (ShipSelection.overButton.Count > 0 && ShipSelection.overButton[0].ops != null) {
						ShipSelection.cameraScript.setCameraFocus(new List<OperationsControl> { ShipSelection.overButton[0].ops });
					} else {
						ShipSelection.cameraScript.setCameraFocus(ShipSelection.selectedShipOps);
					}
				}
			}

			//select Groups
			if (GBInputManager.getUp("SelectGroup1")) {
				// Group recall runs even with an empty selection, so a group can be restored after
				// deselecting everything.
				ShipSelection.selectSelectionGroup(1);
			}

			if (GBInputManager.getUp("SelectGroup2")) {
				ShipSelection.selectSelectionGroup(2);
			}

			if (GBInputManager.getUp("SelectGroup3")) {
				ShipSelection.selectSelectionGroup(3);
			}

			if (GBInputManager.getUp("SelectGroup4")) {
				ShipSelection.selectSelectionGroup(4);
			}

			if (GBInputManager.getUp("SelectGroup5")) {
				ShipSelection.selectSelectionGroup(5);
			}

			if (GBInputManager.getUp("SelectGroup6")) {
				ShipSelection.selectSelectionGroup(6);
			}

			if (GBInputManager.getUp("SelectGroup7")) {
				ShipSelection.selectSelectionGroup(7);
			}

			if (GBInputManager.getUp("SelectGroup8")) {
				ShipSelection.selectSelectionGroup(8);
			}

			if (GBInputManager.getUp("SelectGroup9")) {
				ShipSelection.selectSelectionGroup(9);
			}

			if (GBInputManager.getUp("SelectGroup10")) {
				ShipSelection.selectSelectionGroup(10);
			}

			//double up on select group commands - recenter on that group of ships
			if (GBInputManager.getDoubleUp("SelectGroup1") ||
					GBInputManager.getDoubleUp("SelectGroup2") ||
					GBInputManager.getDoubleUp("SelectGroup3") ||
					GBInputManager.getDoubleUp("SelectGroup4") ||
					GBInputManager.getDoubleUp("SelectGroup5") ||
					GBInputManager.getDoubleUp("SelectGroup6") ||
					GBInputManager.getDoubleUp("SelectGroup7") ||
					GBInputManager.getDoubleUp("SelectGroup8") ||
					GBInputManager.getDoubleUp("SelectGroup9") ||
					GBInputManager.getDoubleUp("SelectGroup10")) {
				// Runs after the single-release handlers above, so on a double release
				// selectedShipOps already holds the recalled group and the camera centres on it.
				ShipSelection.cameraScript.setCameraFocus(ShipSelection.selectedShipOps);
			}

			SelectionTypes selectionType;
			// Snapshot of the mode before this frame's changes. It is compared at the end of the
			// method to decide whether to fire the command-palette update.
			MouseModes mouseMode = MousePointer.mouseMode;
			// Select, GiveOrder and ScrollVertical share one pair of drag endpoints. Pressing any
			// of them restarts the drag at the cursor, and holding any of them extends it.
			if (GBInputManager.getDown("Select") || GBInputManager.getDown("GiveOrder") || GBInputManager.getDown("ScrollVertical")) {
				MousePointer.movementStart = Input.mousePosition;
				MousePointer.movementEnd = Input.mousePosition;
			}

			if (GBInputManager.get("Select") || GBInputManager.get("GiveOrder") || GBInputManager.get("ScrollVertical")) {
				MousePointer.movementEnd = Input.mousePosition;
			}

			//Hover behaviour
			if (!GBInputManager.isOverGUI) {
				// Hover highlighting is skipped during a box drag; the box-select preview further
				// down draws outlines instead.
				if (!MousePointer.boxSelect) {
					switch (MousePointer.mouseMode) {
						//hover highlights
						case MouseModes.Ready:
							// In Ready mode, only the hovered part of a selectable ship is
							// outlined with HoverPart.
							if (ShipSelection.getPointerItem()) {
								OperationsControl ops = ShipSelection.getPointerItem().GetComponent<OperationsControl>();
								selectionType = SelectionTypes.Select;
								if (ops.databaseShip != null && ops.databaseShip.shipData.isSelectable) {
									if (GUICentral.ctrlHeld && ShipSelection.selectedShips.Count > 0) {
										selectionType = SelectionTypes.Attack;
									}
									if (ShipSelection.getPointerItemPart() != null) {
										ShipSelection.setOutlineSinglePart(ShipSelection.getPointerItemPart(), SelectionTypes.HoverPart);
									}
								}
							}
							break;
						//cancel move mouse if has left the movement state
						case MouseModes.Move:
						case MouseModes.MoveVertical:
						  // Move and MoveVertical fall back to Ready once the selection can no
						  // longer take orders, so a pending move cannot fire later.
						  if (!ShipSelection.canGiveOrders()) {
								MousePointer.mouseMode = MouseModes.Ready;
							}
							break;
					}
				}
				if (GBInputManager.get("Select")) {
					switch (MousePointer.mouseMode) {
						//verify box select size
						default:
							// Example: a press at (100,100) held to (103,104) gives a distance of
							// 5. A box select, with hold mode, starts only once this distance
							// exceeds the threshold; below it the release is treated as a click.
							if (Vector3.Distance(MousePointer.movementStart, MousePointer.movementEnd) > GBInputManager.boundingBoxDistance) {
								MousePointer.boxSelect = true;
								MousePointer.startHoldMode();
							}
							break;
						case MouseModes.Move:
						case MouseModes.MoveVertical:
							// Dragging with Select while a move is pending turns it into
							// MoveVertical instead of a box select.
							if (Vector3.Distance(MousePointer.movementStart, MousePointer.movementEnd) > GBInputManager.boundingBoxDistance) {
								MousePointer.mouseMode = MouseModes.MoveVertical;
							}
							break;
					}
				}
				// A click only counts when no box select is active. A box release is handled by
				// the commit block further down instead.
				if (GBInputManager.getUp("Select") && !MousePointer.boxSelect) {
					switch (MousePointer.mouseMode) {
						case MouseModes.Ready:
							// Clicking a ship selects it, adding to the selection when SelectAdd
							// is held. Clicking empty space clears the selection unless SelectAdd
							// is held.
							if (ShipSelection.getPointerItemOps()) {
								OperationsControl pointerShip = ShipSelection.getPointerItemOps();

								//current selected ops
								ShipSelection.selected(new List<GameObject> {ShipSelection.getPointerItem()}, GBInputManager.get("SelectAdd"));
							} else if (!GBInputManager.get("SelectAdd")) {
								//no ops given, clear the selection
								ShipSelection.selected(new List<OperationsControl>(), false);
							}
							break;
						//if move didnt go through - clear to ready
						case MouseModes.MoveVertical:
							// Releasing Select after a vertical move adjustment returns to Move,
							// so the move order still waits for the GiveOrder release.
							MousePointer.mouseMode = MouseModes.Move;
							break;
						default:
							// Any other mode is cancelled by a plain Select click, for example
							// Attack entered through an ability hover.
							MousePointer.mouseMode = MouseModes.Ready;
							break;
					}
				}

				//handle double and triple up clicks on select
				if (GBInputManager.getTripleUp("Select")) {
					// Triple release is checked first, so a triple click runs only its own branch
					// in that frame. The two branches pass opposite flags to selectMatchingHull.
					ShipSelection.selectMatchingHull(ShipSelection.getPointerItemOps(), false);
				} else if (GBInputManager.getDoubleUp("Select")) {
					ShipSelection.selectMatchingHull(ShipSelection.getPointerItemOps(), true);
				}
			}

			//give order
			if (!GBInputManager.isOverGUI || (GBInputManager.isOverGUI && ShipSelection.overButton.Count > 0)) {
				// Orders are also allowed over the GUI when a ship button is hovered. A GiveOrder
				// release that ends a rotation drag is ignored. checkCameraMovementControls runs
				// after this block, so rotationActive is still set on that release frame.
				if (GBInputManager.getUp("GiveOrder") && !rotationActive) {
					MouseModes mode;
					// In Ready mode the action comes from the hover mode that setMouseHoverState
					// computed at the end of the previous frame.
					if (MousePointer.mouseMode == MouseModes.Ready) {
						mode = MousePointer.mouseHoverMode;
					} else {
						mode = MousePointer.mouseMode;
					}

					OperationsControl pointerShip;
					// Pins the drag end to the release position before the order is resolved.
					MousePointer.movementEnd = Input.mousePosition;

					switch (mode) {
						//give move order
						case MouseModes.Ready:
							// Ready here means the hover offered no action. The first release only
							// arms Move mode, and a later release in Move mode issues the position
							// order.
							if (ShipSelection.canGiveOrders()) {
								MousePointer.mouseMode = MouseModes.Move;
							}
							break;
						// Every order branch below resets the mode to Ready first, so each mode
						// issues one order per click. Holding SelectAdd inverts the flag passed to
						// the order calls.
						case MouseModes.Wormhole:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();

								// The target must still be a jump gate at release time; the order
								// goes to its jumpsTo destination.
								if (pointerShip.databaseShip.shipData.isJumpGate) {
									ShipSelection.giveJumpOrders(new List<GameObject> {ShipSelection.getPointerItem()}, pointerShip.jumpsTo, !GBInputManager.get("SelectAdd"));
								}
							}
							break;
						// When a part is under the pointer, a part attack is issued; otherwise the
						// whole ship is attacked.
						case MouseModes.Attack:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();
								if (pointerShip.databaseShip.shipData.isSelectable) {
									if (ShipSelection.getPointerItemPart() != null) {
										Debug.Log("part order");
										ShipSelection.givePartOrders(new List<ITargettablePart> { ShipSelection.getPointerItemPart() }, Job.AttackPart, !GBInputManager.get("SelectAdd"));
									} else {
										ShipSelection.giveOrders(new List<GameObject> { ShipSelection.getPointerItem() }, Job.Attack, !GBInputManager.get("SelectAdd"));
									}
								}
							}
							break;
						case MouseModes.AttackTurrets:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();

								if (pointerShip.databaseShip.shipData.isSelectable) {
									Debug.Log("part orders - all turrets");
									// Targets every turret the pointer ship's assembler reports,
									// rather than a single part.
									ShipSelection.givePartOrders(pointerShip.assembler.getTurrets(), Job.AttackPart, !GBInputManager.get("SelectAdd"));
								}
							}
							break;
						case MouseModes.Capture:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();
								if (pointerShip.databaseShip.shipData.isSelectable) {
									ShipSelection.giveOrders(new List<GameObject> { ShipSelection.getPointerItem() }, Job.Capture, !GBInputManager.get("SelectAdd"));
								}
							}
							break;
						case MouseModes.Repair:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();
								if (pointerShip.databaseShip.shipData.isSelectable) {
									if (ShipSelection.getPointerItemPart() != null) {
										Debug.Log("part order");
										ShipSelection.givePartOrders(new List<ITargettablePart> { ShipSelection.getPointerItemPart() }, Job.RepairPart, !GBInputManager.get("SelectAdd"));
									} else {
										GameObject ship = ShipSelection.getPointerItem();
										ShipSelection.giveShipRepairOrders(new List<GameObject> { ship }, !GBInputManager.get("SelectAdd"));
									}
								}
							}
							break;
						case MouseModes.Guard:
							MousePointer.mouseMode = MouseModes.Ready;
							if (ShipSelection.getPointerItemOps()) {
                                pointerShip = ShipSelection.getPointerItemOps();
								if (pointerShip.databaseShip.shipData.isSelectable) {
									ShipSelection.giveShipGuardOrders(new List<GameObject> { ShipSelection.getPointerItem() }, !GBInputManager.get("SelectAdd"));
								}
							}
							break;
						case MouseModes.Mine:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();
								if (pointerShip.databaseShip.shipData.isSelectable) {
									ShipSelection.giveOrders(new List<GameObject> { ShipSelection.getPointerItem() }, Job.Mine, !GBInputManager.get("SelectAdd"));
								}
							}
							break;
						// Moving onto a selectable ship gives a position order relative to that
						// ship. Over empty space the stored moveOrderPosition is used.
						case MouseModes.Move:
							MousePointer.mouseMode = MouseModes.Ready;

							if (ShipSelection.getPointerItemOps()) {
								pointerShip = ShipSelection.getPointerItemOps();

								if (pointerShip.databaseShip.shipData.isSelectable) {
									ShipSelection.givePositionOrders(pointerShip, !GBInputManager.get("SelectAdd"));
								}
							} else {
								ShipSelection.givePositionOrders(ShipSelection.moveOrderPosition, !GBInputManager.get("SelectAdd"));
							}
							break;
						// Unlike the other branches, Dock leaves mouseMode as it is and checks no
						// pointer operations before ordering.
						case MouseModes.Dock:
							ShipSelection.giveOrders(new List<GameObject> { ShipSelection.getPointerItem() }, Job.Dock, !GBInputManager.get("SelectAdd"));
							break;
					}
				}
			}

			// Every frame of a box drag, the ships inside the rectangle are recomputed and
			// outlined. The selection type decides which factions count: only the local player's
			// for Hover, its enemies for Attack when ships are selected, and all factions for
			// Focus.
			if (MousePointer.boxSelect) {
				selectionType = SelectionTypes.Hover;
				if (MousePointer.mouseMode == MouseModes.Attack || MousePointer.mouseMode == MouseModes.AttackTurrets) {
					if (ShipSelection.selectedShips.Count > 0) {
						selectionType = SelectionTypes.Attack;
					}
				}
				if (MousePointer.mouseMode == MouseModes.Focus) {
					selectionType = SelectionTypes.Focus;
				}

				List<Faction> factions = null;
				// Repair, Guard, and AttackTurrets without a selection fall through to Hover, so
				// the preview lists only the local player's ships.
				if (selectionType == SelectionTypes.Hover) {
					factions = new List<Faction> {state.factionStates.localPlayerFaction};
				} else if (selectionType == SelectionTypes.Attack) {
					factions = state.factionStates.factionDataCollection.getEnemies(state.factionStates.localPlayerFaction);
				} else if (selectionType == SelectionTypes.Focus) {
					factions = state.factionStates.factionDataCollection.factions;
				}

				// Uses the corrected rectangle from the end of the previous frame, so the preview
				// lags the cursor by one frame.
				ShipSelection.pointerItemsOps = ShipSelection.getBoxItems(MousePointer.movementStartCorrected, MousePointer.movementEndCorrected, factions);
				ShipSelection.pointerItems = ShipSelection.pointerItemsOps.Select(x => x.gameObject).ToList();

				ShipSelection.setOutline(ShipSelection.pointerItems, selectionType);
			}

			//do box select
			if (MousePointer.boxSelect && GBInputManager.getUp("Select")) {
				// Commits the box. Order modes stay active while their modifier key is still held,
				// so several boxes can be ordered in a row.
				switch (MousePointer.mouseMode) {
					//try to TryFocus the camera
					case MouseModes.Focus:
						ShipSelection.cameraScript.setCameraFocus(ShipSelection.pointerItemsOps);
						MousePointer.setMode(MouseModes.Ready);
						break;
					//give attack orders
					case MouseModes.Attack:
						// Attack, repair and guard boxes issue orders only when ships are
						// selected, but the modifier check below still runs.
						if (ShipSelection.selectedShips.Count > 0) {
							ShipSelection.giveOrders(ShipSelection.pointerItems, Job.Attack, !GBInputManager.get("SelectAdd"));
						}
						//check attack modifier
						if (!GBInputManager.get("OrderAttack")) {
							MousePointer.setMode(MouseModes.Ready);
						}
						break;
					//give attack orders
					case MouseModes.AttackTurrets:
						if (ShipSelection.selectedShips.Count > 0) {
							List<ITargettablePart> concatenatedTurrets = new List<ITargettablePart>();

							// Null entries are skipped before their turrets are collected into one
							// combined part order.
							for (int i = 0; i < ShipSelection.pointerItemsOps.Count; i++) {
								if (ShipSelection.pointerItemsOps[i] != null) {
									concatenatedTurrets.AddRange(ShipSelection.pointerItemsOps[i].assembler.getTurrets());
								}
							}

							ShipSelection.givePartOrders(concatenatedTurrets, Job.AttackPart, !GBInputManager.get("SelectAdd"));
						}
						//check attack modifier
						if (!GBInputManager.get("OrderAttackTurrets")) {
							MousePointer.setMode(MouseModes.Ready);
						}
						break;
					//give repair orders
					case MouseModes.Repair:
						if (ShipSelection.selectedShips.Count > 0) {
							ShipSelection.giveShipRepairOrders(ShipSelection.pointerItems, !GBInputManager.get("SelectAdd"));
						}
						//check repair modifier
						if (!GBInputManager.get("OrderRepair")) {
							MousePointer.setMode(MouseModes.Ready);
						}
						break;
					//give guard orders
					case MouseModes.Guard:
						if (ShipSelection.selectedShips.Count > 0) {
							ShipSelection.giveShipGuardOrders(ShipSelection.pointerItems, !GBInputManager.get("SelectAdd"));
						}
						//check guard modifier
						if (!GBInputManager.get("OrderGuard")) {
							MousePointer.setMode(MouseModes.Ready);
						}
						break;
					// In Ready mode the box simply selects its ships. Other modes, such as Move,
					// reach no case and only clear boxSelect.
					case MouseModes.Ready:
						ShipSelection.selected(ShipSelection.pointerItems, GBInputManager.get("SelectAdd"));
						break;
				}

				// Clearing the flag lets hover highlighting and click selection resume on the next
				// frame.
				MousePointer.boxSelect = false;
			}

			// Must run after the GiveOrder block; see the rotationActive check there.
			checkCameraMovementControls();

			// Orders the corners so the start is the minimum and the end the maximum. Example:
			// start (300,200) and end (100,50) give startCorrected (100,50) and endCorrected
			// (300,200). Only x and y are written.
			if (MousePointer.movementStart.x < MousePointer.movementEnd.x) {
				MousePointer.movementStartCorrected.x = MousePointer.movementStart.x;
				MousePointer.movementEndCorrected.x = MousePointer.movementEnd.x;
			} else {
				MousePointer.movementEndCorrected.x = MousePointer.movementStart.x;
				MousePointer.movementStartCorrected.x = MousePointer.movementEnd.x;
			}

			if (MousePointer.movementStart.y < MousePointer.movementEnd.y) {
				MousePointer.movementStartCorrected.y = MousePointer.movementStart.y;
				MousePointer.movementEndCorrected.y = MousePointer.movementEnd.y;
			} else {
				MousePointer.movementEndCorrected.y = MousePointer.movementStart.y;
				MousePointer.movementStartCorrected.y = MousePointer.movementEnd.y;
			}

			// Computed last, so the hover mode reflects this frame's selection and mode changes
			// and is used by the next GiveOrder release.
			setMouseHoverState();

			// Fires only when the mode differs from the value at the start of the frame, so the
			// command palette refreshes only on a change.
			if (mouseMode != MousePointer.mouseMode) {
				Service<SupervisorService>.GetInstance().events.FireCommandPaletteUpdate();
			}
		}

		/// <summary>
		/// Runs from both updateTactical and updateTacticalNoOrders. A GiveOrder drag past the
		/// threshold becomes a rotation, and a ScrollVertical drag becomes a vertical strafe.
		/// Releasing the button ends the drag and fires the matching camera-action event, and both
		/// flags are mirrored to the camera script every call.
		/// </summary>
		public static void checkCameraMovementControls() {
			// Uses the drag endpoints updated earlier in the same frame by the caller.
			if (GBInputManager.get("GiveOrder") && Vector3.Distance(MousePointer.movementStart, MousePointer.movementEnd) > GBInputManager.boundingBoxDistance) {
				rotationActive = true;
			}

			// The Rotate event fires only if a rotation drag actually happened. A short GiveOrder
			// click clears nothing here and fires nothing.
			if (GBInputManager.getUp("GiveOrder")) {
				MousePointer.movementEnd = Input.mousePosition;
				if (rotationActive) {
					rotationActive = false;
					Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.Rotate);
				}
			}

			// Rotation has priority: with both buttons dragged, only rotation turns on.
			if (GBInputManager.get("ScrollVertical") && Vector3.Distance(MousePointer.movementStart, MousePointer.movementEnd) > GBInputManager.boundingBoxDistance && !rotationActive) {
				verticalScrollActive = true;
			}

			if (GBInputManager.getUp("ScrollVertical")) {
				MousePointer.movementEnd = Input.mousePosition;
				if (verticalScrollActive) {
					verticalScrollActive = false;
					Service<SupervisorService>.GetInstance().events.FireCameraAction(null, CameraActionType.VerticalStrafe);
				}
			}

			// With no camera script assigned, the flags are still tracked but are not applied to a
			// camera.
			if(ShipSelection.cameraScript != null){
				if(rotationActive){
					ShipSelection.cameraScript.rotationOn = true;
					
				}else{
					ShipSelection.cameraScript.rotationOn = false;
				}

				if(verticalScrollActive){
					ShipSelection.cameraScript.verticalMoveOn = true;
				}else{
					ShipSelection.cameraScript.verticalMoveOn = false;
				}
			}
		}


		/// <summary>
		/// Reads the order types of the first entry in selectedAbilityTracker, which therefore must
		/// not be empty. Attack wins over Repair, which wins over Capture, and Ready is returned
		/// when none applies.
		/// </summary>
		public static MouseModes getMousePointerForAbility(AbilityData ability, bool forPointerItem) {
			MouseModes retVal = MouseModes.Ready;
			// With forPointerItem true but nothing under the pointer, no branch runs and Ready is
			// returned.
			if (forPointerItem && ShipSelection.getPointerItemOps() != null) {
				if ((ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.Attack) || ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.AttackPart))
					&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable) {
					retVal = MouseModes.Attack;
				} else if ((ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.RepairHull) || ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.RepairPart))
					&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable) {
					retVal = MouseModes.Repair;
				} else if (ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.Capture)) {
					// Capture is offered only for selectable ships whose faction is not the local
					// player's.
					if (ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable && ShipSelection.getPointerItemOps().databaseShip.shipStock.getFaction() != state.factionStates.localPlayerFaction) {
						retVal = MouseModes.Capture;
					}
				}
			} else if (!forPointerItem) {
				// Without a pointer target, the mode follows the order type alone, with no
				// selectability or faction checks.
				if (ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.Attack) || ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.AttackPart)) {
					retVal = MouseModes.Attack;
				} else if (ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.RepairHull) || ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.RepairPart)) {
					retVal = MouseModes.Repair;
				} else if (ShipSelection.selectedAbilityTracker[0].ability.orderType.Contains(Job.Capture)) {
					retVal = MouseModes.Capture;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Resets the hover mode to Ready and then picks one non-Ready hover only while the mouse
		/// is in Ready mode. An explicit mode such as Attack therefore always leaves the hover at
		/// Ready.
		/// </summary>
		private static void setMouseHoverState() {
			MousePointer.mouseHoverMode = MouseModes.Ready;

			if (MousePointer.mouseMode == MouseModes.Ready) {

				//special ability mode
				if (ShipSelection.selectedAbilityTracker.Count > 0 && ShipSelection.selectedAbilityTracker[0].ability.target == AbilityData.Target.Ship) {
					// A selected ability that targets ships overrides the normal hover rules
					// below.
					MousePointer.mouseHoverMode = getMousePointerForAbility(ShipSelection.selectedAbilityTracker[0].ability, true);
				} else if (ShipSelection.selectedShips.Count > 0 && ShipSelection.getPointerItemOps()) {
					// The checks run in order, and the first match wins: wormhole, capture, mine,
					// attack, repair, dock, then move. An enemy carrier that can be captured
					// therefore shows Capture, not Attack. A gate is enterable when its
					// destination is listed as enterable for the mission or is usable, or when no
					// mission is running; any mission must also allow wormhole exits.
					if (ShipSelection.getPointerItemOps().databaseShip.shipData.isJumpGate && ShipSelection.getPointerItemOps().jumpsTo != null
						&& ((mapController.currentMission != null && mapController.currentMission.enterableWormholes.Contains(ShipSelection.getPointerItemOps().jumpsTo)) || (mapController.currentMission == null || ShipSelection.getPointerItemOps().jumpsTo.isUsable))
						&& (mapController.currentMission == null || mapController.currentMission.missionData.wormholeExitAvailable)) {
						// With no current mission, both mission clauses pass, so any gate with a
						// destination is enterable.
						MousePointer.mouseHoverMode = MouseModes.Wormhole;
					} else if (ShipSelection.getPointerItemOps().databaseShip.shipStock.getFaction() != state.factionStates.localPlayerFaction
						&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable
						&& ShipSelection.getPointerItemOps().surfaceDock.getAirlock(SurfaceDockPoint.PointType.Pad) != null
						&& ShipSelection.getPointerItemOps().databaseShip.shipStock.commandDockingMode != CommandDockingModes.None
						&& ShipSelection.canCapture()
						&& ShipSelection.canGiveOrders()) {
						// Capture needs a non-local faction, a selectable ship with a pad airlock,
						// a docking mode other than None, and a selection that can capture and
						// take orders.
						MousePointer.mouseHoverMode = MouseModes.Capture;
					} else if (ShipSelection.getPointerItemOps().shipData.canBeMined
						&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable
						&& ShipSelection.canMine()
						&& ShipSelection.canGiveOrders()) {
						// Mining is offered for selectable ships that can be mined, when the
						// selection can mine.
						MousePointer.mouseHoverMode = MouseModes.Mine;
					} else if (state.factionStates.localPlayerFaction.hasEnemy(ShipSelection.getPointerItemOps().databaseShip.shipStock.getFaction().factionId)
						&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable
						&& ShipSelection.canGiveOrders()
						&& ShipSelection.canAttack()) {
						// Attack requires the local faction to list the hovered ship's faction as
						// an enemy.
						MousePointer.mouseHoverMode = MouseModes.Attack;
					} else if (ShipSelection.getPointerItemOps().databaseShip.shipStock.getFaction() == state.factionStates.localPlayerFaction
						&& (!ShipSelection.getPointerItemOps().databaseShip.shipStock.isHullRepaired()
						|| !ShipSelection.getPointerItemOps().databaseShip.shipStock.arePartsRepaired()
						|| (ShipSelection.getPointerItemPart() != null && ShipSelection.getPointerItemPart().getHullObject() != null && !ShipSelection.getPointerItemPart().getHullObject().stockHull.isHullRepaired()))
						&& ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable
						&& ShipSelection.canGiveOrders()
						&& ShipSelection.canRepair()) {
						// Repair is offered for the local player's ship when its hull or parts are
						// damaged, or when the hovered part's hull is damaged.
						MousePointer.mouseHoverMode = MouseModes.Repair;
					} else if (ShipSelection.containsFightersAlliedWith(state.factionStates.localPlayerFaction)
						&& ShipSelection.getPointerItemOps().databaseShip.shipStock.getFaction() == state.factionStates.localPlayerFaction
						&& ShipSelection.getPointerItemOps().isCarrier()
						&& ShipSelection.canGiveOrders()) {
						// Docking applies when the selection contains fighters allied with the
						// local faction and the hovered ship is the local player's carrier.
						MousePointer.mouseHoverMode = MouseModes.Dock;
					} else if (ShipSelection.getPointerItemOps().databaseShip.shipData.isSelectable) {
						// Move is offered only for a selectable ship that is not itself part of
						// the current selection.
						if (ShipSelection.areSelected(new List<GameObject> { ShipSelection.getPointerItemOps().gameObject }) == 0 && ShipSelection.canGiveOrders()) {
							MousePointer.mouseHoverMode = MouseModes.Move;
						}
					}
				}
			}
		}
	}
}
