using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActorManager : MonoBehaviour
{
    public static ActorManager Instance { get; private set; }

    internal readonly List<Actor> actors = new List<Actor>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Actors of another team within radius of origin and within fov/2 of the yaw direction (measured on the
    /// horizontal plane), nearest first.
    /// </summary>
    public List<Actor> GetEnemiesWithinFOV(Vector3 origin, float yawDegrees, Team team, float radius, float fovDegrees)
    {
        Vector3 facing = Quaternion.Euler(0, yawDegrees, 0) * Vector3.forward;
        return actors
            .Where(a => a.Team != team && Vector3.Distance(a.transform.position, origin) <= radius
                && Vector3.Angle(facing, Vector3.ProjectOnPlane(a.transform.position - origin, Vector3.up)) <= fovDegrees / 2)
            .OrderBy(a => Vector3.Distance(a.transform.position, origin))
            .ToList();
    }
}
