/*
 * Reads test-mode switches from XML: a test flag, an abyss stage cap, hero ids and story knot
 * positions given as range strings, and a year#month#day cutoff for a free period. Every element
 * read here is required. If any is missing or malformed, errorId becomes 1, and fields assigned
 * before the failure keep their new values while the rest keep their defaults.
 * TodayIsUnderDateLimitFree compares the local current date with that cutoff.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class MapDataTestSetting
{
    public bool isTestMode;
    public Vector3Int dateLimitFreeDate;//前測免費版數據使用

    /// <summary>
    /// Stays 50 when the object is built without data, or when parsing fails before this element is
    /// reached.
    /// </summary>
    public int abyssMaxStage=50;
    public List<int> openAbyssHeroList = new List<int>();
    
    public List<Vector2Int> openStoryKnotList = new List<Vector2Int>();
    public List<Vector2Int> stageBeforeFirstTimeLockList = new List<Vector2Int>();

    public List<Vector2Int> testToBeContinueKnotsList = new List<Vector2Int>();
    public List<Vector2Int> dateLimitFreeKnotsList = new List<Vector2Int>();


    public int errorId;

    private void Init()
    {
        openAbyssHeroList.Clear();
        openStoryKnotList.Clear();
        stageBeforeFirstTimeLockList.Clear();
        testToBeContinueKnotsList.Clear();
        dateLimitFreeKnotsList.Clear();
    }

    public MapDataTestSetting()
    {
        Init();
    }
    public MapDataTestSetting(string dataStr)
    {
        Init();
        /*example
         * <mapDataTestSetting>
  <isTestMode>1</isTestMode>
  <abyssHeroList>10</abyssHeroList>
  <storyKnotList>0#0~2,0~3,1#1~4,3#0~4</storyKnotList>
             */
        XmlDocument xl = new XmlDocument();
        try
        {
            xl.LoadXml(dataStr);
            // Any positive value enables test mode; 0 or a negative value disables it.
            if (int.Parse(xl.GetElementsByTagName("isTestMode")[0].InnerText) > 0)
            {
                isTestMode = true;
            }
            else
            {
                isTestMode = false;
            }
            abyssMaxStage = int.Parse(xl.GetElementsByTagName("abyssMaxStage")[0].InnerText);

            string abyssStr= xl.GetElementsByTagName("abyssHeroList")[0].InnerText;
            string storyStr = xl.GetElementsByTagName("storyKnotList")[0].InnerText;
            string storyStr2 = xl.GetElementsByTagName("cheatOpenStageBeforeFirstTimeLock")[0].InnerText;

            string freeVersionTestStr = xl.GetElementsByTagName("testToBeContinueKnots")[0].InnerText;
            string dateLimitFreeStr = xl.GetElementsByTagName("dateLimitFreeKnotsList")[0].InnerText;
            // Needs at least three '#'-separated integers, read as year, month and day.
            string[] dateFreeStr= xl.GetElementsByTagName("dateLimitFreeDate")[0].InnerText.Split('#');

            openAbyssHeroList = MyStrFunc.GetSplitIntListByRangeFormat(abyssStr, '#', '~');
            // Passes ',' between entries, '#' inside a position and '~' for a range, matching the
            // example format above.
            openStoryKnotList = MyStrFunc.GetSplitVector2IntListByRangeFormat(storyStr, ',', '#', '~');
            stageBeforeFirstTimeLockList = MyStrFunc.GetSplitVector2IntListByRangeFormat(storyStr2, ',', '#', '~');

            testToBeContinueKnotsList = MyStrFunc.GetSplitVector2IntListByRangeFormat(freeVersionTestStr, ',', '#', '~');
            dateLimitFreeKnotsList = MyStrFunc.GetSplitVector2IntListByRangeFormat(dateLimitFreeStr, ',', '#', '~');
            dateLimitFreeDate = new Vector3Int(int.Parse(dateFreeStr[0]), int.Parse(dateFreeStr[1]), int.Parse(dateFreeStr[2]));
        }
        catch
        {
            errorId = 1;
        }
    }


    /// <summary>
    /// Compares the year, then the month, then the day of DateTime.Now on the local clock,
    /// returning at the first field that differs. If parsing failed before the date was set, the
    /// cutoff is (0,0,0) and this returns false.
    /// </summary>
    public bool TodayIsUnderDateLimitFree()
    {
        if (System.DateTime.Now.Year > dateLimitFreeDate.x)
        {
            return false;
        }
        if (System.DateTime.Now.Year < dateLimitFreeDate.x)
        {
            return true;
        }

        if (System.DateTime.Now.Month > dateLimitFreeDate.y)
        {
            return false;
        }
        if (System.DateTime.Now.Month < dateLimitFreeDate.y)
        {
            return true;
        }

        // In the same year and month, days up to and including z return true, and the day after
        // returns false.
        if (System.DateTime.Now.Day > dateLimitFreeDate.z)
        {
            return false;
        }
        //day unchange
        return true;
    }

}
