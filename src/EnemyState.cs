/// <summary>
/// Lists four states; Loading is zero, so an unset field reads Loading.
/// </summary>
public enum EnemyState
{
    Loading,
    Idle,
    Attacking,
    Attacked
}
