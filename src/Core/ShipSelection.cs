/*
 * Holds the player's current ship selection, the object under the mouse pointer and ten numbered
 * selection groups as shared static state, and sends commands to the selected ships. The selected
 * overloads filter candidate ships, pull in whole squadrons and toggle single picks in
 * selectedShips. updateSelectionLists then rebuilds selectedShipOps and selectedShipOpsPlayer from
 * it and fires the selection events. Each frame update() drops destroyed entries, refreshes the
 * average position and mouse-plane hits, reapplies outlines and calls setPointerItems. Most order
 * and setting methods act on selectedShipOpsPlayer and raise a matching supervisor event, while
 * the query methods summarise the selection for the UI. init must run before the group methods,
 * because it creates selectionGroups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using JALNERO;
using JALNERO.Data;
using static JALNERO.Data.GameState.StateData;
using JALNERO.Export.UnitPrefab;
using JALNERO.Core;
using JALNERO.Core.Campaign;
using JALNERO.Core.GameState.Stock;
using JALNERO.Core.GBInput;
using JALNERO.Core.Starmap;
using JALNERO.Core.Supervisor;
using JALNERO.Core.Tactical;
using JALNERO.Core.Tactical.Ship;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Core.Tactical.Ship.Formations;
using JALNERO.Core.Tactical.TacticalAI;
using JALNERO.UI.Common;
using JALNERO.UI.Utility.Line;

namespace JALNERO.Core {
 //Controls the actions to manipulate selected individuals or groups of boats, versus individual boats
 public class ShipSelection {
  /// <summary>
  /// Master selection list; the two OperationsControl lists below are derived from it by
  /// updateSelectionLists, so any direct change here needs that call to keep them in step.
  /// </summary>
  public static List<GameObject>        selectedShips = new List<GameObject>();
  /// <summary>
  /// Operations components of every selected ship, of any faction; highlights, turret queries and
  /// behaviour queries read this list.
  /// </summary>
  public static List<OperationsControl> selectedShipOps = new List<OperationsControl>();
  /// <summary>
  /// Subset of the selection whose faction is the local player's; orders and AI settings go only to
  /// these, so selected enemy or neutral ships receive no commands.
  /// </summary>
  public static List<OperationsControl> selectedShipOpsPlayer = new List<OperationsControl>();

  /// <summary>
  /// Set by selected(List&lt;AbilityTracker&gt;) and emptied by every ship selection; while it is
  /// non-empty, giveOrders keeps targets that are themselves selected.
  /// </summary>
  public static List<AbilityTracker> selectedAbilityTracker = new List<AbilityTracker>();

  /// <summary>
  /// Hover and order-preview outlines; update turns them all off and empties the list every frame,
  /// so such an outline lasts only until the next update unless it is set again.
  /// </summary>
  private static List<IHighlightable> tempOutlinedItems = new List<IHighlightable>();

  /// <summary>
  /// Mean world position of selectedShips, rewritten each update; it stays at zero when nothing is
  /// selected.
  /// </summary>
  public static Vector3 averageSelectionPosition  = Vector3.zero;
  /// <summary>
  /// Last point where the mouse ray crossed mousePlane, the horizontal plane through the origin; it
  /// keeps its old value when no hit is found.
  /// </summary>
  public static Vector3 mousePlaneIntersect       = Vector3.zero;
  /// <summary>
  /// Last point where the mouse ray crossed mouseYPlane, the plane z = 0.
  /// </summary>
  public static Vector3 mouseYPlaneIntersect       = Vector3.zero;
  public static Vector3 moveOrderPosition   = Vector3.zero;

  /// <summary>
  /// -1 marks the mask as not yet computed; getSelectionMask fills it on first use.
  /// </summary>
  private static int layerMaskSelection = -1;

  /// <summary>
  /// Ship stock entries under the pointer in the UI; setPointerItems reads only the first entry,
  /// and only while the pointer is over the GUI.
  /// </summary>
  public static List<ShipStock> overButton = new List<ShipStock>();

  public static CameraPosition           cameraScript;
  /// <summary>
  /// Object under the pointer: the ship root in play, or the UnitPrefabInfo object in editor mode.
  /// </summary>
  private static GameObject              pointerItem;
  private static OperationsControl       pointerItemOps;
  private static ITargettablePart        pointerItemPart;
  /// <summary>
  /// Previous pointer values, kept so shipUIManager can get mouseExit for the old ship before
  /// mouseEnter for the new one.
  /// </summary>
  private static GameObject              previousPointerItem;
  private static OperationsControl       previousPointerItemOps;
  public static List<OperationsControl> pointerItemsOps;
  public static List<GameObject>        pointerItems;

  public static GBInputManager inputManager;
  /// <summary>
  /// Both planes pass through the origin and are created in init; updateSelectionPositions raycasts
  /// against them.
  /// </summary>
  public static Plane mousePlane;
  public static Plane mouseYPlane;

  /// <summary>
  /// Only created when init finds a game UI panel, so it can be null.
  /// </summary>
  public static LineGroup lines;

  /// <summary>
  /// Number of destroyed ships pruned from selectedShips this frame; a non-zero value makes update
  /// rebuild the derived lists.
  /// </summary>
  private static int selectedRemoveCount = 0;

  /// <summary>
  /// Keys 1 to 10 are created by init; any other index makes the group methods throw on lookup.
  /// </summary>
  public static Dictionary<int, List<OperationsControl>> selectionGroups;

  /// <summary>
  /// On means every selected ship has the setting, Off means none has it and Half means a mix, as
  /// computed by the behaviour button queries.
  /// </summary>
  public enum ButtonStatus
  {
    Off,
    Half,
    On
  }

  /// <summary>
  /// Sets the hull of every selected ship, of any faction, to a percentage of its maximum, for
  /// example percent 40 gives 0.4 × max. The fraction is not clamped here, so 150 asks for 1.5 ×
  /// max.
  /// </summary>
  public static void setHull(int percent, bool includeParts=false) {
   float setPercent = percent / 100f;
   for(int i = 0; i < selectedShipOps.Count; i++) {
    //Main hull data
    if (!includeParts){
     // Without parts, only the ship's stock hull value changes.
     selectedShipOps[i].databaseShip.shipStock.setHull(selectedShipOps[i].databaseShip.shipStock.getMaxHull() * setPercent);
    } else {
     // With parts, each IHasHull found in the ship's hierarchy is set to the same fraction of its
     // own maximum; Unity's GetComponentsInChildren also includes the root object itself.
     IHasHull[] hulls = selectedShipOps[i].GetComponentsInChildren<IHasHull>();
     for(int j = 0; j < hulls.Length; j++) {
      Hull h = hulls[j].getHullObject();
      h.stockHull.setHull(h.getMaxHull() * setPercent);
     }
    }
   }
  }

  /// <summary>
  /// Looks the faction up by id in the campaign data; an unknown id returns null and nothing
  /// changes. Every selected ship is switched, not just the player's.
  /// </summary>
  public static void setFaction(int factionId){
   Faction f = Service<SupervisorService>.GetInstance().match.state.campaignPackage.factionData.getById(factionId);
   if (f != null) {
    for(int i = 0; i < selectedShipOps.Count; i++) {
     selectedShipOps[i].iff.setFaction(f, true, true);
    }
   }
  }

  /// <summary>
  /// True when at least one player-owned selected ship accepts new orders; false for an empty
  /// selection. The loop does not stop early, but the result is the same.
  /// </summary>
  public static bool canGiveOrders() {
   if (selectedShipOpsPlayer.Count > 0) {
    bool res = false;
    for (int i = 0; i < selectedShipOpsPlayer.Count; i++) {
     if (selectedShipOpsPlayer[i].databaseShip.shipStock.allowNewOrders) {
      res = true;
     }
    }
    return res;
   } else {
    return false;
   }
  }

  /// <summary>
  /// Same any-of rule as canGiveOrders, applied to the repair ability.
  /// </summary>
  public static bool canRepair() {
   if (selectedShipOpsPlayer.Count > 0) {
    bool res = false;
    for (int i = 0; i < selectedShipOpsPlayer.Count; i++) {
     if (selectedShipOpsPlayer[i].databaseShip.shipStock.canRepair()) {
      res = true;
     }
    }
    return res;
   } else {
    return false;
   }
  }

  /// <summary>
  /// Same any-of rule again, applied to attacking.
  /// </summary>
  public static bool canAttack() {
   if (selectedShipOpsPlayer.Count > 0) {
    bool res = false;
    for (int i = 0; i < selectedShipOpsPlayer.Count; i++) {
     if (selectedShipOpsPlayer[i].databaseShip.shipStock.canAttack()) {
      res = true;
     }
    }
    return res;
   } else {
    return false;
   }
  }

  /// <summary>
  /// Rebuilds both derived lists from selectedShips and then notifies listeners. Every entry must
  /// carry an OperationsControl, or ops.databaseShip throws. The lists are rebuilt before the
  /// events fire so that handlers read the new selection.
  /// </summary>
  private static void updateSelectionLists(){
   selectedShipOps.Clear();
   selectedShipOpsPlayer.Clear();
   for(int i = 0; i < selectedShips.Count; i++){
    OperationsControl ops = selectedShips[i].GetComponent<OperationsControl>();
    selectedShipOps.Add(ops);
    if (ops.databaseShip.shipStock.getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction) {
     selectedShipOpsPlayer.Add(ops);
    }
   }
   Service<SupervisorService>.GetInstance().events.FireSelectionChange();
   Service<SupervisorService>.GetInstance().events.FireCommandPaletteUpdate();
  }

  /// <summary>
  /// Called once to set up the static state; it recreates selectionGroups and so discards any
  /// existing groups. The camera and UI panel may be absent, and the code checks for that.
  /// </summary>
  public static void init() {
   if (GameManager.mainCamera != null) {
    cameraScript = GameManager.mainCamera.GetComponent<CameraPosition>();
   }
   // mousePlane is the ground plane y = 0 and mouseYPlane is the plane z = 0, both used for mouse
   // ray hits.
   mousePlane  = new Plane(Vector3.up, Vector3.zero);
   mouseYPlane = new Plane(Vector3.forward, Vector3.zero);
   if (GameManager.gameUIPanel != null) {
    lines = new LineGroup((RectTransform)GameManager.gameUIPanel.transform, "Selection/Order Lines", GameManager.mainCamera.GetComponent<Camera>());
   }

   selectionGroups = new Dictionary<int, List<OperationsControl>>();
   // Keys run from 1 to 10 inclusive, matching the loops in the other group methods.
   for(int i = 1; i <=10; i++){
    selectionGroups.Add(i, new List<OperationsControl>());
   }
  }

  /// <summary>
  /// Stores the player-owned part of the selection in one group. It first removes those ships from
  /// all ten groups, so this path never leaves a ship in two groups. It then adds only ships that
  /// pass the own-squadron formation check. Example: A and B are selected and A is in group 2;
  /// assigning group 3 removes A from group 2, and group 3 gets each of A and B that passes the
  /// check.
  /// </summary>
  public static void assignSelectionGroup(int index){
   //Clear from previous groups
   selectionGroups[index].Clear();
   for(int i = 1; i <=10; i++){
    for(int j = 0; j < selectedShipOpsPlayer.Count; j++){
     selectionGroups[i].Remove(selectedShipOpsPlayer[j]);
    }
   }
   for(int i = 0; i < selectedShipOpsPlayer.Count; i++){
    if (selectedShipOpsPlayer[i].formationNode.isAssignedToOwnFormation(FormationType.Squadron))
     selectionGroups[index].Add(selectedShipOpsPlayer[i]);
   }
   Debug.Log("Group " + index.ToString() + " assigned");
   Service<SupervisorService>.GetInstance().events.FireSelectionGroupChange();
  }

  /// <summary>
  /// Drops destroyed entries, which compare equal to null under Unity's equality, and then replaces
  /// the selection with the group (not additive).
  /// </summary>
  public static void selectSelectionGroup(int index){
   selectionGroups[index].RemoveAll(item => item == null);
   selected(selectionGroups[index]);
   Debug.Log("Group " + index.ToString() + " selected");
  }

  /// <summary>
  /// Returns the live list after pruning, so changes the caller makes alter the group itself.
  /// </summary>
  public static List<OperationsControl> getSelectionGroup(int index){
   selectionGroups[index].RemoveAll(item => item == null);
   return selectionGroups[index];
  }

  /// <summary>
  /// Returns the lowest group number that contains the ship, or -1 when it is in none.
  /// </summary>
  public static int findSelectionGroup(OperationsControl ops){
   for(int i =1; i <= 10; i++){
    if (selectionGroups[i].Contains(ops)){
     return i;
    }
   }
   return -1;
  }

  /// <summary>
  /// Restores groups from saved data by ship refName. Groups absent from the data, or saved with a
  /// null ships list, keep their current contents. Names with no stock entry, or stock with no live
  /// ops, are dropped. Each id must be one of the keys 1 to 10.
  /// </summary>
  public static void importSelectionGroups(List<JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData> sgsd){
   ShipStock ss = null;
   OperationsControl ops = null;
   for (int i = 0; i < sgsd.Count; i++) {
    if (sgsd[i].ships != null) {
     selectionGroups[sgsd[i].id].Clear();
     for (int j = 0; j < sgsd[i].ships.Count; j++) {
      ss = ShipStock.findByRefName(sgsd[i].ships[j]);
      if (ss != null) {
       ops = ss.ops;
       if (ops != null) {
        selectionGroups[sgsd[i].id].Add(ops);
       }
      }
     }
    }
   }
  }

  /// <summary>
  /// Writes every group, empty ones included, as its id plus the refName of each member, in the
  /// form importSelectionGroups reads back.
  /// </summary>
  public static List<JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData> exportSelectionGroups(){
   List<JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData> sgsd = new List<JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData>();
   JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData sgsdItem;
   foreach(KeyValuePair<int, List<OperationsControl>> kvp in selectionGroups){
    sgsdItem = new JALNERO.Data.GameState.StateData.TacticalStateData.SelectionGroupStateData();
    sgsdItem.id = kvp.Key;
    for (int i = 0; i < kvp.Value.Count; i++) {
     sgsdItem.ships.Add(kvp.Value[i].databaseShip.shipStock.refName);
    }
    sgsd.Add(sgsdItem);
   }
   return sgsd;
  }

  /// <summary>
  /// Only members whose status is Docked are removed from the selection; other members stay selected.
  /// </summary>
  public static void deselectSquadron(Squadron squadron){
   // Members' created game objects are removed by reference; a member that is not selected is
   // simply not found.
   for(int i = 0; i < squadron.members.Count; i++){
    if (squadron.members[i].getStatus() == StockItemStatus.Docked){
     selectedShips.Remove(squadron.members[i].createdGameObject);
    }
   }
   // Rebuilds the lists and fires the selection events even when nothing was removed.
   updateSelectionLists();
  }

  /// <summary>
  /// Copies the list so later changes by the caller do not affect it; the ship selection itself is
  /// untouched.
  /// </summary>
  public static void selected(List<AbilityTracker> abilityTrackers){
   selectedAbilityTracker = new List<AbilityTracker>(abilityTrackers);
  }

  /// <summary>
  /// Converts the components to their game objects and uses the main overload, with the same
  /// filtering and toggling.
  /// </summary>
  public static void selected(List<OperationsControl> items, bool additiveMode = false) {
   List<GameObject> items2 = new List<GameObject>();
   for(int i = 0; i < items.Count; i++){
    items2.Add(items[i].gameObject);
   }
   selected(items2, additiveMode);
  }

  /// <summary>
  /// Core selection step: filter candidates, add squadron mates, then replace, extend or toggle
  /// selectedShips, refresh carriers, rebuild the lists, re-highlight and announce the result.
  /// </summary>
  public static void selected(List<GameObject> items, bool additiveMode = false) {
   // Any ship selection ends a pending ability-tracker selection.
   selectedAbilityTracker.Clear();
   List<OperationsControl> carriersToUpdate = new List<OperationsControl>();
   List<OperationsControl> itemOps = new List<OperationsControl>();
   // A candidate is kept only if it has an OperationsControl, is marked selectable, and either
   // belongs to no squadron or to a launched one. Anything else is dropped silently.
   for (int i = 0; i < items.Count; i++) {
    OperationsControl ops = items[i].GetComponent<OperationsControl>();
    if (ops != null && ops.databaseShip.shipData.isSelectable) {
     if ((ops.databaseShip.shipStock.squadron != null && ops.databaseShip.shipStock.squadron.isLaunched()) || ops.databaseShip.shipStock.squadron == null) {
      //Ignore squadron fighters that are still docked
      itemOps.Add(ops);
     }
    }
   }

   //Remove previous highlights
   for(int i = 0; i < selectedShipOps.Count; i++){
    // Clears the highlight of the outgoing selection first; ships that remain selected get it back
    // after the rebuild.
    selectedShipOps[i].surface.normal();
   }

   // Non-additive mode starts from an empty list; additive mode keeps the current ships and adds
   // to them.
   if (!additiveMode)
    selectedShips = new List<GameObject>();

   // If no candidate survives the filter, the selection becomes empty (replace mode) or stays as
   // it was (additive), but the lists are still rebuilt and the event still fires.
   if (itemOps.Count > 0){
    List<OperationsControl> squadronToAdd = new List<OperationsControl>();
    for(int i = 0; i < itemOps.Count; i++){
     // A ship in a launched squadron, or a squadron-less ship whose squadron formation has ships,
     // pulls in every formation ship not already among the candidates.
     if ((itemOps[i].databaseShip.shipStock.squadron != null && itemOps[i].databaseShip.shipStock.squadron.isLaunched())
      || (itemOps[i].databaseShip.shipStock.squadron == null && itemOps[i].formationNode.getAssignedFormation(FormationType.Squadron).ships.Count > 0)
      ){
      List<OperationsControl> squadron = itemOps[i].formationNode.getAssignedFormation(FormationType.Squadron).ships;
      for(int j = 0; j < squadron.Count; j++){
       if (!itemOps.Contains(squadron[j])){
        squadronToAdd.Add(squadron[j]);
       }
      }
     }
    }
    // Appended after the scan so the scan loop does not also walk the ships it added.
    for (int i =0 ; i < squadronToAdd.Count; i++){
     itemOps.Add(squadronToAdd[i]);
    }

    // Several ships are all added. A single ship is toggled instead: in additive mode, picking an
    // already selected ship alone deselects it. In replace mode the list was just emptied, so the
    // single ship is always added.
    if (itemOps.Count > 1) {
     for (int i = 0; i < itemOps.Count; i++) {
      selectedShips.Add(itemOps[i].gameObject);
     }
    } else if (itemOps.Count == 1) {
     if (selectedShips.Contains(itemOps[0].gameObject)) {
       selectedShips.Remove(itemOps[0].gameObject);
       // The deselected ship's surface goes back to normal straight away, because the highlight
       // pass below only covers ships that are still selected.
       itemOps[0].surface.normal();
     } else {
      selectedShips.Add(itemOps[0].gameObject);
     }
    }

    //Logic for updating squadrons doesn't need to consider squadron members selected who don't have their squadron with them, so only consider ops remaining at itemOps
    if (itemOps.Count > 1) {
     for (int i = 0; i < itemOps.Count; i++) {
      if (itemOps[i].launchedFrom != null && !carriersToUpdate.Contains(itemOps[i].launchedFrom)) {
       carriersToUpdate.Add(itemOps[i].launchedFrom);
      }
     }
    } else if (itemOps.Count == 1 && itemOps[0].launchedFrom != null) {
     carriersToUpdate.Add(itemOps[0].launchedFrom);
    }

   }

   if (carriersToUpdate.Count > 0) {
    foreach (OperationsControl o in carriersToUpdate) {
     // Lets each affected carrier recompute its fighter modes for the new selection.
     o.carrierFighterModes();
    }
   }

   // Rebuild before highlighting, because the highlight loop walks selectedShipOps.
   updateSelectionLists();

   for(int i = 0; i < selectedShipOps.Count; i++){
    // Select outline: white at alpha 0.35.
    selectedShipOps[i].highlightOn(getOutlineColor(SelectionTypes.Select));
   }

   // Listeners receive the expanded candidate list, which includes a single ship that was just
   // toggled off.
   Service<SupervisorService>.GetInstance().events.FireShipsSelected(itemOps);
  }

  /// <summary>
  /// Counts the selected objects that appear in items; a duplicate in selectedShips counts each
  /// time. The result ranges from 0 to selectedShips.Count.
  /// </summary>
  public static int areSelected(List<GameObject> items){
   int res = 0;
   foreach(GameObject i in selectedShips){
    if (items.Contains(i))
     res++;
   }
   return res;
  }

  /// <summary>
  /// Same count, checked against selectedShipOps instead.
  /// </summary>
  public static int areSelected(List<OperationsControl> items){
   int res = 0;
   foreach(OperationsControl i in selectedShipOps){
    if (items.Contains(i))
     res++;
   }
   return res;
  }

  /// <summary>
  /// Working values kept as fields and overwritten on every updateSelectionPositions call.
  /// </summary>
  private static Vector3 currentPositionAverage = Vector3.zero;

  private static Ray mousePositionRay;
  private static float mouseRayDistance;

  private static OperationsControl selectedShipOpsCurrent;

  /// <summary>
  /// Averages the selected positions and refreshes both mouse-plane hits. Example: ships at (0,0,0)
  /// and (10,0,4) sum to (10,0,4), and dividing by 2 gives (5,0,2). One ship needs no division, and
  /// none leaves zero.
  /// </summary>
  private static void updateSelectionPositions() {
   currentPositionAverage = Vector3.zero;
   for (int i = 0; i < selectedShips.Count; i++) {
    currentPositionAverage += selectedShips[i].transform.position;
   }
   if (selectedShips.Count > 1) {
    currentPositionAverage = currentPositionAverage / selectedShips.Count;
   }
   averageSelectionPosition = currentPositionAverage;

   // Skipped while ProMouse reports the mouse busy or there is no main camera, so the intersect
   // values keep their last results.
   if (!ProMouse.Instance.MouseBusy && Camera.main != null) {
    mousePositionRay = Camera.main.ScreenPointToRay(new Vector3(ProMouse.Instance.GetLocalMousePosition().x, ProMouse.Instance.GetLocalMousePosition().y, 0));
    mouseRayDistance = 0f;
    // Raycast fails when the ray is parallel to the plane or points away from it; the stored point
    // is then left unchanged.
    if (mousePlane.Raycast(mousePositionRay, out mouseRayDistance)) {
     mousePlaneIntersect = mousePositionRay.GetPoint(mouseRayDistance);
    }
    if (mouseYPlane.Raycast(mousePositionRay, out mouseRayDistance)) {
     mouseYPlaneIntersect = mousePositionRay.GetPoint(mouseRayDistance);
    }
   }
  }

  /// <summary>
  /// Computed once from the Default and MouseOver layers and cached in layerMaskSelection.
  /// </summary>
  public static LayerMask getSelectionMask() {
   if (layerMaskSelection == -1) {
    layerMaskSelection = LayerMask.GetMask(new[] { "Default", "MouseOver" });
   }
   return layerMaskSelection;
  }

  /// <summary>
  /// Works out what the pointer is over and tells shipUIManager about changes. Over the GUI it uses
  /// the ship behind the first overButton entry. Otherwise it raycasts into the scene and climbs to
  /// the owning OperationsControl, or to UnitPrefabInfo in editor mode.
  /// </summary>
  public static void setPointerItems(bool editorMode=false) {
   //If over the UI pick whichever UI element is appropriate instead. 
   if (GBInputManager.isOverGUI) {
    //Find gameobject associated with the overbutton item
    if (overButton.Count > 0 && overButton[0].ops != null) {
     // The pointer fields change only when the hovered button refers to a different ship.
     if (overButton[0].ops != pointerItemOps) {
      previousPointerItem = pointerItem;
      previousPointerItemOps = pointerItemOps;
      pointerItem = overButton[0].ops.gameObject;
      pointerItemOps = overButton[0].ops;
     }
    } else {
     if (pointerItemOps != null) {
      previousPointerItem = pointerItem;
      previousPointerItemOps = pointerItemOps;
      pointerItem = null;
      pointerItemOps = null;
     }
    }
    // Parts cannot be picked through the GUI.
    pointerItemPart = null;

    // In this GUI branch, mouseExit and mouseEnter run on every call while their targets are
    // non-null, not only when the hover changes.
    if (GameManager.shipUIManager != null) {
     if (previousPointerItem != null) {
      GameManager.shipUIManager.mouseExit(previousPointerItemOps);
     }
     if (pointerItem != null) {
      GameManager.shipUIManager.mouseEnter(pointerItemOps);
     }
    }
   } else {
    float rayDistance;

    GameObject gameObject;

    // Raycasts from the mouse position with the selection layer mask; gameObject is null when
    // nothing is hit.
    PointerItem.find(Input.mousePosition, null, getSelectionMask(), out gameObject, out rayDistance);

    OperationsControl ops = null;
    
    //Reserved for editor mode
    UnitPrefabInfo prefabInfo;

    GameObject itemObject = null;
    if (gameObject != null) {
     // In play mode the hit is resolved to its ship root. In editor mode it is resolved to the
     // UnitPrefabInfo root, so ops stays null and pointerItemOps becomes null.
     if (!editorMode) {
      ops = gameObject.GetComponentInParent<OperationsControl>();
      if (ops == null) {
       itemObject = null;
       gameObject = null;
      } else {
       itemObject = ops.gameObject;
      }
     } else {
      prefabInfo = gameObject.GetComponentInParent<UnitPrefabInfo>();
      if (prefabInfo == null) {
       itemObject = null;
       gameObject = null;
      } else {
       itemObject = prefabInfo.gameObject;
      }
     }
    }

    // mouseExit and mouseEnter fire only when the hovered root actually changes.
    if (itemObject != pointerItem) {
     previousPointerItem = pointerItem;
     previousPointerItemOps = pointerItemOps;
     pointerItem = itemObject;
     if (pointerItem != null) {
      pointerItemOps = ops;
     } else {
      pointerItemOps = null;
     }
     if (GameManager.shipUIManager != null) {
      if (previousPointerItem != null) {
       GameManager.shipUIManager.mouseExit(previousPointerItemOps);
      }
      if (pointerItem != null) {
       GameManager.shipUIManager.mouseEnter(pointerItemOps);
      }
     }
    }

    //Find the ITargettable associated with this; typically shouldn't need to go further than the first parent
    if (gameObject != null && rayDistance < 1500f) {
     ITargettablePart p = PointerItem.findPart(gameObject);
     if (p != null) {
      pointerItemPart = p;
     } else {
      pointerItemPart = null;
     }
    }

    //Hide ship info etc
    if (gameObject == null) {
     pointerItem = null;
     pointerItemOps = null;
     pointerItemPart = null;
    }
   }
  }

  public static ITargettablePart getPointerItemPart(){
   return pointerItemPart;
  }

  public static GameObject getPointerItem(){
   return pointerItem;
  }

  public static OperationsControl getPointerItemOps(){
   return pointerItemOps;
  }

  /// <summary>
  /// Per-frame step: prune, resync the lists if needed, recompute positions, reset outlines,
  /// reapply selection outlines, then resolve the pointer.
  /// </summary>
  public static void update() {
   //Clean any nulls
   selectedRemoveCount = selectedShips.RemoveAll(item => item == null);
   selectedShipOps.RemoveAll(item => item == null);
   selectedShipOpsPlayer.RemoveAll(item=> item == null);
   // The cast to Component makes the comparison use Unity's destroyed-object check rather than a
   // plain interface reference test.
   tempOutlinedItems.RemoveAll(item => (Component)item == null);

   // Rebuilds, and so fires selection events, only when ships were lost, instead of on every
   // frame.
   if (selectedRemoveCount > 0) {
    updateSelectionLists();
   }

   updateSelectionPositions();

   //Reset existing outline status
   for (int i = 0; i < tempOutlinedItems.Count; i++) {
    // Clears last frame's temporary outlines, including any that covered selected ships.
    tempOutlinedItems[i].highlightOff();
   }

   //This will force the highlighted members to maintain a highlight on top of everything
   for(int i = 0; i < selectedShipOps.Count; i++){
    // Reapplied after the reset so selected ships always end the frame outlined.
    selectedShipOpsCurrent = selectedShipOps[i];
    selectedShipOpsCurrent.highlightOn(getOutlineColor(SelectionTypes.Select));
   }

   //Set new outline status
   tempOutlinedItems.Clear();
   // The temporary list is empty at this point, so outlines set later this frame are the only ones
   // removed next frame.
   setPointerItems();
  }

  /// <summary>
  /// Each object must carry an OperationsControl, or setOutlineSingle receives null.
  /// </summary>
  public static void setOutline(List<GameObject> pointerItems, SelectionTypes st) {
   //Ship
   for (int i = 0; i < pointerItems.Count; i++) {
    setOutlineSingle(pointerItems[i].GetComponent<OperationsControl>(), st);
   }
  }

  /// <summary>
  /// Attack is red, Move green, Select white at alpha 0.35, Hover white at 0.15 and HoverPart
  /// yellow at 0.85; any other type, None included, gives opaque white.
  /// </summary>
  private static Color getOutlineColor(SelectionTypes st) {
   Color selectionColor = Color.white;
   switch (st) {
    case SelectionTypes.Attack:
     selectionColor = Color.red;
     break;
    case SelectionTypes.Move:
     selectionColor = Color.green;
     break;
    case SelectionTypes.Select:
     selectionColor = Color.white;
     selectionColor.a = 0.35f;
     break;
    case SelectionTypes.Hover:
     selectionColor = Color.white;
     selectionColor.a = 0.15f;
     break;
    case SelectionTypes.HoverPart:
     selectionColor = Color.yellow;
     selectionColor.a = 0.85f;
     break;
   }
   return selectionColor;
  }

  /// <summary>
  /// None turns the outline off and removes the ship from the temporary list; any other type
  /// outlines it until the next update.
  /// </summary>
  public static void setOutlineSingle(OperationsControl ops, SelectionTypes st) {
   // List.Remove deletes one occurrence, so a ship outlined twice in one frame stays in the list
   // once after a None call.
   Color selectionColor = getOutlineColor(st);

   //Normal state: return to normal color
   if (st == SelectionTypes.None) {
    ops.highlightOff();

    //Remove this from the temp list
    tempOutlinedItems.Remove(ops);
    
   //Otherwise: highlight in specified color
   } else {
    ops.highlightOn(selectionColor);
    tempOutlinedItems.Add(ops);
   }
  }

  /// <summary>
  /// The part must also implement IHighlightable, or the cast throws InvalidCastException.
  /// </summary>
  public static void setOutlineSinglePart(ITargettablePart part, SelectionTypes st) {
   Color selectionColor = getOutlineColor(st);

   //Normal state: return to normal color
   if (st == SelectionTypes.None) {
    ((IHighlightable)part).highlightOff();

    //Remove this from the temp list
    tempOutlinedItems.Remove((IHighlightable)part);

    //Otherwise: highlight in specified color
   } else {
    ((IHighlightable)part).highlightOn(selectionColor);
    // Same one-frame lifetime as ship outlines: update turns it off and empties the list.
    tempOutlinedItems.Add((IHighlightable)part);
   }
  }

  /// <summary>
  /// Returns the selectable ships of the given factions whose screen positions fall inside the box
  /// from start to end. Unity's Rect.Contains without allowInverse treats a negative width or
  /// height as empty, so start should be the minimum corner.
  /// </summary>
  public static List<OperationsControl> getBoxItems(Vector3 start, Vector3 end, List<Faction> includeFactions) {
   GameObject ship;
   List<OperationsControl> shipSelection = new List<OperationsControl>();
   OperationsControl shipOps;
   Vector3 rectPoint;
   Rect selectRect = new Rect(start.x, start.y, end.x - start.x, end.y - start.y);
   List<OperationsControl> res = new List<OperationsControl>();
   for(int i = 0; i < includeFactions.Count; i++) {
    // The second argument to getFactionOps is passed as false.
    shipSelection.AddRange(IFFManager.getFactionOps(includeFactions[i], false));
   }

   Transform t = GameManager.mainCamera.transform;

   for (int i = 0; i < shipSelection.Count; i++) {
    if (shipSelection[i] != null) {
     ship = shipSelection[i].gameObject;
     shipOps = shipSelection[i];
     // A positive z in camera space means the ship is in front of the camera; ships behind it are
     // skipped, because their projected screen point could still fall inside the box.
     if (shipOps.databaseShip.shipData.isSelectable && t.InverseTransformPoint(ship.transform.position).z > 0) {
      rectPoint = GameManager.mainCamera.GetComponent<Camera>().WorldToScreenPoint(ship.transform.position);
      // Rect.Contains on a Vector3 tests only x and y, so screen depth is ignored.
      if (selectRect.Contains(rectPoint)) {
       res.Add(shipOps);
      }
     }
    }
   }
   return res;
  }

  /// <summary>
  /// Sends an order to the player's selected ships against each target. A target that is itself
  /// selected is dropped unless ability trackers are active. Attack and Capture raise their own
  /// events; any other job raises the general order event.
  /// </summary>
  public static void giveOrders(List<GameObject> target, Job jobType, bool newQueue = true) {
   List<GameObject> itemsToAdd = new List<GameObject>();

   //Remove anything in selected list unless special override
   for (int i = 0; i < target.Count; i++) {
    if (!selectedShips.Contains(target[i]) || selectedAbilityTracker.Count > 0) {
     itemsToAdd.Add(target[i]);
    }
   }

   // All player-owned selected ships get the same filtered target list.
   JALNERO.Core.Tactical.TacticalAI.Orders.giveOrders(selectedShipOpsPlayer, itemsToAdd, jobType, newQueue);

   if (jobType == Job.Attack) {
    Service<SupervisorService>.GetInstance().events.FireAttackOrderGiven(selectedShipOpsPlayer, itemsToAdd);
   } else if (jobType == Job.Capture) {
    Service<SupervisorService>.GetInstance().events.FireCaptureOrderGiven(selectedShipOpsPlayer, itemsToAdd);
   } else {
    //This didn't work when it was executed in the AI, probably received to early, so do it here
    Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, itemsToAdd, jobType);
   }
  }

  /// <summary>
  /// Only mining-capable player ships take part. Ships whose mining.endMining(null) returns true
  /// are sent to the nearest drop-off, and the rest to the nearest mine point.
  /// </summary>
  public static void giveMineNearestOrders(bool newQueue = true) {
   List<OperationsControl> dropoffs = new List<OperationsControl>();
   List<OperationsControl> minePoints = new List<OperationsControl>();
   for (int i = 0; i < selectedShipOpsPlayer.Count; i++) {
    if (selectedShipOpsPlayer[i].databaseShip.shipData.canMine) {
     if (selectedShipOpsPlayer[i].mining.endMining(null)) {
      dropoffs.Add(selectedShipOpsPlayer[i]);
     } else {
      minePoints.Add(selectedShipOpsPlayer[i]);
     }
    }
   }
   JALNERO.Core.Tactical.TacticalAI.Orders.giveMineNearestOrder(minePoints, newQueue);
   JALNERO.Core.Tactical.TacticalAI.Orders.giveResourceDropoffNearestOrder(dropoffs, newQueue);
  }

  /// <summary>
  /// For each target that is not selected, every player ship gets a RepairHull order on the target,
  /// then RepairPart orders for the target's child parts, whose hull is not the target root. Only
  /// the first target may clear queues; later targets are queued behind it.
  /// </summary>
  public static void giveShipRepairOrders(List<GameObject> target, bool newQueue = true) {
   List<ITargettablePart> parts = null;
   //Remove anything in selected list 
   for (int i = 0; i < target.Count; i++) {
    if (!selectedShips.Contains(target[i])) {
     ITargettablePart[] temp = target[i].GetComponentsInChildren<ITargettablePart>();
     parts = new List<ITargettablePart>();
     for(int j = 0; j < temp.Length; j++) {
      Hull h = temp[j].getHullObject();
      // Parts whose hull object is the target itself are excluded, because the RepairHull order
      // already covers that hull.
      if (h != null && h.gameObject != target[i]) {
       parts.Add(temp[j]);
      }
     }

     // From the second target on, orders are appended to the queues.
     if (i > 0) {
      newQueue = false;
     }

     //Maintain clear queue for first one; then queue after that
     if (selectedShipOpsPlayer.Count > 0) {
      for (int j = 0; j < selectedShipOpsPlayer.Count; j++) {
       JALNERO.Core.Tactical.TacticalAI.Orders.giveOrders(new List<OperationsControl> { selectedShipOpsPlayer[j] }, new List<GameObject> { target[i] }, Job.RepairHull, newQueue);
       if (parts.Count > 0) {
        JALNERO.Core.Tactical.TacticalAI.Orders.givePartOrders(new List<OperationsControl> { selectedShipOpsPlayer[j] }, parts, Job.RepairPart, false);
        // Rotates the part list by one after each ship, so consecutive ships receive the parts in
        // a different starting order. Example: with [P1,P2,P3], the first ship gets P1 first and
        // the second gets P2 first.
        ITargettablePart t = parts[0];
        parts.RemoveAt(0);
        parts.Add(t);
       }
      }
     }
    }
   }
   //This didn't work when it was executed in the AI, probably received to early, so do it here
   Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOps, target, Job.RepairHull);
   // parts holds only the last processed target's parts, and stays null when every target was
   // already selected.
   if (parts != null && parts.Count > 0) {
    Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOps, parts, Job.RepairPart);
   }
  }

  /// <summary>
  /// Every player ship gets a Guard order for each unselected target, offset by one per ship.
  /// Example: targets A, B, C and ships S1, S2 queue S1: A, B, C and S2: B, C, A. Only the first
  /// target may clear queues.
  /// </summary>
  public static void giveShipGuardOrders(List<GameObject> target, bool newQueue = true) {
   //Remove anything selected from the target; there's a specific move to location option for this purpose
   List<GameObject> availableTargets = new List<GameObject>();
   for (int i = 0; i < target.Count; i++) {
    if (!selectedShips.Contains(target[i])) {
     availableTargets.Add(target[i]);
    }
   }

   //Spread the command across the available targets
   for (int i = 0; i < availableTargets.Count; i++) {
    if (!selectedShips.Contains(availableTargets[i])) {
     if (i > 0) {
      newQueue = false;
     }

     // A fresh copy for each target index, rotated after each ship, so ship j guards the entry at
     // position (i + j) mod count for target index i.
     List<GameObject> tempTargets = new List<GameObject>(availableTargets);

     //We want to maintain 1:1
     for (int j = 0; j < selectedShipOpsPlayer.Count; j++) {
      JALNERO.Core.Tactical.TacticalAI.Orders.giveOrders(new List<OperationsControl> { selectedShipOpsPlayer[j] }, new List<GameObject> { tempTargets[i] }, Job.Guard, newQueue);
      GameObject t = tempTargets[0];
      tempTargets.RemoveAt(0);
      tempTargets.Add(t);
     }
    }
   }

   //This didn't work when it was executed in the AI, probably received to early, so do it here
   Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, target, Job.Guard);
  }

  /// <summary>
  /// Sends a part-level order to all player ships; AttackPart raises the attack event, and any
  /// other job raises the general event.
  /// </summary>
  public static void givePartOrders(List<ITargettablePart> target, Job jobType, bool newQueue = true) {
   JALNERO.Core.Tactical.TacticalAI.Orders.givePartOrders(selectedShipOpsPlayer, target, jobType, newQueue);
   if (jobType == Job.AttackPart) {
    Service<SupervisorService>.GetInstance().events.FireAttackOrderGiven(selectedShipOpsPlayer, target);
   } else {
    Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, target, jobType);
   }
  }

  /// <summary>
  /// Moves the player ships to the target's current position, not to the target as a moving object.
  /// </summary>
  public static void givePositionOrders(OperationsControl target, bool newQueue = true) {
   JALNERO.Core.Tactical.TacticalAI.Orders.givePositionOrders(selectedShipOpsPlayer, target.transform.position, newQueue);
   //This event is usually fire from JobMove but we have a special case here where it isn't and so JobMove doesn't have a list of items
   //Like move orders to Points...
   Service<SupervisorService>.GetInstance().events.FireMoveOrderGiven(selectedShipOpsPlayer, new List<GameObject> { target.gameObject });
  }

  /// <summary>
  /// Moves the player ships to a world point; the event carries a null target list.
  /// </summary>
  public static void givePositionOrders(Vector3 position, bool newQueue = true) {
   JALNERO.Core.Tactical.TacticalAI.Orders.givePositionOrders(selectedShipOpsPlayer, position, newQueue);
   Service<SupervisorService>.GetInstance().events.FireMoveOrderGiven(selectedShipOpsPlayer, null);
  }

  /// <summary>
  /// Target list and destination system go straight to the jump order for all player ships.
  /// </summary>
  public static void giveJumpOrders(List<GameObject> target, StarSystem jumpDestination, bool newQueue = true){
   JALNERO.Core.Tactical.TacticalAI.Orders.giveJumpOrders(selectedShipOpsPlayer, target, jumpDestination, newQueue);
   Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, target, Job.Jump);
  }

  /// <summary>
  /// The event for a retreat is reported as Job.Jump with an empty target list.
  /// </summary>
  public static void giveRetreatOrders(bool newQueue = true){
   JALNERO.Core.Tactical.TacticalAI.Orders.giveRetreatOrders(selectedShipOpsPlayer, newQueue);
   Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, new List<GameObject>(), Job.Jump);
  }

  /// <summary>
  /// Stop always clears the order queue, because true is passed for newQueue.
  /// </summary>
  public static void giveStopOrders() {
   JALNERO.Core.Tactical.TacticalAI.Orders.giveStopOrders(selectedShipOpsPlayer, true);
   Service<SupervisorService>.GetInstance().events.FireGeneralOrderGiven(selectedShipOpsPlayer, new List<GameObject>(), Job.None);
  }

  /// <summary>
  /// Distinct shapes of the formations that player ships own; the list is empty when none owns one,
  /// and two entries mean the selection mixes shapes.
  /// </summary>
  public static List<FormationShapes> getFormation(){
   List<FormationShapes> fsReturn = new List<FormationShapes>();
   for(int i = 0; i < selectedShipOpsPlayer.Count; i ++){
    if (selectedShipOpsPlayer[i].formationNode.isAssignedToOwnFormation(FormationType.Formation)) {
     FormationShapes fsItem = selectedShipOpsPlayer[i].formationNode.getMyFormation(FormationType.Formation).getShape();
     if (!fsReturn.Contains(fsItem)) {
      fsReturn.Add(fsItem);
     }
    }
   }
   return fsReturn;
  }

  /// <summary>
  /// Changes only the formations that selected player ships own; ships that merely follow a
  /// formation leave it unchanged.
  /// </summary>
  public static void setFormation(FormationShapes formationShape){
   for(int i = 0; i < selectedShipOpsPlayer.Count; i++){
    if (selectedShipOpsPlayer[i].formationNode.isAssignedToOwnFormation(FormationType.Formation)) {
     selectedShipOpsPlayer[i].formationNode.getMyFormation(FormationType.Formation).setShape(formationShape);
    }
   }
  }

  /// <summary>
  /// True when any player ship has launches queued in its hangar.
  /// </summary>
  public static bool getLaunch(){
   foreach (OperationsControl ship in selectedShipOpsPlayer){
    if (ship.hangar.getLaunchQueueLength() > 0){
     return true;
    }
   }
   return false;
  }

  /// <summary>
  /// Ships with no launch points are skipped.
  /// </summary>
  public static void setLaunch(){
   foreach (OperationsControl ship in selectedShipOpsPlayer){
    if (ship.hangar.launchPoints.Count > 0){
     ship.hangar.launch();
    }
   }
  }

  /// <summary>
  /// Applies the priority, then refreshes each distinct carrier once so its fighter modes follow
  /// the change; carriers that read as null, such as destroyed ones, are skipped.
  /// </summary>
  public static void setSubsystemPriority(AIControl.SubsystemPriorities fMode){
   List<OperationsControl> carriersToUpdate = new List<OperationsControl>();
   foreach (OperationsControl oc in selectedShipOpsPlayer) {
    oc.aiControl.setSubsystemPriority(fMode);
    if (oc.launchedFrom != null && !carriersToUpdate.Contains(oc.launchedFrom)) {
     carriersToUpdate.Add(oc.launchedFrom);
    }
   }
   foreach (OperationsControl oc in carriersToUpdate) {
    if (oc != null) {
     oc.carrierFighterModes();
    }
   }
  }

  public static List<AIControl.SubsystemPriorities> getSubsystemPriority(){
   List<AIControl.SubsystemPriorities> fmReturn = new List<AIControl.SubsystemPriorities>();
   for (int i=0; i < selectedShipOpsPlayer.Count; i++){
    AIControl.SubsystemPriorities fmItem = selectedShipOpsPlayer[i].aiControl.getSubsystemPriority();
    if (!fmReturn.Contains(fmItem)){
     fmReturn.Add(fmItem);
    }
   }
   return fmReturn;
  }

  /// <summary>
  /// Applies the enemy priority to each player-owned selected ship.
  /// </summary>
  public static void setEnemyPriority(AIControl.EnemyPriorities fMode){
   List<OperationsControl> carriersToUpdate = new List<OperationsControl>();
   foreach (OperationsControl oc in selectedShipOpsPlayer) {
    oc.aiControl.setEnemyPriority(fMode);
    if (oc.launchedFrom != null && !carriersToUpdate.Contains(oc.launchedFrom)) {
     carriersToUpdate.Add(oc.launchedFrom);
    }
   }

  }

  /// <summary>
  /// Distinct enemy priorities across the player ships; more than one entry means a mixed
  /// selection.
  /// </summary>
  public static List<AIControl.EnemyPriorities> getEnemyPriority(){
   List<AIControl.EnemyPriorities> fmReturn = new List<AIControl.EnemyPriorities>();
   for (int i=0; i < selectedShipOpsPlayer.Count; i++){
    AIControl.EnemyPriorities fmItem = selectedShipOpsPlayer[i].aiControl.getEnemyPriority();
    if (!fmReturn.Contains(fmItem)){
     fmReturn.Add(fmItem);
    }
   }
   return fmReturn;
  }

  /// <summary>
  /// Applies the manoeuvre behaviour to every player-owned selected ship.
  /// </summary>
  public static void setManeouverBehaviour(ManeouverBehaviours mb){
   foreach (OperationsControl oc in selectedShipOpsPlayer) {
    oc.aiControl.setManeouverBehaviour(mb);
   }
  }

  /// <summary>
  /// Returns Maneouver unless some selected ship of any faction differs, in which case the last
  /// differing ship in list order wins. Example: [Maneouver, X, Y] returns Y.
  /// </summary>
  public static ManeouverBehaviours getManeouverBehaviour() {
   ManeouverBehaviours mbReturn = JALNERO.Core.Tactical.Ship.AI.ManeouverBehaviours.Maneouver;
   ManeouverBehaviours mbNeutral = JALNERO.Core.Tactical.Ship.AI.ManeouverBehaviours.Maneouver;
   foreach (OperationsControl oc in selectedShipOps) {
    ManeouverBehaviours mbItem = oc.aiControl.getManeouverBehaviour();
    if (mbItem != mbNeutral) {
     mbReturn = mbItem;
    }
   }
   return mbReturn;
  }

  /// <summary>
  /// On when every selected ship manoeuvres or nothing is selected, Half for a mix, and Off when
  /// none does.
  /// </summary>
  public static ButtonStatus getManeouverBehaviourManeouver() {
   int maneouverBehaviour = 0;
   int stationaryBehaviour = 0;
   ButtonStatus bsOut;
   foreach (OperationsControl oc in selectedShipOps) {
    if (oc.aiControl.getManeouverBehaviour() == ManeouverBehaviours.Maneouver) {
     maneouverBehaviour++;
    } else {
     stationaryBehaviour++;
    }
   }

   bsOut = ButtonStatus.On;
   if (maneouverBehaviour > 0 && stationaryBehaviour > 0) {
    bsOut = ButtonStatus.Half;
   } else if (stationaryBehaviour > 0) {
    bsOut = ButtonStatus.Off;
   }
   return bsOut;
  }

  /// <summary>
  /// Applies the weapon behaviour to every player-owned selected ship.
  /// </summary>
  public static void setWeaponBehaviour(WeaponBehaviours wb) {
   foreach (OperationsControl oc in selectedShipOpsPlayer) {
    oc.aiControl.setWeaponBehaviour(wb);
   }
  }

  /// <summary>
  /// Returns FireAtWill unless some selected ship differs; the last differing ship in list order
  /// decides.
  /// </summary>
  public static WeaponBehaviours getWeaponBehaviour() {
   WeaponBehaviours wbReturn = JALNERO.Core.Tactical.Ship.AI.WeaponBehaviours.FireAtWill;
   WeaponBehaviours wbNeutral = JALNERO.Core.Tactical.Ship.AI.WeaponBehaviours.FireAtWill;
   foreach (OperationsControl oc in selectedShipOps) {
    WeaponBehaviours wbItem = oc.aiControl.getWeaponBehaviour();
    if (wbItem != wbNeutral) {
     wbReturn = wbItem;
    }
   }
   return wbReturn;
  }

  /// <summary>
  /// Same three-state rule as the manoeuvre button, counting ships set to FireAtWill.
  /// </summary>
  public static ButtonStatus getWeaponBehaviourFireAtWill() {
   int maneouverBehaviour = 0;
   int stationaryBehaviour = 0;
   ButtonStatus bsOut;
   foreach (OperationsControl oc in selectedShipOps) {
    if (oc.aiControl.getWeaponBehaviour() == WeaponBehaviours.FireAtWill) {
     maneouverBehaviour++;
    } else {
     stationaryBehaviour++;
    }
   }
   
   bsOut = ButtonStatus.On;
   if (maneouverBehaviour > 0 && stationaryBehaviour > 0) {
    bsOut = ButtonStatus.Half;
   } else if (stationaryBehaviour > 0) {
    bsOut = ButtonStatus.Off;
   }
   return bsOut;
  }

  /// <summary>
  /// Distinct turret data across all selected ships, for building turret controls.
  /// </summary>
  public static List<TurretData> getTurrets() {
   List<TurretData> tdOut = new List<TurretData>();
   for (int i = 0; i < selectedShipOps.Count; i++) {
    for(int j = 0; j < selectedShipOps[i].turretControllers.Length; j++) {
     if (!tdOut.Contains(selectedShipOps[i].turretControllers[j].getTurretData())) {
      tdOut.Add(selectedShipOps[i].turretControllers[j].getTurretData());
     }
    }
   }
   return tdOut;
  }

  /// <summary>
  /// Groups turret data by whether any controller using it is on (true) or off (false); one
  /// TurretData can appear in both lists when its controllers differ.
  /// </summary>
  public static Dictionary<bool, List<TurretData>> getTurretsByStatus() {
   Dictionary<bool, List<TurretData>> tdOut = new Dictionary<bool, List<TurretData>>();
   tdOut.Add(true, new List<TurretData>());
   tdOut.Add(false, new List<TurretData>());
   for (int i = 0; i < selectedShipOps.Count; i++) {
    for (int j = 0; j < selectedShipOps[i].turretControllers.Length; j++) {
     if (!selectedShipOps[i].turretControllers[j].isOn()) {
      if (!tdOut[false].Contains(selectedShipOps[i].turretControllers[j].getTurretData())) {
       tdOut[false].Add(selectedShipOps[i].turretControllers[j].getTurretData());
      }
     } else {
      if (!tdOut[true].Contains(selectedShipOps[i].turretControllers[j].getTurretData())) {
       tdOut[true].Add(selectedShipOps[i].turretControllers[j].getTurretData());
      }
     }
    }
   }
   return tdOut;
  }

  /// <summary>
  /// Switches every controller on the selected ships whose turret data equals td under ==.
  /// </summary>
  public static void setTurretStatus(TurretData td, bool status) {
   for (int i = 0; i < selectedShipOps.Count; i++) {
    for (int j = 0; j < selectedShipOps[i].turretControllers.Length; j++) {
     if (selectedShipOps[i].turretControllers[j].getTurretData() == td) {
      selectedShipOps[i].turretControllers[j].setOn(status);
     }
    }
   }
  }

  /// <summary>
  /// Switches every turret on every selected ship, of any faction.
  /// </summary>
  public static void setAllTurretStatus(bool status) {
   for (int i = 0; i < selectedShipOps.Count; i++) {
    for (int j = 0; j < selectedShipOps[i].turretControllers.Length; j++) {
     selectedShipOps[i].turretControllers[j].setOn(status);
    }
   }
  }

  /// <summary>
  /// True when any selected ship belongs to faction f and flies in Fighter mode.
  /// </summary>
  public static bool containsFightersAlliedWith(Faction f) {
   bool res = false;
   for (int i = 0; i < selectedShipOps.Count; i++) {
    if (selectedShipOps[i].iff.faction == f && selectedShipOps[i].databaseShip.shipData.flightMode == FlightModes.Fighter) {
     res = true;
    }
   }
   return res;
  }

  /// <summary>
  /// True when any selected ship owned by the local player can capture.
  /// </summary>
  public static bool canCapture() {
   bool res = false;
   Faction pf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
   for (int i = 0; i < selectedShipOps.Count; i++) {
    if (selectedShipOps[i].databaseShip.shipData.canCapture && selectedShipOps[i].databaseShip.shipStock.getFaction() == pf) {
     res = true;
    }
   }
   return res;
  }

  /// <summary>
  /// Same any-of rule, applied to mining.
  /// </summary>
  public static bool canMine() {
   bool res = false;
   Faction pf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
   for (int i = 0; i < selectedShipOps.Count; i++) {
    if (selectedShipOps[i].databaseShip.shipData.canMine && selectedShipOps[i].databaseShip.shipStock.getFaction() == pf) {
     res = true;
    }
   }
   return res;
  }

  /// <summary>
  /// Same any-of rule, applied to detonation.
  /// </summary>
  public static bool canDetonate() {
   bool res = false;
   Faction pf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
   for (int i = 0; i < selectedShipOps.Count; i++) {
    if (selectedShipOps[i].databaseShip.shipData.canDetonate && selectedShipOps[i].databaseShip.shipStock.getFaction() == pf) {
     res = true;
    }
   }
   return res;
  }

  /// <summary>
  /// Counts as able to move when its movement speed is above zero; the same player-faction filter
  /// applies.
  /// </summary>
  public static bool canMove() {
   bool res = false;
   Faction pf = Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction;
   for (int i = 0; i < selectedShipOps.Count; i++) {
    if (selectedShipOps[i].databaseShip.shipData.flightCharacteristics.movementSpeed > 0 && selectedShipOps[i].databaseShip.shipStock.getFaction() == pf) {
     res = true;
    }
   }
   return res;
  }

  /// <summary>
  /// Selects the player's ships in the same star system that share this ship's ShipData, and its
  /// loadout when requireLoadoutMatch is set, keeping only those visible to the camera. Does
  /// nothing for ships the player does not own.
  /// </summary>
  public static void selectMatchingHull(OperationsControl itemOps, bool requireLoadoutMatch){
   if (itemOps != null && itemOps.databaseShip != null && itemOps.databaseShip.shipStock.getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction) {
    StarSystem ss = itemOps.databaseShip.shipStock.getLocation();
    LoadoutData ld = itemOps.databaseShip.shipStock.loadoutData;
    GameData gd = itemOps.databaseShip.shipStock.getGameData<ShipData>();
    List< OperationsControl> matchedItemOps = new List< OperationsControl>();
    List< OperationsControl> matchedItemOpsCamera = new List<OperationsControl>();
    // Candidates come from the system's active ships; ones with no live ops or another faction are
    // skipped.
    IList<ShipStock> localStock = ShipStock.getStock(ss.activeShips);
    for (int i = 0; i < localStock.Count; i++) {
     if (localStock[i].ops != null && localStock[i].ops.databaseShip.shipStock.getFaction() == Service<SupervisorService>.GetInstance().match.state.factionStates.localPlayerFaction && localStock[i].getGameData<ShipData>() == gd) {
      if (localStock[i].loadoutData == ld || !requireLoadoutMatch) {
       matchedItemOps.Add(localStock[i].ops);
      }
     }
    }
    //Now filter by what's visible on-camera
    Camera cam = cameraScript.GetComponent<Camera>();
    for(int i = 0; i < matchedItemOps.Count; i++) {
     if (matchedItemOps[i].amVisibleOnCamera(cam)) {
      matchedItemOpsCamera.Add(matchedItemOps[i]);
     }
    }
    // Adds to the selection while the SelectAdd input is held, otherwise replaces it; the picked
    // ship is included only if it is on camera.
    selected(matchedItemOpsCamera, GBInputManager.get("SelectAdd"));
   }
  }


  /// <summary>
  /// Schedules each player ship's hull for destruction at the current map time plus a random 0 to 1
  /// delay, so the ships go off at different moments rather than together.
  /// </summary>
  public static void detonate(){
   //Immediately destroy the hull of all player controlled ships
   for(int i = 0; i < selectedShipOpsPlayer.Count; i++){
    Hull h = selectedShipOpsPlayer[i].getHullObject();
    if (h != null) {
     h.destroyAt = Service<MapClockService>.GetInstance().getMapTime() + UnityEngine.Random.Range(0, 1f);
    }
   }
  }

 }
}
