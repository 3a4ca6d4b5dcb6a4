// Stand-in for the Unity 4 engine (UnityEngine): colliders as boxes, Rigidbody (no simulation), Physics.Raycast, Ray and LayerMask.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;

        /// <summary>Host: the size of the collider's box.</summary>
        public Vector3 size = Vector3.one;

        /// <summary>A box of size centred on the object's position.</summary>
        public Bounds bounds { get { return new Bounds(transform.position, size); } }
    }

    /// <summary>What OnCollisionEnter receives: the other object's collider.</summary>
    public class Collision
    {
        public Collider collider { get; internal set; }
    }

    /// <summary>Keeps a velocity and the sum of the forces added; nothing moves it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>Host: the sum of every AddForce.</summary>
        public Vector3 force;

        public void AddForce(Vector3 f) { force += f; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        /// <summary>The built-in layers; -1 for any other name.</summary>
        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                default: return -1;
            }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance)
        {
            return Raycast(origin, direction, distance, -1);
        }

        /// <summary>True if the segment from origin, distance long, meets the box of a collider on an active
        /// object whose layer is in layerMask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            if (dir.magnitude == 0) return false;
            return Engine.SceneComponents(true).OfType<Collider>()
                .Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Hits(origin, dir, distance, c.bounds));
        }

        // Slab test of the segment origin + t dir, t in [0, distance], against the box.
        static bool Hits(Vector3 o, Vector3 d, float distance, Bounds box)
        {
            float tMin = 0, tMax = distance;
            Vector3 min = box.min, max = box.max;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return false;
            }
            return true;
        }
    }
}
