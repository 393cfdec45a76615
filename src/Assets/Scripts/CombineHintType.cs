//配方提示类型：值来自combineTable第4列，名字同时是语言包的键
public enum CombineHintType
{
    /// <summary>
    /// A table number other than 0 or 1 casts to an unnamed value.
    /// </summary>
    none = 0,
    combine = 1
}
