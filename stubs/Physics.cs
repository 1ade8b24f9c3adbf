// Stand-in for the engine (Unity) physics and camera, written from what src/ calls: not the engine's code.
// Plain boxes: raycasts against oriented boxes, overlaps by world-aligned bounds, no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;

        internal virtual bool Raycast(Ray ray, out float distance) { distance = 0; return false; }
        internal virtual (Vector3 min, Vector3 max) Bounds() => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool Raycast(Ray ray, out float distance)
        {
            distance = 0;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (ray.origin - transform.position) - center, d = inv * ray.direction, h = size / 2f;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, hh = { h.x, h.y, h.z };
            if (Math.Abs(o.x) <= h.x && Math.Abs(o.y) <= h.y && Math.Abs(o.z) <= h.z) { return false; }
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-9f)
                {
                    if (Math.Abs(oo[i]) > hh[i]) { return false; }
                    continue;
                }
                float t1 = (-hh[i] - oo[i]) / dd[i], t2 = (hh[i] - oo[i]) / dd[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) { return false; }
            }
            distance = tMin;
            return true;
        }

        internal override (Vector3 min, Vector3 max) Bounds()
        {
            Quaternion r = transform.rotation;
            Vector3 c = transform.position + r * center, h = size / 2f;
            Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
            var e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return (c - e, c + e);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collision
    {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Colliders() =>
            World.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<Collider>().Where(c => c.enabled).ToList();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, float.PositiveInfinity);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            // Trigger colliders are skipped here. Unity's raycasts hit triggers under its default
            // query settings.
            foreach (Collider c in Colliders().Where(c => !c.isTrigger))
            {
                if (c.Raycast(ray, out float d) && d <= maxDistance && d < best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Sends OnTriggerEnter and OnCollisionEnter to both objects of each pair that began to overlap.</summary>
        internal static void Contacts()
        {
            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    var (amin, amax) = a.Bounds();
                    var (bmin, bmax) = b.Bounds();
                    if (amin.x >= bmax.x || bmin.x >= amax.x || amin.y >= bmax.y || bmin.y >= amax.y || amin.z >= bmax.z || bmin.z >= amax.z) { continue; }
                    now.Add((a, b));
                    if (World.Contacts.Contains((a, b))) { continue; }
                    // Trigger messages are sent here even when neither object has a Rigidbody,
                    // while Unity needs one on either collider of the pair. No Stay or Exit
                    // messages are ever sent.
                    if (a.isTrigger || b.isTrigger)
                    {
                        World.SendAll(a.gameObject, "OnTriggerEnter", b);
                        World.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (a.GetComponentInParent<Rigidbody>() != null || b.GetComponentInParent<Rigidbody>() != null)
                    {
                        World.SendAll(a.gameObject, "OnCollisionEnter", new Collision(b));
                        World.SendAll(b.gameObject, "OnCollisionEnter", new Collision(a));
                    }
                }
            }
            World.Contacts.Clear();
            World.Contacts.UnionWith(now);
        }

        internal static void MoveBodies()
        {
            foreach (Rigidbody rb in World.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<Rigidbody>().ToList())
            {
                // Velocity alone moves a body and no gravity is applied, while a Unity Rigidbody
                // falls by default.
                rb.transform.position += rb.velocity * Time.deltaTime;
            }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 800;
        public static int height { get; internal set; } = 600;
    }

    /// <summary>A perspective camera over the whole screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => World.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        float Aspect => Screen.width / (float)Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = (pos.x / Screen.width * 2f - 1f) * TanHalf * Aspect, y = (pos.y / Screen.height * 2f - 1f) * TanHalf;
            // The ray starts at the camera's own position, not on the near clip plane as in Unity.
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / (p.z * TanHalf * Aspect) + 1f) / 2f * Screen.width, (p.y / (p.z * TanHalf) + 1f) / 2f * Screen.height, p.z);
        }
    }
}
