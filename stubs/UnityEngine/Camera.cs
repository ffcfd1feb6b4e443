// Stand-in for the engine's camera and physics: a perspective camera of 60 degrees over the whole screen, looking
// along +z from its position, and rays cast onto box colliders. Nothing is rendered.
using System;
using System.Linq;

namespace UnityEngine {
    public class Camera : Component {
        static readonly float tan = (float)Math.Tan(Math.PI / 6);
        static readonly float aspect = (float)Screen.width / Screen.height;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public static Camera main {
            get { return Engine.scene.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>(); }
        }

        /// <summary>
        /// Unlike Unity, the camera's rotation is ignored here and in WorldToScreenPoint: the view
        /// always runs along +z from the camera's position.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 point) {
            var direction = new Vector3((point.x / Screen.width * 2 - 1) * tan * aspect, (point.y / Screen.height * 2 - 1) * tan, 1f);
            return new Ray(transform.position, direction.normalized);
        }

        public Vector3 WorldToScreenPoint(Vector3 world) {
            var d = world - transform.position;
            return new Vector3((d.x / d.z / tan / aspect + 1) / 2 * Screen.width, (d.y / d.z / tan + 1) / 2 * Screen.height, d.z);
        }
    }

    public class BoxCollider : Component {
        public Vector3 size = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Unlike Unity's box, this one ignores rotation and scale, and a ray that starts inside it
        /// hits at distance 0.
        /// </summary>
        internal float Distance(Ray ray) {
            var c = transform.position;
            float near = 0f, far = float.MaxValue;
            Slab(ray.origin.x, ray.direction.x, c.x, size.x, ref near, ref far);
            Slab(ray.origin.y, ray.direction.y, c.y, size.y, ref near, ref far);
            Slab(ray.origin.z, ray.direction.z, c.z, size.z, ref near, ref far);
            return near <= far ? near : float.MaxValue;
        }

        static void Slab(float origin, float direction, float centre, float size, ref float near, ref float far) {
            float a = (centre - size / 2 - origin) / direction, b = (centre + size / 2 - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
        }
    }

    public struct RaycastHit {
        public BoxCollider collider;
    }

    public static class Physics {
        public static bool Raycast(Ray ray, out RaycastHit hit) {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var box in Engine.scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<BoxCollider>()).Where(b => b != null)) {
                float distance = box.Distance(ray);
                if (distance < nearest) {
                    nearest = distance;
                    hit.collider = box;
                }
            }
            return hit.collider != null;
        }
    }
}
