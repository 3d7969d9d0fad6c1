// Stand-in for the Unity engine: physics with sphere colliders, camera, sound and small engine types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool freezeRotation;
    }

    public class Collider : Component
    {
        /// <summary>
        /// Every collider here is a sphere of this radius. In Unity, Collider has no radius;
        /// SphereCollider holds it.
        /// </summary>
        public float radius = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Prints the object's name where Unity would play audio.
        /// </summary>
        public void Play() => Console.WriteLine(gameObject.name + " plays its sound");
    }

    public class Camera : Behaviour
    {
        internal const float width = 640, height = 480;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        // A 60 degree field of view: the screen's centre lies on the camera's forward.
        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(transform.position, transform.rotation * new Vector3((pos.x - width / 2) / height * 1.1547f, (pos.y - height / 2) / height * 1.1547f, 1));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName) { }
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Object.FindObjectsOfType<Collider>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0 && (c.transform.position - position).magnitude <= radius + c.radius).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 offset = ray.origin - c.transform.position;
                float b = Vector3.Dot(offset, ray.direction), d = b * b - Vector3.Dot(offset, offset) + c.radius * c.radius;
                float entry = -b - MathF.Sqrt(Math.Max(d, 0));
                if (d >= 0 && entry >= 0 && entry < nearest)
                {
                    nearest = entry;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }

        // Moves the bodies, then sends OnTriggerEnter to both objects of each pair that starts to
        // overlap, where at least one has a Rigidbody.
        internal static void Step()
        {
            // Velocity is applied unchanged, with no gravity, whereas a Unity Rigidbody falls
            // under gravity by default.
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.transform.position += body.velocity * Time.deltaTime;
            var colliders = Object.FindObjectsOfType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // No collider here needs to be a trigger, whereas Unity sends OnTriggerEnter
                    // only when one of the pair is.
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null)
                        continue;
                    if ((a.transform.position - b.transform.position).magnitude > a.radius + b.radius)
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                        entered.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in entered)
            {
                foreach (var (self, other) in new[] { (a, b), (b, a) })
                    foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        PlayerLoop.Send(behaviour, "OnTriggerEnter", other);
            }
        }
    }
}
