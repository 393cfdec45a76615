/*
 * Drives GameHost with scripts of clicks and frame waits, and each texts command captures a block
 * mapping a UI element's name to its text. The assertions read those blocks to check the save and
 * load lists, the overwrite, load and delete boxes, and paging. They also check saves that survive
 * a second boot on the same host, the progress string round trip and clearing all progress.
 */
using Xunit;

// Save, load and progress jobs (jobs.md SL1-SL11), driven through the host as a player would.
[Collection("game statics")]
public class SaveLoadJobTests
{
    // New game, pause on the first bubble, save in slot 1 (序章, empty bag), close the list, leave the pause,
    // read on through 序章 (green crystal) to the market's second bubble (autosaves slot 0), pause.
    const string Played = GameHost.Boot + "click COPanelList.FromTitleToPlaying_newgame\nframes 60\n"
        + "click COPanelList.ClickPauseBtn\nframes 60\nclick COPanelList.OpenSaveMenuInPlaying\nframes 60\n"
        + "click COPanelList.TrySaveOrLoadInSlot 1\nframes 30\nclick COPanelList.CloseSaveOrLoadList\nframes 40\nclick COPanelList.ClickPauseBtn\nframes 40\n"
        + "click COPanelList.RushReadStory\nframes 60\nclick COPanelList.RushReadStory\nframes 90\nclick COPanelList.RushReadStory\nframes 10\n"
        + "click COMsgbox.ClickChoice 1\nframes 120\nclick COMsgbox.ClickChoice 1\nframes 100\nclick COPanelList.RushReadStory\nframes 100\n"
        + "click COPanelList.ClickPauseBtn\nframes 60\n";

    /// <summary>
    /// This is the market bubble Played stops on, so a load that returns here shows the saved
    /// position came back.
    /// </summary>
    const string Market = "新来的？想要东西就拿一颗黄晶来换。";

    /// <summary>
    /// The verbatim @"\\n" matches a literal backslash and n, not a newline, before the yyyy-MM-dd
    /// HH:mm time and Lv.1. The knot goes into the pattern unescaped, so it must hold no regex
    /// characters.
    /// </summary>
    static void Brief(string knot, string text) => Assert.Matches("^" + knot + @"\\n\d{4}-\d\d-\d\d \d\d:\d\d Lv\.1$", text);

    [Fact]
    public void AutosaveAndSavingToASlotWithTheOverwriteBox()
    {
        var t = new GameHost().Run(Played + "click COPanelList.OpenSaveMenuInPlaying\nframes 60\ntexts\n"
            + "click COPanelList.TrySaveOrLoadInSlot 1\nframes 30\ntexts\nclick COMsgbox.ClickChoice 1\nframes 30\ntexts\n").Texts();
        Assert.Equal("保存进度", t[0]["saveLoadTitleStr"]);
        // Slot 0 holds the autosave from the market and slot 1 the manual save from 序章.
        Brief("林边集市", t[0]["btnSaveLoadSlotBrief[0]"]);
        Brief("序章", t[0]["btnSaveLoadSlotBrief[1]"]);
        Assert.Equal("空的坑位", t[0]["btnSaveLoadSlotBrief[2]"]);
        Assert.Equal("这个位置已有存档，要覆盖吗？", t[1]["msgBoxText"]);
        // While the overwrite box is up, slot 1 still shows its old save, and only the confirm
        // replaces it.
        Brief("序章", t[1]["btnSaveLoadSlotBrief[1]"]);
        Brief("林边集市", t[2]["btnSaveLoadSlotBrief[1]"]);
    }

    // Loading replays the saved sentence, so a sentence that puts an item in cannot be saved on (it would double the item).
    [Fact]
    public void NoSaveListOnASentenceThatPutsInAnItem()
    {
        // The script pauses on the sentence that gives the green crystal and then asks for the
        // save list.
        var t = new GameHost().Run(GameHost.Boot + "click COPanelList.FromTitleToPlaying_newgame\nframes 60\n"
            + "click COPanelList.RushReadStory\nframes 60\nclick COPanelList.RushReadStory\nframes 90\nclick COPanelList.RushReadStory\nframes 10\n"
            + "click COMsgbox.ClickChoice 1\nframes 60\nclick COPanelList.ClickPauseBtn\nframes 60\nclick COPanelList.OpenSaveMenuInPlaying\nframes 30\ntexts\n").LastTexts();
        Assert.Equal("先送你一颗绿晶，收好。", t["sentence"]);
        Assert.Equal("剧情切换中，现在不能存档", t["msgBoxText"]);
        Assert.False(t.ContainsKey("saveLoadTitleStr"));
    }

    [Fact]
    public void LoadingASlotInGamePutsTheStoryAndBagBack()
    {
        var t = new GameHost().Run(Played + "texts\nclick COPanelList.OpenLoadMenuInPlaying\nframes 60\nclick COPanelList.TrySaveOrLoadInSlot 1\nframes 30\ntexts\n"
            + "click COMsgbox.ClickChoice 1\nframes 120\ntexts\n").Texts();
        Assert.Equal(Market, t[0]["sentence"]);
        Assert.Equal("1", t[0]["lvStr"]);
        Assert.Equal("读取进度", t[1]["saveLoadTitleStr"]);
        Assert.Equal("要读取这个存档吗？当前进度将会丢失", t[1]["msgBoxText"]);
        Assert.Equal("醒醒，背包的主人。", t[2]["sentence"]);
        // The loaded slot 1 was saved on the story's first sentence, where no lvStr is shown.
        Assert.False(t[2].ContainsKey("lvStr"));
    }

