/*
 * These xUnit tests check turret targeting, the actor field-of-view query, projectile intercept
 * aiming and the Health component. Each test gets its own Scene, because xUnit builds a new class
 * instance per test. Some tests start the host and advance time with Host.Run; others call
 * ActorManager, ProjectileManager or Health directly.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Host;

public class TurretTests
{
    readonly Scene scene = new Scene();
    Health PlayerHealth => scene.Player.GetComponent<Health>();

    [Fact]
    public void TurretFindsThePlayerAndItsBulletsLowerItsHealth()
    {
        scene.StartHost();
        Run(2);
        // After two seconds the player must have lost between 5 and 50 health, so at least one
        // bullet has landed.
        Assert.InRange(PlayerHealth.currentHealth, 50, 95);
        // The turret's first child must end up yawed to 180 degrees.
        Assert.Equal(180, Children(scene.Turret.transform)[0].eulerAngles.y, 1);
    }

    [Fact]
    public void AWallBetweenHidesThePlayer()
    {
        // A box collider at (0, 1, 5) is placed before the host starts, and the player must finish
        // at full health.
        new GameObject("Cover").AddComponent<BoxCollider>().transform.position = new Vector3(0, 1, 5);
        scene.StartHost();
        Run(2);
        Assert.Equal(100, PlayerHealth.currentHealth);
    }

    static Actor At(float x, float z, Team team)
    {
        Actor actor = new GameObject("Unit").AddComponent<Actor>();
        actor.Team = team;
        // Offsets are measured from x = 100, the same origin passed to the field-of-view query.
        actor.transform.position = new Vector3(100 + x, 0, z);
        return actor;
    }

    [Fact]
    public void EnemiesWithinFOV_AreOtherTeam_InRadius_InTheCone_NearestFirst()
    {
        Actor far = At(0, 5, Team.Player), near = At(1, 2, Team.Player);
        At(0, 3, Team.Enemy);
        At(0, 15, Team.Player);
        At(5, 1, Team.Player);
        At(0, -3, Team.Player);
        // Facing 0 with radius 10 and a 90-degree cone, the query keeps near (distance about 2.24)
        // and far (distance 5), nearest first. It drops the Enemy-team actor, the one at distance
        // 15, the one at (5, 1) about 79 degrees off-axis, and the one behind.
        var found = ActorManager.Instance.GetEnemiesWithinFOV(new Vector3(100, 0, 0), 0, Team.Enemy, 10, 90);
        Assert.Equal(new[] { near, far }, found);
        // Facing 270, only the actor at (-4, 0) qualifies, because every other actor has a
        // non-negative x offset.
        Assert.Equal(new[] { At(-4, 0, Team.Player) }, ActorManager.Instance.GetEnemiesWithinFOV(new Vector3(100, 0, 0), 270, Team.Enemy, 10, 90));
    }

    [Fact]
    public void InterceptLeadsAMovingTarget_OrAimsDirectlyWhenNoShotMeetsIt()
    {
        Vector3 velocity = new Vector3(3, 0, 0), target = new Vector3(0, 0, 10);
        Vector3 direction = ProjectileManager.GetInterceptDirection(Vector3.zero, target, velocity, 10);
        // The shot closes the z gap at 10 × direction.z, so this is the flight time. For velocity
        // (3, 0, 0), direction.x must be 0.3, which gives direction.z ≈ 0.954 and time ≈ 1.048.
        float time = 10 / direction.z / 10;
        Assert.Equal(0, (direction * 10 * time - (target + velocity * time)).magnitude, 3);
        // A target receding at 20, faster than the shot's speed of 10, can't be met, so the
        // expected result is straight at it.
        Assert.Equal(Vector3.forward, ProjectileManager.GetInterceptDirection(Vector3.zero, target, new Vector3(0, 0, 20), 10));
    }

    [Fact]
    public void DamageClampsAtZero_DeathFiresOnce_HealIsCappedAndDoesNotRevive()
    {
        scene.StartHost();
        Health health = scene.Turret.GetComponent<Health>();
        int damaged = 0, deaths = 0;
        // Fresh events make both counters start from the component's first call.
        health.OnTakeDamage = new UnityEngine.Events.UnityEvent<int>();
        health.OnTakeDamage.AddListener(_ => damaged++);
        health.OnDeath = new UnityEngine.Events.UnityEvent();
        health.OnDeath.AddListener(() => deaths++);
        health.TakeDamage(30);
        health.Heal(50);
        Assert.Equal(100, health.currentHealth);
        health.TakeDamage(500);
        health.TakeDamage(10);
        health.Heal(50);
        // 30 damage and a 50 heal cap health at 100. The 500 hit clamps it to 0 and fires death
        // once. The later 10 damage and 50 heal change nothing, so damaged stays at 2.
        Assert.Equal((0, 2, 1, true), (health.currentHealth, damaged, deaths, health.IsDead));
    }
}
