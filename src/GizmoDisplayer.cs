/*
 * Holds static gizmo requests that any code can add and draws them from this component's
 * OnDrawGizmos. Points are keyed and persist until replaced. Cubes are one-shot: the three
 * parallel cube lists are emptied after every draw, so callers must re-add cubes each frame they
 * should appear.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Displays spheres in the inspector or in gizmoDisplayer for debugging purposes.
 * Gizmo displayer can be used anywhere at any time, points can also change position
 * too.
 */
public class GizmoDisplayer : MonoBehaviour
{
    private Color pointColor = new Color(1f, 0.92f, 0.016f, 1);
    private Color cubeColor = new Color(1f, 0.92f, 0.016f, 1);

    List<Vector3> pointValues;

    public static Dictionary<string, Vector3> gizmoPoints = new Dictionary<string, Vector3>();
    public static List<Vector3> gizmoCubesPos = new List<Vector3>();
    public static List<Vector3> gizmoCubesSize = new List<Vector3>();
    public static List<Matrix4x4> gizmoCubesMatrix = new List<Matrix4x4>();

    Matrix4x4 defaultMatrix;

    void Start()
    {
        defaultMatrix = Gizmos.matrix;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = pointColor;

        //Can't iterate on a dictionary, no set order for indexing.
        pointValues = new List<Vector3>(gizmoPoints.Values);
        for(var i = 0; i < pointValues.Count; i++)
        {
            Gizmos.DrawWireSphere(pointValues[i], 5);
        }

        Gizmos.color = cubeColor;
        //Draw gizmos, clear them
        for(var i = 0; i < gizmoCubesPos.Count; i++)
        {
            // An identity matrix marks a cube with no transform of its own, and the matrix is
            // reset after each cube so it never carries over to the next.
            if(gizmoCubesMatrix[i] != Matrix4x4.identity)
            {
                Gizmos.matrix = gizmoCubesMatrix[i];
            }
            Gizmos.DrawWireCube(gizmoCubesPos[i], gizmoCubesSize[i]);
            Gizmos.matrix = defaultMatrix;
        }
        
        // These lists are static, so with several displayers the first one to draw clears the
        // cubes for the rest.
        gizmoCubesPos.Clear();
        gizmoCubesSize.Clear();
        gizmoCubesMatrix.Clear();
    }

    public static void gizmoPoint(Vector3 point, string key)
    {
        // Removing then adding replaces the point for an existing key instead of throwing on a
        // duplicate.
        if(gizmoPoints.ContainsKey(key))
        {
            gizmoPoints.Remove(key);
        }
        gizmoPoints.Add(key, point);
    }

    public static void gizmoCube(Vector3 pos, Vector3 size)
    {
        gizmoCubesPos.Add(pos);
        gizmoCubesSize.Add(size);
        gizmoCubesMatrix.Add(Matrix4x4.identity);
    }

    public static void gizmoCube(Vector3 pos, Vector3 size, Matrix4x4 matrix)
    {
        gizmoCubesPos.Add(pos);
        gizmoCubesSize.Add(size);
        gizmoCubesMatrix.Add(matrix);
    }
}
