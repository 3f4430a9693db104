// Stand-in for Mirror networking in host mode: this process is the server and its own one client, so commands and RPCs
// run in place and a SyncVar hook runs when the host's copy sees the field change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }

    public class NetworkConnection { }
    public class NetworkConnectionToClient : NetworkConnection { }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        internal NetworkConnectionToClient connectionToClient;
        internal bool isLocalPlayer;
        readonly List<(NetworkBehaviour owner, FieldInfo field, MethodInfo hook, object seen)> hooked = new List<(NetworkBehaviour, FieldInfo, MethodInfo, object)>();

        internal void WatchSyncVars()
        {
            foreach (NetworkBehaviour behaviour in gameObject.components.OfType<NetworkBehaviour>())
                foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.GetCustomAttribute<SyncVarAttribute>()?.hook is string hook)
                        hooked.Add((behaviour, field, behaviour.GetType().GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), field.GetValue(behaviour)));
        }

        void LateUpdate()
        {
            for (int i = 0; i < hooked.Count; i++)
            {
                var (owner, field, hook, seen) = hooked[i];
                object value = field.GetValue(owner);
                if (Equals(value, seen)) continue;
                hooked[i] = (owner, field, hook, value);
                // The hook runs later, in LateUpdate, not inside the assignment as Mirror's host
                // does. Several changes in one frame give a single call with the first old value
                // and the last new value.
                hook.Invoke(owner, BindingFlags.DoNotWrapExceptions, null, new[] { seen, value }, null);
            }
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer => GetComponent<NetworkIdentity>()?.isLocalPlayer == true;
        public NetworkConnectionToClient connectionToClient => GetComponent<NetworkIdentity>()?.connectionToClient;
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public static class NetworkClient
    {
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
    }

    public static class NetworkServer
    {
        static uint lastNetId;

        public static void Spawn(GameObject obj) => Spawn(obj, null);

        public static void AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            foreach (NetworkBehaviour behaviour in Spawn(player, conn)) behaviour.OnStartLocalPlayer();
        }

        static NetworkBehaviour[] Spawn(GameObject obj, NetworkConnectionToClient owner)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            identity.netId = ++lastNetId;
            identity.connectionToClient = owner;
            // Any owner makes the object the local player in this stub, whereas in Mirror only the
            // player of the host's own local connection is.
            identity.isLocalPlayer = owner != null;
            NetworkClient.spawned[identity.netId] = identity;
            identity.WatchSyncVars();
            NetworkBehaviour[] behaviours = obj.components.OfType<NetworkBehaviour>().ToArray();
            foreach (NetworkBehaviour behaviour in behaviours) behaviour.OnStartServer();
            foreach (NetworkBehaviour behaviour in behaviours) behaviour.OnStartClient();
            return behaviours;
        }
    }
}
