/*
 * Holds one item parsed from a comma-separated row and answers questions about what kind of item
 * it is. LoadData fills the fields, splitting the attribute numbers into attriTypeList and the
 * coefficient text into a three-level float list. MapDataItemLib sets throwPowerCoef and arrowFade
 * afterwards, once all rows are loaded. The food, potion, poison, stone and trap checks read
 * attriTypeList. The weapon and body-slot checks read id ranges from the static
 * MapDataLib.mdItemLib, so that library must be loaded before they are called. OutputStr writes
 * the columns back in the same order LoadData reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[Serializable]    
public class MapDataItem   
{
    public int id;
    public string name = "";
    public string desc = "";
    public string attriTypeStr = "";
    public string attriFuncCoefStr = "";
    public List<AttributeType> attriTypeList = new List<AttributeType>();
    /// <summary>
    /// Built from attriFuncCoefStr split on '|', ',' and '#'. attriFuncCoefListOutputStr needs
    /// every innermost list to hold at least four values.
    /// </summary>
    public List<List<List<float>>> attriFuncCoefList = new List<List<List<float>>>();
    public string barColorStr = "";
    public string numColorStr = "";
    public Color barColor = Color.black;
    public Color numColor = Color.black;
    public float basicPriceCoef;
    /// <summary>
    /// True for poisons and for anything IsFoodOrPotion accepts. ThrowLevel checks this first, so
    /// these items always get throw level 1.
    /// </summary>
    public bool IsInstantItem
    {
        get
        {
            if (IsPoisonItem || IsFoodOrPotion) return true;
            return false;
        }
    }
    public bool IsFoodOrPotion
    {
        get
        {
            if (IsFood || IsCurePotion || IsBuffPotion || IsFixPotion) return true;
            return false;
        }
    }
    /// <summary>
    /// Arrow bags are never food, even with a food attribute. arrowFade stays 0 until
    /// MapDataItemLib assigns it after loading, so until then this reads only the attributes.
    /// add_hp_generate_exp makes an item count as both food and buff potion.
    /// </summary>
    public bool IsFood
    {
        get
        {
            if (!IsArrowBag)
            {
                if (attriTypeList.Contains(AttributeType.potion_food_recover) || attriTypeList.Contains(AttributeType.add_hp_generate_exp))
                    return true;
                
            }
            return false;
        }
    }
    public bool IsCurePotion
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.hot_potion_cure_exp) || attriTypeList.Contains(AttributeType.cold_potion_cure_exp) || attriTypeList.Contains(AttributeType.erosion_add_protect_exp))
                return true;
            return false;
        }
    }
    public bool IsFixPotion
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.fix_worst_equipment)) return true;
            return false;
        }
    }
    public bool IsBuffPotion
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.add_atk_buff_exp)
                || attriTypeList.Contains(AttributeType.add_hp_generate_exp) || attriTypeList.Contains(AttributeType.add_abyss_exp_bonus_buff_exp)
                || attriTypeList.Contains(AttributeType.add_hpmax_buff_exp)) return true;
            return false;
        }
    }
    public bool IsPoisonItem
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.hot_poison_lv) || attriTypeList.Contains(AttributeType.cold_poison_lv) || attriTypeList.Contains(AttributeType.erosion_poison_exp))
                return true;
            return false;
        }
    }
    public bool IsStoneItem
    {
        get
        {
            if (
                attriTypeList.Contains(AttributeType.stone) ||
                attriTypeList.Contains(AttributeType.jewel)
                ) return true;
            return false;
        }
    }
    public bool IsTrap
    {
        get
        {
            if (
                attriTypeList.Contains(AttributeType.trap)
                ) return true;
            return false;
        }
    }
    public bool IsThrowItem
    {
        get
        {
            if (IsStoneItem || IsPoisonItem || IsTrap ) return true;
            return false;
        }
    }
    /// <summary>
    /// Returns 0 for non-weapons. Otherwise it returns 1 to 3 for the first of the first three
    /// weaponIdRangeList entries that contains the id, and 4 when none does. This needs at least
    /// three weapon range entries.
    /// </summary>
    public int WeaponTypeInt
    {
        get
        {
            if (IsWeapon)
            {
                if (MapDataLib.mdItemLib.weaponIdRangeList[0].Contains(id)) return 1;
                if (MapDataLib.mdItemLib.weaponIdRangeList[1].Contains(id)) return 2;
                if (MapDataLib.mdItemLib.weaponIdRangeList[2].Contains(id)) return 3;
                return 4;
            }
            return 0;
        }
    }
    /// <summary>
    /// The slot checks read equipIdRangeList entries 0 to 4. If an id sits in several lists,
    /// EquipTypeInt reports the first match in weapon, head, body, leg, foot order.
    /// </summary>
    public bool IsWeapon
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[0].Contains(id)) return true;
            return false;
        }
    }
    public bool IsOnHead
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[1].Contains(id)) return true;
            return false;
        }
    }
    public bool IsOnBody
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[2].Contains(id)) return true;
            return false;
        }
    }
    public bool IsOnLeg
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[3].Contains(id)) return true;
            return false;
        }
    }
    public bool IsOnFoot
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[4].Contains(id)) return true;
            return false;
        }
    }
    public bool IsEquipment
    {
        get
        {
            if (IsWeapon || IsOnHead || IsOnBody || IsOnLeg || IsOnFoot) return true;
            return false;
        }
    }
    public int EquipTypeInt
    {
        get
        {
            if (IsWeapon) return 1;
            if (IsOnHead) return 2;
            if (IsOnBody) return 3;
            if (IsOnLeg) return 4;
            if (IsOnFoot) return 5;
            return 0;
        }
    }
    /// <summary>
    /// Set by MapDataItemLib from the arrow fade groups. Any positive value marks the item as an
    /// arrow bag.
    /// </summary>
    public int arrowFade;

    public bool IsArrowBag
    {
        get
        {
            if (arrowFade > 0) return true;
            return false;
        }
    }
    public bool IsCrystal
    {
        get
        {
            // Any id of 9 or below counts, negative ids included.
            if (id <= 9) return true;
            return false;
        }
    }
    /// <summary>
    /// The first matching check wins. For example, a poison that is also a stone returns 1, not 3,
    /// and an item that is both a weapon and headgear returns 2. Items matching no check get 5.
    /// </summary>
    public int ThrowLevel
    {
        get
        {
            if (IsInstantItem) return 1;
            if (IsCrystal || IsWeapon) return 2;
            if (IsStoneItem) return 3;
            if (IsOnHead || IsOnBody || IsOnLeg || IsOnFoot || IsTrap ) return 4;
            return 5;
        }
    }
    public Texture2D pic;
    public List<int> picIdList = new List<int>();
    public int containCrystalId;                  //蜡有蜡心，而这个值就是蜡心的id（不存在则是0）
    public int isLive;
    /// <summary>
    /// Assigned by MapDataItemLib after loading. It is 0 when the id appears in no throw
    /// coefficient group.
    /// </summary>
    public float throwPowerCoef;
    /// <summary>
    /// Only the lists are cleared. Scalar fields keep their old values until LoadData overwrites
    /// each of them.
    /// </summary>
    public void Init()
    {
        attriTypeList.Clear();
        attriFuncCoefList.Clear();
        picIdList.Clear();
    }

    public MapDataItem()
    {
        Init();
    }
    public MapDataItem(string dataStr)
    {
        LoadData(dataStr);
    }
    public void LoadData(string dataStr)
    {
        Init();
        // Column layout: 0 id, 1 name, 2 desc, 3 attribute numbers split on '|', 4 coefficient
        // text, 5 and 6 HTML colors, 7 price coefficient, 8 picture ids split on '#', 9 isLive. A
        // row with fewer than ten columns throws when those columns are indexed.
        List<string> sl = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        id = int.Parse(sl[0]);
        name = sl[1];                                               //名
        desc = sl[2];                                               //备注
        attriTypeStr = sl[3];
        List<int> tmpList = MyStrFunc.GetSplitIntByChar(attriTypeStr, '|');   //数组读取
        for (int i = 1; i <= tmpList.Count; i++)
        {
            // Each number is cast straight to AttributeType. An enum cast does not validate the
            // value, so undefined numbers are kept as they are.
            attriTypeList.Add((AttributeType)(tmpList[i-1]));
        }                                           //添加属性(list)
        attriFuncCoefStr = sl[4];
        attriFuncCoefList = MyStrFunc.Get3DSplitFloatListBy3Char(attriFuncCoefStr, '|', ',', '#');
        barColorStr = sl[5];                                        //条颜色
        numColorStr = sl[6];                                        //数颜色
        // The boolean results are ignored, so a bad color string is not reported here.
        ColorUtility.TryParseHtmlString(barColorStr, out barColor);
        ColorUtility.TryParseHtmlString(numColorStr, out numColor);

        // Invariant culture makes "1.5" parse the same way whatever the machine locale is.
        basicPriceCoef = float.Parse(sl[7], System.Globalization.CultureInfo.InvariantCulture);                        //物品基础价格系数
        picIdList = MyStrFunc.GetSplitIntByChar(sl[8], '#');
        // A single picture id means no contained crystal. Otherwise the second id is taken, so
        // "40#3" gives picIdList [40, 3] and containCrystalId 3.
        if (picIdList.Count == 1)
        {
            containCrystalId = 0;
        }
        else
        {
            containCrystalId = picIdList[1];
        }                //检查是否为{a,b}数据模式
        isLive = int.Parse(sl[9]);
    }
    //输出
    public string OutputStr
    {
        get
        {
            string s = "";
            // The coefficient text is wrapped in quotes because it can hold commas, which would
            // otherwise split into extra CSV columns when the row is read again. picListStr
            // rebuilds column 8.
            s = s + id + "," + name + "," + desc + "," + attriTypeStr + ",\"" + attriFuncCoefStr + "\"," + barColorStr + "," + numColorStr + "," + basicPriceCoef + "," + picListStr+","+isLive;
            return s;
        }
    }
    public string attriTypeListOutputStr
    {
        get
        {
            string s = "";
            // Enum names are joined with no separator, so this string cannot be split back into a
            // list.
            for (int i = 1; i <= attriTypeList.Count; i++)
            {
                s = s + attriTypeList[i-1].ToString();
            } 
            return s;
        }
    }
    public string attriFuncCoefListOutputStr
    {
        get {
            string s = "";
            for (int i = 1; i <= attriFuncCoefList.Count; i++)
            {
                for (int j = 1; j <= attriFuncCoefList[i-1].Count; j++)
                {
                    // Each innermost list is printed as four values marked a to d. Values past
                    // index 3 are left out, and a list shorter than four throws.
                    s = s + "a" + attriFuncCoefList[i - 1][j - 1][0] + "b" + attriFuncCoefList[i - 1][j - 1][1] + "c" + attriFuncCoefList[i - 1][j - 1][2] + "d" + attriFuncCoefList[i - 1][j - 1][3];
                }
            }
            return s;
        }
    }
    public string picListStr
    {
        get
        {
            string s = "";
            int tmp = picIdList.Count;
            // '#' goes only between entries, so [40, 3] becomes "40#3" and one id has no
            // separator.
            for (int i = 1; i <= tmp; i++)
            {
                s = s + picIdList[i-1];
                if (i < tmp) s += '#';
            }
            return s;
        }
    }
}
