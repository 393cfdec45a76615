/*
 * Parses the abyss-mode XML data into unlock-condition texts, hero definitions and stage
 * definitions. The MapDataAbyss data-string constructor reads each XML section and passes each
 * hero and stage entry's inner text to the MapDataAbyssHero or MapDataAbyssStage constructor,
 * which splits it as a CSV row and reads fields by fixed position. Parsing also writes shared
 * state: GameSlot.AbyssHeroCount and the static test and cheat item lists. Heroes later read their
 * unlock text back through MapDataLib.abyss.GetUnlockDesc. Stages supply random shop rolls and the
 * stage number a port leads to.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Xml;
using System;

//=============================================
public struct IntStringPair
{
    /// <summary>
    /// Pairs an unlock type id with its description template; MapDataAbyss keeps these in
    /// unlockDescList.
    /// </summary>
    public int id;
    public string text;

    public IntStringPair(int newId, string newText)
    {
        id = newId;
        text = newText;
    }
}

//=============================================
public class MapDataAbyss
{
    /// <summary>
    /// 0 when every checked section loads. 1 when dataStr is not loadable XML, 2 when the hero
    /// count, unlock or hero section fails, 3 when the stage section fails. A later failure
    /// overwrites an earlier one, so a hero failure followed by a stage failure leaves 3.
    /// </summary>
    public int errorId = 0;

    public List<IntStringPair> unlockDescList = new List<IntStringPair>();
    public List<MapDataAbyssHero> abyssHeroList = new List<MapDataAbyssHero>();
    public List<MapDataAbyssStage> stageList = new List<MapDataAbyssStage>();


    public string testTempItemListStr = ""; 
    /// <summary>
    /// These two lists are static, so all instances share them, and each data-string constructor
    /// that reaches the test section replaces them.
    /// </summary>
    public static List<Vector2Int> testTempItemList = new List<Vector2Int>();
    public static List<Vector2Int> cheatCodeGiveItem = new List<Vector2Int>();

    public static List<Texture2D> abyssHeroPanel = new List<Texture2D>();
    public static List<Texture2D> abyssHeroPic = new List<Texture2D>();

    void Init()
    {
        unlockDescList.Clear();
        abyssHeroList.Clear();
        stageList.Clear();
    }

    public MapDataAbyss()
    {
        Init();
    }

    /// <summary>
    /// Each section sits in its own try block, so a failure in one leaves the others loaded.
    /// Entries added before the failing element stay in their lists. The outer catch is reached
    /// when dataStr cannot be loaded as XML, and then every list stays empty.
    /// </summary>
    public MapDataAbyss(string dataStr)
    {
        XmlDocument xml = new XmlDocument();
        XmlDocument tempXml = new XmlDocument();
        XmlDocument childXml = new XmlDocument();


        try
        {
            xml.LoadXml(dataStr);

            // The hero-use count comes from the first heroUseCount element in the document and is
            // written straight into GameSlot.AbyssHeroCount while parsing.
            try
            {
                //============================================
                GameSlot.AbyssHeroCount = int.Parse(xml.GetElementsByTagName("heroUseCount")[0].InnerText);

                // The section's OuterXml is reloaded on its own into tempXml so that
                // GetElementsByTagName("e") counts only that section's entries and not the e
                // elements of the hero or stage sections.
                tempXml.LoadXml(xml.GetElementsByTagName("unlockType")[0].OuterXml);

                int unlockTypeListCount = tempXml.GetElementsByTagName("e").Count;
                for (int i = 1; i <= unlockTypeListCount; ++i)
                {
                    // Each entry is reloaded alone into childXml, so the id and desc lookups find
                    // only that entry's own children.
                    childXml.LoadXml(tempXml.GetElementsByTagName("e")[i-1].OuterXml);

                    unlockDescList.Add(new IntStringPair(int.Parse(childXml.GetElementsByTagName("id")[0].InnerText), childXml.GetElementsByTagName("desc")[0].InnerText));
                }

                tempXml.LoadXml(xml.GetElementsByTagName("abyssHero")[0].OuterXml);
                int abyssHeroListCount = tempXml.GetElementsByTagName("e").Count;
                for (int i = 1; i <= abyssHeroListCount; ++i)
                {

                    // InnerText flattens the entry to plain text, which MapDataAbyssHero parses as
                    // one CSV row of at least 26 fields.
                    abyssHeroList.Add(new MapDataAbyssHero(tempXml.GetElementsByTagName("e")[i - 1].InnerText));
                    // The id is the hero's 1-based position in the XML; for example, the third e
                    // entry gets id 3. UnlockCaseDesc uses id-1 to index
                    // GameSlot.abyssHeroBeatCountList, so the XML order has to line up with that
                    // list.
                    abyssHeroList[i - 1].id = i;

                }
            }
            catch
            {
                // GameSlot.AbyssHeroCount and any entries parsed before the failure are kept.
                errorId = 2;
            }




            //============================================

            
            try
            {
                // Stages are appended in XML order, using the same per-section reload as the hero
                // section.
                tempXml.LoadXml(xml.GetElementsByTagName("stage")[0].OuterXml);

                int stageListCount = tempXml.GetElementsByTagName("e").Count;
                for (int i = 1; i <= stageListCount; ++i)
                {
                    stageList.Add(new MapDataAbyssStage(tempXml.GetElementsByTagName("e")[i - 1].InnerText));
                }
            }
            catch
            {
                errorId = 3;
            }
            


            //===========================testing and cheatal=================================
            try
            {
                // Failures here are swallowed and do not change errorId, so the test and cheat
                // elements are optional. If testTempItemListStr parses but cheatCodeGiveItemStr is
                // missing, the test list is already replaced and cheatCodeGiveItem keeps its
                // previous value.
                testTempItemListStr = xml.GetElementsByTagName("testTempItemListStr")[0].InnerText;
                testTempItemList = MyStrFunc.GetSplitVector2IntListBy2Char(testTempItemListStr, ',', '#');

                cheatCodeGiveItem= MyStrFunc.GetSplitVector2IntListBy2Char(xml.GetElementsByTagName("cheatCodeGiveItemStr")[0].InnerText, ',', '#');
            }
            catch
            {
            }

        }
        catch
        {
            errorId = 1;
        }

        
    }

    /// <summary>
    /// Writes one debug line with unlock pairs as "id,text;", then each hero's and each stage's
    /// OutputStr, each followed by ";".
    /// </summary>
    public void Output()
    {
        string outputStr = "";

        for (int i = 1; i <= unlockDescList.Count; ++i)
        {
            outputStr += unlockDescList[i-1].id + ","+unlockDescList[i - 1].text + ";";
        }

        for (int i = 1; i <= abyssHeroList.Count; ++i)
        {
            outputStr += abyssHeroList[i-1].OutputStr + ";" ;
        }


        //stageListStr
        for (int i = 1; i <= stageList.Count; ++i)
        {
            outputStr += stageList[i - 1].OutputStr + ";";
        }

        Debug.Log(outputStr);
    }

    /// <summary>
    /// In test mode the stage count is capped by the test setting; for example, 60 stages with
    /// abyssMaxStage 10 gives 10. Outside test mode it is the full stage count.
    /// </summary>
    public int AbyssRealStageCount
    {
        get
        {
            if (MapDataLib.mdTestSetting.isTestMode)
            {
                return Mathf.Min(stageList.Count, MapDataLib.mdTestSetting.abyssMaxStage);
            }
            else
            {
                return stageList.Count;
            }
        }
    }

    /// <summary>
    /// Linear search that returns the text of the first entry whose id matches, or "" when none
    /// does.
    /// </summary>
    public string GetUnlockDesc(int id)
    {
        string result = "";
        for (int i = 1; i <= unlockDescList.Count; ++i)
        {
            if (id == unlockDescList[i - 1].id)
            {
                result = unlockDescList[i - 1].text;
                break;
            }
        }
        return result;
    }
}

//=============================================
public class MapDataAbyssHero
{
    /// <summary>
    /// This value is not read from the data row; MapDataAbyss sets it to the hero's 1-based
    /// position.
    /// </summary>
    public int id;
    public string name;
    public string job;
    public string desc;
    public int startLv;
    public int throwPower;
    public int attackRange;
    /// <summary>
    /// Holds the raw '#' pieces of field 6, kept so OutputStr can print them back.
    /// </summary>
    string[] otherFightAttriStr;
    public int evadeRate;
    public int suckBloodPct;
    public int reflectDamagePct;
    public int lifes;
    public int isSealPanel;
    public int buffTimeMultipleX100;
    public HeroSpecialSkill specialSkill;
    public List<float> atkTimeBonusCoefList=new List<float>() ;
    public float atkDelta;

    public string unlockCaseStr;
    public AbyssUnlockType unlockCaseType;
    public int unlockCaseValue;

    public string weaponPowerStr;
    public string lessHpAtkBonusCoefStr;
    public string hpFuncCoefStr;
    public string atkFuncCoefStr;

    public string generateItemIdStr;
    public string generateItemLvCoefStr;
    public string generateItemCDCoefStr;


    //canWearStr,0-no,1-yes
    public bool canWear;
    
    public int defaultAIEat;

    public string initItemStr = "";
    public List<Vector2Int> initItemList = new List<Vector2Int>();

    public int panelType;

    public List<int> landWaterHPDropRate1000 = new List<int>();
    public string expBarColorStr = "";
    public Color expBarColor=Color.black;
    public Rect chooseUIRect;
    public Rect fightUIRect;
    string[] otherEconomicAttriStr;
    public int startMoney;
    public int shopRate;
    public int dropRate;
    public int stealRate;


    public List<float> weaponPowerList = new List<float>();
    public List<float> lessHpAtkBonusCoefList = new List<float>();
    public List<float> hpFuncCoefList = new List<float>();
    public List<float> atkFuncCoefList = new List<float>();
    public List<int> generateItemIdList = new List<int>();
    public List<float> generateItemLvCoefList = new List<float>();
    public List<float> generateItemCDCoefList = new List<float>();

    /// <summary>
    /// Defaults for a hero built without data. The string fields hold the same '#' formats that
    /// LoadData parses, but the parsed lists stay empty, so the strings and lists agree only after
    /// LoadData.
    /// </summary>
    void Init()
    {
        name = "user";
        job = "player";
        desc = "???";

        startLv = 10;
        throwPower = 0;
        attackRange = 1;

        evadeRate = 0;
        atkDelta = 2f;

        unlockCaseStr = "0#1";
        unlockCaseType = AbyssUnlockType.none;
        unlockCaseValue = 1;

        lessHpAtkBonusCoefStr = "300#-2";

        weaponPowerStr = "1";
        hpFuncCoefStr="0#50#0#9999";
        atkFuncCoefStr = "0#5#0#9999";
        generateItemIdStr = "";
        generateItemLvCoefStr = "0#0.2#1#9999";
        generateItemCDCoefStr = "0#-2#0#5#0.5#9";
        initItemStr = "";

        weaponPowerList.Clear();
        lessHpAtkBonusCoefList.Clear();
        hpFuncCoefList.Clear();
        atkFuncCoefList.Clear();
        generateItemIdList.Clear();
        generateItemLvCoefList.Clear();
        generateItemCDCoefList.Clear();
        initItemList.Clear();
        landWaterHPDropRate1000.Clear();
    }

    public MapDataAbyssHero()
    {
        Init();
    }

    public MapDataAbyssHero(string dataStr)
    {
        Init();
        LoadData(dataStr);
    }

    /// <summary>
    /// Fields are read by fixed index 0 to 25. A missing field or non-numeric text throws out of
    /// the constructor, and MapDataAbyss turns that into errorId 2.
    /// </summary>
    void LoadData(string dataStr)
    {
        List<string> dataList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);

        name = dataList[0];
        job = dataList[1];
        desc = dataList[2];
        startLv = int.Parse(dataList[3]);
        throwPower = int.Parse(dataList[4]);
        attackRange = int.Parse(dataList[5]);

        // Field 6 packs eight '#'-separated values in this order: evade, life steal, reflect,
        // lives, seal flag, buff multiplier, a '|'-separated float list, and the special skill
        // number.
        otherFightAttriStr = dataList[6].Split('#');
        evadeRate = int.Parse( otherFightAttriStr[0]);
        suckBloodPct = int.Parse(otherFightAttriStr[1]);
        reflectDamagePct = int.Parse(otherFightAttriStr[2]);
        lifes = int.Parse(otherFightAttriStr[3]);
        isSealPanel = int.Parse(otherFightAttriStr[4]);
        buffTimeMultipleX100 = int.Parse(otherFightAttriStr[5]);
        atkTimeBonusCoefList = MyStrFunc.GetSplitFloatByChar(otherFightAttriStr[6],'|');
        specialSkill = (HeroSpecialSkill)int.Parse(otherFightAttriStr[7]);

        // Uses the invariant culture so that a value like "1.5" parses the same on any device
        // locale.
        atkDelta = float.Parse( dataList[7], System.Globalization.CultureInfo.InvariantCulture);

        unlockCaseStr = dataList[8];
        // The unlock case is "type#value"; for example, "3#2" gives unlock type 3 with target
        // value 2.
        List<int> unlockCase = MyStrFunc.GetSplitIntByChar(unlockCaseStr, '#');
        unlockCaseType = (AbyssUnlockType)unlockCase[0];
        unlockCaseValue = unlockCase[1];

        weaponPowerStr= dataList[9];
        weaponPowerList = MyStrFunc.GetSplitFloatByChar(weaponPowerStr, '#');

        lessHpAtkBonusCoefStr = dataList[10];
        lessHpAtkBonusCoefList= MyStrFunc.GetSplitFloatByChar(lessHpAtkBonusCoefStr, '#');

        hpFuncCoefStr= dataList[11];
        hpFuncCoefList= MyStrFunc.GetSplitFloatByChar(hpFuncCoefStr, '#');

        atkFuncCoefStr= dataList[12];
        atkFuncCoefList= MyStrFunc.GetSplitFloatByChar(atkFuncCoefStr, '#');

        generateItemIdStr = dataList[13];
        generateItemIdList = MyStrFunc.GetSplitIntByChar(generateItemIdStr, '#');
        generateItemLvCoefStr= dataList[14];
        generateItemLvCoefList = MyStrFunc.GetSplitFloatByChar(generateItemLvCoefStr, '#');
        generateItemCDCoefStr = dataList[15];
        generateItemCDCoefList = MyStrFunc.GetSplitFloatByChar(generateItemCDCoefStr, '#');
        initItemStr= dataList[16];
        // Field 16 is itself CSV, and each entry "a#b" becomes Vector2Int(a, b). Entries are
        // appended to the list that Init emptied.
        List<string> initItemStrList = MyStrFunc.GetSplitStrByCSVFormat(initItemStr);
        for (int i = 1; i <= initItemStrList.Count; ++i)
        {
            List<int> itemIdNum = MyStrFunc.GetSplitIntByChar(initItemStrList[i - 1], '#');
            initItemList.Add(new Vector2Int(itemIdNum[0], itemIdNum[1]));
        }

        // Only the value 1 sets canWear; 0 or any other number leaves it false.
        if (int.Parse(dataList[17]) == 1)
        {
            canWear = true;
        }
        else
        {
            canWear = false;
        }

        defaultAIEat = int.Parse( dataList[18]);
        startMoney = int.Parse(dataList[19]);
        landWaterHPDropRate1000 = MyStrFunc.GetSplitIntByChar(dataList[20], '#');
        panelType = int.Parse(dataList[21]);
        expBarColorStr = dataList[22];
        // TryParseHtmlString accepts "#RRGGBB"-style strings and named colours.
        ColorUtility.TryParseHtmlString(expBarColorStr,out expBarColor);
        chooseUIRect = MyStrFunc.GetRectByChar(dataList[23], '#');
        fightUIRect = MyStrFunc.GetRectByChar(dataList[24], '#');
        // Field 25 holds the shop, drop and steal rates, '#'-separated in that order.
        otherEconomicAttriStr = dataList[25].Split('#');
        shopRate = int.Parse( otherEconomicAttriStr[0]);
        dropRate = int.Parse(otherEconomicAttriStr[1]);
        stealRate = int.Parse(otherEconomicAttriStr[2]);
    }

    /// <summary>
    /// Builds the unlock text from the template for this hero's unlock type. A progress line
    /// "（current/target）" is added for the listed types, and nothing is added for any other type.
    /// </summary>
    public string UnlockCaseDesc(bool isComplete=false)
    {
        string result = MapDataLib.abyss.GetUnlockDesc((int)unlockCaseType);
        // Every "n" in the template is replaced by the target value, case-sensitively.
        result=result.Replace("n", unlockCaseValue.ToString());

        // When the condition is already met, the localised "reached" sentence takes the place of
        // the progress line.
        if(isComplete)
        {
            result +="\n"+ SentenceBank.pack.sentences["abyss_reach_unlock_case"].ToString();
        }
        else if(unlockCaseType==AbyssUnlockType.gameCompletePct)
        {
            // The stored percentage is scaled by 0.01 and rounded; for example, 4567 becomes 45.67
            // and shows as 46.
            int curTemp = Mathf.RoundToInt(GameSlot.CompletePctInt10000 * 0.01f);
            result +="\n（"+curTemp+"/"+ unlockCaseValue+ "）";
        }
        else if( unlockCaseType == AbyssUnlockType.normalEndingGot)
        {
            result +="\n（"+ GameSlot.NormalEndingGotCount + "/" + unlockCaseValue + "）";
        }
        else if(unlockCaseType == AbyssUnlockType.eggEndingGot)
        {
            result +="\n（"+ GameSlot.EggEndingGotCount + "/" + unlockCaseValue + "）";
            
        }
        else if(unlockCaseType == AbyssUnlockType.bigEndingGot )
        {
            result+="\n（"+ GameSlot.BigEndingGotCount + "/" + unlockCaseValue + "）";
            
        }
        else if(unlockCaseType == AbyssUnlockType.totalPlayTime)
        {
            // The total is divided by 3600 and rounded; for example, 7000 becomes 1.94 and shows
            // as 2.
            int curTemp= Mathf.RoundToInt(GameSlot.totalPlayingTime / 3600f);
            result +="\n（"+curTemp + "/" + unlockCaseValue + "）";
        }
        else if(unlockCaseType == AbyssUnlockType.abyssTime)
        {
            int curTemp = Mathf.RoundToInt(GameSlot.totalAbyssPlayingTime / 3600f); 
            result +="\n（"+curTemp + "/" + unlockCaseValue + "）";
        }
        else if(unlockCaseType == AbyssUnlockType.abyssRecordStage)
        {
            result +="\n（"+GameSlot.AbyssBestStage + "/" + unlockCaseValue + "）";
        }
        else if(unlockCaseType == AbyssUnlockType.beatTheMonsterTimes)
        {
            // Relies on id being the 1-based position that MapDataAbyss assigned.
            result +="\n（"+GameSlot.abyssHeroBeatCountList[id-1] + "/" + unlockCaseValue + "）";
        }
        else if(unlockCaseType == AbyssUnlockType.hasBoughtByCoin)
        {
            result +="\n（"+PlayerPrefs.GetInt("positive_coin") + "/" + unlockCaseValue + "）";
        }
        return result;
    }

    /// <summary>
    /// Builds a single debug line. It reads LandWaterHPDropRate1000Str and both raw '#' arrays, so
    /// it needs a hero that LoadData has filled.
    /// </summary>
    public string OutputStr
    {
        get
        {
            string outputStr = "";
            outputStr += name + "," + job + "," + desc + ",lv=" + startLv + ",throwPower=" + throwPower
                + ",range=" + attackRange +",evade="+evadeRate+ ",atkDelta=" + atkDelta
                + ",unlockCaseType =" + unlockCaseType + "," + unlockCaseValue + ",lessHpAtkBonusCoefStr="+lessHpAtkBonusCoefStr
                + ",canUseWeaponStr=" + weaponPowerStr
                + ",hpFuncCoefStr=" + hpFuncCoefStr + ",atkFuncCoefStr=" + atkFuncCoefStr
                + ",generateItemIdStr=" + generateItemIdStr + ",generateItemLvCoefStr=" + generateItemLvCoefStr
                + ",generateItemCDCoefStr=" + generateItemCDCoefStr
                + ",initItemStr="+initItemStr
                +",=canWear" + canWear
                + ",=defaultAIEat" + defaultAIEat
                + ",landWaterHPDropRate1000=" + LandWaterHPDropRate1000Str
                + ",panelType = "+panelType
                + ",expBarColor="+expBarColor
                + ",chooseUIRect=" + chooseUIRect
                + ",fightUIRect=" + fightUIRect
                + ",otherfightattri = " + string.Join("#", otherFightAttriStr)
                + ",otherEconomicAttriStr = " + string.Join("#", otherEconomicAttriStr);

            return outputStr;

        }
    }

    /// <summary>
    /// Joins the values with '#' and puts no separator after the last one; for example, [10, 20,
    /// 30] gives "10#20#30". An empty list makes the last index -1, which throws.
    /// </summary>
    public string LandWaterHPDropRate1000Str
    {
        get
        {
            string result = "";
            int num = landWaterHPDropRate1000.Count;
            for (int i = 1; i <= num - 1; ++i)
            {
                result += landWaterHPDropRate1000[i - 1] + "#";
            }
            result += landWaterHPDropRate1000[num - 1];
            return result;

        }
    }

    /// <summary>
    /// Writes x#y#width#height with '#' separators.
    /// </summary>
    public string chooseUIRectStr
    {
        get
        {
            return chooseUIRect.x + "#" + chooseUIRect.y + "#" + chooseUIRect.width + "#" + chooseUIRect.height;
        }
    }

    public string fightUIRectStr
    {
        get
        {
            return fightUIRect.x + "#" + fightUIRect.y + "#" + fightUIRect.width + "#" + fightUIRect.height;
        }
    }
}

//=============================================
public class MapDataAbyssStage
{
    /// <summary>
    /// Each instance is one abyss stage row. The data-string constructor skips Init, so the lists
    /// start empty only through their field initialisers.
    /// </summary>
    public string name = "???";
    public List<int> monsterList = new List<int>();
    public List<int> lvList = new List<int>();
    public List<int> waitSecondsList = new List<int>();
    public List<int> stealRate = new List<int>();
    public List<int> dropRate = new List<int>();

    public AbyssSceneAttributeType sceneAttriType;
    public int sceneAttriValue;
    public int BGMId;
    public int scenePicId;
    public string stageNameFontColorStr = "";
    public Color stageNameFontColor;
    public Vector3 stageNamePosition;
    public string countDownFontColorStr = "";
    public Color countDownFontColor;
    public string timeHintFontColorStr = "";
    public Color timeHintFontColor;

    public int shopProb;
    public List<int> shopItemList = new List<int>();
    

    void Init()
    {
        stealRate.Clear();
        monsterList.Clear();
        lvList.Clear();
        waitSecondsList.Clear();
        shopItemList.Clear();
    }

    /// <summary>
    /// Returns the largest entry; for example, [3, 7, 5] gives 7. The list needs at least one
    /// entry, because it starts from index 0.
    /// </summary>
    public int MaxLv
    {
        get
        {
            int result = lvList[0];
            for(int i = 2; i <= lvList.Count; ++i)
            {
                if (lvList[i-1] > result)
                {
                    result = lvList[i - 1];
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the roll is 1 to 100. With shopProb 30
    /// the shop opens on 30 of the 100 rolls; 0 or less never opens it, and 100 or more always
    /// does.
    /// </summary>
    public bool GetShopOpen
    {
        get
        {
            if (UnityEngine.Random.Range(1, 100 + 1) <= shopProb)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Picks a uniform 1-based index into the item list. An empty list gives Range(1, 1) = 1, so
    /// the lookup at index 0 throws.
    /// </summary>
    public int GetShopItemId
    {
        get
        {
            int pick = UnityEngine.Random.Range(1, shopItemList.Count+1);
            return shopItemList[pick-1];
        }
    }

    public MapDataAbyssStage()
    {
        Init();
    }

    /// <summary>
    /// Parses one CSV row of at least 15 fields by fixed index. A missing field or non-numeric text
    /// throws, and MapDataAbyss turns that into errorId 3.
    /// </summary>
    public MapDataAbyssStage(string dataStr)
    {

        List<string> dataList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);

        name = dataList[0];
        monsterList = MyStrFunc.GetSplitIntByChar(dataList[1], '#');
        lvList = MyStrFunc.GetSplitIntByChar(dataList[2], '#');
        waitSecondsList = MyStrFunc.GetSplitIntByChar(dataList[3], '#');
        stealRate = MyStrFunc.GetSplitIntByChar(dataList[4], '#');
        dropRate = MyStrFunc.GetSplitIntByChar(dataList[5], '#');
        // Field 6 is "type#value" for the scene attribute.
        List<int> sceneAttriList = MyStrFunc.GetSplitIntByChar(dataList[6],'#');
        sceneAttriType = (AbyssSceneAttributeType)sceneAttriList[0];
        sceneAttriValue = sceneAttriList[1];
        BGMId = int.Parse(dataList[7]);
        scenePicId = int.Parse(dataList[8]);
        stageNameFontColorStr = dataList[9];
        ColorUtility.TryParseHtmlString(stageNameFontColorStr, out stageNameFontColor);
        List<float> posList= MyStrFunc.GetSplitFloatByChar(dataList[10],'#');
        // Field 10 supplies x and y, and z is fixed at 0.
        stageNamePosition = new Vector3(posList[0],posList[1],0);
        countDownFontColorStr = dataList[11];
        ColorUtility.TryParseHtmlString(countDownFontColorStr, out countDownFontColor);
        shopProb = int.Parse(dataList[12]);
        shopItemList = MyStrFunc.GetSplitIntByChar(dataList[13],'#');
        timeHintFontColorStr = dataList[14];
        ColorUtility.TryParseHtmlString(timeHintFontColorStr, out timeHintFontColor);


    }

    /// <summary>
    /// Debug line of the name, the monster, level and wait lists, stealRate and the scene
    /// attribute, then the music, picture, colours, position and shop data. The list helpers it
    /// calls need non-empty lists.
    /// </summary>
    public string OutputStr
    {
        get
        {
            string outputStr = name + "," + MonsterStr + "," + LvStr + "," + WaitSecondsStr + ",";
            for (int j = 1; j <= stealRate.Count - 1; ++j)
            {
                outputStr += stealRate[j-1] + "#";
            }

            outputStr += stealRate[stealRate.Count - 1] + ",";

            outputStr+=(int)sceneAttriType+"#"+sceneAttriValue+",";

            outputStr += BGMId + "," + scenePicId + "," + stageNameFontColor + "," + stageNamePosition + ","+countDownFontColor+",";

            outputStr += shopProb + "," + ShopListStr;

            return outputStr;
        }
    }

    string MonsterStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= monsterList.Count - 1; ++i)
            {
                result += monsterList[i - 1]+"#";
            }
            result += monsterList[monsterList.Count-1];
            return result;
        }
    }

    string LvStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= lvList.Count - 1; ++i)
            {
                result += lvList[i - 1] + "#";
            }
            result += lvList[lvList.Count -1];
            return result;
        }
    }

    string WaitSecondsStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= waitSecondsList.Count - 1; ++i)
            {
                result += waitSecondsList[i - 1] + "#";
            }
            result += waitSecondsList[waitSecondsList.Count-1];
            return result;
        }
    }

    /// <summary>
    /// Unlike the helpers above, this adds '#' only between items, so an empty shop list gives "".
    /// </summary>
    string ShopListStr
    {
        get
        {
            string result = "";
            int num = shopItemList.Count;
            for (int i = 1; i <= num; ++i)
            {
                result += shopItemList[i - 1];
                if (i < num)
                {
                    result += "#";
                }
            }
            return result;
        }
    }

    /// <summary>
    /// The next stage is current + 1 + portLv, capped at 50. For example, 40 with portLv 3 gives
    /// 44, and 48 with portLv 5 gives 50. At 50 or beyond it jumps to the next multiple of 5 above
    /// current: 53 gives 55 and 55 gives 60.
    /// </summary>
    public static int NewPortStageId(int currentStage, int portLv)
    {
        if (currentStage + 1 + portLv > 50)
        {
            if (currentStage >= 50)
            {
                return (Mathf.FloorToInt(currentStage / 5f) + 1) * 5;
            }
            else
            {
                return 50;
            }
        }
        else
        {
            return currentStage + 1 + portLv;
        }
    }
}
