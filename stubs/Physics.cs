// Stand-in for the Unity engine: plain 2D physics with axis-aligned boxes. Dynamic bodies fall, are damped, are
// stopped by solid colliders and slowed by friction where they rest on them; triggers and first contacts send their
// messages; BoxCast sweeps a box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float linearDamping;
        public float gravityScale = 1f;
        public float mass = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;

        // Only a Dynamic body takes forces.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType == RigidbodyType2D.Dynamic) linearVelocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
                return null;
            }
        }
        internal virtual Vector2 Size => Vector2.zero;
        internal (Vector2 min, Vector2 max) Box(Vector2 shift = default)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y) + shift;
            Vector2 half = new Vector2(Size.x * Mathf.Abs(scale.x), Size.y * Mathf.Abs(scale.y)) / 2;
            return (center - half, center + half);
        }
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;

        // Fits the sprite when there is one, as Unity does when the collider is added.
        internal override void OnAdded()
        {
            if (GetComponent<SpriteRenderer>()?.sprite is Sprite s) size = s.bounds.size;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        private const float Skin = 1e-4f, Friction = 0.4f;
        private static HashSet<(Collider2D, Collider2D)> _triggers = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            _triggers.Clear();
            _contacts.Clear();
        }

        private static List<Collider2D> Colliders() =>
            World.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        private static bool Overlap((Vector2 min, Vector2 max) a, (Vector2 min, Vector2 max) b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        internal static void Simulate(float dt)
        {
            var colliders = Colliders();
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in World.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
            {
                if (body.bodyType == RigidbodyType2D.Static) continue;
                if (body.bodyType == RigidbodyType2D.Dynamic)
                {
                    body.linearVelocity += gravity * body.gravityScale * dt;
                    body.linearVelocity *= 1f / (1f + dt * body.linearDamping);
                }
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) body.linearVelocity.x = 0;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) body.linearVelocity.y = 0;
                var own = colliders.Where(c => c.attachedRigidbody == body && !c.isTrigger).ToList();
                var solids = body.bodyType == RigidbodyType2D.Dynamic
                    ? colliders.Where(c => !c.isTrigger && c.attachedRigidbody != body).ToList()
                    : new List<Collider2D>();
                Vector2 move = body.linearVelocity * dt;
                MoveAxis(body, own, solids, new Vector2(move.x, 0), contacts);
                // Resting on a solid, friction (Unity's default 0.4) slows the body's horizontal speed.
                if (MoveAxis(body, own, solids, new Vector2(0, move.y), contacts) && move.y < 0)
                    body.linearVelocity.x = Mathf.MoveTowards(body.linearVelocity.x, 0, Friction * Mathf.Abs(gravity.y) * body.gravityScale * dt);
            }
            foreach (var pair in contacts.Where(p => !_contacts.Contains(p)))
            {
                SendAll(pair.Item1, "OnCollisionEnter2D", new Collision2D { collider = pair.Item2 });
                SendAll(pair.Item2, "OnCollisionEnter2D", new Collision2D { collider = pair.Item1 });
            }
            _contacts = contacts;

            colliders = Colliders();
            var triggers = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                if ((a.isTrigger || b.isTrigger) && (bodyA != null || bodyB != null) && bodyA != bodyB && Overlap(a.Box(), b.Box()))
                    triggers.Add((a, b));
            }
            foreach (var (a, b) in triggers.Where(p => !_triggers.Contains(p)).ToList())
            {
                SendAll(a, "OnTriggerEnter2D", b);
                SendAll(b, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in _triggers.Where(p => !triggers.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
            {
                SendAll(a, "OnTriggerExit2D", b);
                SendAll(b, "OnTriggerExit2D", a);
            }
            _triggers = triggers;
        }

        // Moves a body along one axis and stops it at the first solid in the way; true when it was stopped.
        private static bool MoveAxis(Rigidbody2D body, List<Collider2D> own, List<Collider2D> solids, Vector2 move, HashSet<(Collider2D, Collider2D)> contacts)
        {
            if (move == Vector2.zero) return false;
            float allowed = 1f;
            foreach (var mine in own)
            {
                var from = mine.Box();
                foreach (var solid in solids)
                {
                    var wall = solid.Box();
                    if (Overlap(from, wall) || !Overlap(mine.Box(move), wall)) continue;
                    float gap = move.x > 0 ? wall.min.x - from.max.x : move.x < 0 ? from.min.x - wall.max.x
                        : move.y > 0 ? wall.min.y - from.max.y : from.min.y - wall.max.y;
                    allowed = Mathf.Min(allowed, Mathf.Max(0, gap - Skin) / (move.magnitude));
                    contacts.Add((mine, solid));
                }
            }
            body.transform.position += (Vector3)(move * allowed);
            if (allowed < 1f)
            {
                if (move.x != 0) body.linearVelocity.x = 0; else body.linearVelocity.y = 0;
            }
            return allowed < 1f;
        }

        private static void SendAll(Collider2D receiver, string message, object argument)
        {
            foreach (var s in receiver.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (World.Listens(s)) World.Send(s, message, argument);
        }

        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask = ~0)
        {
            var start = (min: origin - size / 2, max: origin + size / 2);
            var hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 step = direction.normalized * distance;
            var swept = (min: new Vector2(Mathf.Min(start.min.x, start.min.x + step.x), Mathf.Min(start.min.y, start.min.y + step.y)),
                max: new Vector2(Mathf.Max(start.max.x, start.max.x + step.x), Mathf.Max(start.max.y, start.max.y + step.y)));
            foreach (var c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var box = c.Box();
                if (!Overlap(swept, box)) continue;
                float along = Overlap(start, box) ? 0 : Vector2.Distance(origin, ((box.min + box.max) / 2));
                if (along < hit.distance) hit = new RaycastHit2D { collider = c, distance = along };
            }
            return hit;
        }
    }
}
