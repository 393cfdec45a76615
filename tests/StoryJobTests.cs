using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Story mode as a player drives it through the host: playback and choices, reading modes and speed,
// missions, the bag shown on the story's orders, pause, back to the title, history and fast skip.
public class StoryJobTests
{
    const string NewGame = GameHost.Boot + "click COPanelList.FromTitleToPlaying_newgame\nframes 60\n";
    const string Rush = "click COPanelList.RushReadStory\n";
    // At the first mission: a red crystal in cell 16 dragged onto the green one in cell 1 makes the yellow crystal.
    const string MakeYellow = "mouse 450 300\ndown\nframes 3\nup\nframes 60\nmouse 450 300\ndown\nframes 3\nmouse 90 690\nframes 3\nup\nframes 60\n";
    // From there, 继续赶路 to the rain and read to the timed mission (red crystal to level 2 in 30 s; the red one is in cell 2).
    const string OnToTheRain = "frames 200\nclick COMsgbox.ClickChoice 2\nframes 120\n" + Rush + "frames 100\n" + Rush + "frames 100\n" + Rush + "frames 100\n" + Rush + "frames 100\n";
    const string ToTimedMission = GameHost.ToFirstMission + MakeYellow + OnToTheRain;

    static readonly Dictionary<string, string> pack = File.ReadAllLines(AppContext.BaseDirectory + "/StreamingAssets/chinese_pack.txt")
        .Where(l => l.IndexOf('=') > 0 && !l.StartsWith("#")).GroupBy(l => l.Substring(0, l.IndexOf('=')))
        .ToDictionary(g => g.Key, g => g.Last().Substring(g.Key.Length + 1));

    // Each `texts` block as printed ("name: text" lines).
    static List<string> Screens(GameHost host) => host.Blocks().Select(b => string.Join("\n", b)).ToList();

    static GameHost Run(string commands)
    {
        var host = new GameHost().Run(commands);
        Assert.DoesNotContain("Exception", host.Errors);
        Assert.DoesNotContain("error:", host.Output);
        return host;
    }

    // S1 + S6 and the message boxes: the sentences one after another, the message box, the choice box; 集市 leads to its part.
    [Fact]
    public void NewGameShowsTheSentencesThenTheMessageBoxThenTheChoiceThatLeadsToItsPart()
    {
        var s = Screens(Run(NewGame + "texts\n" + Rush + "frames 60\ntexts\n" + Rush + "frames 90\ntexts\n" + Rush + "frames 10\ntexts\n"
            + "click COMsgbox.ClickChoice 1\nframes 120\ntexts\nclick COMsgbox.ClickChoice 1\nframes 100\ntexts\n"));
        Assert.Contains("speaker: 背包精灵\nsentence: 醒醒，背包的主人。", s[0]);
        Assert.DoesNotContain("背包在说话", s[0]);
        Assert.Contains("speaker: 旅人\nsentence: ……这是哪里？背包在说话？", s[1]);
        Assert.DoesNotContain("迷雾森林", s[1]);
        Assert.Contains("sentence: 这里是迷雾森林，我是住在背包里的精灵。", s[2]);
        Assert.DoesNotContain("msgBox", s[2]);
        Assert.Contains("msgBoxTitle: 提示\nmsgBoxText: 点击空格子会消耗体力生成红晶；把一颗晶体拖到另一颗上可以合成新的晶体。\nmsgBoxBtn[0]: " + pack["yes"] + "\n", s[3]);
        Assert.DoesNotContain("msgBoxBtn[1]", s[3]);
        Assert.Contains("sentence: 先送你一颗绿晶，收好。", s[4]);
        Assert.Contains("msgBoxTitle: 背包精灵\nmsgBoxBtn[0]: 跟着精灵去集市\nmsgBoxBtn[1]: 独自留在森林", s[4]);
        Assert.Contains("storyParagraphStr: 穿过迷雾，眼前是一片热闹的集市。\nstoryParagraphTitleStr: 第一章　林边集市", s[5]);
        Assert.DoesNotContain("msgBox", s[5]);
        Assert.DoesNotContain("sentence:", s[5]);
    }

    // S3: in manual mode a sentence waits for a click; in auto mode they go on by themselves.
    [Fact]
    public void ManualReadingWaitsForAClickAndAutoReadingGoesOnByItself()
    {
        var s = Screens(Run(NewGame + "frames 300\ntexts\n" + Rush + "frames 60\ntexts\nclick COPanelList.ChangeReadMode\nframes 300\ntexts\n"));
        Assert.Contains("btnReadMode: " + pack["manual"], s[0]);
        Assert.DoesNotContain("背包在说话", s[0]);
        Assert.Contains("背包在说话", s[1]);
        Assert.DoesNotContain("迷雾森林", s[1]);
        Assert.Contains("btnReadMode: " + pack["auto"], s[2]);
        Assert.Contains("迷雾森林", s[2]);
        Assert.Contains("msgBoxTitle: 提示", s[2]);
    }

