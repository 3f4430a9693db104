/// <summary>
/// Flags, so neighbourType can allow several kinds together, such as Corridor | Room.
/// </summary>
[System.Flags]
public enum RoomNeighbourType
{
    Spawn = 1 << 0,
    Corridor = 1 << 1,
    Room = 1 << 2
}
