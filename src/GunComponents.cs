using UnityEngine;

/// <summary>
/// The points of a gun model, on the gun prefab's root.
/// </summary>
public class GunComponents : MonoBehaviour
{
    public Transform Firepoint;
    public Transform Holdingpoint;
    public Transform Laserpoint;
}
