//物品面板状态：普通、自动锻造、自动拆解、刚打开自动面板
public enum ItemInfoPanelState
{
    normal,
    just,
    auto_forge,
    auto_dissolve
}
