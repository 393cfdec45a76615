using System.Collections.Generic;
using System.Linq;
using Xunit;

// The bag and item jobs (jobs.md B1-B15), played through the host in the story's missions.
// Cells (centre x, y): 1 (90,660) 2 (210,660) 6 (210,540) 8 (450,540) 9 (90,420) 12 (450,420) 14 (210,300) 15 (330,300) 16 (450,300).
// First mission (做出一颗黄晶): cell 1 holds the green crystal; panel, combine, combine modes and crystals are open, throwing is not.
// F2 (cheat) puts in cells 2-8: potion lv5, 80, 81, purple 7, copier 8, black 9, bug 29.
public class BagJobTests
{
    const string First = GameHost.ToFirstMission;
    const string Close = "click COPanelList.CloseInfoPanel\nframes 60\n";
    const string F2 = "key F2\nframes 5\n";

    static string Tap(int x, int y) => GameHost.Tap(x, y);

    static string Drag(int x1, int y1, int x2, int y2) => GameHost.Drag(x1, y1, x2, y2);

    // Taps a cell, shows the texts with its panel open, closes the panel.
    static string Panel(int x, int y) => Tap(x, y) + "texts\n" + Close;

    static string Rush(int n) => string.Concat(Enumerable.Repeat("click COPanelList.RushReadStory\nframes 100\n", n));

    // The first mission done (red onto green), the watch kept, read to the rain mission (三十秒内把红晶升到2级): cell 1 the watch, cell 2 a red crystal.
    static readonly string Rain = First + Tap(450, 300) + Drag(450, 300, 90, 660) + "frames 120\n" + Rush(3)
        + "click COMsgbox.ClickChoice 2\nframes 120\n" + Rush(4);

    static GameHost Play(string commands) => new GameHost { Env = { ["UNITY_RANDOM_SEED"] = "7" } }.Run(commands);


    static int Count(List<string> block, string line) => block.Count(l => l == line);

    static int Items(List<string> block) => block.Count(l => l.StartsWith("lvStr: "));

    static string Shown(Dictionary<string, string> texts, string name) => texts.TryGetValue(name, out var t) ? t : "";

    static int Level(Dictionary<string, string> texts) => int.Parse(Shown(texts, "itemLevel").Split("\\n")[1]);

    [Fact]
    public void TappingAnItemShowsItsPanelUntilItIsClosed()
    {
        var texts = Play(First + Tap(450, 300) + Tap(450, 300) + "texts\n"
            + Tap(90, 660) + "texts\n"                 // the green crystal: no other panel while one is open
            + Close + Tap(90, 660) + "texts\n").Texts();
        Assert.Equal(("红晶", "Lv.\\n1", "最基础的晶体，点击空格消耗体力生成", "0/5"),
            (Shown(texts[0], "itemName"), Shown(texts[0], "itemLevel"), Shown(texts[0], "itemDesc"), Shown(texts[0], "itemProgressValue")));
        Assert.Equal("红晶", Shown(texts[1], "itemName"));
        Assert.Equal("绿晶", Shown(texts[2], "itemName"));
    }

    [Fact]
    public void ACrystalIsMadeForEnergyMovedToAnEmptyCellAndCopiedByTheCopier()
    {
        var host = Play(First + Tap(450, 300) + "texts\n"
            + Drag(450, 300, 450, 420) + Panel(450, 420)     // cell 16 -> 12
            + F2 + Drag(210, 540, 450, 420) + Panel(210, 540)); // the copier (cell 6) onto the red crystal
        var blocks = host.Blocks();
        var texts = host.Texts();
        Assert.Contains("superTextBullet: -5", blocks[0]);
        Assert.Equal(2, Items(blocks[0]));
        Assert.Equal(2, Items(blocks[1]));
        Assert.Equal("红晶", Shown(texts[1], "itemName"));
        Assert.Equal("红晶", Shown(texts[2], "itemName"));
    }

