/*
 * Builds the game world in code: first the managers, then the inactive room prefabs handed to the
 * LevelGenerator, then the gun data, the player and a turret. The order matters because, as in
 * Unity, a component wakes only when its object becomes active. The Managers object is activated
 * first, so ActorManager.Instance exists by the time the Player's and Turret's Actor components
 * enable and register. Private serialized fields are filled by reflection through Add. StartHost
 * is called after construction to give the player and turret their network start callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using Unity.AI.Navigation;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as the editor would lay it out: each object is made inactive, given its components
/// and their inspector values, then activated. Prefabs stay inactive. StartHost does what a Mirror host does at start.
/// </summary>
public class Scene
{
    /// <summary>
    /// The player's guns in slot order: Pistol, Rifle, Shotgun.
    /// </summary>
    public readonly GunData[] Guns;
    /// <summary>
    /// Spawn, Corridor and Room are inactive prefabs; Player and Turret are active scene objects.
    /// </summary>
    public readonly GameObject Player, Turret, Spawn, Corridor, Room;
    public readonly LevelGenerator Level;

    public Scene(ulong seed = 1234567890)
    {
        Engine.Reset();
        // Built and activated first, so both manager singletons are set before any Actor's
        // OnEnable uses ActorManager.Instance.
        Root("Managers", Vector3.zero, 0, go =>
        {
            go.AddComponent<ActorManager>();
            go.AddComponent<ProjectileManager>();
        });

        // Corridor is 4 wide and 12 deep, with doors only on sides 0 and 2, its short ends. Spawn
        // and Room have a door on each side. Corridors accept corridors or rooms as neighbours;
        // the other two accept only corridors.
        Spawn = RoomPrefab("Spawn", RoomNeighbourType.Spawn, RoomNeighbourType.Corridor, 24, 24, 0, 1, 2, 3);
        Corridor = RoomPrefab("Corridor", RoomNeighbourType.Corridor, RoomNeighbourType.Corridor | RoomNeighbourType.Room, 4, 12, 0, 2);
        Room = RoomPrefab("Room", RoomNeighbourType.Room, RoomNeighbourType.Corridor, 12, 12, 0, 1, 2, 3);
        Level = Root("Level", Vector3.zero, 0, go =>
        {
            go.AddComponent<NavMeshSurface>();
            // Seed is set while Level is still inactive, so it is in place before the generator
            // wakes.
            Add<LevelGenerator>(go, ("Spawn", Spawn), ("Rooms", new[] { Corridor, Room })).Seed = seed;
        }).GetComponent<LevelGenerator>();

        // Arguments: name, automatic, clip, shots per second, projectiles per shot, spread,
        // damage, speed, range, reload, ammo. For example, the Shotgun fires 6 projectiles of 5
        // damage in a 10° spread, once per second.
        Guns = new[]
        {
            Gun("Pistol", false, 12, 4, 1, 0, 10, 50, 100, 1.5f, AmmoType.Light),
            Gun("Rifle", true, 30, 10, 1, 2, 8, 60, 120, 2, AmmoType.Medium),
            Gun("Shotgun", false, 6, 1, 6, 10, 5, 40, 30, 2.5f, AmmoType.Shells),
        };
        // Must follow the Guns assignment; MakePlayer reads Guns, and Select on a null array
        // throws.
        Player = MakePlayer("Player", new Vector3(0, 1, 0));

        // Clip 0 means Gun builds no prefab for this gun, so its Gun_Prefab stays null.
        GunData turretGun = Gun("Turret Gun", false, 0, 2, 1, 0, 5, 40, 60, 0, AmmoType.Light);
        // Placed 10 units along +z and turned 180°, so it faces back toward the player at the
        // origin.
        Turret = Root("Turret", new Vector3(0, 1, 10), 180, go =>
        {
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<Actor>().Team = Team.Enemy;
            go.AddComponent<Health>();
            go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            GameObject head = Child(go, "Head", new Vector3(0, 0.5f, 0));
            // The Firepoint is a child of the head, so it swings with HeadRotationTransform.
            Add<Turret>(go, ("Firepoint", Child(head, "Firepoint", new Vector3(0, 0, 0.8f)).transform),
                ("HeadRotationTransform", head.transform), ("gun", turretGun), ("AttackRotationSpeed", 90f));
        });
    }

    /// <summary>Spawns the scene's networked objects and adds the player for the host's own connection.</summary>
    public Scene StartHost()
    {
        // Spawned with no connection, so the turret is not a local player.
        NetworkServer.Spawn(Turret);
        // The new connection stands for the host's own client, which makes this object the local
        // player.
        NetworkServer.AddPlayerForConnection(new NetworkConnectionToClient(), Player);
        return this;
    }

    public GameObject MakePlayer(string name, Vector3 position) => Root(name, position, 0, go =>
    {
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<Actor>().Team = Team.Player;
        go.AddComponent<Health>();
        go.AddComponent<InputActionController>();
        // This single transform is both where GunLogic holds guns and the MountRegistry's only
        // mount point.
        GameObject holdingPoint = Child(go, "HoldingPoint", new Vector3(0.3f, 0.3f, 0.5f));
        GunLogic guns = go.AddComponent<GunLogic>();
        // One slot per entry in Guns, in the same order, so slot indices run from 0 to 2.
        guns.gunSlots = Guns.Select(gun => new GunLogic.GunSlot { gunData = gun }).ToArray();
        guns.holdingPoint = holdingPoint.transform;
        Add<MountRegistry>(go, ("mountPoints", new[] { holdingPoint.transform }));
        // 3 units behind and 0.6 above the player's origin.
        Add<PlayerCamera>(go, ("cameraTransform", Child(go, "Camera", new Vector3(0, 0.6f, -3)).transform));
        go.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
    });

    static GunData Gun(string name, bool automatic, int clip, float fireRate, int bullets, float accuracy, int damage, float speed, float range, float reloadTime, AmmoType ammo)
    {
        GunData gun = ScriptableObject.CreateInstance<GunData>();
        gun.name = name;
        gun.IsAutomatic = automatic;
        gun.Clip_Size = clip;
        gun.Fire_Rate = fireRate;
        gun.Bullet_Count = bullets;
        gun.Accuracy = accuracy;
        gun.Bullet_Damage = damage;
        gun.Bullet_Speed = speed;
        gun.Bullet_Range = range;
        gun.Reload_Time = reloadTime;
        gun.AmmoType = ammo;
        gun.ProjectilePresetType = ProjectilePresetType.LightBullet;
        // Only guns with a clip get a model prefab, with fire, hold and laser points plus a laser
        // line and light.
        if (clip > 0) gun.Gun_Prefab = Prefab(name, go =>
        {
            go.AddComponent<NetworkIdentity>();
            GunComponents points = go.AddComponent<GunComponents>();
            points.Firepoint = Child(go, "Firepoint", new Vector3(0, 0, 0.6f)).transform;
            points.Holdingpoint = Child(go, "Holdingpoint", new Vector3(0, -0.1f, -0.2f)).transform;
            points.Laserpoint = Child(go, "Laserpoint", new Vector3(0, -0.05f, 0.5f)).transform;
            Child(go, "Laser", Vector3.zero).AddComponent<LineRenderer>();
            Child(go, "LaserLight", Vector3.zero).AddComponent<Light>();
            go.AddComponent<LaserScript>();
            go.AddComponent<NetworkAttachment>();
        });
        return gun;
    }

    /// <summary>A room prefab: walls of BoxColliders on its four sides, with a doorway and an anchor on each door side
    /// (0 is +z, then clockwise seen from above).</summary>
    static GameObject RoomPrefab(string name, RoomNeighbourType type, RoomNeighbourType neighbours, float width, float depth, params int[] doorSides) => Prefab(name, go =>
    {
        RoomModule module = go.AddComponent<RoomModule>();
        module.type = type;
        module.neighbourType = neighbours;
        // Centred 1.5 up and 3 tall, the same height span as the walls.
        module.LocalBounds = new Bounds(new Vector3(0, 1.5f, 0), new Vector3(width, 3, depth));
        var anchors = new List<RoomAnchor>();
        for (int side = 0; side < 4; side++)
        {
            // The side's yaw is side × 90°. Seen from above, that puts side 1 on +x.
            Quaternion turn = Quaternion.Euler(0, side * 90, 0);
            // Sides 0 and 2 face ±z, so they run along x and span the width; sides 1 and 3 span
            // the depth.
            float length = side % 2 == 0 ? width : depth;
            // The middle of the side, half the perpendicular size out. For Corridor, side 0 sits
            // at (0,0,6) and side 1 at (2,0,0).
            Vector3 edge = turn * new Vector3(0, 0, (side % 2 == 0 ? depth : width) / 2);
            bool door = doorSides.Contains(side);
            if (door)
            {
                // Given the side's yaw, so the anchor's forward points out of the room.
                RoomAnchor anchor = Child(go, "Anchor", edge, side * 90).AddComponent<RoomAnchor>();
                anchor.type = type;
                anchors.Add(anchor);
            }
            // Leaves a 2-wide doorway in the middle. For a 12-long side, each segment is 5 long,
            // centred at ±3.5, which leaves -1 to 1 open.
            float wall = door ? (length - 2) / 2 : length;
            foreach (float offset in door ? new[] { -(wall / 2 + 1), wall / 2 + 1 } : new[] { 0f })
                Child(go, "Wall", edge + turn * new Vector3(offset, 1.5f, 0), side * 90).AddComponent<BoxCollider>().size = new Vector3(wall, 3, 0.2f);
        }
        // The anchors are stored in order of their door sides.
        module.Anchors = anchors.ToArray();
    });

    /// <summary>
    /// Deactivated before build, so no added component wakes while its fields are still unset.
    /// </summary>
    static GameObject Prefab(string name, Action<GameObject> build)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        build(go);
        return go;
    }

    /// <summary>
    /// Position, rotation and every field are set before activation, so components wake already
    /// configured.
    /// </summary>
    static GameObject Root(string name, Vector3 position, float yaw, Action<GameObject> build)
    {
        GameObject go = Prefab(name, build);
        go.transform.position = position;
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// With worldPositionStays false, the values given are local to the parent. The child activates
    /// together with its parent.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition, float yaw = 0)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    // Sets a script's [SerializeField] value, as the inspector does.
    static T Add<T>(GameObject go, params (string field, object value)[] values) where T : Component, new()
    {
        // The field must be declared on T itself; GetField does not see private fields of base
        // classes. A wrong name makes SetValue throw a NullReferenceException, and a value of the
        // wrong type throws an ArgumentException.
        T component = go.AddComponent<T>();
        foreach (var (field, value) in values)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
