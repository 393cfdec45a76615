/*
 * Feeds short strings to the MyStrFunc splitters, MyMathf's bit and level helpers and the
 * MapDataBag and MapDataMusic XML loaders. It checks exact results, including where parsing stops
 * and what empty or short input gives.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The split and parse helpers every data loader rests on, and the loaders' own formats.
[Collection("game statics")]
public class ParseHelperTests
{
    [Fact]
    public void CsvSplitKeepsQuotedCommasAndDropsTheQuotes()
    {
        // The trailing comma yields a fourth, empty field, while an empty input yields no field at
        // all.
        Assert.Equal(new List<string> { "1", "水晶", "a,b", "" }, MyStrFunc.GetSplitStrByCSVFormat("1,水晶,\"a,b\","));
        Assert.Empty(MyStrFunc.GetSplitStrByCSVFormat(""));
    }

    [Fact]
    public void RangeListExpandsInclusiveRanges()
    {
        // '#' separates entries and '~' marks an inclusive range, so 3~5 becomes 3, 4, 5.
        Assert.Equal(new List<int> { 1, 3, 4, 5, 9 }, MyStrFunc.GetSplitIntListByRangeFormat("1#3~5#9", '#', '~'));
    }

    [Fact]
    public void IntListStopsAtTheFirstBadToken()
    {
        // The 6 after the bad token x is dropped, not skipped over.
        Assert.Equal(new List<int> { 4, 5 }, MyStrFunc.GetSplitIntByChar("4#5#x#6"));
    }

    [Fact]
    public void KnotListStopsAtAPartWithoutTimeline()
    {
        // 1#1~2 gives knots 1 and 2 of timeline 1, and 2#3 gives (2, 3). The part 5 has no '#', so
        // the 3#1 after it is never read.
        var knots = MyStrFunc.GetSplitVector2IntListByRangeFormat("1#1~2,2#3,5,3#1", ',', '#', '~');
        Assert.Equal(new List<Vector2Int> { new Vector2Int(1, 1), new Vector2Int(1, 2), new Vector2Int(2, 3) }, knots);
    }

    [Fact]
    public void NumbersAreDrawnFromATextUpToItsLastCharacter()
    {
        // The 12 that ends the text is kept, so a number running to the last character is not
        // lost.
        Assert.Equal(new List<int> { 3, 12 }, MyStrFunc.DragNumberFromStr("合成3个，需要12"));
    }

    [Fact]
    public void ZeroHasNoRunOfSetBitsAndReturns()
    {
        // The call runs on a task with a five-second wait, so a call that never returns fails the
        // test instead of hanging it.
        var zero = Task.Run(() => MyMathf.isBitConsecutiveInt(0));
        Assert.True(zero.Wait(5000));
        Assert.Equal((0, 0), (zero.Result.start, zero.Result.end));
        var twelve = MyMathf.isBitConsecutiveInt(12);
        Assert.Equal((29, 30), (twelve.start, twelve.end));
    }

    [Fact]
    public void LevelFunctionFollowsTheCoefficientCount()
    {
        // One coefficient gives its value cut to an int whatever the level (7.9 → 7). Five
        // coefficients give 0.
        Assert.Equal(7, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 7.9f }, 5));
        Assert.Equal(60, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 10, 10 }, 5));
        Assert.Equal(27, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 1, 2, 2 }, 5));
        Assert.Equal(11, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 1, 1, 5, 4 }, 6));
        Assert.Equal(71, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 1, 1, 5, 4, 10, 0 }, 6));
        Assert.Equal(0, MyMathf.GetFuncValueByCoefAndLv(new List<float> { 1, 1, 1, 1, 1 }, 6));
    }

    [Fact]
    public void BagLevelsPairExpAndEnergyAndSumTheExp()
    {
        // For each level, expNeedSum holds the exp of all the levels before it: 0, 10, then 10 +
        // 20 = 30.
        var bag = new MapDataBag("<bag><lv><expNeed>10</expNeed><maxEnergy>50</maxEnergy></lv><lv><expNeed>20</expNeed><maxEnergy>60</maxEnergy></lv><lv><expNeed>30</expNeed><maxEnergy>70</maxEnergy></lv></bag>");
        Assert.Equal(0, bag.errorId);
        Assert.Equal(3, bag.maxLevel);
        Assert.Equal(new List<int> { 0, 10, 30 }, bag.expNeedSum);
        Assert.Equal(new List<int> { 50, 60, 70 }, bag.maxEnergy);
    }

    [Fact]
    public void MusicBoxSetsVolumesByTrackAndKeepsBoxZeroSilent()
    {
        var music = new MapDataMusic("<musicManager><musicBox>标题,2#5,0.8#0.5,0#-1,t,1,2.5</musicBox><musicBox>静,1,1,0,f,0,1</musicBox></musicManager>");
        Assert.Equal(0, music.errorId);
        Assert.Equal(2, music.musicBoxNum);
        // volume and pan are indexed by box and then zero-based track, so box 1's track 2 is
        // [1][1] and its track 5 is [1][4]. Box 0 has volume 0.
        Assert.Equal(0f, music.volume[0][1]);
        Assert.Equal(0.8f, music.volume[1][1]);
        Assert.Equal(-1f, music.pan[1][4]);
        Assert.True(music.isRestart[1]);
        Assert.Equal(1, music.restartLinkId[1]);
        Assert.False(music.isRestart[2]);
        Assert.Equal(2.5f, music.fadeTime[1]);
    }

    [Fact]
    public void MusicBoxWithTooFewFieldsFails()
    {
        Assert.Equal(1, new MapDataMusic("<musicManager><musicBox>标题,2,0.8</musicBox></musicManager>").errorId);
    }
}
