// Stand-in for the Unity engine's player loop and Time; Engine is this stand-in's own, for the host program and tests.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static int frame;

        /// <summary>Runs the loop for that many seconds, one frame per fixed step.</summary>
        public static void Run(float seconds)
        {
            for (int steps = (int)System.Math.Round(seconds / Time.fixedDeltaTime); steps > 0; steps--)
            {
                Time.time = ++frame * Time.fixedDeltaTime;
                Each("FixedUpdate");
                Each("Update");
                foreach (Coroutine coroutine in coroutines.ToArray())
                    if (!coroutine.owner || !coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
                    else if (coroutine.resumeAt <= Time.time) coroutine.Step();
                foreach (var due in invokes.Where(i => i.at <= Time.time).ToArray())
                {
                    invokes.Remove(due);
                    if (due.owner) due.owner.Send(due.method);
                }
                Each("LateUpdate");
                foreach (GameObject obj in pendingDestroy) obj.DestroyNow();
                pendingDestroy.Clear();
            }
        }

        // Objects made during a pass are reached in the same pass; Start runs before a script's first message.
        static void Each(string message)
        {
            for (int i = 0; i < objects.Count; i++)
                if (objects[i].activeInHierarchy)
                    foreach (MonoBehaviour behaviour in objects[i].components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (!behaviour.enabled || behaviour.destroyed) continue;
                        if (!behaviour.started)
                        {
                            behaviour.started = true;
                            behaviour.Send("Start");
                        }
                        behaviour.Send(message);
                    }
        }

        /// <summary>Forgets the whole scene, the network's spawned objects and the input state, and sets the time to 0.</summary>
        public static void Reset()
        {
            objects.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            frame = 0;
            Time.time = 0;
            Mirror.NetworkClient.spawned.Clear();
            InputSystem.InputSystem.Reset();
        }
    }
}
