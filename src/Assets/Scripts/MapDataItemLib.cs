/*
 * Parses the item section of the game data XML into items, combine rules, equipment and weapon id
 * ranges, throw and arrow coefficients, and a level experience curve, then answers lookups over
 * them. LoadFromStr copies each named section into its own document, so repeated tag names such as
 * e are counted only within that section. Once every item exists, it stamps each one with its
 * throw and arrow values. GetNewItemData moves an item's level and progress up or down by a forge
 * amount along the curve. GetNewItemId maps an ingredient pair to a combine rule. A parse failure
 * inside the try block sets errorId to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;

[Serializable]    
public class MapDataItemLib
{
    public static int[] originalCrystalId = new int[] {
        1, 2, 3, 5, 6, 7 //红绿蓝白橙紫
        };

    public int count;

    
    //基础价格需要消耗的经验值。
    public int startExpNeed;
    public int expNeedStep;
    //拆解后获得的经验值。
    public int startExpGot;
    public int expGotStep;
    
    /// <summary>
    /// GetExpNeedByLv accepts levels 1 to 999. GetExpGotByLv and GetLvByProgress stop at MaxItemLv
    /// - 9, which is 990.
    /// </summary>
    public const int MaxItemLv = 999;
    public int errorId;

    public List<MapDataItem> item = new List<MapDataItem>();
    //私有数据集，不存档
    public float combineProgressUsePct = 0.5f;
    /// <summary>
    /// Entry k holds the total experience needed to clear levels 1 through k+1. LoadFromStr fills
    /// all 999 entries.
    /// </summary>
    public int[] expNeedSum = new int[999]; //每升一级所需累计经验和
    public List<CombineRule> combineTable = new List<CombineRule>();
    public List<string> equipPositionStrList = new List<string>();
    public List<string> equipIdRangeStr = new List<string>();
    public List<List<int>> equipIdRangeList = new List<List<int>>();
    public List<string> weaponIdRangeStr = new List<string>();
    public List<List<int>> weaponIdRangeList = new List<List<int>>();
    public string basicThrowATKFuncCoefStr = "";
    public List<float> basicThrowATKFuncCoefList = new List<float>();
    public string canPickListStr = "";
    public List<int> canPickList = new List<int>();
    public List<MapDataThrowCoef> throwPowerCoefList = new List<MapDataThrowCoef>();
    public List<MapDataArrowFadeCoef> arrowFadeCoefList = new List<MapDataArrowFadeCoef>();


    /// <summary>
    /// Clears the lists only. Scalars and expNeedSum keep their values until the next load
    /// overwrites them.
    /// </summary>
    public void Init()
    {
        combineTable.Clear();
        item.Clear();
        equipPositionStrList.Clear();
        equipIdRangeStr.Clear();
        equipIdRangeList.Clear();
        weaponIdRangeStr.Clear();
        weaponIdRangeList.Clear();
        basicThrowATKFuncCoefList.Clear();
        canPickList.Clear();
        throwPowerCoefList.Clear();
        arrowFadeCoefList.Clear();
    }
    public MapDataItemLib()
    {
        Init();
    }
    public MapDataItemLib(string dataStr)
    {
        LoadFromStr(dataStr);
    }
    public void LoadFromStr(string dataStr)
    {
        Init();
        XmlDocument xd = new XmlDocument();
        XmlDocument xd2 = new XmlDocument();
        XmlDocument xd3 = new XmlDocument();
        // This call is outside the try block, so malformed XML throws to the caller instead of
        // setting errorId.
        xd.LoadXml(dataStr);
        //以下容易出错的东西塞try里
        try
        {
            // Reloading each section into xd2 limits GetElementsByTagName to that section's tags.
            xd2.LoadXml(xd.GetElementsByTagName("levelUp")[0].OuterXml);
            startExpNeed = int.Parse(xd2.GetElementsByTagName("startExpNeed")[0].InnerText);
            expNeedStep = int.Parse(xd2.GetElementsByTagName("expNeedStep")[0].InnerText);
            startExpGot = int.Parse(xd2.GetElementsByTagName("startExpGot")[0].InnerText);
            expGotStep = int.Parse(xd2.GetElementsByTagName("expGotStep")[0].InnerText);
            //对expNeedSum进行初始计算
            expNeedSum[0] = startExpNeed;
            for (int i = 2; i <= MaxItemLv; i++)
            {
                expNeedSum[i - 1] = expNeedSum[i - 2] + GetExpNeedByLv(i);
            }

            //配方表
            xd2.LoadXml(xd.GetElementsByTagName("combineTable")[0].OuterXml);
            int combineRuleCount;
            combineRuleCount = xd2.GetElementsByTagName("e").Count;
            for (int i = 1; i < combineRuleCount + 1; i++)
            {
                List<int> temp = MyStrFunc.GetSplitIntByChar(xd2.GetElementsByTagName("e")[i - 1].InnerText, '#');
                // Each rule text is "a#b#c#hint", and the fourth number is cast to
                // CombineHintType. Fewer than four numbers throws, and the catch below handles it.
                combineTable.Add(new CombineRule(temp[0], temp[1], temp[2], (CombineHintType)(temp[3])));
            }
            Debug.Log("CombineTableStr = " + CombineTableStr);
            //人物面板参数
            xd2.LoadXml(xd.GetElementsByTagName("equipPositionStr")[0].OuterXml);
            int equipPositionCount;
            equipPositionCount = xd2.GetElementsByTagName("s").Count;
            for (int i = 1; i < equipPositionCount + 1; i++)
            {
                equipPositionStrList.Add(xd2.GetElementsByTagName("s")[i-1].InnerText);
            }
            xd2.LoadXml(xd.GetElementsByTagName("equipIdRangeStr")[0].OuterXml);
            int equipRangeCount;
            equipRangeCount = xd2.GetElementsByTagName("l").Count;
            for (int i = 1; i < equipRangeCount + 1; i++)
            {
                equipIdRangeStr.Add(xd2.GetElementsByTagName("l")[i-1].InnerText);
                equipIdRangeList.Add(new List<int>());
                // Order matters: MapDataItem reads index 0 as weapon and 1 to 4 as head, body, leg
                // and foot.
                equipIdRangeList[i-1]=MyStrFunc.GetSplitIntListByRangeFormat(equipIdRangeStr[i - 1], '#', '~');
            }
            xd2.LoadXml(xd.GetElementsByTagName("weaponIdRangeStr")[0].OuterXml);
            int weaponRangeCount;
            weaponRangeCount = xd2.GetElementsByTagName("l").Count;
            for (int i = 1; i < weaponRangeCount + 1; i++)
            {
                weaponIdRangeStr.Add(xd2.GetElementsByTagName("l")[i - 1].InnerText);
                weaponIdRangeList.Add(new List<int>());
                // The first three ranges decide WeaponTypeInt values 1 to 3.
                weaponIdRangeList[i - 1] = MyStrFunc.GetSplitIntListByRangeFormat(weaponIdRangeStr[i - 1], '#', '~');
            }

            
            // 投火评估
            xd2.LoadXml(xd.GetElementsByTagName("throwPower")[0].OuterXml);
            basicThrowATKFuncCoefStr = xd2.GetElementsByTagName("basicATKFuncCoef")[0].InnerText;
            basicThrowATKFuncCoefList = MyStrFunc.GetSplitFloatByChar(basicThrowATKFuncCoefStr, '#');
            canPickListStr = xd2.GetElementsByTagName("canPickList")[0].InnerText;
            canPickList = MyStrFunc.GetSplitIntListByRangeFormat(canPickListStr, '#', '~');
            int throwCoefCount;
            throwCoefCount = xd2.GetElementsByTagName("e").Count;
            for (int i = 1; i < throwCoefCount + 1; i++)
            {
                // Each entry gets its own document, so its coef and idList tags are read from that
                // entry alone.
                xd3.LoadXml(xd2.GetElementsByTagName("e")[i - 1].OuterXml);
                throwPowerCoefList.Add(new MapDataThrowCoef(float.Parse(xd3.GetElementsByTagName("coef")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture), xd3.GetElementsByTagName("idList")[0].InnerText));
            }
            xd2.LoadXml(xd.GetElementsByTagName("arrowFade")[0].OuterXml);
            int arrowFadeCount;
            arrowFadeCount = xd2.GetElementsByTagName("e").Count;
            for (int i = 1; i <= arrowFadeCount; i++)
            {
                // The text before the first comma is the fade coefficient and the text after it is
                // the id range list.
                string[] ss = xd2.GetElementsByTagName("e")[i - 1].InnerText.Split(',');
                arrowFadeCoefList.Add(new MapDataArrowFadeCoef(int.Parse(ss[0]), ss[1]));
            }
            

            // 物产录们
            xd2.LoadXml(xd.GetElementsByTagName("itemTable")[0].OuterXml);
            count = xd2.GetElementsByTagName("e").Count;
            Debug.Log("count="+count);
            for (int i = 1; i < count + 1; i++)
            {
                item.Add(new MapDataItem(xd2.GetElementsByTagName("e")[i - 1].InnerText));
            }
            // This runs as a second pass after every item is created. IsArrowBag and IsFood depend
            // on the arrowFade set here.
            for (int i = 1; i <= item.Count; i++)
            {
                item[i - 1].throwPowerCoef = GetThrowPowerCoefById(item[i - 1].id);
                item[i - 1].arrowFade = GetArrowFadeCoefById(item[i - 1].id);
            }
            OutputItemNameList();
            
        }
        catch
        {
            // Sections parsed before the failure stay filled and later ones stay empty.
            errorId = 1;
            TextBullet.printErrorInfoBullet("item data wrong.");
        }   
        
    }
    /// <summary>
    /// Groups are searched in load order and the first group containing the id wins. The result is
    /// 0 when none does, which makes GetThrowAtkValueByIdAndLv return 0.
    /// </summary>
    public float GetThrowPowerCoefById(int itemId)
    {
        int count1 = throwPowerCoefList.Count;
        for (int i = 1; i < count1 + 1; i++)
        {
            int count2 = throwPowerCoefList[i - 1].idList.Count;
            for (int j = 1; j < count2 + 1; j++)
            {
                if (itemId == throwPowerCoefList[i - 1].idList[j - 1])
                {
                    return throwPowerCoefList[i - 1].throwCoef;
                }
            }
        }
        return 0;
    }
    public int GetThrowAtkValueByIdAndLv(int itemId, int lv)
    {
        float throwPowerCoef = GetThrowPowerCoefById(itemId);
        // The level value comes from basicThrowATKFuncCoefList through MyMathf, then it is scaled
        // by the item's coefficient and rounded.
        return Mathf.RoundToInt(MyMathf.GetFuncValueByCoefAndLv(basicThrowATKFuncCoefList, lv) * throwPowerCoef);
    }
    public int GetArrowFadeCoefById(int itemId)
    {
        int count1 = arrowFadeCoefList.Count;
        for (int i = 1; i < count1 + 1; i++)
        {
            int count2 = arrowFadeCoefList[i - 1].idList.Count;
            for (int j = 1; j < count2 + 1; j++)
            {
                if (itemId == arrowFadeCoefList[i - 1].idList[j - 1])
                {
                    return arrowFadeCoefList[i - 1].arrowFadeCoef;
                }
            }
        }
        return 0;
    }
    public void OutputItemNameList()
    {
        string s = "";
        for (int i = 1; i <= item.Count; i++)
        {
            s += item[i - 1].name + "\n";
        }
        Debug.Log(s);
    }
    public void Output()
    {
        string s = "";
        Debug.Log(CombineTableXmlStr);
        // Uses count, which equals item.Count after a successful load.
        for (int i = 1; i <= count; i++)
        {
            s += "<e>"+item[i - 1].OutputStr+"</e>\n";
        }
        Debug.Log(s);
        s = "";
        s += "startExpNeed = " + startExpNeed + ",expNeedStep = " + expNeedStep + "\n";
        // Reads fixed indexes, which fit because expNeedSum has 999 entries.
        s += "expNeedSum[29] = " + expNeedSum[29] + ",expNeedSum[30] = " + expNeedSum[30] + ", expNeedSum[299] =  " + expNeedSum[299] + ", expNeedSum[989] = " + expNeedSum[998] + "\n";
        int c1 = equipPositionStrList.Count;
        for (int i = 1; i <= c1; i++)
        {
            s += equipPositionStrList[i - 1] + ":";
            int c2;
            // Needs equipIdRangeList to have at least as many entries as equipPositionStrList.
            c2 = equipIdRangeList[i - 1].Count;
            for (int j = 1; j <= c2; j++)
            {
                s += equipIdRangeList[i - 1][j - 1] + ",";
            }
            s += ";";
        }
        s += "\n";
        s += "basicThrowATKFuncCoefList:";
        for (int j = 1; j <= basicThrowATKFuncCoefList.Count; j++)
        {
            s += basicThrowATKFuncCoefList[j - 1] + ",";
        }
        s += "\n";
        s += "canPickList:";
        for (int j = 1; j <= canPickList.Count; j++)
        {
            s += canPickList[j - 1] + ",";
        }
        Debug.Log(s);
    }
    //配方文件3.0，格式"原料A#原料B#产物#强制类型(0,1,2,3)" 
    string CombineTableStr
    {
        get
        {
            string s = "";
            int ruleCount = combineTable.Count;
            for (int i = 1; i <= ruleCount; i++)
            {
                // hintType is printed by its enum name, and rules are joined with ','.
                s = s + combineTable[i - 1].a + "#" + combineTable[i - 1].b + "#" + combineTable[i - 1].c + "#" + combineTable[i - 1].hintType;
                if (i < ruleCount)
                {
                    s += ",";
                }
            }
            return s;
        }
    }
    string CombineTableXmlStr
    {
        get
        {
            string s = "";
            int ruleCount = combineTable.Count;
            for (int i = 1; i <= ruleCount; i++)
            {
                // Writes a, b and c only. The hint type is not included.
                s = s + "<e>" + combineTable[i - 1].a + "#" + combineTable[i - 1].b + "#" + combineTable[i-1].c + "</e>";
            }
            return s;
        }
    }
    //这段读着就操心，改之前保证已记录物产潜入时的成分。
    public ItemNewData GetNewItemData(int lv, int progress, int forgeAtk, int maxLv, int minLv)
    {
        // Positive forgeAtk raises the level and negative forgeAtk lowers it. For example, with
        // needs 10, 15, 20 and a start of lv 1, progress 0, forgeAtk 30: clearing level 1 leaves
        // 20 and clearing level 2 leaves 5. That ends at lv 3, progress 5, overflow 0, with getExp
        // being GetExpGotByLv(2) + GetExpGotByLv(3).
        int getExp1 = 0, getEnergy1 = 0;
        if(forgeAtk > 0)
        {
            // At maxLv the loop stops with progress 0 and the rest returned as overflow. If lv
            // already starts at maxLv or above, forgeAtk comes back unchanged.
            while (lv < maxLv)
            {
                if (progress + forgeAtk < GetExpNeedByLv(lv)) 
                {
                    progress += forgeAtk;
                    forgeAtk = 0;
                    break;
                }
                forgeAtk -= (GetExpNeedByLv(lv) - progress);
                progress = 0;
                getExp1 += GetExpGotByLv(lv + 1);
                lv++;
            }
        }
        else 
        {
            // From here on, forgeAtk holds the amount to remove as a positive number.
            forgeAtk *= -1;
            while(lv > minLv)
            {
                if (progress - forgeAtk >= 0)
                {
                    getEnergy1 += GetEnergyByDissolveGetPlus(forgeAtk);
                    progress -= forgeAtk;
                    forgeAtk = 0;
                    break;
                }
                else
                {
                    // At level 1 or below, the whole remainder turns into energy and the item
                    // drops to level 0 with progress 0.
                    if(lv <= 1)
                    {
                        lv = 0;
                        progress = 0;
                        getEnergy1 += GetEnergyByDissolveGetPlus(forgeAtk);
                        forgeAtk = 0;
                        break;
                    }
                    getEnergy1 += GetEnergyByDissolveGetPlus(progress);
                    // Removing progress+1 steps down into the previous level at its top progress,
                    // need minus 1. For example, lv 3, progress 5, removal 12, need(2) 15: energy
                    // for 5 is granted, 6 is left to remove, lv 2 starts at progress 14 and ends
                    // at 8 with energy for 6.
                    forgeAtk -= (progress + 1);
                    progress = GetExpNeedByLv(lv - 1) - 1;
                    lv--;
                }
            }
        }
        return new ItemNewData(lv, progress, getExp1, getEnergy1, forgeAtk);
    }
    /// <summary>
    /// Rounds the scaled amount randomly so the expected result equals it. For example, progress 10
    /// with a bonus of 250 gives 12.5, which returns 13 when the roll is at most 0.5 and 12
    /// otherwise.
    /// </summary>
    public int GetEnergyByDissolveGetPlus(int progress) 
    {
        int dissolveGetPlus = GameSlot.dataBag.GetTotalDissolveGetPlus();
        //结果会随熟练度而上升
        float floatRes = progress * (1 + dissolveGetPlus * 0.001f);
        //拿到浮点数的两端
        int lowerBound = Mathf.FloorToInt(floatRes), upperBound = lowerBound + 1;
        float fate = UnityEngine.Random.Range(0f, 1f);
        int ans = 0;
        if (fate <= floatRes - lowerBound)
        {
            ans = upperBound;
        }
        else ans = lowerBound;
        return ans;
    }
    /// <summary>
    /// Ingredient ids are first rewritten to shared ids, so that variants of an item match the same
    /// rule. An idCost of 29 becomes 16 and then takes the idCost == 16 branch.
    /// </summary>
    public CombineRule GetNewItemId(int idCost, int idLeft)
    {
        //防火蜡->植物果油
        if (idCost == 29) { idCost = 16; }
        //低温金属合成蜡炬&防寒皮
        if (idCost == 1 || idCost == 2 || idCost == 3 || idCost == 5 || idCost == 6 || idCost == 7 || idCost == 14 || idCost == 15) {
            if (idLeft >= 79 && idLeft <= 84 || idLeft >= 11 && idLeft <= 13) { idLeft = 10; }//碎蝶翅->残翅
            else if (idLeft == 37 || idLeft == 41 || idLeft == 45 || idLeft >= 95 && idLeft <= 100) { idLeft = 21;}//工|寒锄全换质朴重锄
            else if (idLeft == 38 || idLeft == 42 || idLeft == 183 || idLeft >= 101 && idLeft <= 106) { idLeft = 22;}//剑|寒剑全换质朴辉剑
            else if (idLeft == 39 || idLeft == 43 || idLeft == 184 || idLeft >= 185 && idLeft <= 190) { idLeft = 23;}//镐|寒镐全换质朴钢镐
            else if (idLeft == 40 || idLeft == 44 || idLeft == 46 || idLeft >= 89 && idLeft <= 94) { idLeft = 24;}//刀|寒刀全换质朴战刀
            else if (idLeft >= 107 && idLeft <= 130) { idLeft = Mathf.CeilToInt((idLeft - 106) / 6.0f) + 24; }//四件宝贝基础装备全同
            else if (idLeft >= 47 && idLeft <= 62) { idLeft = (idLeft - 47) % 4 + 25; }//四件宝贝强化装备全同
        }
        //植物果油替代防火蜡
        else if(idCost == 16)
        {
            if (idLeft >= 79 && idLeft <= 84 || idLeft >= 11 && idLeft <= 13) { idLeft = 10; }
            else if (idLeft == 37 || idLeft == 41 || idLeft == 45 || idLeft >= 95 && idLeft <= 100) { idLeft = 21; }
            else if (idLeft == 38 || idLeft == 42 || idLeft == 183 || idLeft >= 101 && idLeft <= 106) { idLeft = 22; }
            else if (idLeft == 39 || idLeft == 43 || idLeft == 184 || idLeft >= 185 && idLeft <= 190) { idLeft = 23; }
            else if (idLeft == 40 || idLeft == 44 || idLeft == 46 || idLeft >= 89 && idLeft <= 94) { idLeft = 24; }
        }
        //寒气石、防热油全同
        else if(idCost == 11 || idCost == 12)
        {
            // Grouped ids map by arithmetic: 113 gives ceil(7 / 6.0) + 24 = 26, and 50 gives (3 %
            // 4) + 25 = 28.
            if (idLeft >= 107 && idLeft <= 130) { idLeft = Mathf.CeilToInt((idLeft - 106) / 6.0f) + 24; }
            else if (idLeft >= 47 && idLeft <= 62) { idLeft = (idLeft - 47) % 4 + 25; }
        }
        // Ingredients match in either order, and the first matching rule in table order is
        // returned.
        for (int i = 1; i <= combineTable.Count; i++)
        {
            if (idCost == combineTable[i-1].a && idLeft== combineTable[i - 1].b ||
                idCost == combineTable[i - 1].b && idLeft == combineTable[i - 1].a)
                {
                return combineTable[i - 1];
            }
        }
        // When no rule matches, the product is idLeft with no hint, using the rewritten ids.
        return new CombineRule(idCost, idLeft, idLeft, CombineHintType.none);
    }
    public int GetExpNeedByLv(int lv)
    {
        if (lv <= 0 || lv > MaxItemLv) return 0;
        // With startExpNeed 10 and step 5, level 3 needs 10 + 2 * 5 = 20. Levels outside 1 to 999
        // need 0.
        return startExpNeed + (lv - 1) * expNeedStep;
    }
    public int GetExpGotByLv(int lv)
    {
        // Levels above 990 give no experience.
        if (lv <= 0 || lv > MaxItemLv - 9) return 0;
        return startExpGot + (lv - 1) * expGotStep;
    }
    /// <summary>
    /// Returns the lowest level whose cumulative total exceeds progress. With sums 10, 25, 45,
    /// progress 30 returns 3. Progress beyond every checked sum returns 990.
    /// </summary>
    public int GetLvByProgress(int progress)
    {
        for(int i = 1; i <= MaxItemLv - 9; i++)
        {
            if (progress < expNeedSum[i-1]) return i;
        }
        return MaxItemLv - 9;
    }

}
/// <summary>
/// Result of GetNewItemData. overflow is the unused forge amount as a positive number in both
/// directions, and getExp and getEnergy are the totals earned on the way.
/// </summary>
public struct ItemNewData
{
    public int level;
    public int progress;
    public int getExp;
    public int getEnergy;
    public int overflow;
    public ItemNewData(int level1, int progress1, int getExp1, int getEnergy1, int overflow1)
    {
        level = level1;
        progress = progress1;
        getExp = getExp1;
        getEnergy = getEnergy1;
        overflow = overflow1;
    }
}
/// <summary>
/// One combine rule: a and b are ingredient ids that match in either order, c is the resulting id,
/// and hintType is the fourth field of the rule text.
/// </summary>
public struct CombineRule
{
    public int a;
    public int b;
    public int c;
    public CombineHintType hintType;
    public CombineRule(int newa,int newb,int newc,CombineHintType newHintType)
    {
        a = newa;
        b = newb;
        c = newc;
        hintType = newHintType;
    }

}
