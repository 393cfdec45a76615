/*
 * Checks the ending tree and its statistics panel in two ways. The first two tests build a
 * three-knot story in static game state through NewStory, attach the component to a new GameObject
 * and step it with Player.RunFrame. The last two run the built game through GameHost from the
 * title and read its printed texts. The in-process tests overwrite shared statics, so the class
 * sits in the "game statics" collection, which xUnit never runs in parallel with the other classes
 * of that collection.
 */
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ending tree (COEndingTree: knot buttons, MapDataCord.knotsCord) and its statistics (COEndingList).
[Collection("game statics")]
public class EndingTreeTests
{
    /// <summary>
    /// Every knot built here carries the same officialSlot text; only its vector, title and ending
    /// type vary.
    /// </summary>
    static string Knot(string vec, string title, int endingType)
    {
        return "<knot><knotVec>" + vec + "</knotVec><knotTitle>" + title + "</knotTitle><endingType>" + endingType + "</endingType><officialSlot>1,0</officialSlot></knot>";
    }

    // Timeline 1: knots 1 and 2 (a normal ending); timeline 2: knot 1. Only knot 1#1 reached.
    static void NewStory()
    {
        Player.SetScene(99, () => { });
        Player.LoadScene(99);
        // Of the three knots only 1#2 has ending type 1, which is why the statistics test expects
        // a normal-ending total of 1.
        MapDataLib.storyKnots = new MapDataStoryKnotLib("<storyKnots>" + Knot("1#1", "序章", 0) + Knot("1#2", "普通结局", 1) + Knot("2#1", "第二章", 0) + "</storyKnots>");
        // The list is static, so it is cleared first; otherwise entries from an earlier test would
        // stay ahead of these.
        MapStory.partStartId.Clear();
        MapStory.partStartId.Add(new List<List<int>> { new List<int> { 1 }, new List<int> { 1 } });
        MapStory.partStartId.Add(new List<List<int>> { new List<int> { 1 } });
        // A fresh state has nothing reached, yet the tree test expects 1#1 to be shown, so the
        // first knot shows without a reach value.
        GameSlot.storyCompleteState = new StoryCompleteState();
        GameStatus.hasLoadAll = true;
    }

    /// <summary>
    /// Single throws when no object or more than one object carries the name, so a missing or
    /// duplicated knot button also fails the test.
    /// </summary>
    static GameObject Find(string name) { return Player.Objects.Single(g => g.name == name); }

    [Fact]
    public void TheTreeHasAButtonPerKnotAtItsCordAndBringsUpAnEndingOnceReached()
    {
        NewStory();
        // The flag is raised before the component exists so that its first frame rebuilds the
        // tree; the check after RunFrame shows the rebuild cleared it.
        COEndingTree.KnotChanged = true;
        new GameObject("endingTree").AddComponent<COEndingTree>();
        Player.RunFrame();
        Assert.False(COEndingTree.KnotChanged);
        Assert.Equal(3, MapDataCord.knotsCord.Count);
        // Buttons are named timeline#knot, and knotsCord is indexed by the knot's id minus one;
        // for example, 2#1 looks up storyKnots.id[1][0] and then that id's cord.
        foreach (var (t, k) in new[] { (1, 1), (1, 2), (2, 1) })
            Assert.Equal(Find(t + "#" + k).transform.localPosition, MapDataCord.knotsCord[MapDataLib.storyKnots.id[t - 1][k - 1] - 1]);
        Assert.NotEqual(MapDataCord.knotsCord[0], MapDataCord.knotsCord[1]);
        Assert.NotEqual(MapDataCord.knotsCord[0], MapDataCord.knotsCord[2]);
        Assert.Equal("序章", Find("1#1").GetComponent<Text>().text);
        Assert.True(Find("1#1").transform.localScale.x > 0.1f);
        Assert.Equal(0f, Find("1#2").transform.localScale.x);
        Assert.Equal(0f, Find("2#1").transform.localScale.x);

        // Nothing raises KnotChanged by hand here; after one frame 1#2 is shown at full alpha and
        // 1#1 dims to half.
        GameSlot.storyCompleteState.SetReachValue(1, 2, 1);
        GameSlot.storyCompleteState.SetCompleteValue(1, 2, 1);
        Player.RunFrame();
        Assert.True(Find("1#2").transform.localScale.x > 0.1f);
        Assert.Equal(1f, Find("1#2").GetComponent<Text>().color.a);
        Assert.Equal(0.5f, Find("1#1").GetComponent<Text>().color.a);
        // The count staying at three shows that a second pass does not append cords.
        Assert.Equal(3, MapDataCord.knotsCord.Count);
    }

