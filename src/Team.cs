/// <summary>
/// An Actor's side; the enemy query selects actors whose Team differs.
/// </summary>
public enum Team
{
    Player,
    Enemy
}
