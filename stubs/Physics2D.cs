// Stand-in for the Unity engine, written for this project so that the game's scripts build and run
// without Unity. It is not Unity's code: only the members the game calls.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    public class PolygonCollider2D : Collider2D
    {
        // Local points; by default the unit square around the object.
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        // Point in polygon (even-odd rule); the points are placed at the object's position, scaled by
        // the local scales of it and its parents.
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 origin = transform.position;
            float sx = 1f, sy = 1f;
            for (Transform t = transform; t != null; t = t.parent) { sx *= t.localScale.x; sy *= t.localScale.y; }
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                float xi = origin.x + points[i].x * sx, yi = origin.y + points[i].y * sy;
                float xj = origin.x + points[j].x * sx, yj = origin.y + points[j].y * sy;
                if ((yi > point.y) != (yj > point.y) && point.x < (xj - xi) * (point.y - yi) / (yj - yi) + xi) inside = !inside;
            }
            return inside;
        }
    }
}
