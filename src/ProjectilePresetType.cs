/// <summary>
/// Projectile looks; flight ignores it, and every gun here uses LightBullet.
/// </summary>
public enum ProjectilePresetType
{
    LightBullet
}