    // S4 + S2: the default speed cycles 2X -> 3X -> 1X in pause and is kept in `setting` (seen after a restart); at 1X in
    // auto mode a rush shows its hint and ends the first sentence's 1 s wait in 30 frames instead of 60, and the hint
    // goes once the rush has worn off.
    [Fact]
    public void TheDefaultSpeedCyclesAndIsKeptAndARushShowsItsHintWhileItSpeedsUp()
    {
        string pause = "click COPanelList.ClickPauseBtn\nframes 40\n";
        var host = Run(NewGame + pause + "texts\nclick COPanelList.ChangeSpeedInPlaying\ntexts\nclick COPanelList.ChangeSpeedInPlaying\ntexts\n"
            + "click COPanelList.ExitPausePlaying\nframes 40\nclick COPanelList.ChangeReadMode\nframes 2\ntexts\n" + Rush + "frames 2\ntexts\nframes 28\ntexts\nframes 60\ntexts\n");
        var s = Screens(host);
        Assert.Contains("defaultReadSpeedStr: " + pack["speed_multiple_2X"], s[0]);
        Assert.Contains("defaultReadSpeedStr: " + pack["speed_multiple_3X"], s[1]);
        Assert.Contains("defaultReadSpeedStr: " + pack["speed_multiple_1X"], s[2]);
        Assert.DoesNotContain("readRushHint", s[3]);
        Assert.Contains("readRushHint: " + pack["hint_speeding"], s[4]);
        Assert.Contains("speaker: 旅人", s[5]);
        Assert.DoesNotContain("readRushHint", s[6]);

        var again = new GameHost { PrefsFile = host.PrefsFile }.Run(NewGame + pause + "texts\n");
        Assert.Contains("defaultReadSpeedStr: " + pack["speed_multiple_1X"], Screens(again)[0]);
    }

    // S5: the item mission succeeds to its part; the timed one counts down and, done in time, succeeds to its part.
    [Fact]
    public void TheItemMissionAndTheTimedMissionDoneInTimeSucceedToTheirParts()
    {
        string feed = "mouse 450 300\ndown\nframes 3\nup\nframes 5\nmouse 450 300\ndown\nframes 3\nmouse 210 630\nframes 3\nup\nframes 5\n";
        var s = Screens(Run(GameHost.ToFirstMission + "texts\n" + MakeYellow + "texts\n" + OnToTheRain + "texts\n"
            + string.Concat(Enumerable.Repeat(feed, 5)) + "frames 30\ntexts\n"));
        Assert.Contains("currentMission: 做出一颗黄晶。", s[0]);
        Assert.Contains("sentence: 好黄晶，我收下了。", s[1]);
        Assert.Contains("currentMission: 三十秒内把红晶升到2级。", s[2]);
        Assert.Contains("missionCountDownTime: 28''", s[2]);
        Assert.Contains("sentence: 红晶亮起来了！", s[3]);
        Assert.DoesNotContain("红晶熄灭了", s[3]);
    }

    // S5 + PH5: the timed mission left to run out fails to its part, whose throw mission refuses the fast skip and,
    // once the red crystal is thrown out of the bag, succeeds to its ending.
    [Fact]
    public void TheTimedMissionRunOutFailsToItsPartWhoseThrowMissionRefusesTheSkipAndSucceedsOnAThrow()
    {
        var s = Screens(Run(ToTimedMission + "frames 1850\ntexts\n" + Rush + "frames 100\n" + Rush + "frames 100\n"
            + "click COPanelList.ManualSkipInPlaying\nframes 5\ntexts\nclick COMsgbox.ClickChoice 1\nframes 5\n"
            + "mouse 210 660\ndown\nframes 3\nmouse 270 150\nframes 3\nup\nframes 60\ntexts\nclick COMsgbox.ClickChoice 1\nframes 100\ntexts\n"));
        Assert.Contains("missionCountDownTime: 0''00", s[0]);
        Assert.Contains("sentence: 红晶熄灭了……四周一片漆黑。", s[0]);
        Assert.DoesNotContain("红晶亮起来了", s[0]);
        Assert.Contains("currentMission: 把熄灭的红晶丢出背包。", s[1]);
        Assert.Contains("msgBoxTitle: " + pack["not_now"] + "\nmsgBoxText: " + pack["cannot_skip_in_mission"], s[1]);
        Assert.Contains("msgBoxTitle: " + pack["confirm_throw_title"], s[2]);
        Assert.Contains("storyParagraphTitleStr: 结局　迷失森林", s[3]);
    }

