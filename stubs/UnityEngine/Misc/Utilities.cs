// Stand-in for the Unity engine's ColorUtility, GeometryUtility, RectTransformUtility and AssetBundle (not the engine's code).
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        // Reads "#RGB", "#RGBA", "#RRGGBB" or "#RRGGBBAA"; on failure answers false and a colour of all zeros.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex) wide += new string(c, 2);
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            uint value;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return false;
            if (hex.Length == 6) value = (value << 8) | 0xFF;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }

    public static class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far) of the camera's view volume, facing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            Vector4[] rows = { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 };
            Plane[] planes = new Plane[6];
            for (int i = 0; i < 6; i++)
            {
                Vector3 n = new Vector3(rows[i].x, rows[i].y, rows[i].z);
                float len = n.magnitude;
                Plane p = new Plane();
                p.normal = n / len;
                p.distance = rows[i].w / len;
                planes[i] = p;
            }
            return planes;
        }

        // True when the box is at least partly on the inner side of every plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, bounds.center) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        // The point where the ray through the screen point meets the rectangle's plane. Without a camera the canvas is
        // drawn over the screen, so the ray runs straight along the z axis from the screen point.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam == null
                ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward)
                : cam.ScreenPointToRay(screenPoint);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float enter;
            if (!plane.Raycast(ray, out enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public class AssetBundle : Object
    {
        // Bundles are not read: a missing file answers null (with the engine's error), a present one a bundle whose
        // assets cannot be loaded.
        public static AssetBundle LoadFromFile(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = System.IO.Path.GetFileName(path);
            return bundle;
        }

        public string[] GetAllAssetNames() { return new string[0]; }

        public T LoadAsset<T>(string name) where T : Object { return null; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
