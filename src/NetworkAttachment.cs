using UnityEngine;
using Mirror;

/// <summary>
/// Places a spawned weapon on an owner's mount point on every client.
/// </summary>
public class NetworkAttachment : NetworkBehaviour
{
    // Sync the ID of the owner and the index of the mount
    [SyncVar(hook = nameof(OnParentChanged))]
    private uint parentNetId;

    [SyncVar(hook = nameof(OnMountChanged))]
    private int mountIndex;

    [SyncVar(hook = nameof(OnPositionChanged))]
    private Vector3 position;

    private Transform targetMount;

    // Called by server AFTER spawning to set initial values
    public void Initialize(NetworkIdentity parent, int mount, Vector3 position)
    {
        this.parentNetId = parent.netId;
        this.mountIndex = mount;
        this.position = position;
    }

    public override void OnStartClient()
    {
        // On spawn, check if values were already set by the server
        ResolveMount();
    }

    /// <summary>
    /// Each of the three values can arrive in its own update, so any change reruns the whole
    /// placement using the current values of all three.
    /// </summary>
    private void OnParentChanged(uint _, uint __) => ResolveMount();
    private void OnMountChanged(int _, int __) => ResolveMount();
    private void OnPositionChanged(Vector3 _, Vector3 __) => ResolveMount();

    private void ResolveMount()
    {
        // If the owner is not spawned on this client yet, nothing is placed and no error is
        // raised.
        if (NetworkClient.spawned.TryGetValue(parentNetId, out NetworkIdentity parentIdentity))
        {
            MountRegistry registry = parentIdentity.GetComponent<MountRegistry>();
            if (registry != null)
            {
                targetMount = registry.GetMountPoint(mountIndex);

                if (targetMount != null)
                {
                    // Parent it
                    transform.SetParent(targetMount, false);
                    // SetParent with false keeps local values, so the offset is measured in the
                    // mount's own space, not in world space.
                    transform.localPosition = position;
                    transform.localRotation = Quaternion.identity;
                    
                    // If the gun needs to tell the robot "I'm ready", do it here
                    GunLogic robotLogic = parentIdentity.GetComponent<GunLogic>();
                    if (robotLogic != null) 
                    {
                        robotLogic.RegisterGun(this.GetComponent<GunComponents>());
                    }
                }
            }
        }
    }
}
