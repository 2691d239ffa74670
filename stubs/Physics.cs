// Stand-in for Unity's physics (UnityEngine): colliders tested by their world bounds, bodies moved each step, no solver.
using System.Collections.Generic;

namespace UnityEngine {
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    // Shapes: an axis-aligned box (rotation ignored) or, when WorldRadius() >= 0, a sphere.
    public class Collider : Component {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual Vector3 WorldCenter() { return transform.position; }
        internal virtual Vector3 WorldExtents() { return Vector3.zero; }
        internal virtual float WorldRadius() { return -1f; }

        internal Vector3 AbsScale() {
            var s = transform.lossyScale;
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }

        internal Vector3 ClosestPoint(Vector3 p) {
            Vector3 c = WorldCenter();
            float r = WorldRadius();
            if (r >= 0f) {
                Vector3 d = p - c;
                return d.magnitude <= r ? p : c + d.normalized * r;
            }
            Vector3 e = WorldExtents();
            return new Vector3(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y), Mathf.Clamp(p.z, c.z - e.z, c.z + e.z));
        }

        // Distance along the unit direction d to the surface; false when missed or when o starts inside.
        internal bool Raycast(Vector3 o, Vector3 d, out float distance) {
            distance = 0f;
            Vector3 c = WorldCenter();
            float r = WorldRadius();
            if (r >= 0f) {
                Vector3 m = o - c;
                float b = Vector3.Dot(m, d), k = Vector3.Dot(m, m) - r * r, disc = b * b - k;
                if (k <= 0f || b > 0f || disc < 0f) return false;
                distance = -b - Mathf.Sqrt(disc);
                return true;
            }
            Vector3 e = WorldExtents();
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Slab(o.x, d.x, c.x, e.x, ref near, ref far);
            Slab(o.y, d.y, c.y, e.y, ref near, ref far);
            Slab(o.z, d.z, c.z, e.z, ref near, ref far);
            if (near > far || near <= 0f) return false;
            distance = near;
            return true;
        }

        static void Slab(float o, float d, float c, float e, ref float near, ref float far) {
            if (Mathf.Abs(d) < 1e-8f) {
                if (o < c - e || o > c + e) near = float.PositiveInfinity;
                return;
            }
            float t1 = (c - e - o) / d, t2 = (c + e - o) / d;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
        }

        // Overlap grown by skin on every side (a negative skin asks for that much penetration).
        internal static bool Overlaps(Collider a, Collider b, float skin) {
            if (b.WorldRadius() >= 0f) {
                var t = a; a = b; b = t;
            }
            Vector3 ca = a.WorldCenter();
            float ra = a.WorldRadius();
            if (ra >= 0f) return (b.ClosestPoint(ca) - ca).magnitude <= ra + skin;
            Vector3 cb = b.WorldCenter(), ea = a.WorldExtents(), eb = b.WorldExtents();
            return Mathf.Abs(ca.x - cb.x) <= ea.x + eb.x + skin && Mathf.Abs(ca.y - cb.y) <= ea.y + eb.y + skin
                && Mathf.Abs(ca.z - cb.z) <= ea.z + eb.z + skin;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override Vector3 WorldCenter() { return transform.TransformPoint(center); }
        internal override Vector3 WorldExtents() { return Vector3.Scale(size, AbsScale()) * 0.5f; }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 WorldCenter() { return transform.TransformPoint(center); }
        internal override Vector3 WorldExtents() { float r = WorldRadius(); return new Vector3(r, r, r); }
        internal override float WorldRadius() {
            var s = AbsScale();
            return Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
        }
    }

