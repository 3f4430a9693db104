using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies every projectile on the server: each FixedUpdate moves it speed x fixedDeltaTime along its direction. The
/// first collider on that step that is not its owner's stops it and the Health there takes the damage; a projectile
/// that hits nothing ends when its lifetime runs out.
/// </summary>
public class ProjectileManager : MonoBehaviour
{
    public static ProjectileManager Instance { get; private set; }

    private class Projectile
    {
        public Vector3 position, direction;
        public int damage;
        public float speed, lifetime;
        public Actor owner;
    }

    private readonly List<Projectile> projectiles = new List<Projectile>();

    void Awake()
    {
        Instance = this;
    }

    // The preset picks a projectile's look, which the flight does not depend on.
    public void SpawnProjectile(ProjectilePresetType preset, Vector3 position, Vector3 direction, int damage, float speed, float lifetime, Actor owner)
    {
        projectiles.Add(new Projectile { position = position, direction = direction.normalized, damage = damage, speed = speed, lifetime = lifetime, owner = owner });
    }

    void FixedUpdate()
    {
        foreach (Projectile projectile in projectiles.ToArray())
        {
            float step = projectile.speed * Time.fixedDeltaTime;
            Vector3 from = projectile.position;
            float left = step;
            while (Physics.Raycast(from, projectile.direction, out RaycastHit hit, left))
            {
                if (projectile.owner == null || hit.collider.gameObject != projectile.owner.gameObject)
                {
                    if (hit.collider.TryGetComponent(out Health health)) health.TakeDamage(projectile.damage);
                    projectiles.Remove(projectile);
                    break;
                }
                // Passed through the owner's own box: carry on from just inside it.
                from = hit.point + projectile.direction * 0.001f;
                left -= hit.distance + 0.001f;
            }
            projectile.position += projectile.direction * step;
            projectile.lifetime -= Time.fixedDeltaTime;
            if (projectile.lifetime <= 0) projectiles.Remove(projectile);
        }
    }

    /// <summary>
    /// The unit direction from shooter that meets a target moving at a constant velocity, or the direct direction when
    /// no such shot exists.
    /// </summary>
    public static Vector3 GetInterceptDirection(Vector3 shooter, Vector3 target, Vector3 targetVelocity, float projectileSpeed)
    {
        // |offset + velocity t| = speed t, solved for the earliest t > 0.
        Vector3 offset = target - shooter;
        float a = Vector3.Dot(targetVelocity, targetVelocity) - projectileSpeed * projectileSpeed;
        float b = 2 * Vector3.Dot(offset, targetVelocity);
        float c = Vector3.Dot(offset, offset);
        float time = -1;
        if (Mathf.Abs(a) < 1e-6f)
        {
            if (b < 0) time = -c / b;
        }
        else
        {
            float discriminant = b * b - 4 * a * c;
            if (discriminant >= 0)
            {
                float root = System.MathF.Sqrt(discriminant);
                float t1 = (-b - root) / (2 * a), t2 = (-b + root) / (2 * a);
                time = Mathf.Min(t1, t2) > 0 ? Mathf.Min(t1, t2) : System.MathF.Max(t1, t2);
            }
        }
        return (time > 0 ? offset + targetVelocity * time : offset).normalized;
    }
}
