//深渊关卡天气属性：值来自地图数据stage的sceneAttri
public enum AbyssSceneAttributeType
{
    /// <summary>
    /// Values start at 1 and must match the sceneAttri numbers in stage data.
    /// </summary>
    hot = 1,
    cold = 2,
    stone = 3,
    water = 4
}
