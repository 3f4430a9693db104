using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class Turret : NetworkBehaviour
{

    [SerializeField] private Transform Firepoint; // empty child of turret "head mesh"
    [SerializeField] private Transform HeadRotationTransform; // parent only rotates on X axis

    [SerializeField] private float DetectionRadius = 30f;
    [Range(0f, 360f)] [SerializeField] private float DetectionFOV = 90f; // full angle, used to draw the cone gizmo
    [Range(0f, 2f)] [SerializeField] private float LeadBias = 1f;
    [Range(0f, 360f)] [SerializeField] private float IdleSeekingAngleSweep = 45f;
    [SerializeField] private float IdleRotationSpeed = 10f;
    [SerializeField] private float HeadAngleShootThreshold = 1f; // how many deg close head should be to the target to be able to shoot
    [SerializeField] private float AttackRotationSpeed = 1f; // how many deg per second head can rotate during attacking
    [SerializeField] private float NoTargetDetectionCooldown = 0.5f;
    [SerializeField] private float NewTargetDetectionCooldown = 2f;
    [SerializeField] private GunData gun;

    [SyncVar]
    private float headAngle; // networked y rotation of HeadRotationTransform

    private Vector3 targetVelocity = Vector3.zero;

    private float targetHeadAngle;

    private Actor target; // if actively tracking another actor
    private Actor actor; // own
    private Vector3? lastTargetPosition;
    private float lastTargetDetectionTime;
    private float lastNewTargetDetectionTime;

    private float lastFireTime;

    void Awake()
    {
        actor = GetComponent<Actor>();
    }
    [Client]
    void Update()
    {
        // Only yaw comes from the synced headAngle; x and z are kept so local tilt on the head is
        // not overwritten.
        HeadRotationTransform.localEulerAngles = new Vector3(HeadRotationTransform.localEulerAngles.x, headAngle, HeadRotationTransform.localEulerAngles.z);
    }

    [Server]
    void FixedUpdate()
    {
        if (target == null)
        {
            lastTargetPosition = null;
            // Idle sweep is driven by Time.time, so it stays centred on zero and runs from
            // -IdleSeekingAngleSweep/2 to +IdleSeekingAngleSweep/2; e.g. sweep 45 gives
            // -22.5..22.5 degrees.
            headAngle = Mathf.PingPong(Time.time * IdleRotationSpeed, IdleSeekingAngleSweep) - IdleSeekingAngleSweep / 2;

            if (Time.time - lastTargetDetectionTime > NoTargetDetectionCooldown)
            {
                GetNewTarget();
                lastTargetDetectionTime = Time.time;
            }
        }
        else
        {
            Vector3 desiredDir;
            if (lastTargetPosition == null)
            {
                // seek instantly without prev position available
                desiredDir = target.transform.position - HeadRotationTransform.position;
            }
            else
            {
                // Needs the previous FixedUpdate position, so the first tracked tick aims straight
                // at the target and leading starts on the second tick.
                targetVelocity = (target.transform.position - lastTargetPosition.Value) / Time.fixedDeltaTime; // estimate speed of target using previous and current position (not true speed since fixedDeltaTime not equal to actual physics update time)
                Vector3 directDir = target.transform.position - HeadRotationTransform.position;
                Vector3 predictedDir = ProjectileManager.GetInterceptDirection(transform.position, target.transform.position, targetVelocity, gun.Bullet_Speed);
                // LeadBias 0 aims directly, 1 aims at the intercept point, and values up to 2
                // extrapolate past it.
                desiredDir = Vector3.Slerp(directDir, predictedDir, LeadBias).normalized;
                
            }
            Vector3 localDir = transform.InverseTransformDirection(desiredDir);
            // Yaw relative to the turret body, with 0 along local forward and positive toward
            // local +x, matching how headAngle is applied in Update.
            targetHeadAngle = Mathf.Atan2(localDir.x, localDir.z) * Mathf.Rad2Deg;

            // DeltaAngle wraps to -180..180, so the head turns the short way; e.g. from 170 to
            // -170 it is +20, not -340.
            float headAngleDiff = Mathf.DeltaAngle(headAngle, targetHeadAngle);

            // Firing is checked before this tick's rotation, so it uses the angle left from the
            // previous tick.
            if (Mathf.Abs(headAngleDiff) <= HeadAngleShootThreshold)
            {
                FireAtTarget();
            }

            if (Mathf.Abs(headAngleDiff) > 0.01)
            {
                // Clamped so one step never overshoots; e.g. diff 0.3 with a step limit of 0.02
                // moves 0.02, and diff 0.01 moves just 0.01.
                float rotateAmount = Mathf.Sign(headAngleDiff) * Mathf.Min(Mathf.Abs(headAngleDiff), AttackRotationSpeed * Time.fixedDeltaTime); // if rotate amount would be greater than diff, would end up going past target
                headAngle = headAngle + rotateAmount;
            }

            // Stored after aiming so the next tick's velocity estimate spans exactly one fixed
            // step.
            lastTargetPosition = target.transform.position;
            if (Time.time - lastNewTargetDetectionTime > NewTargetDetectionCooldown)
            {
                // Every NewTargetDetectionCooldown seconds the target is re-picked from the FOV
                // list, which can switch it or clear it to null if it is no longer visible.
                GetNewTarget(); // keep checking targets so that can switch to a closer visible target
                lastNewTargetDetectionTime = Time.time;
            }
        }
    }

    [Server]
    void FireAtTarget()
    {
        // Minimum interval is 1 / Fire_Rate seconds; e.g. Fire_Rate 4 allows one volley per 0.25
        // s.
        if (Time.time < lastFireTime + (1f / gun.Fire_Rate))
            return;

        if (Firepoint)
        {
            for (int i = 0; i < gun.Bullet_Count; i++)
            {
                // Spread is a uniform yaw within ±Accuracy/2 around Firepoint.forward; e.g.
                // Accuracy 10 gives -5..5 degrees per bullet.
                float shotYaw = gun.Accuracy == 0 ? 0 : UnityEngine.Random.Range(-gun.Accuracy / 2, gun.Accuracy / 2); //rand number centered around 0 eular angle
                Vector3 dir = Quaternion.Euler(0, shotYaw, 0) * Firepoint.forward;

                ProjectileManager.Instance.SpawnProjectile(ProjectilePresetType.LightBullet, Firepoint.position, dir, gun.Bullet_Damage, gun.Bullet_Speed, 5f, actor);
            }
        }

        // Set even when Firepoint is missing, so the cooldown still runs although nothing spawned.
        lastFireTime = Time.time;
    }

    [Server]
    void GetNewTarget()
    {
        // The cone is centred on the body yaw plus the synced head angle, so the search follows
        // where the head is currently looking.
        List<Actor> enemies = ActorManager.Instance.GetEnemiesWithinFOV(Firepoint.position, transform.eulerAngles.y + headAngle, actor.Team, DetectionRadius, DetectionFOV);

        foreach (Actor enemy in enemies)
        {
            Vector3 direction = (enemy.transform.position - Firepoint.position);
            // Line of sight: the enemy counts only if the first collider the ray hits belongs to
            // that enemy's own Actor, so cover or another unit in between blocks it.
            if (Physics.Raycast(Firepoint.position, direction, out RaycastHit hit, DetectionRadius))
            {
                if (hit.collider.gameObject.GetComponent<Actor>() == enemy)
                {
                    // A new target has no previous position, so no lead is taken from the old one.
                    if (target != enemy) lastTargetPosition = null;
                    target = enemy;

                    return;
                }
            }
        }

        // Reached only when no enemy passes the line-of-sight check, so the current target is
        // dropped and the turret goes back to idle sweeping.
        target = null;
    }
    void OnDrawGizmos()
    {
        // draw range radius
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(Firepoint.position, DetectionRadius);

        // FOV cone boundaries
        Gizmos.color = new Color(1, 1, 0, 0.2f);
        // Uses Firepoint yaw, while targeting uses body yaw plus headAngle, so the drawn cone can
        // differ from the searched one.
        var forward = Quaternion.Euler(0, Firepoint.eulerAngles.y, 0) * Vector3.forward; // only y component so that boundary does not tilt with the firepoint
        var leftRayRotation = Quaternion.AngleAxis(-DetectionFOV / 2, Vector3.up);
        var rightRayRotation = Quaternion.AngleAxis(DetectionFOV / 2, Vector3.up);
        var leftRayDirection = leftRayRotation * forward * DetectionRadius;
        var rightRayDirection = rightRayRotation * forward * DetectionRadius;
        Gizmos.DrawRay(Firepoint.position, leftRayDirection);
        Gizmos.DrawRay(Firepoint.position, rightRayDirection);


        const int arcSegments = 20;
        Vector3 previousPoint = Firepoint.position + leftRayDirection;

        for (int i = 1; i <= arcSegments; i++)
        {
            float t = (float)i / arcSegments;
            float angle = Mathf.Lerp(-DetectionFOV / 2f, DetectionFOV / 2f, t);

            var rotation = Quaternion.AngleAxis(angle, Vector3.up);
            var direction = rotation * forward;
            Vector3 endPoint = Firepoint.position + direction * DetectionRadius;

            Gizmos.DrawLine(previousPoint, endPoint);
            previousPoint = endPoint;
        }
    }
}