    [Fact]
    public void TheCombineModesChooseBetweenFeedingAndCombining()
    {
        var host = Play(First + Tap(450, 300) + Tap(330, 300) + Tap(210, 300)
            + "click COPanelList.SwitchCombineMode 3\n" + Drag(450, 300, 90, 690) + Panel(90, 660)   // feed first: upper half feeds
            + "click COPanelList.SwitchCombineMode 1\n" + Drag(330, 300, 90, 630) + Panel(90, 660)   // pair: lower half feeds
            + "click COPanelList.SwitchCombineMode 2\n" + Drag(210, 300, 90, 630) + "frames 60\ntexts\n"); // combine first: a yellow crystal, the mission is done
        var blocks = host.Blocks();
        var texts = host.Texts();
        Assert.Equal(("绿晶", "1/5"), (Shown(texts[0], "itemName"), Shown(texts[0], "itemProgressValue")));
        Assert.Equal(("绿晶", "2/5"), (Shown(texts[1], "itemName"), Shown(texts[1], "itemProgressValue")));
        Assert.DoesNotContain("sentence: 好黄晶，我收下了。", blocks[1]);
        Assert.Contains("sentence: 好黄晶，我收下了。", blocks[2]);
    }

    [Fact]
    public void ForgingAndDissolvingOnceMoveExpLevelsAndEnergyAndLevelTheBagUp()
    {
        string forge = "click COPanelList.Forge\n";
        var host = Play(First + Tap(450, 300) + Tap(450, 300) + "click COPanelList.AddForgeTargetLv 9\n"
            + forge + "frames 40\ntexts\n"
            + string.Concat(Enumerable.Repeat(forge, 4)) + "frames 40\ntexts\n"
            + string.Concat(Enumerable.Repeat(forge, 220)) + "frames 40\ntexts\n"   // 5+10+...+45 exp: level 10
            + "click COPanelList.Dissolve\nframes 40\ntexts\n" + Close
            + Tap(330, 300) + Tap(330, 300) + "click COPanelList.Dissolve\nframes 60\ntexts\n");
        var blocks = host.Blocks();
        var texts = host.Texts();
        Assert.Contains("superTextBullet: +1", blocks[0]);
        Assert.Contains("superTextBullet: -1", blocks[0]);
        Assert.Equal(("Lv.\\n2", "2/50", "1"), (Shown(texts[1], "itemLevel"), Shown(texts[1], "bagExpValue"), Shown(texts[1], "bagLv")));
        Assert.Equal(("Lv.\\n10", "2"), (Shown(texts[2], "itemLevel"), Shown(texts[2], "bagLv")));
        Assert.Equal("Lv.\\n9", Shown(texts[3], "itemLevel"));
        Assert.Contains("superTextBullet: Lv.-1", blocks[3]);
        Assert.Equal(2, Items(blocks[4]));   // the new crystal dissolved to level 0 is gone
    }

    [Fact]
    public void ForgingIsRefusedForBagLevelFullLevelAndShortEnergy()
    {
        var host = Play(First + F2 + Tap(210, 660)                           // the potion, level 5
            + "click COPanelList.AddForgeTargetLv 5\nclick COPanelList.TryForgeToEnd\n"  // level 10, bag still level 1
            + "click COPanelList.Forge\nframes 40\ntexts\n"
            + "click COPanelList.TryForgeToEnd\nframes 40\ntexts\n" + Close
            + Tap(450, 300) + Tap(450, 300) + "click COPanelList.AddForgeTargetLv 9\nclick COPanelList.TryForgeToEnd\n" // spends all energy
            + "click COPanelList.Forge\ntexts\nclick COPanelList.CloseInfoPanel\nframes 3\n"
            + "mouse 330 300\ndown\nframes 1\nup\nframes 40\ntexts\n");      // an empty cell: no crystal
        var blocks = host.Blocks();
        var texts = host.Texts();
        Assert.Equal(("药剂", "Lv.\\n10", "1"), (Shown(texts[0], "itemName"), Shown(texts[0], "itemLevel"), Shown(texts[0], "bagLv")));
        Assert.Contains("superTextBullet: 背包等级不足，无法继续锻造", blocks[0]);
        Assert.Contains("superTextBullet: 已达到最高等级", blocks[1]);
        Assert.Equal(2, Count(blocks[3], "superTextBullet: 能量不足"));
        Assert.Equal(Items(blocks[2]), Items(blocks[3]));
    }

