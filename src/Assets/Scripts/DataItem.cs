/*
 * Holds one item instance as id, level, in-level experience, bag cell and generate timer, and
 * derives everything else from item table row id-1 and the level. It round-trips through a
 * #-separated save string. Upgrade, Fade and FadeLevel carry experience across level boundaries
 * using the table's per-level need, and prices come from that same need. Id 0 yields a fresh empty
 * definition instead of a table row.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品实例：背包格、商店货物、深渊角色的装备、随身物品、增益与减益
/// 数值都由物品表 MapDataLib.mdItemLib.item[id - 1] 与等级算出
/// </summary>
public class DataItem
{
    public int id;
    public int lv;
    /// <summary>
    /// 当前等级内的经验（进度、耐久）
    /// </summary>
    public int exp;
    /// <summary>
    /// 背包格位置 1~16
    /// </summary>
    public int pId;
    /// <summary>
    /// 生成计时（生成药剂、复制、啃咬）
    /// </summary>
    public float generateCD;

    public DataItem(int newId, int newLv, int newExp, int newPId, float newGenerateCD = 0f)
    {
        id = newId;
        lv = newLv;
        exp = newExp;
        pId = newPId;
        generateCD = newGenerateCD;
    }
    public DataItem(DataItem di)
    {
        id = di.id;
        lv = di.lv;
        exp = di.exp;
        pId = di.pId;
        generateCD = di.generateCD;
    }
    /// <summary>
    /// 读存档：id#lv#exp#pId#generateCD
    /// </summary>
    public DataItem(string dataStr)
    {
        string[] s = dataStr.Split('#');
        id = int.Parse(s[0]);
        lv = int.Parse(s[1]);
        exp = int.Parse(s[2]);
        pId = int.Parse(s[3]);
        generateCD = float.Parse(s[4]);
    }
    public string DataStr
    {
        // Fields are written in the order the string constructor reads them.
        get { return id + "#" + lv + "#" + exp + "#" + pId + "#" + generateCD; }
    }

    /// <summary>
    /// 物品定义；id为0是空的装备位，没有定义（不是武器、没有名字和属性）
    /// </summary>
    MapDataItem Data
    {
        get
        {
            if (id == 0)
            {
                return new MapDataItem();
            }
            return MapDataLib.mdItemLib.item[id - 1];
        }
    }
    public string Name
    {
        get { return Data.name; }
    }
    public string NameWithLv
    {
        get { return SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", lv.ToString()) + Name; }
    }
    public string Desc
    {
        get { return Data.desc; }
    }
    public List<AttributeType> AttriTypeList
    {
        get { return Data.attriTypeList; }
    }
    /// <summary>
    /// 该属性按当前等级算出的各个值（属性系数里用,分开的每一项），没有该属性则为0
    /// </summary>
    public List<int> GetValueByAttribute(AttributeType type)
    {
        List<int> result = new List<int>();
        // Attribute k's coefficient groups sit at the same index k in attriFuncCoefList, and each
        // group yields one value at the current level.
        int k = Data.attriTypeList.IndexOf(type);
        if (k < 0)
        {
            // A missing attribute still yields exactly one entry.
            result.Add(0);
            return result;
        }
        List<List<float>> coefs = Data.attriFuncCoefList[k];
        for (int i = 1; i <= coefs.Count; i++)
        {
            result.Add(MyMathf.GetFuncValueByCoefAndLv(coefs[i - 1], lv));
        }
        return result;
    }

    /// <summary>
    /// 升到下一级所需经验
    /// </summary>
    public int ExpMax
    {
        get { return MapDataLib.mdItemLib.GetExpNeedByLv(lv); }
    }
    public float ExpPct
    {
        get { return exp * 1f / ExpMax; }
    }
    /// <summary>
    /// 加经验并升级（增益、减益、修理装备），0级的物品先到1级
    /// </summary>
    public void Upgrade(int addExp)
    {
        if (addExp <= 0)
        {
            return;
        }
        // A level-0 item is raised to 1 before exp is added, so level 1's need applies first.
        if (lv < 1)
        {
            lv = 1;
        }
        exp += addExp;
        // ExpMax is re-read after each level change. Example with level 1 needing 100 and level 2
        // needing 150: lv 1 exp 90 plus 200 gives exp 290, then lv 2 exp 190, then lv 3 exp 40. At
        // MaxItemLv the loop stops and surplus exp stays.
        while (exp >= ExpMax && lv < MapDataItemLib.MaxItemLv)
        {
            exp -= ExpMax;
            lv++;
        }
    }
    /// <summary>
    /// 减经验并降级，耗尽则为0级
    /// </summary>
    public void Fade(int fadeExp)
    {
        exp -= fadeExp;
        // Each level given back refills exp with the lower level's need. Example: lv 3 exp 10
        // fading 60, with level 2 needing 150, goes to exp -50 and ends at lv 2 exp 100.
        while (exp < 0)
        {
            lv--;
            // Dropping below level 1 zeroes both values, so any remaining deficit is discarded.
            if (lv < 1)
            {
                lv = 0;
                exp = 0;
                break;
            }
            exp += ExpMax;
        }
    }
    /// <summary>
    /// 直接降低等级（卷轴每层消耗）
    /// </summary>
    public void FadeLevel(int levels)
    {
        lv = Mathf.Max(0, lv - levels);
        // Keeps exp below the new level's need (and at least 0), so the item is never left holding
        // enough exp for a level-up.
        exp = Mathf.Min(exp, Mathf.Max(0, ExpMax - 1));
    }

    /// <summary>
    /// 箭袋里还有箭时为其等级，非箭袋为0
    /// </summary>
    public int ArrowCount
    {
        get
        {
            if (Data.IsArrowBag)
            {
                return lv;
            }
            return 0;
        }
    }
    /// <summary>
    /// 射一箭，消耗箭袋系数的经验
    /// </summary>
    public void UseArrow()
    {
        Fade(Data.arrowFade);
    }

    /// <summary>
    /// 生成间隔秒数：生成类属性的最后一个值
    /// </summary>
    public float MaxGenerateCD
    {
        get
        {
            // These are checked in this order; the first attribute the item has decides, and the
            // last value of that attribute is the interval.
            List<AttributeType> generateTypes = new List<AttributeType> { AttributeType.generatePotion, AttributeType.copyItem, AttributeType.attack_unit_atk_value, AttributeType.attack_target_unit_atk_value };
            for (int i = 1; i <= generateTypes.Count; i++)
            {
                if (AttriTypeList.Contains(generateTypes[i - 1]))
                {
                    List<int> values = GetValueByAttribute(generateTypes[i - 1]);
                    return values[values.Count - 1];
                }
            }
            return 0f;
        }
    }
    public float GeneratePct
    {
        get { return generateCD / MaxGenerateCD; }
    }

    public int WeaponTypeInt
    {
        get { return Data.WeaponTypeInt; }
    }
    public int EquipTypeInt
    {
        get { return Data.EquipTypeInt; }
    }
    public int IsLive
    {
        get { return Data.isLive; }
    }
    public bool IsThrowItem
    {
        get { return Data.IsThrowItem; }
    }
    public bool IsFoodOrPotion
    {
        get { return Data.IsFoodOrPotion; }
    }
    public bool IsFood
    {
        get { return Data.IsFood; }
    }
    public bool IsStoneItem
    {
        get { return Data.IsStoneItem; }
    }
    public int ThrowLevel
    {
        get { return Data.ThrowLevel; }
    }

    /// <summary>
    /// 价格系数：低于0.1为垃圾，低于0.99为次品，高于1.01为好货
    /// </summary>
    public float PriceCoef
    {
        get { return Data.basicPriceCoef; }
    }
    /// <summary>
    /// 买价：该等级升级所需经验乘价格系数
    /// </summary>
    public int Price
    {
        // Example: a need of 200 with coefficient 1.5 gives a price of 300, and SellPrice gives
        // 150.
        get { return Mathf.RoundToInt(ExpMax * PriceCoef); }
    }
    /// <summary>
    /// 卖价：买价的一半
    /// </summary>
    public int SellPrice
    {
        get { return Mathf.RoundToInt(Price * 0.5f); }
    }

    /// <summary>
    /// 当前背包限制的最高等级
    /// </summary>
    public int CurrentMaxLevel
    {
        get { return GameSlot.dataBag.EvolveItemMaxLevel; }
    }
    public bool CanForge
    {
        get { return lv < CurrentMaxLevel; }
    }
}
