//物品面板特效
public enum ParticleEffectsType
{
    /// <summary>
    /// Implicit values in declaration order: forge is 0 and dissolve is 1.
    /// </summary>
    forge,
    dissolve
}
