/*
 * Loads the whole game data XML into static libraries in a fixed order and folds their problems
 * into one errorId. Each library is built from the OuterXml of its own named element and reports
 * its own errorId. Those codes are added in with a weight per library: item and attribute errors
 * count once, bag ×10, music ×100, story ×1000, abyss ×10000, survey ×100000. Test setting errors
 * are only logged. Other code reads these static fields, so Load must run before, for example,
 * MapDataItem's equipment checks.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;


public class MapDataLib
{
    public static MapDataTestSetting mdTestSetting;
    public static MapDataItemLib mdItemLib;
    public static MapDataAttriLib mdAttriLib;
    public static MapDataBag mdBag;
    public static MapDataMusic musicBox;
    public static MapDataStoryKnotLib storyKnots;
    public static MapDataAbyss abyss;
    public static MapDataSurvey survey;
    public static int errorId;


    public static void Load(string dataStr)
    {
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(dataStr);
        //系统数据
        List<int> systemCoefTmp = MyStrFunc.GetSplitIntByChar(xd.GetElementsByTagName("systemCoef")[0].InnerText, '#');
        LoadManager.isAllHeroOpenCheatOn = MyMathf.IntToBool(systemCoefTmp[0]);
        COPanelList.isEditModeOn = MyMathf.IntToBool(systemCoefTmp[1]);
        //临时测试数据
        mdTestSetting = new MapDataTestSetting(xd.GetElementsByTagName("testVersionSetting")[0].OuterXml);
        if (mdTestSetting.errorId > 0) { Debug.Log("error at testSetting"); }
        //物品集，负责详述每一件物品的属性
        mdItemLib = new MapDataItemLib(xd.GetElementsByTagName("item")[0].OuterXml);
        // The item error is assigned rather than added, and later libraries add on top of it. For
        // example, an item error of 1 and a music error of 2 give 201.
        if (mdItemLib.errorId > 0) { Debug.Log("error at mdItem");
            errorId = mdItemLib.errorId;
        }
        else { mdItemLib.Output(); }
        //基础装备属性的系数集，负责计算装备强化后的属性值
        mdAttriLib = new MapDataAttriLib(xd.GetElementsByTagName("attriLib")[0].OuterXml);
        if (mdAttriLib.errorId > 0) { Debug.Log("error at mdAttriLib"); 
            errorId += mdAttriLib.errorId;
        }
        //包的属性
        mdBag = new MapDataBag(xd.GetElementsByTagName("bag")[0].OuterXml);
        if (mdBag.errorId > 0) { Debug.Log("error at mdBag");
            errorId += mdBag.errorId * 10;
        }
        else { mdBag.Output(); }
        //音乐盒属性
        musicBox = new MapDataMusic(xd.GetElementsByTagName("musicManager")[0].OuterXml);
        if (musicBox.errorId > 0) { Debug.Log("error at musicBox= " + musicBox.errorId);
            errorId += musicBox.errorId * 100;
        }
        //视觉小说节点数据
        storyKnots = new MapDataStoryKnotLib(xd.GetElementsByTagName("storyKnots")[0].OuterXml);
        if (storyKnots.errorId > 0) { Debug.Log("error at storyKnot #" + storyKnots.errorId);
            errorId += storyKnots.errorId * 1000;
        }
        abyss = new MapDataAbyss(xd.GetElementsByTagName("abyss")[0].OuterXml);
        if (abyss.errorId > 0)
        {
            Debug.Log("error at abyss #" + abyss.errorId);
            errorId += abyss.errorId * 10000;
        }
        else
        {
            abyss.Output();
        }
        survey = new MapDataSurvey(xd.GetElementsByTagName("survey")[0].OuterXml);
        if (survey.errorId > 0)
        {
            Debug.Log("error at survey #" + survey.errorId);
            errorId += survey.errorId * 100000;
        }


        XmlDocument xd2 = new XmlDocument();
        // These counts are parsed with no error handling, so a missing tag or non-number throws
        // out of Load.
        xd2.LoadXml(xd.GetElementsByTagName("loadManager")[0].OuterXml);
        LoadManager.heroCount = int.Parse(xd2.GetElementsByTagName("heroCount")[0].InnerText);
        LoadManager.heroPanelCount = int.Parse(xd2.GetElementsByTagName("heroPanelCount")[0].InnerText);
        LoadManager.itemCount = int.Parse(xd2.GetElementsByTagName("itemCount")[0].InnerText);

        // The combined code is shown once, after every library has been tried.
        if (errorId > 0) { Debug.Log(errorId); TextBullet.printErrorInfoBullet("load errorId#" + errorId); }
    }

}
