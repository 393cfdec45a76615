//句子显示方式：值与剧情句子类型sentenceType比较，3为先显示说话人的正文段落
public enum SentenceDisplayType
{
    /// <summary>
    /// This is the only member, so the default value 0 has no name.
    /// </summary>
    real_sentences = 3
}
