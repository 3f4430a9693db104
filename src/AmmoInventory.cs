/// <summary>
/// Reserve rounds per AmmoType, starting at 0. A struct with an array so Mirror can sync it; the bool is only there
/// because the struct needs a constructor with a parameter.
/// </summary>
[System.Serializable]
public struct AmmoInventory
{
    public int[] amounts;

    public AmmoInventory(bool _)
    {
        amounts = new int[System.Enum.GetValues(typeof(AmmoType)).Length];
    }

    public void AddAmmo(AmmoType type, int amount) => amounts[(int)type] += amount;

    public int GetAmmo(AmmoType type) => amounts[(int)type];

    public void ConsumeAmmo(AmmoType type, int amount) => amounts[(int)type] -= amount;
}
