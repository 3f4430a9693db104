/// <summary>
/// Ammo kinds; AmmoInventory indexes its amounts array by each value's number.
/// </summary>
public enum AmmoType
{
    Light,
    Medium,
    Heavy,
    Shells
}
