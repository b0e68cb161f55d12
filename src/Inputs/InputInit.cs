/*
 * Registers every game input binding with GBInputManager in one static pass. init() resets the
 * manager, creates the Main and ModuleShortcuts category sets, then binds each named action to a
 * key, with optional modifier lists and an alternate key, and tags it with a category. Some
 * categories are joined to a set first. A few bindings add a hold state or display names, and one
 * copies another binding, so call order matters wherever a binding is read back.
 */
using System.Collections.Generic;
using JALNERO.Core.GBInput;
using JALNERO.Sys;
using UnityEngine;

namespace JALNERO.Inputs
{
  /// <summary>
  /// This class has the game inputs adding checks to manager 
  /// </summary>
  public class InputInit
  {
    public static void init()
    {

      // reset() comes before any set or binding is created, so everything below is registered
      // after it on each init() call.
      GBInputManager.reset();
      // Main is created with true and ModuleShortcuts with false, and the digit keys are bound
      // once under each set: in Modules (ModuleShortcuts) and in Groups (Main).
      GBInputManager.createCategorySet("Main", true);
      GBInputManager.createCategorySet("ModuleShortcuts", false);

      GBInputManager.addCategoryToSet("Main", "Interfaces");
      // A binding gets its category from the setCategory call chained onto set(), while the
      // addCategoryToSet call just above joins that category to a set.
      GBInputManager.set("TacticalOverview", KeyCode.Space).setCategory("Interfaces");
      GBInputManager.set("OpenBuildQueues", KeyCode.B).setCategory("Interfaces");

      GBInputManager.addCategoryToSet("Main", "Orders");
      // The five-argument form passes a key, its modifier list, an alternate key and that key's
      // modifier list. Here either Shift key alone triggers SelectAdd, and null means no
      // modifiers.
      GBInputManager.set("SelectAdd", KeyCode.LeftShift, null, KeyCode.RightShift, null).setCategory("Orders");

      // OrderAttack uses plain Left Control, the same key that serves as a modifier for
      // AssignGroup and Console below.
      GBInputManager.set("OrderAttack", KeyCode.LeftControl).setCategory("Orders");
      // setHasActiveHoldState follows the matching set() for OrderAttack, OrderGuard, OrderRepair
      // and OrderAttackTurrets, and its name string must match the one given to set().
      GBInputManager.setHasActiveHoldState("OrderAttack", true);

      GBInputManager.set("OrderStop", KeyCode.X).setCategory("Orders");
      GBInputManager.set("OrderMove", KeyCode.M).setCategory("Orders");
      GBInputManager.set("OrderRetreat", KeyCode.J).setCategory("Orders");
      GBInputManager.set("OrderGuard", KeyCode.G).setCategory("Orders");
      GBInputManager.set("OrderCapture", KeyCode.C).setCategory("Orders");

      GBInputManager.setHasActiveHoldState("OrderGuard", true);
      // Plain R is OrderDock while Shift+R is OrderDockAll below, so only the modifier list tells
      // them apart.
      GBInputManager.set("OrderDock", KeyCode.R).setCategory("Orders");

      GBInputManager.set("OrderMineNearest", KeyCode.H).setCategory("Orders");
      GBInputManager.set("OrderDetonate", KeyCode.L).setCategory("Orders");
      GBInputManager.set("OrderRepair", KeyCode.E).setCategory("Orders");

      GBInputManager.setHasActiveHoldState("OrderRepair", true);
      GBInputManager.set("OrderAttackTurrets", KeyCode.Z).setCategory("Orders");
      // HoldFire uses K, which no other binding in Orders uses.
      GBInputManager.set("OrderHoldFire", KeyCode.K).setCategory("Orders");
      GBInputManager.setHasActiveHoldState("OrderAttackTurrets", true);

      // Each "All" variant gives the same key twice, once with LeftShift and once with RightShift,
      // so either Shift works: Shift+T launches all and Shift+R docks all.
      GBInputManager.set("OrderLaunchAll", KeyCode.T, new List<KeyCode> { KeyCode.LeftShift }, KeyCode.T, new List<KeyCode> { KeyCode.RightShift }).setCategory("Orders");
      GBInputManager.set("OrderDockAll", KeyCode.R, new List<KeyCode> { KeyCode.LeftShift }, KeyCode.R, new List<KeyCode> { KeyCode.RightShift }).setCategory("Orders");

      // The four scroll bindings share the summary name "Move camera", and each takes a WASD key
      // with the matching arrow key as its alternate.
      GBInputManager.set("ScrollUp", KeyCode.W, null, KeyCode.UpArrow, null).setCategory("Camera").setSummaryName("Move camera");
      GBInputManager.set("ScrollDown", KeyCode.S, null, KeyCode.DownArrow, null).setCategory("Camera").setSummaryName("Move camera");
      GBInputManager.set("ScrollLeft", KeyCode.A, null, KeyCode.LeftArrow, null).setCategory("Camera").setSummaryName("Move camera");
      GBInputManager.set("ScrollRight", KeyCode.D, null, KeyCode.RightArrow, null).setCategory("Camera").setSummaryName("Move camera");
      // Mouse2 is bound both to ScrollVertical and as the primary key of SelectFocus, whose
      // alternate is F.
      GBInputManager.set("ScrollVertical", KeyCode.Mouse2).setCategory("Camera");
      GBInputManager.set("ScrollFast", KeyCode.LeftShift, null, KeyCode.RightShift, null).setCategory("Camera").setDisplayName("Move camera faster");
      GBInputManager.set("SelectFocus", KeyCode.Mouse2, null, KeyCode.F, null).setCategory("Camera");
      GBInputManager.set("BoxFocus", KeyCode.LeftAlt, null, KeyCode.RightAlt, null).setCategory("Camera");

      // Camera, Cursor, Tools, PhotoMode and Other are given as categories but are never passed to
      // addCategoryToSet in this method.
      GBInputManager.set("Select", KeyCode.Mouse0).setCategory("Cursor");
      GBInputManager.set("GiveOrder", KeyCode.Mouse1).setCategory("Cursor");

      GBInputManager.set("Screenshot", KeyCode.F11).setCategory("Tools");
      GBInputManager.set("ToggleUI", KeyCode.Tab).setCategory("Tools");
      // Console needs the backquote key plus either Control key.
      GBInputManager.set("Console", KeyCode.BackQuote, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.BackQuote, new List<KeyCode> { KeyCode.RightControl }).setCategory("Tools");
      // ResetGame is registered only when SystemService reports runAsDemo(); otherwise no binding
      // of that name exists.
      if (Service<SystemService>.GetInstance().runAsDemo()){
            GBInputManager.set("ResetGame", KeyCode.Insert).setCategory("Tools");
      }
      GBInputManager.set("PhotoModeOn", KeyCode.F10).setCategory("PhotoMode");
      // RotatePhotoCamera reads the GiveOrder binding back from getBindings(), so it must stay
      // after GiveOrder is set. It gets a display name but no category.
      GBInputManager.set("RotatePhotoCamera", GBInputManager.getBindings()["GiveOrder"]).setDisplayName("Rotate camera");
      GBInputManager.set("ClosePhotoMode", KeyCode.Escape).setCategory("PhotoMode").setDisplayName("Close photo mode");
      // TakePhoto reuses plain T, which OrderLaunchAll also uses with Shift.
      GBInputManager.set("TakePhoto", KeyCode.T).setCategory("PhotoMode").setDisplayName("Take photo");
      GBInputManager.set("FrameAdvance", KeyCode.Period).setCategory("PhotoMode").setDisplayName("Frame advance");

      GBInputManager.addCategoryToSet("ModuleShortcuts", "Modules");
      // Plain Q and Shift+Q split ship and station module shortcuts.
      GBInputManager.set("ShipModuleShortcuts", KeyCode.Q).setCategory("Modules");
      GBInputManager.set("StationModuleShortcuts", KeyCode.Q, new List<KeyCode> { KeyCode.LeftShift }, KeyCode.Q, new List<KeyCode> { KeyCode.RightShift }).setCategory("Modules");
      // ModuleShortcut1 to ModuleShortcut10 map to the top-row digits, with 0 as the tenth.
      // SelectGroup1 to SelectGroup10 below reuse the same keys under Groups.
      GBInputManager.set("ModuleShortcut1", KeyCode.Alpha1).setCategory("Modules");
      GBInputManager.set("ModuleShortcut2", KeyCode.Alpha2).setCategory("Modules");
      GBInputManager.set("ModuleShortcut3", KeyCode.Alpha3).setCategory("Modules");
      GBInputManager.set("ModuleShortcut4", KeyCode.Alpha4).setCategory("Modules");
      GBInputManager.set("ModuleShortcut5", KeyCode.Alpha5).setCategory("Modules");
      GBInputManager.set("ModuleShortcut6", KeyCode.Alpha6).setCategory("Modules");
      GBInputManager.set("ModuleShortcut7", KeyCode.Alpha7).setCategory("Modules");
      GBInputManager.set("ModuleShortcut8", KeyCode.Alpha8).setCategory("Modules");
      GBInputManager.set("ModuleShortcut9", KeyCode.Alpha9).setCategory("Modules");
      GBInputManager.set("ModuleShortcut10", KeyCode.Alpha0).setCategory("Modules");

      GBInputManager.addCategoryToSet("Main", "Groups");
      GBInputManager.set("SelectGroup1", KeyCode.Alpha1).setCategory("Groups");
      GBInputManager.set("SelectGroup2", KeyCode.Alpha2).setCategory("Groups");
      GBInputManager.set("SelectGroup3", KeyCode.Alpha3).setCategory("Groups");
      GBInputManager.set("SelectGroup4", KeyCode.Alpha4).setCategory("Groups");
      GBInputManager.set("SelectGroup5", KeyCode.Alpha5).setCategory("Groups");
      GBInputManager.set("SelectGroup6", KeyCode.Alpha6).setCategory("Groups");
      GBInputManager.set("SelectGroup7", KeyCode.Alpha7).setCategory("Groups");
      GBInputManager.set("SelectGroup8", KeyCode.Alpha8).setCategory("Groups");
      GBInputManager.set("SelectGroup9", KeyCode.Alpha9).setCategory("Groups");
      GBInputManager.set("SelectGroup10", KeyCode.Alpha0).setCategory("Groups");

      GBInputManager.addCategoryToSet("Main", "Groups");
      // AssignGroupN is digit N plus either Control key, while SelectGroupN is the same digit with
      // no modifiers; for example, Ctrl+3 assigns group 3 and plain 3 selects it.
      GBInputManager.set("AssignGroup1", KeyCode.Alpha1, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha1, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup2", KeyCode.Alpha2, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha2, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup3", KeyCode.Alpha3, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha3, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup4", KeyCode.Alpha4, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha4, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup5", KeyCode.Alpha5, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha5, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup6", KeyCode.Alpha6, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha6, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup7", KeyCode.Alpha7, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha7, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup8", KeyCode.Alpha8, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha8, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup9", KeyCode.Alpha9, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha9, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");
      GBInputManager.set("AssignGroup10", KeyCode.Alpha0, new List<KeyCode> { KeyCode.LeftControl }, KeyCode.Alpha0, new List<KeyCode> { KeyCode.RightControl }).setCategory("Groups");

      // ToggleSpeed is the only binding in the Other category.
      GBInputManager.set("ToggleSpeed", KeyCode.Y).setCategory("Other");
    }
  }
}
