//合成方式按钮：pair按点击的上下半格决定，其余先合成或先喂养
public enum CombineBtnMode
{
    /// <summary>
    /// The values run 0 to 2, so an unset field reads as pair.
    /// </summary>
    pair = 0,
    combine_first = 1,
    feed_first = 2
}
