/*
 * Static store of per-frame mouse and modifier key state for GUI code, filled by update, plus
 * shared GUI settings and selection counters that other code reads and writes. update is meant to
 * run once per frame. mouseStatus keeps both the previous and the current mouse position, so
 * mouseDelta is the movement since the last call.
 */
using System.Collections.Generic;
using JALNERO.Core.Events.Args;
using JALNERO.Core.Starmap;
using JALNERO.Core.Tactical.Ship.AI;
using JALNERO.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GUICentral {

	public static Rect commandPaletteRect = new Rect(0f, 30f, 400f, 100f);

    /// <summary>
    /// Slot 0 holds the previous sample and slot 1 the current one.
    /// </summary>
    public static Vector2[] mousePosition = new Vector2[2];
    public static Vector2 mousePositionGUI;
    public static Vector2 mouseDelta = Vector2.zero;
    public static bool[] mouseButtonUp = new bool[3];
    public static bool[] mouseButtonDown = new bool[3];
    public static bool[] mouseButton = new bool[3];
    public static float mouseWheel = 0f;
    
    public static bool shiftHeld = false;
    public static bool ctrlHeld = false;

	public static Texture2D positionMarker = null;
	public static Texture2D fleetMarker = null;
	public static Texture2D deployIcon = null;

	public static List<GameObject> selectedShipsJumping = new List<GameObject>();
	public static int selectedCarrierCount = 0;
	public static int selectedCarriersLaunching = 0;
	public static int selectedFighterCount = 0;
	public static List<AIControl.SubsystemPriorities> selectedCarrierFightersAttackSubsystemModes = new List<AIControl.SubsystemPriorities>();
	public static List<FormationShapes> selectedFormationShapes = new List<FormationShapes>();
    
    private static int buttonCount;

	public static ModalScreens modal = ModalScreens.None;

	public static Vector2 windowPos_starMap = new Vector2(190f, 40f);
	public static Vector2 windowScroll_starMap = Vector2.zero;

	public static StarSystem hoverStarSystem = null;

	public static Rect systemInfoRect = new Rect(0f,0f,0f,0f);
    
    public static void update() {
        mouseStatus();
        keyStatus();
    }
    
    public static void mouseStatus() {
        
        mousePosition[0] = mousePosition[1];
        mousePosition[1] = Input.mousePosition;
		mousePositionGUI = mousePosition[1];
		// Input reports y from the bottom of the screen while GUI rects count from the top, so y
		// is flipped; at a height of 1080, y 100 becomes 980.
		mousePositionGUI.y = Screen.height - mousePositionGUI.y;
        // On the first call slot 0 is still zero, so the delta equals the whole position.
        mouseDelta = mousePosition[1] - mousePosition[0];
        
        // Buttons 0 to 2 are left, right and middle; the three arrays hold each button's release,
        // press and held state for this frame.
        buttonCount = 0;
        while (buttonCount < 3) {
            
            mouseButtonUp[buttonCount] = Input.GetMouseButtonUp(buttonCount);
            mouseButtonDown[buttonCount] = Input.GetMouseButtonDown(buttonCount);
            mouseButton[buttonCount] = Input.GetMouseButton(buttonCount);
            
            buttonCount++;
        }
        
        mouseWheel = Input.GetAxis("Mouse ScrollWheel");
    }
    
    public static void keyStatus() {
        shiftHeld = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        ctrlHeld = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }
}
