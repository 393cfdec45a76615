//物品面板状态：普通（just＝刚打开面板，同normal）、自动锻造、自动拆解
public enum ItemInfoPanelState
{
    normal,
    /// <summary>
    /// just shares the value 0 with normal, so the two compare equal.
    /// </summary>
    just = normal,
    auto_forge,
    auto_dissolve
}