    [Fact]
    public void AutoForgeAndAutoDissolveRunUntilPressedAgain()
    {
        var texts = Play(First + Tap(450, 300) + Tap(450, 300) + "click COPanelList.AddForgeTargetLv 9\n"
            + "click COPanelList.OpenPanelAutoForge\nframes 300\ntexts\n"
            + "click COPanelList.OpenPanelAutoForge\nframes 600\ntexts\n"
            + "click COPanelList.OpenPanelAutoDissolve\nframes 150\ntexts\n"
            + "click COPanelList.OpenPanelAutoDissolve\nframes 600\ntexts\n").Texts();
        Assert.True(Level(texts[0]) > 1);
        Assert.Equal(Level(texts[0]), Level(texts[1]));
        Assert.True(Level(texts[2]) < Level(texts[1]) && Level(texts[2]) >= 1);
        Assert.Equal(Level(texts[2]), Level(texts[3]));
    }

    [Fact]
    public void TargetLevelsSetByButtonsOrTypingBoundForgingAndDissolvingAtOnce()
    {
        var texts = Play(First + Tap(450, 300) + Tap(450, 300)
            + "type COPanelList.autoForgeTargetLvStr TargetLvForgeValueChanged 4\nclick COPanelList.TryForgeToEnd\nframes 40\ntexts\n"
            + "click COPanelList.AddDissolveTargetLv 2\nclick COPanelList.TryDissolveToEnd\nframes 40\ntexts\n"
            + "click COPanelList.AddForgeTargetLv 1\nclick COPanelList.TryForgeToEnd\nframes 40\ntexts\n"
            + "type COPanelList.autoDissolveTargetLvStr TargetLvDissolveValueChanged 3\nclick COPanelList.TryDissolveToEnd\nframes 40\ntexts\n"
            + "type COPanelList.autoForgeTargetLvStr TargetLvForgeValueChanged 99\nclick COPanelList.TryForgeToEnd\nframes 40\ntexts\n").Texts();
        Assert.Equal(new[] { 4, 2, 5, 3, 10 }, texts.Select(Level));   // 99 is held to the bag's maximum, 10
    }

    [Fact]
    public void ThrowingAwayIsOpenedByTheStoryAndAsksForConfirmation()
    {
        var host = Play(First + Drag(90, 660, 270, 100) + "frames 40\ntexts\n"
            + Rain.Substring(First.Length) + Drag(90, 660, 270, 100) + "texts\n"
            + "click COMsgbox.ClickChoice 1\nframes 60\ntexts\n");
        var blocks = host.Blocks();
        var texts = host.Texts();
        Assert.Contains("superTextBullet: 丢弃功能尚未开放", blocks[0]);
        Assert.Equal(("丢弃物品", "确定要丢弃 怀表 吗？"), (Shown(texts[1], "msgBoxTitle"), Shown(texts[1], "msgBoxText")));
        Assert.Equal(2, Items(blocks[1]));
        Assert.Equal(1, Items(blocks[2]));
    }

    [Fact]
    public void ItemsInTheBagRecoverEnergyForgeMakePotionsCopyAndBite()
    {
        var texts = Play(First + Tap(90, 300) + Tap(210, 300) + Tap(330, 300) + "texts\nframes 600\ntexts\n"
            + F2 + Drag(90, 660, 450, 300) + Drag(450, 540, 90, 660)   // green to cell 16, the bug to cell 1: the black crystal forges the bug, the bug bites the potion
            + "frames 3300\n" + Panel(90, 660) + Panel(210, 660) + Panel(450, 540) + Panel(90, 420)).Texts();
        Assert.True(int.Parse(Shown(texts[1], "bagEnergyValue").Split('/')[0]) > int.Parse(Shown(texts[0], "bagEnergyValue").Split('/')[0]));
        Assert.Equal("自动", Shown(texts[2], "autoForgeTitle[0]"));
        Assert.True(Shown(texts[2], "itemName") == "咬噬虫" && Level(texts[2]) > 1);
        Assert.True(Shown(texts[3], "itemName") == "药剂" && Level(texts[3]) < 5);
        Assert.Equal("药剂", Shown(texts[4], "itemName"));   // made by the purple crystal in the first empty cell, 8
        Assert.Equal("绿晶", Shown(texts[5], "itemName"));   // the copier copies the last copyable item into cell 9
    }
}
