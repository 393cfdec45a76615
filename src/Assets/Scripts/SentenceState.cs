//当前句子的状态
public enum SentenceState
{
    /// <summary>
    /// Declared first, so readyToStart is the enum's default (zero) value.
    /// </summary>
    readyToStart,
    reading,
    wait
}
