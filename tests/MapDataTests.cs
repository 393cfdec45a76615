/*
 * Loads the shipped chinese_mapdata.xml twice, once as a plain XmlDocument and once through
 * MapDataLib.Load, and compares each parsed list's count with the number of matching tags in the
 * file. Further tests pin the ids, ranges and sizes that game code reaches by index, and a culture
 * test reloads the data under a comma-decimal locale. xUnit makes a new instance per test, so
 * every test starts from a fresh load.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Xunit;

// The shipped chinese_mapdata.xml through MapDataLib.Load: it loads without error, every section's list
// matches the file, and the ids and counts the code indexes directly are there.
[Collection("game statics")]
public class MapDataTests
{
    readonly XmlDocument file = new XmlDocument();

    public MapDataTests()
    {
        string text = File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_mapdata.xml");
        file.LoadXml(text);
        MapDataLib.errorId = 0;
        MapDataLib.Load(text);
    }

    /// <summary>
    /// Counts the tag at any depth under the first section element; if the section is absent, the
    /// indexer gives null and the call throws.
    /// </summary>
    int Count(string section, string tag)
    {
        return ((XmlElement)file.GetElementsByTagName(section)[0]).GetElementsByTagName(tag).Count;
    }

    [Fact]
    public void TheFileLoadsWithoutErrorAndEveryListMatchesIt()
    {
        Assert.Equal(0, MapDataLib.errorId);
        Assert.Equal(0, MapDataLib.mdTestSetting.errorId);
        Assert.Equal(Count("itemTable", "e"), MapDataLib.mdItemLib.item.Count);
        Assert.Equal(Count("combineTable", "e"), MapDataLib.mdItemLib.combineTable.Count);
        Assert.Equal(Count("attriLib", "e"), MapDataLib.mdAttriLib.attriList.Count);
        // The bag's maxLevel is the number of expNeed entries, one per level.
        Assert.Equal(Count("bag", "expNeed"), MapDataLib.mdBag.maxLevel);
        Assert.Equal(Count("musicManager", "musicBox"), MapDataLib.musicBox.musicBoxNum);
        Assert.Equal(Count("storyKnots", "knot"), MapDataLib.storyKnots.knotList.Count);
        Assert.Equal(Count("abyssHero", "e"), MapDataLib.abyss.abyssHeroList.Count);
        Assert.Equal(Count("stage", "e"), MapDataLib.abyss.stageList.Count);
        Assert.Equal(Count("survey", "e"), MapDataLib.survey.questions.Count);
        Assert.Equal(int.Parse(file.GetElementsByTagName("heroUseCount")[0].InnerText), GameSlot.AbyssHeroCount);
    }

    [Fact]
    public void ItemIdsAreTheirRowsAndTheRolesTheCodeNamesAreThere()
    {
        List<MapDataItem> item = MapDataLib.mdItemLib.item;
        Assert.True(item.Count >= 90);
        // Ids run 1, 2, 3 and on with no gap, so item[id - 1] finds any item.
        for (int i = 1; i <= item.Count; i++)
        {
            Assert.Equal(i, item[i - 1].id);
        }
        Assert.True(MapDataLib.mdItemLib.startExpNeed >= 1 && MapDataLib.mdItemLib.expNeedStep >= 0);
        // Items 21 to 23 are the three weapon types 1, 2 and 3, in order.
        Assert.Equal(new[] { 1, 2, 3 }, new[] { item[20].WeaponTypeInt, item[21].WeaponTypeInt, item[22].WeaponTypeInt });
        Assert.True(item[23].IsArrowBag);
        // Each of these 0-based rows must carry the attribute checked for it; item[6] is id 7, the
        // generator that the item rule tests use.
        Assert.Contains(AttributeType.generatePotion, item[6].attriTypeList);
        Assert.Contains(AttributeType.copyItem, item[7].attriTypeList);
        Assert.Contains(AttributeType.hp_add_per_second, item[67].attriTypeList);
        Assert.Contains(AttributeType.speed, item[68].attriTypeList);
        Assert.Contains(AttributeType.weapon_atk, item[84].attriTypeList);
        Assert.Contains(AttributeType.hp_add_per_second, item[85].attriTypeList);
        Assert.Contains(AttributeType.abyss_exp_bonus, item[86].attriTypeList);
        Assert.Contains(AttributeType.cloth_hp_max, item[87].attriTypeList);
        Assert.True(item[79].IsFixPotion && item[89].IsFixPotion);
        Assert.True(item[9].IsFood);
        foreach (int id in new[] { 14, 15, 16, 17 })
        {
            Assert.True(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(id, 1) > 0);
        }
        for (int i = 1; i <= item.Count; i++)
        {
            // Every item's first picture index must lie between 1 and LoadManager.itemCount.
            Assert.InRange(item[i - 1].picIdList[0], 1, LoadManager.itemCount);
        }
    }

    [Fact]
    public void AnItemReadsBackFromItsOutputAndAReloadKeepsEachListOnce()
    {
        // Writing an item out, reading it back and writing it again must give the same text.
        Assert.All(MapDataLib.mdItemLib.item, i => Assert.Equal(i.OutputStr, new MapDataItem(i.OutputStr).OutputStr));
        string section = file.GetElementsByTagName("item")[0].OuterXml;
        var lib = new MapDataItemLib(section);
        // Loading the same section a second time must leave the weapon range and arrow fade lists
        // at the file's size, not double it.
        lib.LoadFromStr(section);
        Assert.Equal(Count("weaponIdRangeStr", "l"), lib.weaponIdRangeList.Count);
        Assert.Equal(Count("arrowFade", "e"), lib.arrowFadeCoefList.Count);
    }

    [Fact]
    public void DecimalsReadTheSameOnAMachineWhoseLocaleWritesACommaForThePoint()
    {
        CultureInfo old = CultureInfo.CurrentCulture;
        // de-DE writes 1,5 for 1.5; the finally puts the culture back even if Load throws, so
        // later tests keep the old locale.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { MapDataLib.Load(file.OuterXml); }
        finally { CultureInfo.CurrentCulture = old; }
        Assert.Equal(0, MapDataLib.errorId);
        // These three values read as exactly 1.5, so parsing does not follow the current culture.
        Assert.Equal(1.5f, MapDataLib.abyss.abyssHeroList[0].atkDelta);
        Assert.Equal(1.5f, MapDataLib.mdItemLib.item[6].basicPriceCoef);
        Assert.Equal(1.5f, MapDataLib.mdItemLib.GetThrowPowerCoefById(38));
    }

    [Fact]
    public void TheBagHasThirtyLevelsThatEachNeedExpAndThereAreEighteenMusicBoxes()
    {
        Assert.Equal(30, MapDataLib.mdBag.maxLevel);
        Assert.All(MapDataLib.mdBag.expNeed, e => Assert.True(e > 0));
        Assert.True(MapDataLib.mdBag.maxEnergy[0] >= 300);
        Assert.True(MapDataLib.musicBox.musicBoxNum >= 18);
    }

    [Fact]
    public void HeroOneIsOpenAndTheOthersUnlockByConditionCoinsAndSurvey()
    {
        List<MapDataAbyssHero> hero = MapDataLib.abyss.abyssHeroList;
        var types = new List<AbyssUnlockType>();
        // Every hero up to AbyssHeroCount must be in the test setting's open list and have a panel
        // type between 1 and heroPanelCount.
        for (int i = 1; i <= GameSlot.AbyssHeroCount; i++)
        {
            types.Add(hero[i - 1].unlockCaseType);
            Assert.Contains(i, MapDataLib.mdTestSetting.openAbyssHeroList);
            Assert.InRange(hero[i - 1].panelType, 1, LoadManager.heroPanelCount);
        }
        // Hero 1 needs no unlock, and each of the three other unlock kinds appears at least once
        // among the heroes.
        Assert.Equal(AbyssUnlockType.no, types[0]);
        Assert.Contains(AbyssUnlockType.abyssRecordStage, types);
        Assert.Contains(AbyssUnlockType.hasBoughtByCoin, types);
        Assert.Contains(AbyssUnlockType.completeSurvey, types);
        Assert.InRange(GameSlot.AbyssHeroCount, 1, hero.Count);
        Assert.True(LoadManager.heroCount >= hero.Count);
        // Every hero, whether in use or not, starts with nine items.
        Assert.All(hero, h => Assert.Equal(9, h.initItemList.Count));
    }

    [Fact]
    public void StagesHaveMonstersStealAndDropListsAndAShopFromTheFirst()
    {
        List<MapDataAbyssStage> stage = MapDataLib.abyss.stageList;
        Assert.True(stage.Count >= 5);
        foreach (MapDataAbyssStage s in stage)
        {
            Assert.NotEmpty(s.monsterList);
            Assert.Equal(s.monsterList.Count, s.lvList.Count);
            Assert.Equal(s.monsterList.Count, s.waitSecondsList.Count);
            // Steal and drop rates each hold six entries.
            Assert.Equal(6, s.stealRate.Count);
            Assert.Equal(6, s.dropRate.Count);
            Assert.NotEmpty(s.shopItemList);
            // Monster ids index the abyss hero list, so each must be between 1 and its count.
            Assert.All(s.monsterList, m => Assert.InRange(m, 1, MapDataLib.abyss.abyssHeroList.Count));
        }
    }

    [Fact]
    public void TheSurveyHasFifteenQuestionsOfAtMostNineChoices()
    {
        Assert.True(MapDataLib.survey.questions.Count >= 15);
        Assert.All(MapDataLib.survey.questions, q => Assert.InRange(q.chooseList.Count, 1, 9));
    }

    [Fact]
    public void TheTestVersionKeepsItsLimitsWithAFreeDateInThePast()
    {
        // The shipped data is in test mode and its free date has passed, so the date check is
        // false, and neither the all-hero cheat nor edit mode is on.
        Assert.True(MapDataLib.mdTestSetting.isTestMode);
        Assert.False(MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree());
        Assert.False(LoadManager.isAllHeroOpenCheatOn);
        Assert.False(COPanelList.isEditModeOn);
    }
}
