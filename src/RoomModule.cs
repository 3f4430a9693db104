using UnityEngine;

public class RoomModule : MonoBehaviour
{
    public RoomNeighbourType type;
    public RoomNeighbourType neighbourType; // kinds allowed next to this room
    public RoomAnchor[] Anchors;
    public Bounds LocalBounds; // the room's box in its own space

    /// <summary>
    /// The axis-aligned box around LocalBounds at the room's current position and rotation.
    /// </summary>
    public Bounds WorldBounds
    {
        get
        {
            Quaternion rotation = transform.rotation;
            Vector3 half = LocalBounds.size / 2;
            Vector3 x = rotation * new Vector3(half.x, 0, 0), y = rotation * new Vector3(0, half.y, 0), z = rotation * new Vector3(0, 0, half.z);
            Vector3 extents = new Vector3(
                Mathf.Abs(x.x) + Mathf.Abs(y.x) + Mathf.Abs(z.x),
                Mathf.Abs(x.y) + Mathf.Abs(y.y) + Mathf.Abs(z.y),
                Mathf.Abs(x.z) + Mathf.Abs(y.z) + Mathf.Abs(z.z));
            return new Bounds(transform.position + rotation * LocalBounds.center, extents * 2);
        }
    }
}
