/*
 * Hands out mount-point transforms by index from an inspector-set array, logging a warning and
 * returning null for any index outside it.
 */
using UnityEngine;
using Mirror;

public class MountRegistry : NetworkBehaviour
{
    [SerializeField] private Transform[] mountPoints;

    public Transform GetMountPoint(int index)
    {
        if (index < 0 || index >= mountPoints.Length)
        {
            Debug.LogWarning($"Invalid mount index {index} on {name}");
            return null;
        }

        return mountPoints[index];
    }
}
