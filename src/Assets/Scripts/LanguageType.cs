//语系：名字用于拼数据文件名，值用于索引字体缩放
public enum LanguageType
{
    /// <summary>
    /// This is the only member, and its value 0 is also the default.
    /// </summary>
    chinese = 0
}
