using UnityEngine;

/// <summary>
/// A unit on a side. It is listed in ActorManager while enabled, so target queries see it.
/// </summary>
public class Actor : MonoBehaviour
{
    public Team Team;

    void OnEnable()
    {
        ActorManager.Instance.actors.Add(this);
    }

    void OnDisable()
    {
        ActorManager.Instance.actors.Remove(this);
    }
}
