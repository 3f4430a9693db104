/*
 * Draws an aiming laser from the gun's laser point each frame while it is switched on. The line
 * stops at the first hit on the default layer, and a light is placed at that spot. The line
 * renderer and the light are found on children and start hidden. LaserEnable only sets the flag,
 * so they appear on the next Update, while LaserDisable hides them at once.
 */
using UnityEngine;

public class LaserScript : MonoBehaviour
{
    public float maxDistance = 50f;
    private LineRenderer lr;
    private GunComponents gunComponents;

    private Light light;
    private bool laserOn;


    // Awake is called when the script instance is being loaded, runs before start (and before OnEnable)
    void Awake()
    {
        gunComponents = GetComponent<GunComponents>();
        lr = GetComponentInChildren<LineRenderer>();
        light = GetComponentInChildren<Light>();
        light.enabled = false;
        lr.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!laserOn) return;

        light.enabled = true;
        lr.enabled = true;
 
        Vector3 startPosition = gunComponents.Laserpoint.position;
        Vector3 direction = gunComponents.Laserpoint.forward;

        lr.SetPosition(0, startPosition);


        // Hits on any layer other than 0 (Default) go to the else branch, so the beam draws at
        // full length and the light is hidden.
        if (Physics.Raycast(startPosition, direction, out RaycastHit hit, maxDistance) && hit.collider.gameObject.layer == 0)
        {
            // Draw until hitting the wall
            lr.SetPosition(1, hit.point);

            light.enabled = true;
            // The light is pulled back 0.01 units toward the gun so it sits just in front of the
            // hit surface, not inside it.
            light.transform.position = hit.point - direction * .01f;
        }
        else
        {
            // Nothing hit, extend the laser for maxDistance
            lr.SetPosition(1, startPosition + (direction * maxDistance));
            light.enabled = false;
        }
    }

    public void SetLaser(bool state)
    {
        laserOn = state;
        if (laserOn)
        {
            LaserEnable();
        }
        else
        {
            LaserDisable();
        }
    }

    public bool GetLaserState()
    {
        return laserOn;
    }
    public void LaserEnable()
    {
        laserOn = true;
    }
    public void LaserDisable()
    {
        light.enabled = false;
        lr.enabled = false;
        laserOn = false;
    }
}
