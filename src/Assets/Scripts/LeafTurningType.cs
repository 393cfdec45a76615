//翻页树叶动画方式
public enum LeafTurningType
{
    /// <summary>
    /// With no explicit values, swirlOutside is 0 and the default, and moveToRight is 1.
    /// </summary>
    swirlOutside,
    moveToRight
}
