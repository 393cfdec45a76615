//清除剧情节点进度的原因
public enum ClearStoryKnotsType
{
    /// <summary>
    /// newApp is 0, the value of any unset field of this type.
    /// </summary>
    newApp,
    ClearAfterWrongData,
    ManualClear
}
