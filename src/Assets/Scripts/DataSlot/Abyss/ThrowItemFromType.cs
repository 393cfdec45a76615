//投掷或食用的物品来自哪里
public enum ThrowItemFromType
{
    /// <summary>
    /// bag is 0, the value of any unset field of this type.
    /// </summary>
    bag,
    self,
    enemy
}
