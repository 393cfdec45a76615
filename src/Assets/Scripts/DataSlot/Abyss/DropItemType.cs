//掉落或偷取
public enum DropItemType
{
    /// <summary>
    /// drop is 0, the value of any unset field of this type.
    /// </summary>
    drop,
    steal
}
