/*
 * Holds an abyss start layout and converts it to and from a comma-separated string: version, hero,
 * level, money, then the items joined by '|', each one written and read by DataItem. The string
 * constructor reads the same layout that DataStr writes.
 */
using System.Collections.Generic;

/// <summary>
/// 深渊开局布局：旅人、等级、金钱、背包物品，存为 abyss_start_layout_id
/// </summary>
public class DataBagLayout {
    public int heroId;
    public int lv;
    public int money;
    public int layoutVersion;
    public List<DataItem> item = new List<DataItem>();

    public DataBagLayout() {
    }
    /// <summary>
    /// 读存档：版本,旅人id,等级,金钱,物品1|物品2|…
    /// </summary>
    public DataBagLayout(string dataStr) {
        string[] s = dataStr.Split(',');
        layoutVersion = int.Parse(s[0]);
        heroId = int.Parse(s[1]);
        lv = int.Parse(s[2]);
        money = int.Parse(s[3]);
        // The string needs at least five comma-separated fields; with fewer, s[4] throws.
        List<string> itemStrList = MyStrFunc.GetSplitStringByChar(s[4], '|');
        for (int i = 1; i <= itemStrList.Count; i++) {
            item.Add(new DataItem(itemStrList[i - 1]));
        }
    }
    public string DataStr {
        get {
            // With no items the string ends in a comma, e.g. "1,3,5,200,".
            string result = layoutVersion + "," + heroId + "," + lv + "," + money + ",";
            for (int i = 1; i <= item.Count; i++) {
                result += item[i - 1].DataStr;
                if (i < item.Count) {
                    result += "|";
                }
            }
            return result;
        }
    }
}
