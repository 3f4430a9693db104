using System.Collections;
using Mirror;
using UnityEngine;

public class PlayerCamera : NetworkBehaviour
{
    [SerializeField] private Transform cameraTransform;

    private Quaternion restRotation;
    private Coroutine shaking;

    void Awake()
    {
        restRotation = cameraTransform.localRotation;
    }

    /// <summary>
    /// Shakes the owner's camera: it swings up to amplitude degrees at frequency swings per second for duration
    /// seconds, then eases back to rest over recoveryTime seconds.
    /// </summary>
    [TargetRpc]
    public void ShakeScreen(NetworkConnection target, float amplitude, float frequency, float duration, float recoveryTime)
    {
        if (shaking != null) StopCoroutine(shaking);
        shaking = StartCoroutine(Shake(amplitude, frequency, duration, recoveryTime));
    }

    private IEnumerator Shake(float amplitude, float frequency, float duration, float recoveryTime)
    {
        float start = Time.time;
        for (float t = 0; t < duration + recoveryTime; t = Time.time - start)
        {
            float fade = t < duration ? 1 : 1 - (t - duration) / recoveryTime;
            float swing = amplitude * fade * System.MathF.Cos(2 * System.MathF.PI * frequency * t);
            cameraTransform.localRotation = restRotation * Quaternion.Euler(-swing, swing / 2, 0);
            yield return null;
        }
        cameraTransform.localRotation = restRotation;
        shaking = null;
    }
}
