/*
 * Holds a bag level, experience and a list of items as three parallel lists (id, level,
 * importance). A slot is built empty, copied from another slot, or parsed from XML or from a
 * comma/'#' string. DataStr writes the string form back out with an explicit importance field,
 * which the string constructor reads again. Parse failures set errorId to 1 instead of throwing,
 * and items parsed before the failure stay in the lists.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MapDataOfficialSlot
{
    public int bagLv;
    public int bagExp;
    public List<int> itemId;
    public List<int> itemLv;
    public List<int> isImportant;/*0 normal item * can't be miss no matter what*1=to be important* can be miss sometimes */
    public int errorId;//0=no error

    private void Init()
    {
        bagLv = 1;
        bagExp = 0;
        itemId = new List<int>();
        itemLv = new List<int>();
        isImportant = new List<int>();
        errorId = 0;
    }

    public MapDataOfficialSlot()
    {
        Init();
    }
    /// <summary>
    /// Copies values into new lists, so later edits to either slot's lists don't affect the other.
    /// The loop length follows mos.itemId, so the other two source lists must have at least that
    /// many entries.
    /// </summary>
    public MapDataOfficialSlot(MapDataOfficialSlot mos)
    {
        Init();
        bagLv = mos.bagLv;
        bagExp = mos.bagExp;
        for (int i = 1; i <= mos.itemId.Count; i++)
        {
            itemId.Add(mos.itemId[i - 1]);
            itemLv.Add(mos.itemLv[i - 1]);
            isImportant.Add(mos.isImportant[i - 1]);
        }
    }
    public MapDataOfficialSlot(string dataStr, bool isXML = false)
    {
        Init();
        if (isXML)
        {
            XmlDocument xl = new XmlDocument();
            try
            {
                xl.LoadXml(dataStr);
                // Items pair the i-th "id" element with the i-th "lv" element anywhere in the
                // document; importance always starts at 0 in this form.
                XmlNodeList mxl = xl.GetElementsByTagName("id");
                int length = mxl.Count;

                for (int i = 1; i <= length; i++)//start from 1 need -1
                {
                    itemId.Add(int.Parse((xl.GetElementsByTagName("id")[i - 1].InnerText)));
                    itemLv.Add(int.Parse(xl.GetElementsByTagName("lv")[i - 1].InnerText));
                    isImportant.Add(0);
                }
                // bagLv is required, and a missing element throws into the catch, while bagExp
                // falls back to 0.
                bagLv = int.Parse(xl.GetElementsByTagName("bagLv")[0].InnerText);
                if (xl.GetElementsByTagName("bagExp").Count > 0)
                {
                    bagExp = int.Parse(xl.GetElementsByTagName("bagExp")[0].InnerText);
                }
                else
                {
                    bagExp = 0;
                }
            }
            catch
            {
                Debug.Log("wrong official slot");
                errorId = 1;
            }
        }
        else
        {
            try
            {
                /*format=
                 * bagLv,bagExp
                     * ,id#lv
                     * ,id#lv
                     * ,id#lv
                     */
                string[] str = dataStr.Split(',');

                bagLv = int.Parse(str[0]);
                bagExp = int.Parse(str[1]);

                // Example: "44,0,29#44,25#39" splits into four parts, giving bagLv 44, bagExp 0,
                // n=2 and items (29,44) and (25,39).
                int n = str.Length - 2;
                for (int i = 1; i <= n; i++)
                {
                    string[] str2 = str[i + 1].Split('#');
                    itemId.Add(int.Parse(str2[0]));
                    itemLv.Add(int.Parse(str2[1]));
                    // A third '#' field sets importance; with only id#lv it defaults to 0.
                    if (str2.Length == 2)
                    {
                        isImportant.Add(0);
                    }
                    else
                    {
                        isImportant.Add(int.Parse(str2[2]));
                    }

                }
            }
            catch
            {
                Debug.Log("wrong official slot");
                errorId = 1;
            }
        }
    }

    /// <summary>
    /// Sum of all item levels; 0 when there are no items.
    /// </summary>
    public int ItemLevelSum
    {
        get
        {
            int sum = 0;
            for (int i = 1; i <= itemLv.Count; i++)
            {
                sum += itemLv[i - 1];
            }
            return sum;
        }
    }

    /// <summary>
    /// Always writes id#lv#importance, e.g. "44,0,29#44#0,25#39#0", which the string constructor
    /// parses back to the same values.
    /// </summary>
    public string DataStr
    {
        get
        {
            string str = "" + bagLv + "," + bagExp;
            for (int i = 1; i <= itemId.Count; i++)
            {
                str = str + "," + itemId[i - 1] + "#" + itemLv[i - 1] + "#" + isImportant[i - 1];
            }
            return str;
        }
    }

}
