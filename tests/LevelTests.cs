/*
 * Tests level generation and the seeded random source. Generate runs one frame so the
 * LevelGenerator can place rooms, then reads its private PlacedRooms list by reflection; Layout
 * reduces rooms to type and whole-number x and z so runs can be compared as strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Unity.AI.Navigation;
using UnityEngine;
using Xunit;
using static Host;

public class LevelTests
{
    static List<RoomModule> Generate(Scene scene)
    {
        Run(0.02f);
        return (List<RoomModule>)typeof(LevelGenerator).GetField("PlacedRooms", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(scene.Level);
    }

    static string Layout(List<RoomModule> rooms) => string.Join(";", rooms.Select(r => $"{r.type} {r.transform.position.x:0} {r.transform.position.z:0}"));

    [Fact]
    public void SameSeedSameLayout_RoomsDoNotOverlap_JoinedAnchorsMeetFaceToFace()
    {
        List<RoomModule> rooms = Generate(new Scene(42));
        string layout = Layout(rooms);
        Assert.Equal(layout, Layout(Generate(new Scene(42))));
        Assert.NotEqual(layout, Layout(Generate(new Scene(43))));

        Assert.Equal(30, rooms.Count);
        Assert.Contains(rooms, r => r.type == RoomNeighbourType.Room);
        for (int i = 0; i < rooms.Count; i++)
            for (int j = i + 1; j < rooms.Count; j++)
            {
                Bounds a = rooms[i].WorldBounds, b = rooms[j].WorldBounds;
                // Shrinking each box by 0.02 per axis, 0.01 per face, lets rooms that only touch
                // pass while any real overlap still fails.
                a.Expand(-0.02f);
                b.Expand(-0.02f);
                Assert.False(a.Intersects(b), $"room {i} overlaps room {j}");
            }
        var anchors = rooms.SelectMany(r => r.Anchors.Select(anchor => (room: r, anchor))).ToList();
        // Each pair of anchors from different rooms at the same spot is found twice, once from
        // each side, giving the dot of their forward directions.
        var joined = anchors.SelectMany(x => anchors.Where(y => x.room != y.room && (x.anchor.transform.position - y.anchor.transform.position).magnitude < 0.01f)
            .Select(y => Vector3.Dot(x.anchor.transform.forward, y.anchor.transform.forward))).ToList();
        // Because each join is counted twice, this asks for at least rooms.Count - 1 joins, 29 for
        // 30 rooms.
        Assert.True(joined.Count >= 2 * (rooms.Count - 1));
        Assert.All(joined, dot => Assert.Equal(-1, dot, 3));
    }

    [Fact]
    public void TheBakeSeesNoRejectedRoom()
    {
        var scene = new Scene(42);
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Generate(scene);
            scene.Level.GetComponent<NavMeshSurface>().BuildNavMesh();
        }
        finally { Console.SetOut(console); }
        string[] bakes = log.ToString().Split('\n').Where(line => line.StartsWith("NavMeshSurface")).ToArray();
        // The first NavMeshSurface line comes from the bake during generation and the second from
        // the call above; equal collider counts mean the first bake saw no extra active room.
        Assert.Equal(bakes[1], bakes[0]);
    }

    [Fact]
    public void ACandidateWithoutAnchorsIsSkipped()
    {
        var scene = new Scene();
        // With its anchors emptied, the scene's Room template can't be joined, so generation must
        // skip it yet still place other rooms.
        scene.Room.GetComponent<RoomModule>().Anchors = new RoomAnchor[0];
        List<RoomModule> rooms = Generate(scene);
        Assert.True(rooms.Count > 1);
        Assert.DoesNotContain(rooms, r => r.type == RoomNeighbourType.Room);
    }

    [Fact]
    public void RandomNumbersStayInRangeAndRepeatForASeed()
    {
        DeterministicRNG rng = new DeterministicRNG(7), again = new DeterministicRNG(7);
        int[] draws = Enumerable.Range(0, 300).Select(_ => rng.NextInt(3)).ToArray();
        // 300 draws from seed 7 must hit all of 0, 1 and 2 and nothing else.
        Assert.Equal(new[] { 0, 1, 2 }, draws.Distinct().OrderBy(n => n));
        Assert.Equal(draws, Enumerable.Range(0, 300).Select(_ => again.NextInt(3)));
    }
}
