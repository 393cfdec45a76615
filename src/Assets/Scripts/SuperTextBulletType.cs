//飘字动画类型
public enum SuperTextBulletType
{
    normal,
    drop,
    fly_by,
    /// <summary>
    /// Show turns rise into normal before the animation starts.
    /// </summary>
    rise
}
