// Stand-in for the Unity engine (not Unity itself): the frame loop that the host runs, plain box physics
// and the camera ray, doing the part of Unity that the game's scripts rely on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's side of the engine: levels, the scene and one frame at a time.
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public double resumeAt;
            public int frame;
        }

        public static Action[] Levels;
        public static int level;
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static double now;
        internal static int frame;
        internal static int? levelToLoad;
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Removes every scene object and builds the host's level.
        public static void Load(int index)
        {
            foreach (GameObject g in scene.ToList()) Remove(g.transform);
            routines.Clear();
            destroys.Clear();
            touching.Clear();
            level = index;
            Levels[index]();
        }

        // Takes a built object and its children out of the scene, to be used as a prefab.
        public static void Prefab(GameObject go)
        {
            scene.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            frame++;
            // Only Start, Update, LateUpdate, OnTriggerEnter and OnTriggerExit are ever sent here.
            // Unity also calls Awake, OnEnable and FixedUpdate, and runs physics at a fixed step
            // rather than once per frame.
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Physics.Step(deltaTime);
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            foreach (Routine r in routines.ToList())
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (frame > r.frame && now >= r.resumeAt - 1e-4 && !Advance(r)) routines.Remove(r);
            foreach (MonoBehaviour b in Behaviours()) Send(b, "LateUpdate");
            foreach (var d in destroys.Where(d => d.at <= now + 1e-4).ToList())
            {
                destroys.Remove(d);
                // Only a GameObject can be destroyed here, and no OnDestroy is sent. Unity also
                // destroys a single component passed to Destroy.
                Remove(((GameObject)d.obj).transform);
            }
            Input.keysDown.Clear();
            if (levelToLoad is int index)
            {
                levelToLoad = null;
                Load(index);
            }
        }

        static void Remove(Transform t)
        {
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            scene.Remove(t.gameObject);
            foreach (Transform child in t.children) Remove(child);
        }

        internal static bool Advance(Routine r)
        {
            if (!r.routine.MoveNext()) return false;
            r.frame = frame;
            r.resumeAt = r.routine.Current is WaitForSeconds w ? now + w.seconds : 0;
            return true;
        }

        internal static IEnumerable<T> Active<T>() where T : Component =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static IEnumerable<MonoBehaviour> Behaviours() => Active<MonoBehaviour>().Where(b => b && b.gameObject.activeInHierarchy);

        // Calls a script's message, if it has one; an exception is logged and the frame goes on, as in Unity.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        internal static void Touch(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour s in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, message, b);
            foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(s, message, a);
        }

        internal static void Triggers(HashSet<(Collider, Collider)> now)
        {
            foreach (var p in now.Where(p => !touching.Contains(p))) Touch(p.Item1, p.Item2, "OnTriggerEnter");
            foreach (var p in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && p.Item1.gameObject.activeInHierarchy && p.Item2.gameObject.activeInHierarchy))
                Touch(p.Item1, p.Item2, "OnTriggerExit");
            touching = now;
        }
    }

    // A box, not turned with its object.
    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        internal Vector3 min => transform.position - size / 2;
        internal Vector3 max => transform.position + size / 2;

        internal bool Overlaps(Collider o) =>
            min.x < o.max.x && o.min.x < max.x && min.y < o.max.y && o.min.y < max.y && min.z < o.max.z && o.min.z < max.z;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag;
        public bool useGravity = true, isKinematic;

        internal bool moving => !isKinematic;

        // Unity's default force mode, over one step.
        public void AddForce(Vector3 force) { velocity += force / mass * Time.deltaTime; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public Collider collider;
    }

    public static class Physics
    {
        const float Gravity = 9.81f;

        // Moves the bodies, lands falling ones on solid colliders that have no Rigidbody, then sends the trigger messages.
        internal static void Step(float dt)
        {
            List<Collider> colliders = Engine.Active<Collider>().ToList();
            foreach (Rigidbody body in Engine.Active<Rigidbody>().Where(b => b.moving))
            {
                if (body.useGravity) body.velocity.y -= Gravity * dt;
                body.transform.position += body.velocity * dt;
                body.velocity *= Math.Clamp(1 - body.drag * dt, 0, 1);
                Collider c = body.GetComponent<Collider>();
                if (!body.useGravity || c == null) continue;
                // Solid boxes here only stop a falling body from above. Unlike Unity, bodies
                // without gravity pass through solid colliders, and no collision pushes boxes
                // apart or sends OnCollisionEnter.
                foreach (Collider ground in colliders)
                    if (!ground.isTrigger && ground.GetComponent<Rigidbody>() == null && c.Overlaps(ground) && body.transform.position.y >= ground.max.y)
                    {
                        body.transform.position += Vector3.up * (ground.max.y - c.min.y);
                        body.velocity = Vector3.zero;
                    }
            }
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    bool moving = (a.GetComponent<Rigidbody>()?.moving ?? false) || (b.GetComponent<Rigidbody>()?.moving ?? false);
                    // A pair counts whether or not either box is a trigger, but only when one of
                    // them has a non-kinematic Rigidbody. Unity sends trigger messages only if at
                    // least one collider is a trigger, and it counts kinematic bodies too.
                    if (a.gameObject != b.gameObject && moving && a.Overlaps(b)) touching.Add((a, b));
                }
            Engine.Triggers(touching);
        }

        // The nearest collider along the ray whose layer is in the mask, entered from outside.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Engine.Active<Collider>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int axis = 0;
                for (int k = 0; k < 3; k++)
                {
                    if (MathF.Abs(d[k]) < 1e-8f)
                    {
                        if (origin[k] < c.min[k] || origin[k] > c.max[k]) far = -1;
                        continue;
                    }
                    float t1 = (c.min[k] - origin[k]) / d[k], t2 = (c.max[k] - origin[k]) / d[k];
                    if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); axis = k; }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near > far || near < 0 || near > best) continue;
                best = near;
                var normal = new float[3];
                normal[axis] = -MathF.Sign(d[axis]);
                hitInfo = new RaycastHit { point = origin + d * near, normal = new Vector3(normal[0], normal[1], normal[2]), collider = c };
            }
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
    }

    // A perspective camera on an 800 x 600 screen.
    public class Camera : Component
    {
        const float FieldOfView = 60, Width = 800, Height = 600;

        public static Camera main => Engine.Active<Camera>().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = MathF.Tan(FieldOfView * MathF.PI / 360);
            var d = new Vector3((pos.x / Width * 2 - 1) * t * Width / Height, (pos.y / Height * 2 - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }
}