    // S7: the story hides the bag on the first sentence (a tap on it does nothing) and shows it from the next one
    // (a tap on an empty cell, with crystal creation closed, moves the story on).
    [Fact]
    public void TheBagTakesTapsOnlyOnceTheStoryShowsIt()
    {
        string tap = "mouse 450 300\ndown\nframes 3\nup\nframes 60\n";
        var s = Screens(Run(NewGame + "frames 40\n" + tap + tap + "texts\n" + Rush + "frames 100\n" + tap + "texts\n"));
        Assert.DoesNotContain("背包在说话", s[0]);
        Assert.Contains("迷雾森林", s[1]);
    }

    // PH1 + PH2: paused (Escape, ClickPauseBtn) the story stands still, resumed it goes on; from pause back to the title,
    // where the story screen is cleared and a new game starts again.
    [Fact]
    public void PausedTheStoryStandsStillResumedItGoesOnAndFromPauseItGoesBackToTheTitle()
    {
        var s = Screens(Run(NewGame + "click COPanelList.ChangeReadMode\nkey Escape\nframes 300\ntexts\nclick COPanelList.ExitPausePlaying\nframes 300\ntexts\n"
            + "click COMsgbox.ClickChoice 1\nframes 10\nclick COPanelList.ClickPauseBtn\nframes 300\ntexts\n"
            + "click COPanelList.FromPlayingToTitle\nframes 150\ntexts\nclick COPanelList.FromTitleToPlaying_newgame\nframes 60\ntexts\n"));
        Assert.DoesNotContain("背包在说话", s[0]);
        Assert.Contains("msgBoxTitle: 提示", s[1]);
        Assert.Contains("speaker: 背包精灵\nsentence: 先送", s[2]);
        Assert.DoesNotContain("先送你一颗绿晶，收好。", s[2]);
        Assert.DoesNotContain("msgBox", s[2]);
        Assert.DoesNotContain("sentence:", s[3]);
        Assert.Contains("sentence: 醒醒，背包的主人。", s[4]);
        Assert.DoesNotContain("先送你一颗绿晶", s[4]);
    }

    // PH3 + PH4: the history window lists the lines read, by speaker, and copies them to the clipboard.
    [Fact]
    public void TheHistoryWindowListsTheLinesReadAndCopiesThemToTheClipboard()
    {
        var host = Run(NewGame + Rush + "frames 60\nclick COPanelList.OpenHistorySentenceWindow\nframes 40\ntexts\nclick COPanelList.CopyHistoryTextToClipBoard\nframes 5\ntexts\n");
        var s = Screens(host);
        string history = s[0].Split('\n').Single(l => l.StartsWith("historySentencePara: ")).Substring("historySentencePara: ".Length);
        Assert.Equal("背包精灵\\n醒醒，背包的主人。\\n\\n旅人\\n……这是哪里？背包在说话？\\n\\n", history);
        Assert.Contains("systemCopyBuffer " + history + "\n", host.Output);
        Assert.Contains("msgBoxTitle: " + pack["complete"] + "\nmsgBoxText: " + pack["history_copyto_clipboard"], s[1]);
    }

    // PH5 + PH6: the fast skip, once confirmed, races to the next box; stopped, the story waits for clicks again;
    // in an action part (no saving: the forest at nightfall) it is refused.
    [Fact]
    public void TheFastSkipRacesToTheNextBoxStopsOnExitAndIsRefusedInAnActionPart()
    {
        string skip = "click COPanelList.ManualSkipInPlaying\nframes 5\n";
        var s = Screens(Run(NewGame + skip + "texts\nclick COMsgbox.ClickChoice 1\nframes 2\nclick COPanelList.ExitSpeedSkip\nframes 300\ntexts\n"
            + skip + "click COMsgbox.ClickChoice 1\nframes 30\ntexts\nclick COMsgbox.ClickChoice 1\nframes 120\nclick COMsgbox.ClickChoice 2\nframes 100\n"
            + Rush + "frames 60\n" + skip + "texts\n"));
        Assert.Contains("msgBoxTitle: " + pack["confirm_speed_title_uncomplete"] + "\nmsgBoxText: " + pack["confirm_speed_sentence_uncomplete"], s[0]);
        Assert.DoesNotContain("msgBox", s[1]);
        Assert.DoesNotContain("迷雾森林", s[1]);
        Assert.Contains("msgBoxTitle: 提示", s[2]);
        Assert.Contains("sentence: 天黑了，雾却越来越浓……", s[3]);
        Assert.Contains("msgBoxTitle: " + pack["not_now"] + "\nmsgBoxText: " + pack["cannot_skip_in_action"], s[3]);
    }
}
