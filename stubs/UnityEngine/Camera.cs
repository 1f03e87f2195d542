// Stand-in for the Unity engine: the camera (an orthographic mapping between screen and world; renders nothing).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }
        // Nothing renders, so the camera of the render callbacks is the main one.
        public static Camera current { get { return main; } }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        static readonly System.Collections.Generic.List<Camera> s_All = new System.Collections.Generic.List<Camera>();
        public Camera() { s_All.Add(this); }
        // Whether the box lies (in part) in the view of an enabled camera.
        internal static bool Sees(Bounds box)
        {
            s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in s_All)
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                Vector3 min = c.WorldToViewportPoint(box.min), max = c.WorldToViewportPoint(box.max);
                if (max.x >= 0f && min.x <= 1f && max.y >= 0f && min.y <= 1f) return true;
            }
            return false;
        }

        // Viewport (0..1, z = distance along the view) <-> world.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float h = orthographicSize * 2f, w = h * aspect;
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / w + 0.5f, l.y / h + 0.5f, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward); }
    }
}
