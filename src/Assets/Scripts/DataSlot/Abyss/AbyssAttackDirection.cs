//攻击方向
public enum AbyssAttackDirection
{
    /// <summary>
    /// HeroToMonster is 0, the value of any unset field of this type.
    /// </summary>
    HeroToMonster,
    MonsterToHero
}