    // Tested as an upright box, radius wide and height tall.
    public class CharacterController : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 WorldCenter() { return transform.TransformPoint(center); }
        internal override Vector3 WorldExtents() {
            return Vector3.Scale(new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius), AbsScale());
        }

        /// <summary>
        /// Moves by the x and z of speed times Time.deltaTime, ignoring y, with no gravity and no
        /// collisions, and always returns true. Unity's SimpleMove applies gravity, stops at
        /// colliders and returns whether the controller is grounded.
        /// </summary>
        public bool SimpleMove(Vector3 speed) {
            transform.position += new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public class Rigidbody : Component {
        public float mass = 1f;
        public bool useGravity = true;
        public bool isKinematic;
        public bool freezeRotation;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        internal Vector3 acceleration, velocityChange, angularAcceleration, angularVelocityChange;
        internal Vector3 stepVelocity;
        internal bool hasMovePosition, hasMoveRotation;
        internal Vector3 movePosition;
        internal Quaternion moveRotation;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            Add(force, mode, ref acceleration, ref velocityChange);
        }

        /// <summary>
        /// Torque in Force and Impulse modes is divided by mass, as for AddForce. Unity divides it
        /// by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) {
            Add(torque, mode, ref angularAcceleration, ref angularVelocityChange);
        }

        void Add(Vector3 v, ForceMode mode, ref Vector3 perSecond, ref Vector3 once) {
            if (mode == ForceMode.Force) perSecond += v / mass;
            else if (mode == ForceMode.Acceleration) perSecond += v;
            else if (mode == ForceMode.Impulse) once += v / mass;
            else once += v;
        }

        public void MovePosition(Vector3 position) { movePosition = position; hasMovePosition = true; }
        public void MoveRotation(Quaternion rotation) { moveRotation = rotation; hasMoveRotation = true; }
    }

    public class SpringJoint : Component {
        public float spring;
        public float damper;
        public float minDistance;
        public float maxDistance;
        public Rigidbody connectedBody;
    }

    public struct ContactPoint {
        public Vector3 point { get; internal set; }
    }

    public class Collision {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public const int DefaultRaycastLayers = ~(1 << 2);
        // Colliders this close count as touching, so a body resting on the ground keeps its contact.
        const float Skin = 0.01f;
        // How deep a body must sink into a static collider before it is stopped.
        const float Sink = -1e-4f;

        // Touching pairs and whether each is a trigger pair.
        static readonly Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) {
            return Raycast(new Ray(origin, direction), out hit, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) {
            return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction) {
            hit = new RaycastHit();
            Vector3 d = ray.direction.normalized;
            if (d == Vector3.zero) return false;
            foreach (var c in Live()) {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (c.Raycast(ray.origin, d, out float distance) && distance <= maxDistance && (hit.collider == null || distance < hit.distance)) {
                    hit = new RaycastHit { collider = c, point = ray.origin + d * distance, distance = distance };
                }
            }
            return hit.collider != null;
        }

        internal static void Reset() {
            pairs.Clear();
        }

        internal static void Step() {
            float dt = Time.fixedDeltaTime;
            var live = Live();
            foreach (var body in Object.FindObjectsOfType<Rigidbody>()) {
                Move(body, dt, live);
            }
            Contacts(live);
        }

        static List<Collider> Live() {
            var live = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) {
                if (c.enabled) live.Add(c);
            }
            return live;
        }

        static void Move(Rigidbody body, float dt, List<Collider> live) {
            Transform t = body.transform;
            Vector3 from = t.position, to = body.hasMovePosition ? body.movePosition : from;
            Quaternion fromRotation = t.rotation, toRotation = body.hasMoveRotation ? body.moveRotation : fromRotation;
            bool turned = body.hasMoveRotation;
            body.hasMovePosition = body.hasMoveRotation = false;
            if (!body.isKinematic) {
                foreach (var joint in body.GetComponents<SpringJoint>()) {
                    Pull(body, joint);
                }
                body.velocity += body.acceleration * dt + body.velocityChange + (body.useGravity ? gravity * dt : Vector3.zero);
                // Neither velocity nor angular velocity is damped here. A Unity Rigidbody applies
                // its drag and angularDrag, the latter 0.05 by default, and caps angular speed at
                // maxAngularVelocity.
                body.angularVelocity += body.angularAcceleration * dt + body.angularVelocityChange;
                to += body.velocity * dt;
                float w = body.angularVelocity.magnitude;
                if (!body.freezeRotation && w > 0f) {
                    toRotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, body.angularVelocity / w) * toRotation;
                    turned = true;
                }
            }
            body.acceleration = body.velocityChange = body.angularAcceleration = body.angularVelocityChange = Vector3.zero;
            body.stepVelocity = body.velocity;

            // Rest against static solids (no Rigidbody): a non-kinematic body's move stops, axis by axis,
            // where it would sink in, and that axis's velocity is zeroed (Contacts zeroes all of it on a new contact).
            var own = new List<Collider>();
            var walls = new List<Collider>();
            foreach (var c in body.isKinematic ? new List<Collider>() : live) {
                if (c.isTrigger) continue;
                var b = c.attachedRigidbody;
                if (b == body) own.Add(c);
                else if (b == null) walls.Add(c);
            }
            walls.RemoveAll(w => Sinks(own, w));
            bool Stuck() { return walls.Exists(w => Sinks(own, w)); }
            if (turned) {
                t.rotation = toRotation;
                if (Stuck()) t.rotation = fromRotation;
            }
            Vector3 p = from, v = body.velocity;
            foreach (var axis in new[] { Vector3.up, Vector3.right, Vector3.forward }) {
                Vector3 part = Vector3.Scale(to - from, axis);
                t.position = p + part;
                if (!Stuck()) {
                    p += part;
                    continue;
                }
                float lo = 0f, hi = 1f;
                for (int i = 0; i < 16; i++) {
                    t.position = p + part * ((lo + hi) * 0.5f);
                    if (Stuck()) hi = (lo + hi) * 0.5f;
                    else lo = (lo + hi) * 0.5f;
                }
                p += part * lo;
                v -= Vector3.Scale(v, axis);
            }
            t.position = p;
            body.velocity = v;
        }

        static bool Sinks(List<Collider> own, Collider wall) {
            return own.Exists(c => Collider.Overlaps(c, wall, Sink));
        }

        /// <summary>
        /// The pull acts only when the two transforms are more than maxDistance apart, ignores
        /// minDistance and the anchors, and pushes only this body, and with no connectedBody it
        /// does nothing. A Unity SpringJoint measures between its anchor points, also uses
        /// minDistance, applies its force to both bodies, and with no connectedBody ties the body
        /// to a fixed point in the world.
        /// </summary>
        static void Pull(Rigidbody body, SpringJoint joint) {
            if (joint.connectedBody == null) return;
            Vector3 offset = joint.connectedBody.transform.position - body.transform.position;
            float distance = offset.magnitude, excess = distance - Mathf.Max(joint.maxDistance, 0f);
            if (excess <= 0f || distance <= 0f) return;
            Vector3 dir = offset / distance;
            float closing = Vector3.Dot(body.velocity - joint.connectedBody.velocity, dir);
            body.AddForce(dir * (joint.spring * excess - joint.damper * closing));
        }

        static void Contacts(List<Collider> live) {
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++) {
                for (int j = i + 1; j < live.Count; j++) {
                    Collider a = live[i], b = live[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController)) continue;
                    if (ra != null && ra == rb) continue;
                    if (!Collider.Overlaps(a, b, Skin)) continue;
                    now.Add(pairs.ContainsKey((b, a)) ? (b, a) : (a, b));
                }
            }
            var touching = new HashSet<(Collider, Collider)>(now);
            foreach (var pair in new List<(Collider, Collider)>(pairs.Keys)) {
                if (touching.Contains(pair)) continue;
                bool trigger = pairs[pair];
                pairs.Remove(pair);
                // Solid pairs that separate are dropped without OnCollisionExit, and touching
                // solid pairs get no OnCollisionStay in the loop below. Unity sends both messages.
                if (trigger) SendBoth(pair.Item1, pair.Item2, "OnTriggerExit");
            }
            foreach (var pair in now) {
                Collider a = pair.Item1, b = pair.Item2;
                if (!pairs.TryGetValue(pair, out bool trigger)) {
                    trigger = a.isTrigger || b.isTrigger;
                    pairs[pair] = trigger;
                    if (trigger) {
                        SendBoth(a, b, "OnTriggerEnter");
                    } else {
                        Stop(a, b);
                        Stop(b, a);
                        Vector3 point = b.ClosestPoint(a.ClosestPoint(b.WorldCenter()));
                        Send(a, "OnCollisionEnter", Describe(a, b, point));
                        Send(b, "OnCollisionEnter", Describe(b, a, point));
                    }
                }
                if (trigger) SendBoth(a, b, "OnTriggerStay");
            }
        }

        // A moving body that starts touching a static solid comes to lie there.
        static void Stop(Collider self, Collider other) {
            var body = self.attachedRigidbody;
            if (body != null && !body.isKinematic && other.attachedRigidbody == null) {
                body.velocity = body.angularVelocity = Vector3.zero;
            }
        }

        // What self's scripts see of other. gameObject is the other's body's object when it has one,
        // so a child collider of a thrown thing still shows the ChuckedThing (BatBell, MandrakeRotter).
        static Collision Describe(Collider self, Collider other, Vector3 point) {
            Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
            return new Collision {
                collider = other,
                rigidbody = theirs,
                gameObject = theirs != null ? theirs.gameObject : other.gameObject,
                relativeVelocity = (mine != null ? mine.stepVelocity : Vector3.zero) - (theirs != null ? theirs.stepVelocity : Vector3.zero),
                contacts = new[] { new ContactPoint { point = point } },
            };
        }

        static void SendBoth(Collider a, Collider b, string message) {
            Send(a, message, b);
            Send(b, message, a);
        }

        // To self's object, and to its body's object when that is another one.
        static void Send(Collider self, string message, object arg) {
            if (self == null) return;
            Deliver(self.gameObject, message, arg);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) Deliver(body.gameObject, message, arg);
        }

        static void Deliver(GameObject target, string message, object arg) {
            if (target != null && target.activeInHierarchy) target.SendMessageToScripts(message, arg);
        }
    }
}
