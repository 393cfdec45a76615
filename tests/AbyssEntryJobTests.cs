/*
 * Drives the game's abyss entry screens end to end by building text scripts of host commands
 * (click a target method, step frames, press a key, print the shown texts) and checking the text
 * blocks the runs print. Each test joins shared script fragments, runs them through a GameHost,
 * turns the printed blocks into name-to-text maps and asserts on them, always checking that
 * standard error holds no exception. Some tests run a second script against the same host and
 * expect the state the first run saved. RunWithBreak starts Play.dll itself so that a real-time
 * pause can sit in the middle of a script.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

// Abyss entry jobs driven through the host as a player would: the abyss list and its hero bars,
// choosing a hero and the hero panel, starting and continuing a run, the survey, the cultivate panel.
public class AbyssEntryJobTests
{
    /// <summary>
    /// The frame steps after each click let the newly opened panel run its Start, Update and
    /// coroutines before the next click targets it.
    /// </summary>
    const string EnterList = "click COPanelList.OpenModeList\nframes 60\nclick COPanelList.TryEnterAbyssModeChooseList\nframes 120\n";
    /// <summary>
    /// Starts from boot, while tests that are already inside the game append EnterList alone.
    /// </summary>
    const string ToAbyssList = GameHost.Boot + EnterList;
    /// <summary>
    /// HeroBar[1] is the first bar in the list, the hero whose unlock condition is already met, so
    /// choosing it opens the hero panel rather than a refusal.
    /// </summary>
    const string ChooseTraveller = "click HeroBar[1].ChooseHero\nframes 60\n";
    /// <summary>
    /// Choice 1 of the message box serves both as the confirmation and as the dismissal in these
    /// scripts.
    /// </summary>
    const string Yes = "click COMsgbox.ClickChoice 1\nframes 10\n";


    // name -> text of each block; for a name shown more than once (the chosen hero's panel and the bars) the first.
    static List<Dictionary<string, string>> Texts(GameHost host)
    {
        // Each block is the list of lines printed for one "texts" command, in script order, so
        // t[n] is the n-th such command.
        return host.Blocks().Select(b =>
        {
            var d = new Dictionary<string, string>();
            // Splitting at the first ": " keeps a text that itself holds ": " whole, and lines
            // without that separator or starting with it are skipped; "lv: Lv.1" gives key "lv",
            // value "Lv.1".
            foreach (string l in b) { int i = l.IndexOf(": "); if (i > 0) d.TryAdd(l.Substring(0, i), l.Substring(i + 2)); }
            return d;
        }).ToList();
    }

    // The whole seconds of the abyss round timer (m'ss''cc).
    static int Seconds(Dictionary<string, string> texts) { return int.Parse(texts["abyss_roundTime_hint"].Split("''")[0].Split('\'').Last()); }

    // The survey from page `from` on: choice `choice` on each page (0: none), then the next page.
    static string AnswerFrom(int from, int choice)
    {
        var s = new StringBuilder();
        // For example, AnswerFrom(2, 1) appends 14 pages (2 to 15), each a choice 1 followed by a
        // page turn, while a choice of 0 only turns the pages so earlier answers stay.
        for (int i = from; i <= 15; i++)
            s.Append(choice > 0 ? "click COPanelList.MakeSurveyChoice " + choice + "\n" : "").Append("click COPanelList.ChangeSurveyPage 1\n");
        // The closing five frames let the last page change be processed before the next command.
        return s.Append("frames 5\n").ToString();
    }

    // As GameHost.Run, but the player stays away once `waitFor` has been printed (reading a page in the browser).
    static GameHost RunWithBreak(GameHost host, string before, string waitFor, int seconds, string after)
    {
        // The pause here is measured in wall-clock seconds rather than frames, so the game process
        // is driven directly in two parts instead of through a single script.
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Play.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // The same prefs file and environment as the host, so this run reads and writes the host's
        // saves.
        psi.Environment["UNITY_PLAYERPREFS"] = host.PrefsFile;
        foreach (var kv in host.Env) psi.Environment[kv.Key] = kv.Value;
        using var p = Process.Start(psi);
        // Standard error is read asynchronously while standard output is read line by line, so
        // neither pipe can fill up and stall the child.
        var err = p.StandardError.ReadToEndAsync();
        var output = new StringBuilder();
        p.StandardInput.Write(before);
        // Flushing delivers the first part now while standard input stays open for the second
        // part.
        p.StandardInput.Flush();
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null)
        {
            output.Append(line).Append('\n');
            // Stops at the first line beginning with waitFor; if it never appears the loop ends at
            // end of output and the sleep still follows.
            if (line.StartsWith(waitFor)) break;
        }
        // With 62 seconds this sleeps 62000 ms while the child keeps waiting for input.
        Thread.Sleep(seconds * 1000);
        p.StandardInput.Write(after);
        // Closing standard input marks the end of the script; ReadToEnd then returns only when the
        // child closes its output.
        p.StandardInput.Close();
        output.Append(p.StandardOutput.ReadToEnd());
        p.WaitForExit();
        host.Output = output.ToString();
        host.Errors = err.Result;
        return host;
    }

    [Fact]
    public void TheAbyssListShowsEachHeroBarAndIsLeftBackToTheTitle()
    {
        // The four printed blocks are the list itself, then the bar chosen after leaving by the
        // button, after leaving by Escape, and after entering again.
        var host = new GameHost().Run(ToAbyssList + "texts\nclick COPanelList.ExitAbyssModeChooseList\nframes 120\n" + ChooseTraveller + "texts\n"
            + EnterList + "key Escape\nframes 120\n" + ChooseTraveller + "texts\n" + EnterList + ChooseTraveller + "texts\n");
        var blocks = host.Blocks();
        // Keeps the four lines each bar prints, so Take(16) covers exactly the first four heroes.
        var bars = blocks[0].Where(l => l.StartsWith("heroName:") || l.StartsWith("lv:") || l.StartsWith("desc:") || l.StartsWith("lockDesc:")).ToList();
        Assert.Equal(new[]
        {
            "heroName: 旅人", "lv: Lv.1", "desc: 踏入深渊的年轻旅人，擅长用剑", "lockDesc: 解锁条件：无需条件\\n（已达成）",
            "heroName: 猎人", "lv: Lv.1", "desc: 用弓箭远远射击的猎人，也会投掷物品", "lockDesc: 解锁条件：深渊最高到达第3层\\n（0/3）",
            "heroName: 商人", "lv: Lv.1", "desc: 走遍深渊的商人，每层都能找到商店", "lockDesc: 解锁条件：花费30枚金币解锁\\n（0/30）",
            "heroName: 药师", "lv: Lv.1", "desc: 随身调配药水的药师", "lockDesc: 解锁条件：完成问卷调查",
        }, bars.Take(16));
        // Then the monsters' bars (heroes 5-9), which no condition unlocks.
        Assert.Equal(new[] { "史莱姆", "哥布林", "骷髅弓手", "石像鬼", "火龙" }, bars.Skip(16).Where(l => l.StartsWith("heroName:")).Select(l => l.Substring(10)));
        // Left by the button and by Escape: a hero bar no longer answers; entered again, it does.
        Assert.DoesNotContain(blocks[1], l => l.StartsWith("confirmBtnStr:"));
        Assert.DoesNotContain(blocks[2], l => l.StartsWith("confirmBtnStr:"));
        Assert.Contains("confirmBtnStr: 以1级开始", blocks[3]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void TheHeroPanelShowsTheChosenHeroItsRestrictionAndWeaponAndALockedHeroGivesTheReason()
    {
        // Block 0 is the fresh panel, block 1 follows the restriction and weapon changes, block 2
        // is the message for the locked second hero.
        var host = new GameHost().Run(ToAbyssList + ChooseTraveller + "texts\n"
            + "click COAbyss.SwitchLevelRestrict\nclick COAbyss.AddRestrictLevel 5\nclick COAbyss.ChangeInitWeaponType -1\nframes 5\ntexts\n"
            + "click COAbyss.CloseHeroChoosed\nframes 60\nclick HeroBar[2].ChooseHero\nframes 10\ntexts\n");
        var t = Texts(host);
        Assert.Equal("Lv.1旅人", t[0]["heroName"]);
        Assert.Equal("50", t[0]["maxLv"]);
        Assert.Equal("否", t[0]["isRestrict"]);
        Assert.Equal("以1级开始", t[0]["confirmBtnStr"]);
        Assert.Equal("质朴辉剑", t[0]["initWeaponTypeStr"]);
        Assert.Equal("是", t[1]["isRestrict"]);
        Assert.Equal("1", t[1]["restrictLv"]);
        Assert.Equal("质朴重锄", t[1]["initWeaponTypeStr"]);
        Assert.Equal("404", t[2]["msgBoxTitle"]);
        Assert.Equal("还没有达成解锁条件", t[2]["msgBoxText"]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void ARunStartsAtTheMerchantAndASavedRunContinuesAfterTheCountDown()
    {
        // Block 0 is taken right after starting a run, block 1 at the give-up box; the final
        // choice saves and returns to the title.
        var host = new GameHost().Run(ToAbyssList + ChooseTraveller + "click COPanelList.StartNewAbyssGame 0\nframes 120\ntexts\n"
            + Yes + "click COPanelList.AbyssCloseShop\nframes 120\nclick COPanelList.TryGiveUpAndExitAbyss\nframes 10\ntexts\n" + Yes + "frames 120\n");
        var t = Texts(host);
        Assert.Equal("遇到了商人，背包里的物品可以卖给他", t[0]["msgBoxText"]);
        Assert.Equal("800", t[0]["shopMoneyStr"]);
        Assert.Equal("Lv.1旅人", t[0]["abyss_name_self"]);
        Assert.Equal("保存并返回标题", t[1]["msgBoxBtn[0]"]);
        // Kept from the first run so the second can tell a resumed timer from a fresh one.
        int saved = Seconds(t[1]);

        // Every "frames 120" step in the boot and entry fragment becomes 10 frames, so the
        // continue box is caught early; later blocks are taken every 60 frames through the
        // countdown.
        host.Run(ToAbyssList.Replace("frames 120\n", "frames 10\n") + "texts\n" + Yes + "frames 120\ntexts\nframes 60\ntexts\nframes 60\ntexts\nframes 60\ntexts\nframes 60\ntexts\n");
        t = Texts(host);
        Assert.Equal("有未完成的深渊冒险", t[0]["msgBoxTitle"]);
        Assert.Equal(new[] { "3", "2", "1", "开始！" }, t.Skip(1).Take(4).Select(b => b["superTextBullet"]));
        Assert.DoesNotContain("shopMoneyStr", t[4].Keys);
        Assert.Equal("第1层\\n荒原入口", t[4]["abyss_stageName"]);
        // A timer past the saved seconds shows the run resumed rather than restarted.
        Assert.True(Seconds(t[4]) > saved);
        Assert.True(Seconds(t[5]) > Seconds(t[4]));
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void TheSurveyRefusesUnansweredOrOfflineAndOnceRecordedUnlocksItsHero()
    {
        // Choosing HeroBar[4] brings up a message box, and confirming it opens the survey.
        const string ToSurvey = "click HeroBar[4].ChooseHero\nframes 10\n" + Yes + "frames 60\n";
        var host = new GameHost();
        // This variable is passed into the game process's environment, and with it the upload is
        // expected to fail (block 3).
        host.Env["UNITY_INTERNET"] = "none";
        host.Run(GameHost.Boot + Yes + EnterList + ToSurvey + "texts\n"
            + "click COPanelList.MakeSurveyChoice 1\nclick COPanelList.MakeSurveyChoice 2\nclick COPanelList.ChangeSurveyPage 1\nframes 5\ntexts\n"
            + "click COPanelList.TryCompleteSurvey\nframes 10\ntexts\n" + Yes + AnswerFrom(2, 1) + "click COPanelList.TryCompleteSurvey\nframes 60\ntexts\n" + Yes + "frames 30\n"
            + "click HeroBar[4].ChooseHero\nframes 10\ntexts\n");
        var t = Texts(host);
        Assert.Equal("您的年龄段是？", t[0]["surveyQuestion"]);
        Assert.Equal("1/15", t[0]["surveyPageId"]);
        Assert.Equal("您的职业是？", t[1]["surveyQuestion"]);
        Assert.Equal("2/15", t[1]["surveyPageId"]);
        Assert.Equal("还有题目没有回答", t[2]["msgBoxText"]);
        Assert.Equal("问卷上传失败，请检查网络", t[3]["msgBoxText"]);
        Assert.Equal("需要填写问卷", t[4]["msgBoxTitle"]);
        // Output with no event line shows nothing was sent while offline.
        Assert.DoesNotContain("TapDB.onEvent", host.Output);
        Assert.DoesNotContain("Exception", host.Errors);

        // Online, the answers kept from the first try are sent as they are.
        host.Env.Clear();
        host.Run(ToAbyssList + ToSurvey + AnswerFrom(2, 0) + "click COPanelList.TryCompleteSurvey\nframes 60\ntexts\n" + Yes + "frames 30\n" + "click HeroBar[4].ChooseHero\nframes 60\n" + "texts\n");
        t = Texts(host);
        Assert.Contains("TapDB.onEvent survey_part_1 {\"player_age\":\"18到24岁\",\"player_job\":\"学生\"", host.Output);
        Assert.Contains("TapDB.onEvent survey_part_6", host.Output);
        Assert.Equal("问卷已提交", t[0]["msgBoxTitle"]);
        Assert.Equal("Lv.1药师", t[1]["heroName"]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void CoinsEarnedInTheCultivatePanelBuyALevelCapAndACoinLockedHeroUntilTheyRunShort()
    {
        // Starts with zero coins, claims the three check-ins, then opens the forum, whose printed
        // link is the line RunWithBreak waits for.
        const string Panel = GameHost.Boot + "click COPanelList.OpenOtherFunctionList\nframes 60\nclick COOtherFunction.OpenDailyCultivate\nframes 60\ntexts\n"
            + "click COOtherFunction.OpenDailyKind\nframes 10\n" + Yes + "click COOtherFunction.OpenDailyUp\nframes 10\n" + Yes + "click COOtherFunction.OpenDailyHealth\nframes 10\n" + Yes
            + "click COOtherFunction.OpenDailyKind\nframes 10\ntexts\nclick COOtherFunction.OpenDailyForum\nframes 10\n";
        const string Abyss = "click COOtherFunction.CloseDailyCultivate\nframes 60\nclick COPanelList.CloseOtherFunctionList\nframes 90\n"
            + EnterList + ChooseTraveller + "click COAbyss.UpgradeHeroLvMax\nframes 10\ntexts\n" + Yes + "texts\n"
            + "click COAbyss.CloseHeroChoosed\nframes 60\nclick HeroBar[3].ChooseHero\nframes 60\ntexts\nclick COAbyss.UpgradeHeroLvMax\nframes 10\ntexts\n";
        // The 62-second pause is the time spent away on the forum before its reward is checked.
        var host = RunWithBreak(new GameHost(), Panel, "OpenURL https://www.taptap.cn/", 62,
            Yes + "texts\nclick COOtherFunction.OpenDailyForum\nframes 10\ntexts\n"
            + "click COOtherFunction.OpenDailyQQGroup\nframes 10\n" + Yes + "texts\n" + Abyss);
        var t = Texts(host);
        Assert.Equal("0", t[0]["positiveCoinStr"]);
        // Indices 0 to 4 are the five reward buttons: three check-ins, then the two timed tasks.
        Assert.Equal(new[] { "领取", "领取", "领取", "0/60", "0/60" }, Enumerable.Range(0, 5).Select(i => t[0]["positiveBtnStr[" + i + "]"]));
        // Three check-ins, each once a day.
        Assert.Equal("30", t[1]["positiveCoinStr"]);
        Assert.Equal(new[] { "已领取", "已领取", "已领取" }, Enumerable.Range(0, 3).Select(i => t[1]["positiveBtnStr[" + i + "]"]));
        Assert.DoesNotContain("msgBoxTitle", t[1].Keys);
        // A minute on the forum earns its reward; a moment in the QQ group only counts the seconds.
        Assert.Equal("领取", t[2]["positiveBtnStr[3]"]);
        Assert.Equal("40", t[3]["positiveCoinStr"]);
        Assert.Equal("已领取", t[3]["positiveBtnStr[3]"]);
        Assert.Contains("OpenURL https://qm.qq.com/q/abyss_group_1", host.Output);
        Assert.Matches("^[0-9]/60$", t[4]["positiveBtnStr[4]"]);
        Assert.Equal("40", t[4]["positiveCoinStr"]);
        // The level cap: 10 coins for 5 levels more.
        Assert.Equal("花费10枚硬币，把等级上限提升到55级？（现有40枚）", t[5]["msgBoxText"]);
        Assert.Equal("55", t[6]["maxLv"]);
        // 40 coins less the 10 paid for the cap leave 30.
        Assert.Equal("30", t[6]["positiveCoinStr"]);
        // The merchant for his 30 coins, then the next level cap (15) is refused.
        Assert.Equal("Lv.1商人", t[7]["heroName"]);
        // The 30 remaining coins go on the coin-locked merchant, leaving 0 and so too few for the
        // next cap.
        Assert.Equal("0", t[7]["positiveCoinStr"]);
        Assert.Equal("硬币不足", t[8]["msgBoxTitle"]);
        Assert.Equal("去赚硬币", t[8]["msgBoxBtn[0]"]);
        Assert.Equal("55", t[8]["maxLv"]);
        Assert.DoesNotContain("Exception", host.Errors);
    }
}
