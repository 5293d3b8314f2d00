// Stand-in for the Unity engine (UnityEngine): plain, only what the game scripts, the example and the tests call.
// Physics 2D: circle and box colliders (axis-aligned), trigger messages, OverlapCircleNonAlloc.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        // Centre in the world: the transform's position.
        internal Vector2 Center()
        {
            return transform.position;
        }

        // Radius in the world for a circle, below 0 for a box.
        internal virtual float WorldRadius() => -1f;

        // Half extents in the world for a box.
        internal virtual Vector2 WorldHalfSize() => new Vector2(0f, 0f);

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 WorldHalfSize()
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
        }
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = FreezePositionX | FreezePositionY,
        FreezeAll = FreezePosition | FreezeRotation,
    }

    // Keeps its constraints and velocity (the game only reads the velocity).
    public class Rigidbody2D : Component
    {
        public RigidbodyConstraints2D constraints;

        public Vector2 velocity { get; set; }
    }

    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }

    public static class Physics2D
    {
        // Pairs touching after the last step, the earlier-made collider first.
        internal static readonly List<(Collider2D a, Collider2D b)> pairs = new List<(Collider2D, Collider2D)>();

        // The physics step: trigger exits and enters. A pair needs a trigger on one side, two
        // objects, and not one rigidbody for both (no rigidbody at all is fine here).
        internal static void Simulate()
        {
            var live = EngineHost.colliders.Where(c => c.Live)
                .Select(c => (c, at: c.Center(), r: c.WorldRadius(), half: c.WorldHalfSize(), body: Body(c.transform))).ToArray();
            List<(Collider2D, Collider2D)> touching = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    if ((a.c.isTrigger || b.c.isTrigger) && !ReferenceEquals(a.c.gameObject, b.c.gameObject)
                        && (a.body is null || !ReferenceEquals(a.body, b.body)) && Overlap(a.at, a.r, a.half, b.at, b.r, b.half))
                    {
                        touching.Add((a.c, b.c));
                    }
                }
            }
            List<(Collider2D, Collider2D)> before = new List<(Collider2D, Collider2D)>(pairs);
            pairs.Clear();
            pairs.AddRange(touching);
            foreach ((Collider2D a, Collider2D b) in before.Except(touching))
            {
                Message(a, "OnTriggerExit2D", b);
                Message(b, "OnTriggerExit2D", a);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Except(before))
            {
                Message(a, "OnTriggerEnter2D", b);
                Message(b, "OnTriggerEnter2D", a);
            }
        }

        // To every MonoBehaviour of the collider's object, enabled or not, while the object is active.
        private static void Message(Collider2D self, string message, Collider2D other)
        {
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!self.destroyed && !b.destroyed && self.gameObject.activeInHierarchy)
                {
                    EngineHost.Send(b, message, other, 1);
                }
            }
        }

        // The rigidbody the collider moves with: on its object or the nearest parent.
        private static Rigidbody2D Body(Transform t) => t is null ? null : t.go.GetComponent<Rigidbody2D>() ?? Body(t.parentT);

        // A radius >= 0 is a circle, else a box with the half extents.
        private static bool Overlap(Vector2 ca, float ra, Vector2 ha, Vector2 cb, float rb, Vector2 hb)
        {
            if (ra >= 0f && rb >= 0f)
            {
                float dx = ca.x - cb.x, dy = ca.y - cb.y;
                return dx * dx + dy * dy < (ra + rb) * (ra + rb);
            }
            if (ra < 0f && rb < 0f)
            {
                return Math.Abs(ca.x - cb.x) < ha.x + hb.x && Math.Abs(ca.y - cb.y) < ha.y + hb.y;
            }
            return ra >= 0f ? CircleBox(ca, ra, cb, hb) : CircleBox(cb, rb, ca, ha);
        }

        private static bool CircleBox(Vector2 c, float r, Vector2 box, Vector2 half)
        {
            float dx = Math.Max(Math.Abs(c.x - box.x) - half.x, 0f);
            float dy = Math.Max(Math.Abs(c.y - box.y) - half.y, 0f);
            return dx * dx + dy * dy < r * r || (dx == 0f && dy == 0f);
        }

        // Enabled colliders of active objects on the mask's layers that touch the circle, in creation order.
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = -1)
        {
            int count = 0;
            foreach (Collider2D c in EngineHost.colliders)
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
                    && Overlap(point, radius, default, c.Center(), c.WorldRadius(), c.WorldHalfSize()))
                {
                    results[count++] = c;
                }
            }
            return count;
        }
    }
}
