/*
 * Builds a level from room prefabs by growing outward from a spawn room, then bakes the NavMesh
 * over the result. Awake creates the random generator and a table that maps each room type to the
 * prefabs in Rooms its neighbour flags allow; Start relies on that table. Generation works through
 * a first-in, first-out list of open anchors. Each anchor gets up to 12 random tries to attach a
 * room without overlap.
 */
using UnityEngine;
using System.Collections.Generic;
using Unity.AI.Navigation;

public class LevelGenerator : MonoBehaviour
{
    public ulong Seed = 1234567890;
    [SerializeField] private GameObject Spawn;
    [SerializeField] private GameObject[] Rooms;

    private DeterministicRNG rng;

    private List<RoomAnchor> AvailableAnchors = new List<RoomAnchor>();
    private List<RoomModule> PlacedRooms = new List<RoomModule>();

    private Dictionary<RoomNeighbourType, GameObject[]> NeighbourRoomsLookup = new Dictionary<RoomNeighbourType, GameObject[]>();

    private NavMeshSurface navMesh;

    private int roomCount;
    
    void Awake()
    {
        rng = new DeterministicRNG(Seed);
        navMesh = GetComponent<NavMeshSurface>();

        AddRoomToNeighRoomsLookup(Spawn);

        foreach (var room in Rooms)
        {
            AddRoomToNeighRoomsLookup(room);
        }
    }

    void AddRoomToNeighRoomsLookup(GameObject room)
    {
        if (!room.TryGetComponent(out RoomModule roomModule)) return;

        List<GameObject> neighbourRooms = new List<GameObject>();
        foreach (var neighbourRoom in Rooms)
        {
            RoomModule neighbourRoomModule = neighbourRoom.GetComponent<RoomModule>();
            if (neighbourRoomModule == null) continue;

            if (roomModule.neighbourType.HasFlag(neighbourRoomModule.type))
                neighbourRooms.Add(neighbourRoom);

        }

        // Prefabs that share a type overwrite each other's entry, so the last one processed
        // decides the candidates for that type.
        NeighbourRoomsLookup[roomModule.type] = neighbourRooms.ToArray();
    }

    void Start()
    {
        GenerateLevel();
        navMesh.BuildNavMesh();
    }

    public void GenerateLevel()
    {

        GameObject spawn = Instantiate(Spawn);
        RoomModule spawnModule = spawn.GetComponent<RoomModule>();

        PlacedRooms.Add(spawnModule);
        AvailableAnchors.AddRange(spawnModule.Anchors);

        // Expand
        int guard = 0;
        // Growth stops at 30 rooms, counting the spawn room. The guard counts a pass only when the
        // first two conditions hold.
        while (AvailableAnchors.Count > 0 && PlacedRooms.Count < 30 && guard++ < 10000)
        {
            RoomAnchor anchor = AvailableAnchors[0];
            bool placed = false;

            for (int attempt = 0; attempt < 12; attempt++)
            {
                GameObject[] roomCandidates = NeighbourRoomsLookup[anchor.type];
                GameObject newRoom = Instantiate(roomCandidates[rng.NextInt(roomCandidates.Length)]);
                RoomModule newModule = newRoom.GetComponent<RoomModule>();

                if (newModule.Anchors == null || newModule.Anchors.Length == 0)
                {
                    // Destroyed at once, so the NavMesh bake after this loop does not see
                    // rejected rooms.
                    DestroyImmediate(newRoom);
                    continue; // try another candidate
                }

                RoomAnchor newAnchor = newModule.Anchors[rng.NextInt(newModule.Anchors.Length)];

                // The new room is turned about Y so that its chosen anchor faces against the open
                // anchor. Example: open anchor faces +Z and new anchor faces +X; want is -Z, the
                // signed angle is +90 degrees, and after rotating, the new anchor faces -Z.
                Vector3 want = Vector3.ProjectOnPlane(-anchor.transform.forward, Vector3.up).normalized;
                float yaw = Vector3.SignedAngle(Vector3.ProjectOnPlane(newAnchor.transform.forward, Vector3.up).normalized, want, Vector3.up);
                newRoom.transform.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * newRoom.transform.rotation;

                // After the rotation, this shift makes the two anchor points coincide.
                newRoom.transform.position += anchor.transform.position - newAnchor.transform.position;

                // Each face is moved in by 0.01, so rooms that only touch along shared walls do
                // not count as overlapping.
                Bounds bounds = Shrink(newModule.WorldBounds, 0.01f);
                bool overlaps = false;
                foreach (var placedRoom in PlacedRooms)
                    if (bounds.Intersects(Shrink(placedRoom.WorldBounds, 0.01f))) { overlaps = true; break; }

                if (overlaps)
                {
                    DestroyImmediate(newRoom);
                    continue;
                }

                // commit
                PlacedRooms.Add(newModule);
                AvailableAnchors.RemoveAt(0);

                // schedule new anchors
                foreach (var moduleAnchor in newModule.Anchors)
                {
                    // The connecting anchor is skipped because it is joined to the one just
                    // removed. The others go to the end of the list.
                    if (moduleAnchor != newAnchor)
                        AvailableAnchors.Add(moduleAnchor);
                }


                placed = true;
                break;
            }

            if (!placed)
            {
                // After 12 failed tries this anchor is dropped and stays unconnected.
                AvailableAnchors.RemoveAt(0); // give up on this connector
            }
        }

        Debug.Log($"Placed {PlacedRooms.Count} rooms, remaining anchors: {AvailableAnchors.Count}");
    }




    static Bounds Shrink(Bounds b, float eps)
    {
        if (eps <= 0f) return b;
        b.Expand(-eps * 2f);
        return b;
    }
}
