//现在能投向哪一方
public enum ThrowTargetType
{
    /// <summary>
    /// none is 0, so an unset field means no throw target.
    /// </summary>
    none,
    self,
    enemy
}