    [Fact]
    public void PagesAndDeletingASlot()
    {
        var t = new GameHost().Run(Played + "click COPanelList.OpenSaveMenuInPlaying\nframes 60\nclick COPanelList.SwitchSaveLoadSlotPage 1\n"
            + "click COPanelList.TrySaveOrLoadInSlot 1\nframes 30\ntexts\nclick COPanelList.SwitchSaveLoadSlotPage -1\nclick COPanelList.SwitchSaveLoadSlotPage -1\ntexts\n"
            + "click COPanelList.SwitchSaveLoadSlotPage 1\nclick COPanelList.TryDeleteSlot 1\nframes 30\ntexts\n").Texts();
        // Paging wraps: from page 2, two steps back reach page 20, and one step forward from there
        // returns to page 1.
        Assert.Equal("页：2/20", t[0]["saveSlotPageStr"]);
        // The second button on page 2 is slot 7, which was empty, so the save there needed no
        // overwrite box.
        Assert.Equal("#7", t[0]["btnSaveLoadSlotId[1]"]);
        Brief("林边集市", t[0]["btnSaveLoadSlotBrief[1]"]);
        Assert.Equal("页：20/20", t[1]["saveSlotPageStr"]);
        Assert.Equal("#120", t[1]["btnSaveLoadSlotId[6]"]);
        Assert.Equal("页：1/20", t[2]["saveSlotPageStr"]);
        // Deleting button 1 on page 1 empties the 序章 save made in Played.
        Assert.Equal("空的坑位", t[2]["btnSaveLoadSlotBrief[1]"]);
        Assert.Equal("存档已删除", t[2]["msgBoxText"]);
    }

    [Fact]
    public void ASaveMadeInOneRunLoadsFromTheTitleOfTheNext()
    {
        // The second Run on the same host boots afresh but finds the saves the first run wrote.
        var host = new GameHost().Run(Played);
        var t = host.Run(GameHost.Boot + "click COPanelList.OpenLoadMenuInTitle\nframes 60\ntexts\nclick COPanelList.CloseSaveOrLoadList\nframes 60\n"
            + "click COPanelList.TrySaveOrLoadInSlot 0\nframes 120\ntexts\nclick COPanelList.OpenLoadMenuInTitle\nframes 60\n"
            + "click COPanelList.TrySaveOrLoadInSlot 0\nframes 120\ntexts\n").Texts();
        Assert.Equal("读取进度", t[0]["saveLoadTitleStr"]);
        Brief("林边集市", t[0]["btnSaveLoadSlotBrief[0]"]);
        Brief("序章", t[0]["btnSaveLoadSlotBrief[1]"]);
        // Clicking slot 0 after the list was closed loads nothing, so no sentence shows.
        Assert.False(t[1].ContainsKey("sentence"));
        Assert.Equal(Market, t[2]["sentence"]);
        Assert.Equal("1", t[2]["lvStr"]);
    }

    // A save string on a sentence with '&' (a choice's options and their parts) reads back at that sentence (in process).
    [Fact]
    public void ASaveOnAChoiceSentenceReadsBackThere()
    {
        // Loads the shipped pack, map data and story straight into the statics with no host. It
        // then sets the position by hand to sentence 6 of timeline 1, knot 1, part 1.
        string dir = System.AppContext.BaseDirectory + "/StreamingAssets/chinese_";
        SentenceBank.LoadData(System.IO.File.ReadAllText(dir + "pack.txt"));
        MapDataLib.Load(System.IO.File.ReadAllText(dir + "mapdata.xml"));
        MapStory.Load(System.IO.File.ReadAllText(dir + "story.txt"));
        GameStatus.CurrentPlayMode = PlayMode.story;
        GameSlot.currentStoryTimeLine = GameSlot.currentStoryKnot = GameSlot.currentStoryPartSmall = 1;
        GameSlot.currentSentenceId = 6;
        GameSlot.current_mss = MapStory.GetSentence(1, 1, 1, 6);
        Assert.Contains("&", GameSlot.current_mss.Sentence);
        // ProgressSlotStr is built from the current position and read straight back, and the
        // position must come out unchanged even though the sentence holds '&'.
        GameSlot.LoadProgressSlotStr(GameSlot.ProgressSlotStr);
        Assert.Equal((1, 1, 6), (GameSlot.currentStoryKnot, GameSlot.currentStoryPartSmall, GameSlot.currentSentenceId));
    }

    [Fact]
    public void ClearingAllStoryProgressEmptiesEverySlotAndStaysCleared()
    {
        var host = new GameHost().Run(Played + "click COPanelList.FromPlayingToTitle\nframes 180\nclick COPanelList.ClearStoryKnots\nframes 30\ntexts\n"
            + "click COMsgbox.ClickChoice 1\nframes 30\ntexts\n");
        var t = host.Texts();
        // On the title screen, key 1#2 carries the open knot's name, and it disappears once
        // progress is cleared.
        Assert.Equal("林边集市", t[0]["1#2"]);
        Assert.Equal("确定要清空全部剧情进度吗？所有存档都会被删除", t[0]["msgBoxText"]);
        Assert.Equal("全部剧情进度已清空", t[1]["msgBoxText"]);
        Assert.False(t[1].ContainsKey("1#2"));
        // A fresh boot on the same host shows the clearing was stored: the knot stays locked and
        // both used slots are empty.
        t = host.Run(GameHost.Boot + "click COPanelList.OpenLoadMenuInTitle\nframes 60\ntexts\n").Texts();
        Assert.False(t[0].ContainsKey("1#2"));
        Assert.Equal("空的坑位", t[0]["btnSaveLoadSlotBrief[0]"]);
        Assert.Equal("空的坑位", t[0]["btnSaveLoadSlotBrief[1]"]);
    }
}
