// Stand-in for Unity's 2D physics: axis-aligned boxes, a point query and a box overlap query.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Vector2 offset;
    }

    /// <summary>The box is centred at transform.position + offset; scale is ignored.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;

        internal Rect Bounds => Box((Vector2)transform.position + offset, size);

        internal static Rect Box(Vector2 center, Vector2 size) => new(center.x - size.x / 2, center.y - size.y / 2, size.x, size.y);
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    /// <summary>Queries see only non-trigger colliders.</summary>
    public static class Physics2D
    {
        private static IEnumerable<BoxCollider2D> Solid => Engine.Live<BoxCollider2D>().Where(c => !c.isTrigger);

        /// <summary>Only a zero direction is supported: the collider at the origin point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new() { collider = Solid.FirstOrDefault(c => c.Bounds.Contains(origin)) };

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle)
        {
            var box = BoxCollider2D.Box(point, size);
            return Solid.FirstOrDefault(c => c.Bounds.Overlaps(box));
        }
    }
}
