using UnityEngine;

/// <summary>
/// A doorway of a room: its forward points out of the room.
/// </summary>
public class RoomAnchor : MonoBehaviour
{
    public RoomNeighbourType type; // the kind of the room it belongs to
}
