// Stand-in for the community KDTree snippet used with VertTriList (not its code): a 3-d tree
// over a point array that answers the index of the point nearest to a query.
using System;
using UnityEngine;

public class KDTree
{
    private Vector3[] points;
    private int[] order;

    // Builds the tree over the points; their indices are what FindNearest answers.
    public static KDTree MakeFromPoints(params Vector3[] points)
    {
        KDTree tree = new KDTree();
        tree.points = points ?? new Vector3[0];
        tree.order = new int[tree.points.Length];
        for (int i = 0; i < tree.order.Length; i++)
        {
            tree.order[i] = i;
        }
        tree.Build(0, tree.order.Length, 0);
        return tree;
    }

    // Index of the nearest point (the first of equally near ones by tree order), or -1 when the
    // tree holds no points.
    public int FindNearest(Vector3 pt)
    {
        int best = -1;
        float bestSqDist = float.PositiveInfinity;
        Search(0, order.Length, 0, pt, ref best, ref bestSqDist);
        return best;
    }

    private static float Axis(Vector3 v, int axis)
    {
        return axis == 0 ? v.x : (axis == 1 ? v.y : v.z);
    }

    // The segment [start, end) of order is arranged as an implicit tree: the median sits in the
    // middle, smaller coordinates on this axis before it, larger after it.
    private void Build(int start, int end, int depth)
    {
        if (end - start <= 1)
        {
            return;
        }
        int axis = depth % 3;
        Array.Sort(order, start, end - start, new AxisComparer(points, axis));
        int mid = (start + end) / 2;
        Build(start, mid, depth + 1);
        Build(mid + 1, end, depth + 1);
    }

    private void Search(int start, int end, int depth, Vector3 pt, ref int best, ref float bestSqDist)
    {
        if (start >= end)
        {
            return;
        }
        int mid = (start + end) / 2;
        int index = order[mid];
        Vector3 p = points[index];
        float dx = p.x - pt.x, dy = p.y - pt.y, dz = p.z - pt.z;
        float sqDist = dx * dx + dy * dy + dz * dz;
        if (sqDist < bestSqDist)
        {
            bestSqDist = sqDist;
            best = index;
        }

        int axis = depth % 3;
        float diff = Axis(pt, axis) - Axis(p, axis);
        bool nearIsLow = diff < 0;
        if (nearIsLow)
        {
            Search(start, mid, depth + 1, pt, ref best, ref bestSqDist);
        }
        else
        {
            Search(mid + 1, end, depth + 1, pt, ref best, ref bestSqDist);
        }
        // The other side can only hold a nearer point if the splitting plane is nearer than the
        // best found so far.
        if (diff * diff <= bestSqDist)
        {
            if (nearIsLow)
            {
                Search(mid + 1, end, depth + 1, pt, ref best, ref bestSqDist);
            }
            else
            {
                Search(start, mid, depth + 1, pt, ref best, ref bestSqDist);
            }
        }
    }

    private sealed class AxisComparer : System.Collections.Generic.IComparer<int>
    {
        private readonly Vector3[] points;
        private readonly int axis;

        public AxisComparer(Vector3[] points, int axis)
        {
            this.points = points;
            this.axis = axis;
        }

        public int Compare(int a, int b)
        {
            int c = Axis(points[a], axis).CompareTo(Axis(points[b], axis));
            return c != 0 ? c : a.CompareTo(b);
        }
    }
}
