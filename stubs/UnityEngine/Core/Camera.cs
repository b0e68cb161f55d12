// Stand-in for the Unity engine's UnityEngine.Camera (not the engine's code). Nothing is rendered; the perspective
// projections between world, viewport and screen are computed from the camera's transform, field of view and screen size.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                return StandIn.Runtime.LiveGameObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        public float fieldOfView { get; set; } = 60f;
        /// <summary>
        /// The clip planes are fixed private constants in this stub; in Unity nearClipPlane and
        /// farClipPlane are public properties that can be set, with these values as defaults.
        /// </summary>
        const float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// Render draws nothing in this stub, unlike Unity, which renders the camera's view.
        /// </summary>
        public void Render() { }
        /// <summary>
        /// Neither method stores or runs a buffer here; Unity keeps command buffers on the camera
        /// and executes them at the given event.
        /// </summary>
        public void AddCommandBuffer(Rendering.CameraEvent evt, Rendering.CommandBuffer buffer) { }
        public void RemoveCommandBuffer(Rendering.CameraEvent evt, Rendering.CommandBuffer buffer) { }

        // view space as the engine's: right-handed, the camera looking down -z
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion q = transform.rotation; Vector3 p = transform.position;
                Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
                var m = Matrix4x4.identity;
                m.m00 = r.x; m.m01 = r.y; m.m02 = r.z; m.m03 = -Vector3.Dot(r, p);
                m.m10 = u.x; m.m11 = u.y; m.m12 = u.z; m.m13 = -Vector3.Dot(u, p);
                m.m20 = -f.x; m.m21 = -f.y; m.m22 = -f.z; m.m23 = Vector3.Dot(f, p);
                return m;
            }
        }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                var m = new Matrix4x4();
                float n = nearClipPlane, fa = farClipPlane;
                float c = 1f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                m.m00 = c / aspect; m.m11 = c;
                m.m22 = -(fa + n) / (fa - n); m.m23 = -2f * fa * n / (fa - n); m.m32 = -1;
                return m;
            }
        }

        // half extents of the view at distance z
        Vector2 HalfView(float z)
        {
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView(local.z);
            return new Vector3(half.x == 0 ? 0.5f : (local.x / half.x + 1) * 0.5f, half.y == 0 ? 0.5f : (local.y / half.y + 1) * 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        /// <summary>
        /// Private in this stub, while Unity's ViewportToWorldPoint is public.
        /// </summary>
        Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView(position.z);
            Vector3 local = new Vector3((position.x * 2 - 1) * half.x, (position.y * 2 - 1) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - transform.position);
        }
    }
}
