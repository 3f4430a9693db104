using UnityEngine;

public class GunData : ScriptableObject
{
    public GameObject Gun_Prefab;
    public int Clip_Size;
    public bool IsAutomatic;
    public float Fire_Rate; // shots per second
    public int Bullet_Count; // projectiles per shot
    public float Accuracy; // full spread angle in degrees
    public int Bullet_Damage;
    public float Bullet_Speed;
    public float Bullet_Range;
    public float Reload_Time;
    public AmmoType AmmoType;
    public ProjectilePresetType ProjectilePresetType;
}
