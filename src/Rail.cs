using UnityEngine;

/// <summary>
/// A path through nodes for a Mover. Segment seg runs from node seg to node seg+1, t from 0 to 1.
/// </summary>
public class Rail : MonoBehaviour
{
    public Transform[] nodes;

    public Vector3 PositionOnRail(int seg, float t, PlayMode mode)
    {
        switch (mode)
        {
            case PlayMode.Catmull:
                return CatmullPosition(seg, t);
            default:
                return Vector3.Lerp(nodes[seg].position, nodes[seg + 1].position, t);
        }
    }

    /// <summary>
    /// Catmull-Rom through nodes seg-1..seg+2; at the ends the missing node is the end node.
    /// </summary>
    Vector3 CatmullPosition(int seg, float t)
    {
        Vector3 p0 = nodes[Mathf.Max(seg - 1, 0)].position;
        Vector3 p1 = nodes[seg].position;
        Vector3 p2 = nodes[seg + 1].position;
        Vector3 p3 = nodes[Mathf.Min(seg + 2, nodes.Length - 1)].position;
        float t2 = t * t;
        float t3 = t2 * t;
        return (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
    }

    /// <summary>
    /// Turns local up along the segment, from node seg to node seg+1 (the same for both play
    /// modes: the rail's direction there, exact on straight rails).
    /// </summary>
    public Quaternion Orientation(int seg, float t)
    {
        Vector3 direction = nodes[seg + 1].position - nodes[seg].position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        return Quaternion.AngleAxis(angle - 90f, Vector3.forward);
    }
}
