//游戏模式：故事模式为0（城市背景只在0时动）；main/normal/surface/storyAndAction都是故事模式的别名
public enum PlayMode
{
    story = 0,
    /// <summary>
    /// These aliases all equal 0, so a value converted back to a name cannot tell them apart.
    /// </summary>
    main = story,
    normal = story,
    surface = story,
    storyAndAction = story,
    abyss = 1,
    abyss_setting = 2
}
