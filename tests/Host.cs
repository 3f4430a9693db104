/*
 * Drives the example from outside between frames: Set writes a value to an input control path, Tap
 * writes a value and then zero with no frame in between, Run advances the engine loop, and
 * Children lists a transform's direct children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the example's host does between frames: device input, the loop.
static class Host
{
    public static void Set(string path, float x, float y = 0) => InputSystem.SetControl(path, new Vector2(x, y));

    public static void Tap(string path, float value = 1)
    {
        Set(path, value);
        Set(path, 0);
    }

    public static void Run(float seconds) => Engine.Run(seconds);

    public static List<Transform> Children(Transform parent)
    {
        var children = new List<Transform>();
        foreach (Transform child in parent) children.Add(child);
        return children;
    }
}
