/// <summary>
/// Names two sides, Friendly or Enemy; Friendly is the default, being zero.
/// </summary>
public enum EnemyParty
{
    Friendly,
    Enemy
}
