/*
 * MapStory.Load fills static sentence and part tables and reports problems in a static errorId.
 * MapStorySentence parses one comma line, and its errorId and fields show how each column is read.
 * The checks cover the shipped story against the shipped map data, column defaults, bad and
 * out-of-order lines, and GetFirstMissionId with a full bag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The story file through MapStory.Load and MapStorySentence: the shipped story loads and fits the map
// data's knots, a sentence line's columns (and their defaults) parse, and a bad or out-of-order line fails.
[Collection("game statics")]
public class StoryLoadTests
{
    static string Story()
    {
        return File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_story.txt");
    }

    static void Load(string text)
    {
        // errorId is static and shared with the other tests in the collection, so it is zeroed
        // before each load.
        MapStory.errorId = 0;
        MapStory.Load(text);
    }

    [Fact]
    public void TheShippedStoryLoadsAndEachKnotHasItsMapDataKnot()
    {
        string text = Story();
        Load(text);
        Assert.Equal(0, MapStory.errorId);
        // The shipped story yields one sentence per non-empty CRLF line.
        Assert.Equal(text.Split("\r\n", StringSplitOptions.RemoveEmptyEntries).Length, MapStory.sentences.Count);

        MapDataLib.errorId = 0;
        MapDataLib.Load(File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_mapdata.xml"));
        // partStartId and endingType must agree on the number of timelines and, for each timeline,
        // the number of knots. Exactly one knot lies outside the test setting's open list.
        Assert.Equal(MapStory.partStartId.Count, MapDataLib.storyKnots.endingType.Count);
        int locked = 0;
        for (int t = 1; t <= MapStory.partStartId.Count; t++)
        {
            Assert.Equal(MapStory.partStartId[t - 1].Count, MapDataLib.storyKnots.endingType[t - 1].Count);
            for (int k = 1; k <= MapStory.partStartId[t - 1].Count; k++)
            {
                if (!MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(t, k))) locked++;
            }
        }
        Assert.True(MapDataLib.mdTestSetting.isTestMode);
        Assert.Equal(1, locked);
    }

    [Fact]
    public void ColumnsParseAndMissingTrailingColumnsTakeTheirDefaults()
    {
        var mission = new MapStorySentence("1,3,1,4,1,任务,三十秒内把红晶升到2级。,40,30000,00101,5,1,1,0,0,1#3#2|1#3#3,1#2&2#1|4#1,,36#3,0,21000,0,10,4,18#1#2,2");
        Assert.Equal(0, mission.errorId);
        Assert.Equal(4, mission.sentenceType);
        Assert.Equal(30000, mission.msAfterSentence);
        // toPart splits cases on '|' and each case into timeline#knot#part. The case item column
        // also splits cases on '|', then items on '&', then each item into id#level, so 1#2&2#1
        // gives ids 1, 2 and levels 2, 1.
        Assert.Equal(new Vector3Int(1, 3, 2), mission.toPart[0]);
        Assert.Equal(new Vector3Int(1, 3, 3), mission.toPart[1]);
        Assert.Equal(new List<int> { 1, 2 }, mission.caseItemIdList[0]);
        Assert.Equal(new List<int> { 2, 1 }, mission.caseItemLvList[0]);
        Assert.Equal(new List<int> { 4 }, mission.caseItemIdList[1]);
        // The empty column gives an empty list.
        Assert.Empty(mission.getOutItemIdList);
        Assert.Equal(3, mission.putInItemLvList[0][0]);
        Assert.Equal(new List<int> { 18, 1, 2 }, mission.systemFunctionIdList);
        Assert.Equal(2, mission.scenePrefabSwitchInt[0]);
        Assert.True(mission.IsOpenPanel && mission.IsOpenCombine && mission.IsOpenCreateCrystal);
        Assert.False(mission.IsOpenAdvanceCombine || mission.IsOpenThrow || mission.IsAllFunctionClose);

        // The quoted sentence keeps its comma, and every missing trailing column takes a default:
        // msPerWord 50, 1000 ms after the sentence, day-night time 12000 and scene switch 1.
        var plain = new MapStorySentence("1,1,1,1,3,旅人,\"你好,背包。\"");
        Assert.Equal(0, plain.errorId);
        Assert.Equal("你好,背包。", plain.sentence);
        Assert.Equal(50, plain.msPerWord);
        Assert.Equal(1000, plain.msAfterSentence);
        Assert.Equal(Vector3Int.zero, plain.toPart[1]);
        Assert.Equal(12000, plain.targetDayNightTime);
        Assert.Equal(1, plain.scenePrefabSwitchInt[0]);
        Assert.True(plain.CanSave && plain.CanPause && !plain.CanReturnToEndingList && !plain.canAutoJump);
        Assert.True(new MapStorySentence("1,1,1,3,1,,全部锁住。,50,1000,11111").IsAllFunctionClose);
    }

    [Fact]
    public void ABadLineFailsTheStory()
    {
        Assert.True(new MapStorySentence("1,1,1,1,1,猫").errorId > 0);
        Assert.True(new MapStorySentence("1,1,x,1,1,猫,喵。").errorId > 0);
        Assert.True(new MapStorySentence("1,1,1,1,1,猫,喵。,50,1000,0,5,1,1,0,0,1#2#1").errorId > 0);
        // The unquoted comma in 喵,喵。 shifts every later column by one, and the line fails.
        Assert.True(new MapStorySentence("1,1,1,1,1,猫,喵,喵。,50,1000,0,5,1,1,0,0,0#0#0|0#0#0,,,,0,12000,0,0,0,0,0").errorId > 0);
        Load("1,1,1,1,1,猫,喵。\r\n1,1,1,1,1,猫,喵,喵。,50,1000,0,5,1,1,0,0,0#0#0|0#0#0,,,,0,12000,0,0,0,0,0\r\n");
        // One failing line makes the whole load report 2.
        Assert.Equal(2, MapStory.errorId);
    }

    [Fact]
    public void ALineOutOfOrderFailsTheStory()
    {
        Load("1,1,1,1,1,猫,喵。\r\n1,1,3,1,1,猫,喵喵。\r\n");
        // Going from part 1 to part 3 skips part 2, and the load reports 3.
        Assert.Equal(3, MapStory.errorId);
    }

    // Stopped before the last line, or with no line at all, the load reports its error code instead of throwing.
    [Fact]
    public void AStoryStoppedEarlyOrEmptyReportsItsError()
    {
        Load("1,1,1,1,1,猫,喵。\r\n1,1,3,1,1,猫,喵喵。\r\n1,1,3,1,1,猫,喵。\r\n");
        Assert.Equal(3, MapStory.errorId);
        Load("");
        Assert.Equal(1, MapStory.errorId);
    }

    // The skip to a knot's first mission: an item that a full bag cannot take jumps to the sentence's part, whose first
    // sentence is read next, not the case sentence just before that part.
    [Fact]
    public void AnItemThatAFullBagCannotTakeJumpsToThePartOfItsSentence()
    {
        MapDataLib.Load(File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_mapdata.xml"));
        Load("1,1,1,1,1,猫,喵。,50,1000,11111,5,1,1,0,0,1#1#3|0#0#0,,,1#1\r\n1,1,2,1,1,猫,有红晶吗？,50,1000,11111,5,1,1,0,0,1#1#2|1#1#2,1#1\r\n"
            + "1,1,3,1,1,猫,放不下了。,50,1000,11111\r\n1,1,3,1,1,猫,喵喵。,50,1000,11111\r\n");
        // The real bag is set aside and put back before any assertion, so a failure still leaves
        // the shared GameSlot.dataBag as it was.
        DataBag bag = GameSlot.dataBag;
        GameSlot.dataBag = new DataBag();
        // Sixteen items fill the bag, so the 1#1 item that the first line puts in has no room.
        // That line's first target, 1#1#3, sends the skip to part 3.
        for (int i = 1; i <= 16; i++) GameSlot.dataBag.AddItemBySystem(1, 1);
        GameSlot.readWrongStory = false;
        SentencePosition p = MapStory.GetFirstMissionId(1, 1, 1);
        GameSlot.dataBag = bag;
        Assert.False(GameSlot.readWrongStory);
        Assert.Equal(3, p.smallPartId);
        Assert.Equal(1, p.sentenceId);
    }
}
