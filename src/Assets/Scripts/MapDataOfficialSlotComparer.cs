/*
 * Orders official bag slots from worse to better, so an ascending sort puts the best slot last.
 * Bag level decides first, bag exp breaks ties, then item level sum.
 */
using System.Collections.Generic;

/// <summary>
/// 官方背包存档的比较：先比背包等级，再比背包经验，再比物品等级和；小于0表示前者更差
/// </summary>
public class MapDataOfficialSlotComparer : IComparer<MapDataOfficialSlot>
{
    public int Compare(MapDataOfficialSlot x, MapDataOfficialSlot y)
    {
        if (x.bagLv != y.bagLv)
        {
            return x.bagLv.CompareTo(y.bagLv);
        }
        if (x.bagExp != y.bagExp)
        {
            return x.bagExp.CompareTo(y.bagExp);
        }
        return x.ItemLevelSum.CompareTo(y.ItemLevelSum);
    }
}
