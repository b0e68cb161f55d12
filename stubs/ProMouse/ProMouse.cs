// Stand-in for the ProMouse cursor plugin's ProMouse class (not the plugin's code). There is no
// OS cursor to move here: the cursor position is the engine's mouse position, a move request
// does nothing and the cursor is never busy moving.
using UnityEngine;

public class ProMouse
{
    private static ProMouse instance;

    public static ProMouse Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ProMouse();
            }
            return instance;
        }
    }

    public bool MouseBusy
    {
        get { return false; }
    }

    public void SetCursorPosition(int x, int y)
    {
    }

    public Vector3 GetLocalMousePosition()
    {
        return Input.mousePosition;
    }
}