    [Fact]
    public void TheStatisticsFollowTheEndingsReached()
    {
        NewStory();
        COEndingList.statisticsChanged = true;
        new GameObject("endingList").AddComponent<COEndingList>();
        Player.RunFrame();
        Assert.Equal("0/1", Find("normalEndingCountStr").GetComponent<Text>().text);
        Assert.Equal("0", Find("endingGotCountStr").GetComponent<Text>().text);

        GameSlot.storyCompleteState.SetReachValue(1, 2, 1);
        // SetReachValue alone raises the flag, and the next frame consumes it.
        Assert.True(COEndingList.statisticsChanged);
        Player.RunFrame();
        Assert.False(COEndingList.statisticsChanged);
        Assert.Equal("1/1", Find("normalEndingCountStr").GetComponent<Text>().text);
        Assert.Equal("1", Find("endingGotCountStr").GetComponent<Text>().text);
        // None of the three knots is an egg ending, so both counts are zero.
        Assert.Equal("0/0", Find("eggEndingCountStr").GetComponent<Text>().text);
        Assert.Equal(GameSlot.CompletePctStr, Find("completePctStr").GetComponent<Text>().text);
    }

    // E1 + E3 as a player: from the title the tree opens on the first knot, and its statistics panel shows the counts.
    [Fact]
    public void FromTheTitleTheTreeOpensOnTheFirstKnotWithItsStatistics()
    {
        var host = new GameHost().Run(GameHost.Boot + "click COPanelList.OpenEndingList\nframes 120\nclick COPanelList.OpenEndingListMoreInfoPanel\nframes 60\ntexts\n");
        var texts = host.LastTexts();
        // host.Errors is passed as the failure message, so the host's standard error appears when
        // the button is missing.
        Assert.True(texts.ContainsKey("1#1"), host.Errors);
        Assert.False(texts.ContainsKey("1#2"));
        Assert.Equal("0", texts["endingGotCountStr"]);
        Assert.StartsWith("0/", texts["normalEndingCountStr"]);
    }

    // E5 + E6 as a player: a knot started from the tree plays to its ending, which brings the tree up on that knot.
    [Fact]
    public void AnEndingReachedInTheStoryBringsTheTreeUpOnThatKnot()
    {
        // Six RushReadStory clicks, each followed by 120 frames, read the started knot through;
        // ClickChoice 1 is then sent again before the statistics panel opens for the texts block.
        string commands = GameHost.Boot + "click COPanelList.OpenEndingList\nframes 120\nclick COPanelList.TryStartGameFromKnot 104\nframes 5\nclick COMsgbox.ClickChoice 1\nframes 200\n"
            + string.Concat(Enumerable.Repeat("click COPanelList.RushReadStory\nframes 120\n", 6)) + "frames 200\nclick COMsgbox.ClickChoice 1\nclick COPanelList.OpenEndingListMoreInfoPanel\nframes 60\ntexts\n";
        var host = new GameHost().Run(commands);
        var texts = host.LastTexts();
        Assert.DoesNotContain("error:", host.Output);
        // The knot coordinates the tree prints go to standard error, not to the output that the
        // texts are read from.
        Assert.Contains("knotCord = ", host.Errors);
        Assert.Equal("迷失森林", texts["1#4"]);
        Assert.Equal("1", texts["endingGotCountStr"]);
    }
}
