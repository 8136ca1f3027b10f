// Stand-in for Unity's physics (not the engine): queries test against box and sphere colliders; each fixed step moves the
// non-kinematic bodies by their velocities, grounded wheels push, brake, steer and hold up their body, a body whose
// enabled wheels have no ground under them falls (gravity acts on nothing else), solid colliders that meet are pushed
// apart (a plain inelastic hit), and colliders that start or stop overlapping get Unity's trigger and collision messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }

    public struct LayerMask
    {
        private static readonly List<string> _names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

        /// <summary>
        /// A name that is not yet known is added as a new layer and its index returned, while fewer
        /// than 32 names exist. Unity instead gives -1 for a layer name the project does not
        /// define. So GetMask here sets a bit for an unknown name instead of skipping it.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            int index = _names.IndexOf(layerName);
            if (index < 0 && _names.Count < 32)
            {
                _names.Add(layerName);
                index = _names.Count - 1;
            }
            return index;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        [NonSerialized] private Bounds _bounds;
        [NonSerialized] private int _boundsVersion = -1;

        // The world bounds, kept until the transform moves or the shape changes.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Matrix4x4 world = t.LocalToWorld;
                if (_boundsVersion != t._version)
                {
                    _bounds = ComputeBounds();
                    _boundsVersion = t._version;
                }
                return _bounds;
            }
        }

        internal void ShapeChanged() { _boundsVersion = -1; }

        internal virtual Bounds ComputeBounds() { return new Bounds(transform.position, Vector3.zero); }
        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        internal virtual bool Cast(Vector3 origin, Vector3 direction, float maxDistance, Vector3 grow, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 _center;
        private Vector3 _size = Vector3.one;

        public Vector3 center { get { return _center; } set { _center = value; ShapeChanged(); } }
        public Vector3 size { get { return _size; } set { _size = value; ShapeChanged(); } }

        internal override Bounds ComputeBounds()
        {
            Matrix4x4 m = transform.LocalToWorld;
            Vector3 half = size * 0.5f;
            Vector3 extents = Vector3.zero;
            for (int r = 0; r < 3; r++)
            {
                extents[r] = Mathf.Abs(m[r, 0] * half.x) + Mathf.Abs(m[r, 1] * half.y) + Mathf.Abs(m[r, 2] * half.z);
            }
            return new Bounds(m.MultiplyPoint3x4(center), extents * 2f);
        }

        internal override bool Cast(Vector3 origin, Vector3 direction, float maxDistance, Vector3 grow, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 toLocal = transform.WorldToLocal;
            Vector3 o = toLocal.MultiplyPoint3x4(origin) - center;
            Vector3 d = toLocal.MultiplyVector(direction);
            Vector3 half = size * 0.5f + grow;
            float near = float.MinValue;
            float far = float.MaxValue;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-08f)
                {
                    if (Mathf.Abs(o[i]) > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
            }
            if (near > far || near <= 0f || near > maxDistance)
            {
                return false;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            hit = new RaycastHit { collider = this, distance = near, point = origin + direction * near, normal = transform.rotation * normal };
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 _center;
        private float _radius = 0.5f;

        public Vector3 center { get { return _center; } set { _center = value; ShapeChanged(); } }
        public float radius { get { return _radius; } set { _radius = value; ShapeChanged(); } }

        private float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        internal override Bounds ComputeBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f); }

        internal override bool Cast(Vector3 origin, Vector3 direction, float maxDistance, Vector3 grow, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius + Mathf.Max(grow.x, Mathf.Max(grow.y, grow.z));
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, direction);
            float disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0f)
            {
                return false;
            }
            float t = -b - Mathf.Sqrt(disc);
            if (t <= 0f || t > maxDistance)
            {
                return false;
            }
            Vector3 point = origin + direction * t;
            hit = new RaycastHit { collider = this, distance = t, point = point, normal = (point - c).normalized };
            return true;
        }
    }

    /// <summary>
    /// This class has no Cast override, so raycasts and box casts never hit a capsule in this stub,
    /// unlike Unity. Its bounds also always stand along local y, because this stub has no direction
    /// setting.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        private Vector3 _center;
        private float _radius = 0.5f;
        private float _height = 2f;

        public Vector3 center { get { return _center; } set { _center = value; ShapeChanged(); } }
        public float radius { get { return _radius; } set { _radius = value; ShapeChanged(); } }
        public float height { get { return _height; } set { _height = value; ShapeChanged(); } }

        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            return new Bounds(transform.TransformPoint(center), new Vector3(r * 2f, Mathf.Max(height * Mathf.Abs(s.y), r * 2f), r * 2f));
        }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The wheel mass and both friction curves are never read by Physics.Simulate, and
        /// suspensionDistance only sets how far GetGroundHit looks. Grip and springiness here
        /// therefore do not follow these settings, as they do in Unity's wheel model.
        /// </summary>
        public float mass { get; set; } = 20f;
        public float suspensionDistance { get; set; } = 0.3f;
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        // Unity's wheel casts a ray down from its center through suspension distance + radius; its own body's colliders and triggers are not ground.
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            if (!enabled)
            {
                return false;
            }
            Rigidbody body = attachedRigidbody;
            foreach (RaycastHit h in Physics.Cast(transform.TransformPoint(center), -transform.up, suspensionDistance + radius, ~0, Vector3.zero))
            {
                if (!h.collider.isTrigger && (body == null || h.collider.attachedRigidbody != body))
                {
                    // The hit's force stays 0 in this stub, unlike Unity, which reports the
                    // suspension force there.
                    hit = new WheelHit { collider = h.collider, point = h.point, normal = h.normal };
                    return true;
                }
            }
            return false;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        /// <summary>
        /// Physics.Simulate never reads constraints or interpolation, so frozen axes still move and
        /// turn here, unlike Unity.
        /// </summary>
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        // What this step's grounded wheels add up to (Physics.Simulate).
        [NonSerialized] internal bool _grounded;
        [NonSerialized] internal bool _wheeled;
        [NonSerialized] internal Vector3 _push;
        [NonSerialized] internal float _brake;
        [NonSerialized] internal float _steer;
        [NonSerialized] internal int _steered;
        [NonSerialized] internal float _minZ;
        [NonSerialized] internal float _maxZ;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            switch (mode)
            {
                case ForceMode.Force:
                    // The velocity changes at once, before the next fixed step, unlike Unity.
                    // Unity gathers forces and changes the velocity only when the physics step
                    // runs, so reading velocity right after AddForce gives a different value
                    // there.
                    velocity += force * Time.fixedDeltaTime / mass;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        /// <summary>
        /// The position is ignored, so no torque results here, unlike Unity, where a force applied
        /// away from the center of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }

        /// <summary>
        /// Here the upward term is added to the unit direction away from the explosion, and the
        /// force is applied without torque. Unity instead lowers the apparent explosion point by
        /// upwardsModifier and applies the force at the body's nearest point, which can also turn
        /// it.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 away = transform.position - explosionPosition;
            float falloff = explosionRadius > 0f ? Mathf.Clamp01(1f - away.magnitude / explosionRadius) : 1f;
            AddForce((away.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * falloff, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        }
    }

    /// <summary>
    /// Joints here only hold their settings, and the step never reads them. A connected body is
    /// therefore not held or hinged, and breakForce and breakTorque never break anything, unlike
    /// Unity.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public class HingeJoint : Joint
    {
    }

    public class FixedJoint : Joint
    {
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector3 relativeVelocity { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // A car's wheelbase, for wheels placed at their body's centre.
        private const float kWheelbase = 2.5f;

        private static readonly Vector3 kGravity = new Vector3(0f, -9.81f, 0f);

        // How near two solid colliders pushed apart stay in touch.
        private const float kSkin = 0.01f;

        // During the step the scene's enabled colliders and their bounds are taken once, after the bodies moved.
        private static readonly List<Collider> _live = new List<Collider>();
        private static readonly List<Bounds> _liveBounds = new List<Bounds>();
        private static readonly List<Rigidbody> _liveBodies = new List<Rigidbody>();
        private static bool _inStep;
        private static float _dt;
        private static readonly List<WheelCollider> _wheels = new List<WheelCollider>();

        // The touching pairs of the last step (key: both instance ids), and the pairs told to ignore each other.
        private struct Contact
        {
            public Collider a;
            public Collider b;
            public bool trigger;
        }

        // A message of the step, sent once every solid pair is apart.
        private struct Message
        {
            public Collider self;
            public bool trigger;
            public object value;
        }

        private static readonly List<Message> _messages = new List<Message>();
        private static readonly List<int> _order = new List<int>();
        private static Dictionary<long, Contact> _contacts = new Dictionary<long, Contact>();
        private static Dictionary<long, Contact> _touching = new Dictionary<long, Contact>();
        private static readonly HashSet<long> _ignored = new HashSet<long>();
        private static readonly int[] _layerIgnores = new int[32];

        private static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        internal static void Reset()
        {
            _contacts.Clear();
            _ignored.Clear();
            Array.Clear(_layerIgnores, 0, 32);
        }

        private static Bounds Grown(Bounds b) { return new Bounds(b.center, b.size + Vector3.one * (kSkin * 2f)); }

        private static bool Overlap(Bounds p, Bounds q)
        {
            Vector3 a = p.min, b = p.max, c = q.min, d = q.max;
            return a.x <= d.x && c.x <= b.x && a.y <= d.y && c.y <= b.y && a.z <= d.z && c.z <= b.z;
        }

        // Contacts, as Unity finds them: a collider on a non-kinematic body, or a trigger on any body, against the
        // scene's colliders (not its own body's); the pairs whose bounds overlap are found by a sweep along x. Solid
        // pairs are pushed apart (Separate); then pairs that begin touching get OnTriggerEnter (either is a trigger) or
        // OnCollisionEnter (with the velocities they met at), and pairs that part get OnTriggerExit.
        private static void Touch()
        {
            _touching.Clear();
            _order.Clear();
            for (int i = 0; i < _live.Count; i++)
            {
                _order.Add(i);
            }
            _order.Sort((p, q) => _liveBounds[p].min.x.CompareTo(_liveBounds[q].min.x));
            for (int s = 0; s < _order.Count; s++)
            {
                int i = _order[s];
                float right = _liveBounds[i].max.x + kSkin;
                for (int u = s + 1; u < _order.Count && _liveBounds[_order[u]].min.x <= right; u++)
                {
                    int j = _order[u];
                    // Overlapping bounds alone decide contact here, with no test of the actual
                    // shapes. A sphere or a rotated box therefore touches as its world
                    // axis-aligned box, whereas Unity tests the shapes themselves.
                    if (Overlap(_liveBounds[i], _liveBounds[j]))
                    {
                        Pair(Math.Min(i, j), Math.Max(i, j), false);
                    }
                    else if (Overlap(Grown(_liveBounds[i]), _liveBounds[j]))
                    {
                        Pair(Math.Min(i, j), Math.Max(i, j), true);
                    }
                }
            }
            Dictionary<long, Contact> before = _contacts;
            _contacts = _touching;
            _touching = before;
            _messages.Clear();
            foreach (KeyValuePair<long, Contact> pair in _contacts)
            {
                if (!before.ContainsKey(pair.Key))
                {
                    Contact c = pair.Value;
                    _messages.Add(new Message { self = c.a, trigger = c.trigger, value = c.trigger ? (object)c.b : Collide(c.a, c.b) });
                    _messages.Add(new Message { self = c.b, trigger = c.trigger, value = c.trigger ? (object)c.a : Collide(c.b, c.a) });
                }
            }
            foreach (Contact c in _contacts.Values)
            {
                if (!c.trigger)
                {
                    Separate(c.a, c.b);
                }
            }
            foreach (Message m in _messages)
            {
                Send(m.self, m.trigger ? "OnTriggerEnter" : "OnCollisionEnter", m.value);
            }
            // Only OnTriggerExit is sent for pairs that part. OnCollisionExit, OnTriggerStay and
            // OnCollisionStay are never sent in this stub, unlike Unity.
            foreach (KeyValuePair<long, Contact> pair in before)
            {
                Contact c = pair.Value;
                if (c.trigger && !_contacts.ContainsKey(pair.Key) && Touchable(c.a) && Touchable(c.b))
                {
                    Send(c.a, "OnTriggerExit", c.b);
                    Send(c.b, "OnTriggerExit", c.a);
                }
            }
        }

        // Two overlapping colliders (i < j) touch when one of them is a collider on a non-kinematic body or a trigger on
        // a body; that one comes first (the lower index when both are), and its own body's colliders are not met. Solid
        // colliders that were pushed apart last step still touch while they are within the skin of each other.
        private static void Pair(int i, int j, bool withinSkin)
        {
            Collider a = _live[i], b = _live[j];
            Rigidbody ra = _liveBodies[i], rb = _liveBodies[j];
            if (ra == rb)
            {
                return;
            }
            if (ra == null || (ra.isKinematic && !a.isTrigger))
            {
                if (rb == null || (rb.isKinematic && !b.isTrigger))
                {
                    return;
                }
                Collider t = a; a = b; b = t;
            }
            long key = Key(a, b);
            if (withinSkin && (a.isTrigger || b.isTrigger || !_contacts.ContainsKey(key)))
            {
                return;
            }
            if (!_ignored.Contains(key) && GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) == false)
            {
                _touching[key] = new Contact { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
            }
        }

        // Two solid colliders don't stay inside each other: the moving body is pushed back out (the way it came in) and loses
        // its velocity into the other; two non-kinematic bodies share the push and the velocity by mass (a plain inelastic
        // hit). A kinematic body or a collider with no body doesn't move. a is on a non-kinematic body (Pair).
        private static void Separate(Collider a, Collider b)
        {
            if (!Touchable(a) || !Touchable(b))
            {
                return;
            }
            Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            if (rb != null && rb.isKinematic)
            {
                rb = null;
            }
            Bounds p = a.bounds, q = b.bounds;
            Vector3 depth = Vector3.Min(p.max, q.max) - Vector3.Max(p.min, q.min);
            Vector3 closing = (ra.velocity - (rb == null ? Vector3.zero : rb.velocity)) * _dt;
            int axis = -1;
            for (int k = 0; k < 3; k++)
            {
                // The shallowest way among those they came in by this step (a fast car enters deep), else the shallowest
                // level way.
                if (depth[k] <= Mathf.Abs(closing[k]) + kSkin && (axis < 0 || depth[k] < depth[axis]))
                {
                    axis = k;
                }
            }
            if (axis < 0)
            {
                axis = depth.x <= depth.z ? 0 : 2;
            }
            if (depth[axis] <= 0f)
            {
                return;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = p.center[axis] < q.center[axis] ? -1f : 1f;
            // Met from above or below, only the upper body moves (nothing is pushed down into its ground).
            float share = rb == null ? 1f : axis == 1 ? (normal.y > 0f ? 1f : 0f) : rb.mass / (ra.mass + rb.mass);
            ra.transform.position += normal * (depth[axis] * share);
            float va = Vector3.Dot(ra.velocity, normal);
            float vb = rb == null ? 0f : Vector3.Dot(rb.velocity, normal);
            if (rb != null)
            {
                rb.transform.position -= normal * (depth[axis] * (1f - share));
            }
            if (va < vb)
            {
                float common = rb == null ? 0f : (ra.mass * va + rb.mass * vb) / (ra.mass + rb.mass);
                ra.velocity += normal * (common - va);
                if (rb != null)
                {
                    rb.velocity += normal * (common - vb);
                }
            }
        }

        private static bool Touchable(Collider c) { return !c._destroyed && c.enabled && c.gameObject.IsLive; }

        private static Collision Collide(Collider self, Collider other)
        {
            Bounds p = self.bounds, q = other.bounds;
            Vector3 point = (Vector3.Max(p.min, q.min) + Vector3.Min(p.max, q.max)) * 0.5f;
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 relative = (rs != null ? rs.velocity : Vector3.zero) - (ro != null ? ro.velocity : Vector3.zero);
            // Each Collision gets one contact point, the centre of the two bounds' overlap. Its
            // normal runs between the two bounds' centres, unlike Unity, which reports the real
            // contact points of the shapes.
            ContactPoint contact = new ContactPoint { point = point, normal = (p.center - q.center).normalized };
            return new Collision { collider = other, relativeVelocity = relative, contacts = new[] { contact } };
        }

        // To the scripts of the collider's object, and of its body's object when that is another.
        private static void Send(Collider self, string message, object value)
        {
            if (self._destroyed || !self.gameObject.IsLive)
            {
                return;
            }
            Rigidbody body = self.attachedRigidbody;
            EngineLoop.SendMessage(self.gameObject, message, value);
            if (body != null && body.gameObject != self.gameObject && body.gameObject.IsLive)
            {
                EngineLoop.SendMessage(body.gameObject, message, value);
            }
        }

        private static bool Reaches(Bounds b, Vector3 origin, Vector3 direction, float maxDistance, Vector3 grow)
        {
            Vector3 lo = b.min - grow - Vector3.one * 0.01f;
            Vector3 hi = b.max + grow + Vector3.one * 0.01f;
            float near = 0f;
            float far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(direction[i]) < 1E-08f)
                {
                    if (origin[i] < lo[i] || origin[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - origin[i]) / direction[i];
                float t2 = (hi[i] - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far;
        }

        // One fixed step: bodies move by velocity and turn by angular velocity (drag slowing them); then the wheels
        // that find ground push their body along their forward (motor torque / radius), brake it, and the steered
        // ones set its yaw rate to speed * tan(steer) / wheelbase; grounded tyres keep the body moving along its heading
        // and their suspension holds it up (it does not sink into the ground).
        internal static void Simulate(float dt)
        {
            _dt = dt;
            foreach (Rigidbody body in EngineLoop.Bodies())
            {
                body._grounded = body._wheeled = false;
                if (body.isKinematic)
                {
                    continue;
                }
                body.velocity *= Mathf.Clamp01(1f - dt * body.drag);
                body.angularVelocity *= Mathf.Clamp01(1f - dt * body.angularDrag);
                Transform t = body.transform;
                t.position += body.velocity * dt;
                Vector3 w = body.angularVelocity;
                if (w.sqrMagnitude > 1E-12f)
                {
                    t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
                }
            }
            _live.Clear();
            _liveBounds.Clear();
            _liveBodies.Clear();
            List<WheelCollider> wheels = _wheels;
            wheels.Clear();
            foreach (Collider c in EngineLoop.Colliders())
            {
                if (c is WheelCollider)
                {
                    wheels.Add((WheelCollider)c);
                }
                else if (c.enabled)
                {
                    _live.Add(c);
                    _liveBounds.Add(c.bounds);
                    _liveBodies.Add(c.attachedRigidbody);
                }
            }
            _inStep = true;
            foreach (WheelCollider wheel in wheels)
            {
                WheelHit hit;
                Rigidbody body = wheel != null ? wheel.attachedRigidbody : null;
                if (body == null || body.isKinematic || !wheel.enabled)
                {
                    continue;
                }
                body._wheeled = true;
                if (!wheel.GetGroundHit(out hit))
                {
                    continue;
                }
                float z = body.transform.InverseTransformPoint(wheel.transform.position).z;
                if (!body._grounded)
                {
                    body._grounded = true;
                    body._push = Vector3.zero;
                    body._brake = body._steer = 0f;
                    body._steered = 0;
                    body._minZ = body._maxZ = z;
                }
                body._minZ = Mathf.Min(body._minZ, z);
                body._maxZ = Mathf.Max(body._maxZ, z);
                body._push += wheel.transform.forward * (wheel.motorTorque / wheel.radius);
                body._brake += wheel.brakeTorque / wheel.radius;
                if (wheel.steerAngle != 0f)
                {
                    body._steer += wheel.steerAngle;
                    body._steered++;
                }
            }
            _inStep = false;
            foreach (Rigidbody body in EngineLoop.Bodies())
            {
                if (body._grounded)
                {
                    Drive(body, dt);
                }
                else if (body._wheeled)
                {
                    body.velocity += kGravity * dt;
                }
            }
            Touch();
        }

        private static void Drive(Rigidbody body, float dt)
        {
            Transform t = body.transform;
            Vector3 up = t.up;
            Vector3 forward = t.forward;
            Vector3 v = body.velocity + body._push * (dt / body.mass);
            float speed = Vector3.Dot(v, forward);
            float brake = body._brake * dt / body.mass;
            speed = speed > 0f ? Mathf.Max(0f, speed - brake) : Mathf.Min(0f, speed + brake);
            float rise = Mathf.Max(0f, Vector3.Dot(v, up));
            body.velocity = forward * speed + up * rise;
            Vector3 w = body.angularVelocity;
            float yaw = 0f;
            if (body._steered > 0)
            {
                float wheelbase = body._maxZ - body._minZ > 0.1f ? body._maxZ - body._minZ : kWheelbase;
                yaw = speed * Mathf.Tan(body._steer / body._steered * Mathf.Deg2Rad) / wheelbase;
            }
            body.angularVelocity = w - up * Vector3.Dot(w, up) + up * yaw;
        }

        internal static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, Vector3 grow)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            direction = direction.normalized;
            if (_inStep)
            {
                for (int i = 0; i < _live.Count; i++)
                {
                    RaycastHit hit;
                    Collider c = _live[i];
                    if ((layerMask & (1 << c.gameObject.layer)) != 0 && Reaches(_liveBounds[i], origin, direction, maxDistance, grow) && c.Cast(origin, direction, maxDistance, grow, out hit))
                    {
                        hits.Add(hit);
                    }
                }
                hits.Sort((a, b) => a.distance.CompareTo(b.distance));
                return hits;
            }
            foreach (Collider c in EngineLoop.Colliders())
            {
                RaycastHit hit;
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && Reaches(c.bounds, origin, direction, maxDistance, grow) && c.Cast(origin, direction, maxDistance, grow, out hit))
                {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int count = Mathf.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask, Vector3.zero);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            return Fill(Cast(origin, direction, maxDistance, layerMask, Vector3.zero), results);
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results)
        {
            return RaycastNonAlloc(ray.origin, ray.direction, results, Mathf.Infinity, DefaultRaycastLayers);
        }

        /// <summary>
        /// The orientation is ignored. halfExtents is added to each box's own local half size, and
        /// a sphere's radius grows by the largest component, so the swept box is never rotated as
        /// it is in Unity.
        /// </summary>
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation, float maxDistance, int layerMask)
        {
            return Fill(Cast(center, direction, maxDistance, layerMask, halfExtents), results);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in EngineLoop.Colliders())
            {
                // A collider is found when its world bounds come within the radius, not its actual
                // shape. A sphere or rotated box can therefore be reported here where Unity's
                // shape test would miss it.
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }

        // The project's layer collision matrix (the start sets it as the project's physics settings hold it).
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                _layerIgnores[layer1] |= 1 << layer2;
                _layerIgnores[layer2] |= 1 << layer1;
            }
            else
            {
                _layerIgnores[layer1] &= ~(1 << layer2);
                _layerIgnores[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (_layerIgnores[layer1] & (1 << layer2)) != 0; }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (ignore)
            {
                _ignored.Add(Key(collider1, collider2));
            }
            else
            {
                _ignored.Remove(Key(collider1, collider2));
            }
        }
    }
}
