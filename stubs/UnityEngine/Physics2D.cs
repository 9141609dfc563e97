// Stands in for the Unity engine: plain 2D physics (contacts, triggers, raycasts).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Ragdoll", 8 }, { "Ragdoll_unconnected", 9 }, { "Chest", 10 }, { "Destroyable", 11 },
            { "Projectile", 12 }, { "Border", 13 }, { "SelectCollider", 14 }, { "Weapon", 15 },
        };

        int m_Mask;

        internal int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>
        /// Names come from a fixed table in this stub, while Unity reads them from the project's
        /// layer settings. An unknown name gives -1 in both.
        /// </summary>
        public static int NameToLayer(string layerName) =>
            layerName != null && s_Layers.TryGetValue(layerName, out int layer) ? layer : -1;

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField]
        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField]
        float m_Mass = 1f;
        [SerializeField]
        bool m_Simulated = true;
        Vector2 m_Velocity;
        float m_AngularVelocity;

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { internal get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
        public RigidbodyType2D bodyType { internal get { return m_BodyType; } set { m_BodyType = value; } }

        // Only dynamic bodies respond to forces.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic || m_Mass <= 0f)
            {
                return;
            }
            // Velocity changes at once here. Unity stores the force and applies it during the next
            // physics step, so velocity read right after AddForce is still unchanged there.
            Vector2 change = force / m_Mass;
            m_Velocity = m_Velocity + (mode == ForceMode2D.Impulse ? change : change * Time.fixedDeltaTime);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        static int s_NextId;
        internal readonly int m_Id = ++s_NextId;
        [SerializeField]
        bool m_IsTrigger;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // The body on this object or the nearest ancestor. A collider destroyed with its object
        // still reports the body destroyed with it, so trigger exits can name it.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                {
                    foreach (var c in t.gameObject.m_Components)
                    {
                        if (c is Rigidbody2D body && (Alive(body) || body.gameObject.m_Destroyed))
                        {
                            return body;
                        }
                    }
                }
                return null;
            }
        }

        // World shape: a circle (radius in both halves) or an axis-aligned box (half size).
        internal abstract bool IsCircle { get; }
        internal abstract Vector2 HalfSize { get; }

        internal Vector2 Centre => transform.position;

        /// <summary>
        /// Tests the shapes as they stand at the moment of the call, while Unity answers from the
        /// contacts found in the last physics step.
        /// </summary>
        public bool IsTouchingLayers(int layerMask)
        {
            if (!Physics2D.TakesPart(this))
            {
                return false;
            }
            Rigidbody2D body = attachedRigidbody;
            foreach (var other in Physics2D.Colliders())
            {
                if (!ReferenceEquals(other, this) && (layerMask & Physics2D.LayerBit(other.gameObject)) != 0
                    && (body == null || !ReferenceEquals(body, other.attachedRigidbody))
                    && !Physics2D.PairIgnored(this, other) && Physics2D.Overlaps(this, other))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField]
        float m_Radius = 0.5f;

        public float radius { internal get { return m_Radius; } set { m_Radius = value; } }

        internal override bool IsCircle => true;

        internal override Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return new Vector2(r, r);
            }
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        Vector2 m_Size = Vector2.one;

        public Vector2 size { internal get { return m_Size; } set { m_Size = value; } }

        internal override bool IsCircle => false;

        internal override Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The transform's rotation is ignored, so the box always stays axis-aligned, while
                // in Unity the box turns with its object.
                return new Vector2(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y)) * 0.5f;
            }
        }
    }

    public class Collision2D
    {
        readonly Collider2D m_Collider;

        internal Collision2D(Collider2D other)
        {
            m_Collider = other;
        }

        public Collider2D collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
    }

    // Joints and the effector only hold their values.
    public sealed class FixedJoint2D : Behaviour
    {
        [SerializeField]
        Rigidbody2D m_ConnectedBody;
        [SerializeField]
        bool m_AutoConfigureConnectedAnchor = true;
        [SerializeField]
        Vector2 m_Anchor;
        [SerializeField]
        Vector2 m_ConnectedAnchor;

        public Rigidbody2D connectedBody { internal get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
        public bool autoConfigureConnectedAnchor { internal get { return m_AutoConfigureConnectedAnchor; } set { m_AutoConfigureConnectedAnchor = value; } }
        public Vector2 anchor { internal get { return m_Anchor; } set { m_Anchor = value; } }
        public Vector2 connectedAnchor { internal get { return m_ConnectedAnchor; } set { m_ConnectedAnchor = value; } }
    }

    public sealed class HingeJoint2D : Behaviour
    {
        [SerializeField]
        Rigidbody2D m_ConnectedBody;

        public Rigidbody2D connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
    }

    public sealed class PointEffector2D : Behaviour
    {
        [SerializeField]
        float m_ForceMagnitude;

        public float forceMagnitude { get { return m_ForceMagnitude; } set { m_ForceMagnitude = value; } }
    }

    public struct RaycastHit2D
    {
        readonly Collider2D m_Collider;
        readonly Vector2 m_Point;
        readonly float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        internal Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        internal float distance { get { return m_Distance; } }

        public Transform transform
        {
            get
            {
                if (m_Collider is null)
                {
                    return null;
                }
                Rigidbody2D body = m_Collider.attachedRigidbody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) => !(hit.m_Collider is null);
    }

    public static class Physics2D
    {
        sealed class Contact
        {
            public Collider2D A, B;
            public bool Trigger;
        }

        static readonly int[] s_IgnoredLayers = new int[32];
        static readonly HashSet<(int, int)> s_IgnoredPairs = new HashSet<(int, int)>();
        static Dictionary<(int, int), Contact> s_Contacts = new Dictionary<(int, int), Contact>();

        static (int, int) Key(Collider2D a, Collider2D b) => a.m_Id < b.m_Id ? (a.m_Id, b.m_Id) : (b.m_Id, a.m_Id);

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => s_IgnoredPairs.Add(Key(collider1, collider2));

        // Host-facing: the layer collision matrix (all pairs collide until ignored).
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int bit1 = 1 << (layer1 & 31), bit2 = 1 << (layer2 & 31);
            s_IgnoredLayers[layer1 & 31] = ignore ? s_IgnoredLayers[layer1 & 31] | bit2 : s_IgnoredLayers[layer1 & 31] & ~bit2;
            s_IgnoredLayers[layer2 & 31] = ignore ? s_IgnoredLayers[layer2 & 31] | bit1 : s_IgnoredLayers[layer2 & 31] & ~bit1;
        }

        internal static int LayerBit(GameObject go) => go.layer >= 0 && go.layer < 32 ? 1 << go.layer : 0;
        internal static bool PairIgnored(Collider2D a, Collider2D b) => s_IgnoredPairs.Contains(Key(a, b));
        static bool LayersIgnored(Collider2D a, Collider2D b) => (s_IgnoredLayers[a.gameObject.layer & 31] & LayerBit(b.gameObject)) != 0;

        // Alive, enabled, on an active scene object, and its attached body (if any) is simulated.
        internal static bool TakesPart(Collider2D c) =>
            Object.Alive(c) && c.enabled && c.gameObject.IsInScene && c.gameObject.activeInHierarchy
            && (c.attachedRigidbody == null || c.attachedRigidbody.simulated);

        internal static List<Collider2D> Colliders() => Engine.s_Components.OfType<Collider2D>().Where(TakesPart).ToList();

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (!a.IsCircle && b.IsCircle)
            {
                return Overlaps(b, a);
            }
            Vector2 ca = a.Centre, cb = b.Centre, ha = a.HalfSize, hb = b.HalfSize;
            if (a.IsCircle)
            {
                // Circle against circle, or against the box's point nearest to the centre.
                Vector2 nearest = b.IsCircle ? cb : new Vector2(Mathf.Clamp(ca.x, cb.x - hb.x, cb.x + hb.x), Mathf.Clamp(ca.y, cb.y - hb.y, cb.y + hb.y));
                float r = b.IsCircle ? ha.x + hb.x : ha.x;
                return (ca - nearest).sqrMagnitude < r * r;
            }
            return Mathf.Abs(ca.x - cb.x) < ha.x + hb.x && Mathf.Abs(ca.y - cb.y) < ha.y + hb.y;
        }

        internal static bool Contains(Collider2D c, Vector2 p)
        {
            Vector2 centre = c.Centre, half = c.HalfSize;
            return c.IsCircle ? (p - centre).sqrMagnitude <= half.x * half.x
                : Mathf.Abs(p.x - centre.x) <= half.x && Mathf.Abs(p.y - centre.y) <= half.y;
        }

        // Distance along a unit direction to the shape's edge; 0 when the origin is inside.
        static bool RayDistance(Collider2D c, Vector2 origin, Vector2 dir, out float t)
        {
            t = 0f;
            if (Contains(c, origin))
            {
                return true;
            }
            Vector2 centre = c.Centre, half = c.HalfSize;
            if (c.IsCircle)
            {
                Vector2 o = origin - centre;
                float b = Vector2.Dot(o, dir);
                float disc = b * b - (o.sqrMagnitude - half.x * half.x);
                t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
                return disc >= 0f && t >= 0f;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x - centre.x : origin.y - centre.y;
                float d = axis == 0 ? dir.x : dir.y;
                float h = axis == 0 ? half.x : half.y;
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (Mathf.Abs(o) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near <= far && near >= 0f;
        }

        // The nearest collider in the mask along the ray, triggers included.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestDistance = float.PositiveInfinity;
            foreach (var c in Colliders())
            {
                if ((layerMask & LayerBit(c.gameObject)) != 0 && RayDistance(c, origin, dir, out float t) && t <= distance && t < bestDistance)
                {
                    best = new RaycastHit2D(c, origin + dir * t, t);
                    bestDistance = t;
                }
            }
            return best;
        }

        // Every collider the 3D ray passes through, where it crosses the plane at the collider's z.
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector3 o = ray.origin, d = ray.direction;
            foreach (var c in Colliders())
            {
                float t = Mathf.Abs(d.z) < 1e-9f ? -1f : (c.transform.position.z - o.z) / d.z;
                Vector3 p = Vector3.Add(o, d * t);
                if ((layerMask & LayerBit(c.gameObject)) != 0 && t >= 0f && t <= distance && Contains(c, p))
                {
                    hits.Add(new RaycastHit2D(c, p, t));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>
        /// Only enter messages and trigger exits are sent, with no OnCollisionExit2D or stay
        /// messages, and solid contacts are not pushed apart. Unity sends those messages and
        /// resolves overlaps between non-trigger colliders.
        /// </summary>
        internal static void Step(float dt)
        {
            Move(dt);
            var colliders = Colliders();
            var bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var current = new Dictionary<(int, int), Contact>();
            var started = new List<Contact>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Any pair with a body on at least one side is tested here, so kinematic
                    // bodies report collisions with each other and with static colliders. By
                    // default, Unity reports no collision contacts for those pairs.
                    if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j])
                        || PairIgnored(a, b) || LayersIgnored(a, b) || !Overlaps(a, b))
                    {
                        continue;
                    }
                    var key = Key(a, b);
                    if (!s_Contacts.TryGetValue(key, out var contact))
                    {
                        contact = new Contact { A = a, B = b, Trigger = a.isTrigger || b.isTrigger };
                        started.Add(contact);
                    }
                    current[key] = contact;
                }
            }
            var ended = s_Contacts.Values.Where(c => !current.ContainsKey(Key(c.A, c.B))).ToList();
            s_Contacts = current;
            foreach (var contact in ended)
            {
                if (contact.Trigger)
                {
                    SendTo(contact.A.gameObject, "OnTriggerExit2D", contact.B);
                    SendTo(contact.B.gameObject, "OnTriggerExit2D", contact.A);
                }
            }
            foreach (var contact in started)
            {
                if (contact.Trigger)
                {
                    SendTo(contact.A.gameObject, "OnTriggerEnter2D", contact.B);
                    SendTo(contact.B.gameObject, "OnTriggerEnter2D", contact.A);
                }
                else
                {
                    SendTo(contact.A.gameObject, "OnCollisionEnter2D", new Collision2D(contact.B));
                    SendTo(contact.B.gameObject, "OnCollisionEnter2D", new Collision2D(contact.A));
                }
            }
        }

        // Bodies move by their velocities from where they all stood, so a child body does not
        // also carry its parent body's motion.
        static void Move(float dt)
        {
            // No gravity or drag acts here, so a body keeps its velocity until code sets it, while
            // Unity also applies gravity, scaled by the body's gravity scale, and drag.
            var moves = new List<(Transform, Vector3, Quaternion)>();
            foreach (var c in Engine.s_Components)
            {
                if (c is Rigidbody2D body && Object.Alive(body) && body.simulated && body.bodyType != RigidbodyType2D.Static
                    && body.gameObject.IsInScene && body.gameObject.activeInHierarchy)
                {
                    Transform t = body.transform;
                    Vector3 step = body.velocity * dt;
                    moves.Add((t, Vector3.Add(t.position, step), Quaternion.Multiply(Quaternion.AngleAxis(body.angularVelocity * dt, Vector3.forward), t.rotation)));
                }
            }
            foreach (var (t, position, rotation) in moves)
            {
                if (!t.position.Equals(position))
                {
                    t.position = position;
                }
                if (!t.rotation.Equals(rotation))
                {
                    t.rotation = rotation;
                }
            }
        }

        // To each enabled component of an object still alive and active, in component order.
        static void SendTo(GameObject go, string message, object arg)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_OnEnableCalled && Object.Alive(c) && Object.Alive(go) && go.activeInHierarchy)
                {
                    Engine.Send(c, message, arg);
                }
            }
        }
    }
}
