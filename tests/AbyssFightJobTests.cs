using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// Abyss fight jobs driven through the host as a player would (fights repeat with UNITY_RANDOM_SEED=1):
// the automatic fight, the wait for a monster, a kill, the next stage, death, stealing, items, the hero
// panel and its alerts, pausing, restarting, save-and-quit and giving up. Deep states start from a saved
// run (PlayerPrefs ProgressSlotStr3_-1, the game's own format) continued from the mode list.
public class AbyssFightJobTests
{
    const string Yes = "click COMsgbox.ClickChoice 1\nframes 5\n";
    const string ModeList = GameHost.Boot + "click COPanelList.OpenModeList\nframes 60\nclick COPanelList.TryEnterAbyssModeChooseList\nframes 90\n";
    // A new run of the traveller: the merchant of stage 0 is left, stage 1 waits for its first monster.
    const string Start = ModeList + "click HeroBar[1].ChooseHero\nframes 60\nclick COPanelList.StartNewAbyssGame 0\nframes 120\n" + Yes
        + "click COPanelList.AbyssCloseShop\nframes 30\n";
    // The saved run continued: 1 s of curtain and the 3-2-1 count-down.
    const string Continue = ModeList + Yes + "frames 300\n";
    const string Skip = "click COPanelList.AbyssSkipWaitMonster\n";

    /// <summary>
    /// Seed 1 makes the fights repeat. A saved run replaces the whole prefs file before the game
    /// starts.
    /// </summary>
    static GameHost Host(string savedRun = null)
    {
        var host = new GameHost();
        host.Env["UNITY_RANDOM_SEED"] = "1";
        if (savedRun != null)
            File.WriteAllText(host.PrefsFile, JsonSerializer.Serialize(new Dictionary<string, string> { ["ProgressSlotStr3_-1"] = savedRun }));
        return host;
    }

    // A saved run of the traveller: stage, next monster and its wait, hp, lives, bag items "id#lv#exp#cell#0", weapon.
    static string SavedRun(int stage, int monster, int wait, int hp, int lifes, string items, string weapon = "22#1#0#1#0")
    {
        // Only hp, lifes and the weapon vary. The rest is one fixed traveller.
        string hero = "1,1," + hp + ",-1,0,0," + weapon + "|0#0#0#2#0|26#1#4#3#0|0#0#0#4#0|0#0#0#5#0,,68#0#0#1#0|69#0#0#2#0,70#0#0#3#0,," + lifes + ",22";
        return "<ProgressSlot><slotVersion>1.0</slotVersion><dateTime>2000-01-01 00:00 Lv.1</dateTime><playMode>abyss</playMode><bag><version>2</version>"
            + "<bagInfo>1#0#300</bagInfo><item>" + items + "</item><abyssBasic>" + stage + "#" + monster + "#" + wait + "#800#0#60#0#0#0#60</abyssBasic>"
            + "<abyssHero>" + hero + "</abyssHero><abyssMonster></abyssMonster></bag><knotName>深渊</knotName></ProgressSlot>";
    }

    // Drags the item of bag cell p and lets it go at (x, y), off the board.
    static string DragOut(int p, int x, int y) => GameHost.Drag(90 + (p - 1) % 4 * 120, 780 - (p + 3) / 4 * 120, x, y);

    // The floating texts of each `texts` block.
    static List<List<string>> Bullets(GameHost host) => host.Output.Split("== texts").Skip(1)
        .Select(b => b.Split('\n').Where(l => l.StartsWith("superTextBullet: ")).Select(l => l.Substring(17)).ToList()).ToList();

    static Dictionary<string, JsonElement> Prefs(GameHost host) => JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(host.PrefsFile));

    [Fact]
    public void TheFightRunsOnItsTimerAKilledMonsterIsSavedAndTheMerchantLeadsToTheNextStage()
    {
        // t[0] is before the monster, t[1] just after skipping, t[2]..t[15] every 30 frames, t[16]
        // after 1200 frames, and t[17] past the merchant.
        var host = Host().Run(Start + "texts\n" + Skip + "frames 10\ntexts\n" + string.Concat(Enumerable.Repeat("frames 30\ntexts\n", 14)) + "frames 1200\ntexts\n" + Yes + "click COPanelList.AbyssCloseShop\nframes 30\ntexts\n");
        var t = host.Texts();
        var b = Bullets(host);
        // Waiting for the first monster: a count-down, the monster unknown.
        Assert.Equal("怪物3秒后攻击", t[0]["abyss_countDown"]);
        Assert.Equal("???", t[0]["abyss_hp_enemy"]);
        Assert.Equal("130/130", t[0]["abyss_hp_self"]);
        // Skipped: the monster comes at once.
        Assert.Equal("Lv.1史莱姆", t[1]["abyss_name_enemy"]);
        Assert.Equal("45/45", t[1]["abyss_hp_enemy"]);
        Assert.Equal("4", t[1]["abyss_atk_enemy"]);
        // Fought on the clock; killed: the run is saved and the next monster waits.
        Assert.Matches(@"^\d+''\d\d$", t[2]["abyss_roundTime_hint"]);
        Assert.NotEqual(t[1]["abyss_roundTime_hint"], t[2]["abyss_roundTime_hint"]);
        int k = b.FindIndex(x => x.Contains("击败了史莱姆") && x.Contains("已自动存档"));
        // The kill must fall among the 14 samples taken every 30 frames.
        Assert.InRange(k, 2, 15);
        Assert.Equal("???", t[k]["abyss_name_enemy"]);
        Assert.Matches(@"^\d+/130$", t[k]["abyss_hp_self"]);
        Assert.NotEqual("130/130", t[k]["abyss_hp_self"]);
        // The stage cleared: the merchant, then stage 2.
        Assert.Equal("遇到了商人！", t[16]["msgBoxText"]);
        Assert.Equal("第2层\\n灼热沙丘", t[17]["abyss_stageName"]);
        Assert.Equal("怪物3秒后攻击", t[17]["abyss_countDown"]);
        // Stage 2 and its first monster are what the autosave holds.
        Assert.StartsWith("2#1#", Prefs(host)["ProgressSlotStr3_-1"].GetString().Split("<abyssBasic>")[1]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void APortScrollSendsTheHeroDownTwoStagesWhenTheStageIsLeft()
    {
        // Four port scrolls, stage 1 at its third monster with a wait of 1.
        var host = Host(SavedRun(1, 3, 1, 130, 1, "79#1#0#1#0,79#1#0#2#0,79#1#0#3#0,79#1#0#4#0"))
            .Run(Continue + "frames 1200\ntexts\n" + Yes + "click COPanelList.AbyssCloseShop\nframes 10\ntexts\n" + Yes + "frames 900\n");
        var t = host.Texts();
        Assert.Equal("遇到了商人！", t[0]["msgBoxText"]);
        Assert.Equal("传送发生了", t[1]["msgBoxTitle"]);
        Assert.Equal("向下传送2层,消耗了1张传送卷轴", t[1]["msgBoxText"]);
        Assert.Equal("第4层\\n落石山道", t[1]["abyss_stageName"]);
        Assert.Contains("下行卷轴用完了", Bullets(host)[1]);
        // Stage 4's falling stones tick on without error.
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void ADyingHeroRevivesWhileLivesLastThenTheRunIsRecordedAndPaysExperience()
    {
        // Stage 5 with 1 hp and 2 lives: the first death revives, the last ends the run.
        var host = Host(SavedRun(5, 1, 1, 1, 2, "1#1#0#1#0", "0#0#0#1#0"))
            .Run(Continue + "frames 600\ntexts\n" + Yes + "frames 1800\ntexts\n" + Yes + "frames 10\ntexts\n" + Yes + "frames 100\n");
        var t = host.Texts();
        Assert.Equal("复活了，生命值已回满", t[0]["msgBoxText"]);
        Assert.Equal("130/130", t[0]["abyss_hp_self"]);
        Assert.Equal("在第5层倒下了", t[1]["msgBoxTitle"]);
        Assert.Equal("用时1'0''00，到达第4层", t[1]["msgBoxText"]);
        Assert.Equal("Lv.1旅人\\n", t[1]["abyss_rankinglist_name_list"]);
        Assert.Equal("4\\n", t[1]["abyss_rankinglist_stage_list"]);
        Assert.Equal("旅人获得了经验", t[2]["msgBoxTitle"]);
        var prefs = Prefs(host);
        // The record written for this single run.
        Assert.Equal("1#1#4#60#1000", prefs["AbyssRecordListStr2"].GetString());
        Assert.False(prefs.ContainsKey("ProgressSlotStr3_-1"));
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void KillingTheLastMonsterOfTheLastStageEndsTheRunOnceWithOneRecordAndOnePayment()
    {
        // A level 30 weapon kills the last monster of stage 6.
        var host = Host(SavedRun(6, 3, 1, 130, 1, "1#1#0#1#0", "22#30#0#1#0"))
            .Run(Continue + "frames 1200\ntexts\n" + Yes + "frames 10\ntexts\n" + Yes + "frames 100\ntexts\n");
        var t = host.Texts();
        Assert.Equal("第6层通关", t[0]["msgBoxTitle"]);
        Assert.Equal("已通关当前版本（1.0）的全部层数！", t[1]["msgBoxTitle"]);
        Assert.Equal("6\\n", t[1]["abyss_rankinglist_stage_list"]);
        Assert.Equal("-9/240", t[1]["abyss_hp_enemy"]);
        Assert.Equal("经验+10,旅人从1级升到了2级", t[2]["msgBoxText"]);
        // The experience is paid once: one addExp line in stderr.
        Assert.Single(host.Errors.Split('\n'), l => l.StartsWith("addExp ="));
        Assert.StartsWith("1#1#6#", Prefs(host)["AbyssRecordListStr2"].GetString());
        // No comma: the record list holds a single record.
        Assert.DoesNotContain(",", Prefs(host)["AbyssRecordListStr2"].GetString());
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void StealingTakesFromAPresentMonsterThenWaitsForItsCoolDown()
    {
        // The first steal has no monster, the second a present one, and the third falls within its
        // cool-down.
        var host = Host().Run(Start + "click COPanelList.AbyssStealEnemy\nframes 60\ntexts\n" + Skip + "frames 10\n"
            + "click COPanelList.AbyssStealEnemy\nframes 40\ntexts\nclick COPanelList.AbyssStealEnemy\nframes 40\ntexts\n");
        var b = Bullets(host);
        Assert.DoesNotContain(b[0], s => s.StartsWith("偷到了") || s == "什么也没偷到");
        Assert.Contains(b[1], s => s.StartsWith("偷到了") || s == "什么也没偷到");
        Assert.Contains("30秒后才能再偷", b[2]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void ItemsDraggedOffTheBagAreUsedOnTheHeroThrownAwayOrThrownAtTheMonster()
    {
        // Monsters wait 30, so none comes during the drags until Skip. Cells hold a potion, a
        // strength potion, a red crystal and a level 3 stone.
        var host = Host(SavedRun(1, 3, 30, 50, 1, "10#1#0#1#0,81#1#0#2#0,1#1#0#3#0,40#3#0#4#0"))
            .Run(Continue + "texts\n" + DragOut(1, 135, 800) + "texts\n" + DragOut(2, 135, 800) + "texts\n"
                + DragOut(3, 270, 150) + "texts\n" + Yes + DragOut(3, 270, 150) + "texts\n"
                + Skip + "frames 10\ntexts\n" + DragOut(4, 405, 800) + "texts\n");
        var t = host.Texts();
        var b = Bullets(host);
        // The potion heals the hero.
        Assert.Equal("50/130", t[0]["abyss_hp_self"]);
        Assert.Equal("60/130", t[1]["abyss_hp_self"]);
        // The strength potion gives a buff: its icon shows its level, the attack rises.
        Assert.False(t[1].ContainsKey("heroBuffsLv[0]"));
        Assert.Equal("2", t[2]["heroBuffsLv[0]"]);
        Assert.True(int.Parse(t[2]["abyss_atk_self"]) > int.Parse(t[1]["abyss_atk_self"]));
        // Below the board: thrown away once confirmed; the emptied cell throws nothing.
        Assert.Equal("确定要丢弃 红晶 吗？", t[3]["msgBoxText"]);
        Assert.False(t[4].ContainsKey("msgBoxTitle"));
        // The stone hits the monster.
        Assert.Equal("70/70", t[5]["abyss_hp_enemy"]);
        Assert.Contains("投掷攻击！", b[6]);
        // The stone takes at least 20 hp from 70.
        Assert.True(int.Parse(t[6]["abyss_hp_enemy"].Split('/')[0]) <= 70 - 20);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void AMonsterGivenBetterGearWearsItAndKeepsWhatItWoreInItsPack()
    {
        // Two helmets (lv3, then lv5) for the goblin of stage 1, the hero dressing himself never; stealing logs its pack.
        var host = Host(SavedRun(1, 3, 1, 130, 1, "25#3#0#1#0,25#5#0#2#0"))
            .Run(ModeList + "click COPanelList.AddHeroSettingEquipAlert -4\n" + Yes + "frames 300\n" + DragOut(1, 405, 800) + Yes + DragOut(2, 405, 800) + Yes + "click COPanelList.AbyssStealEnemy\nframes 5\n");
        // The steal logs the monster's pack to stderr. The last line starting "40#" is it.
        string pack = host.Errors.Split('\n').Last(l => l.StartsWith("40#"));
        Assert.EndsWith("|25#3#0#0#0", pack);
        Assert.DoesNotContain("25#5#", pack);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void TheHeroPanelTakesOffEquipmentAndItsAlertsDriveTheHerosEatingAndDressing()
    {
        var host = Host().Run(Start + "key Escape\nframes 40\ntexts\nclick COPanelList.AbyssUnequipEquipment 3\nframes 5\ntexts\n"
            + "click COPanelList.AddHeroSettingEquipAlert 1\nclick COPanelList.AddHeroSettingEatAlert 70\nframes 5\ntexts\n"
            + "click COPanelList.AbyssCloseHeroInfoPanel\nframes 90\ntexts\nframes 90\ntexts\nclick COPanelList.AbyssOpenHeroInfoPanel\nframes 40\ntexts\n");
        var t = host.Texts();
        var b = Bullets(host);
        Assert.Equal("Lv.1旅人", t[0]["abyss_hero_name"]);
        Assert.Equal("Lv.1质朴辉剑", t[0]["abyss_hero_weapon_info"]);
        Assert.Equal("Lv.1皮甲", t[0]["abyss_hero_body_info"]);
        Assert.Equal("<=30%", t[0]["abyss_hero_set_eat_alert"]);
        Assert.Equal("<=Lv.3", t[0]["abyss_hero_set_equip_alert"]);
        // Taken off: into the bag, and the hero no longer changes clothes by himself.
        Assert.Equal("---", t[1]["abyss_hero_body_info"]);
        Assert.Contains("卸下了皮甲", b[1]);
        Assert.Equal("从不", t[1]["abyss_hero_set_equip_alert"]);
        Assert.Equal("损坏时", t[2]["abyss_hero_set_equip_alert"]);
        Assert.Equal("<100%", t[2]["abyss_hero_set_eat_alert"]);
        // The alerts just set are what the "setting" pref saves.
        Assert.StartsWith("100,0,", Prefs(host)["setting"].GetString());
        // Back in the fight: an empty slot counts as broken, so the armour goes back on; below 100% he drinks.
        Assert.Contains("装备已更换", b[3]);
        Assert.Contains("吃掉了药剂", b[4]);
        Assert.Equal("130/130", t[4]["abyss_hp_self"]);
        Assert.Equal("Lv.1皮甲", t[5]["abyss_hero_body_info"]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void TheBriefWindowSwitchShowsItsOwnStateNotTheVibrations()
    {
        const string Brief = "click COPanelList.ChangeHeroSettingBriefWindow\nframes 2\ntexts\n";
        var host = Host().Run(Start + "key Escape\nframes 40\n" + Brief + "click COPanelList.ChangeHeroSettingVibration\nframes 2\ntexts\n" + Brief);
        var t = host.Texts();
        // The vibration switch between the two brief switches must leave the brief window's text
        // as it was.
        Assert.Equal(new[] { "关", "关", "开" }, t.Select(x => x["abyss_hero_set_brief_window"]));
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void PausingStopsTheFightAndARestartFromThePauseBeginsAgainAtTheMerchant()
    {
        var host = Host().Run(Start + Skip + "frames 120\nclick COPanelList.ClickPauseBtnInAbyss\nframes 30\ntexts\nframes 300\ntexts\n"
            + "click COPanelList.ClickPauseBtnInAbyss\nframes 60\ntexts\nclick COPanelList.ClickPauseBtnInAbyss\nframes 30\n"
            + "click COPanelList.RestartAbyss\nframes 90\ntexts\n" + Yes + "click COPanelList.AbyssCloseShop\nframes 30\ntexts\n");
        var t = host.Texts();
        // Paused, two blocks 300 frames apart show the same timer and monster hp.
        Assert.Equal(t[0]["abyss_roundTime_hint"], t[1]["abyss_roundTime_hint"]);
        Assert.Equal(t[0]["abyss_hp_enemy"], t[1]["abyss_hp_enemy"]);
        Assert.NotEqual(t[1]["abyss_roundTime_hint"], t[2]["abyss_roundTime_hint"]);
        Assert.Equal("遇到了商人，背包里的物品可以卖给他", t[3]["msgBoxText"]);
        Assert.Equal("130/130", t[4]["abyss_hp_self"]);
        Assert.Equal("???", t[4]["abyss_name_enemy"]);
        Assert.Equal("第1层\\n荒原入口", t[4]["abyss_stageName"]);
        // A restarted run begins its timer anew.
        Assert.Equal("0''50", t[4]["abyss_roundTime_hint"]);
        Assert.DoesNotContain("Exception", host.Errors);
    }

    [Fact]
    public void ARunIsSavedOnlyWhileNoMonsterIsPresentAndGivingUpPaysTheExperienceWithoutARecord()
    {
        const string Pause = "click COPanelList.TryGiveUpAndExitAbyss\nframes 5\n";
        // The first try comes while a monster is present and is refused. After 360 frames the run
        // is saved. It is then continued, and choice 2 gives it up.
        var host = Host().Run(Start + Skip + "frames 10\n" + Pause + Yes + "texts\n" + Yes + "frames 360\n" + Pause + "texts\n" + Yes + "frames 120\n"
            + ModeList + "texts\n" + Yes + "frames 250\ntexts\n" + Pause + "click COMsgbox.ClickChoice 2\nframes 120\ntexts\n");
        var t = host.Texts();
        Assert.Equal("不能保存", t[0]["msgBoxTitle"]);
        Assert.Equal("放弃冒险并结算(5)", t[1]["msgBoxBtn[1]"]);
        // Saved and back at the title: the run waits in the abyss list and goes on from the second monster.
        Assert.Equal("有未完成的深渊冒险", t[2]["msgBoxTitle"]);
        Assert.Equal("???", t[3]["abyss_name_enemy"]);
        Assert.Matches(@"^怪物\d秒后攻击$", t[3]["abyss_countDown"]);
        // Given up: the experience is paid, the run is gone and no record is made.
        Assert.Equal("旅人获得了经验", t[4]["msgBoxTitle"]);
        Assert.StartsWith("经验+5", t[4]["msgBoxText"]);
        var prefs = Prefs(host);
        Assert.False(prefs.ContainsKey("ProgressSlotStr3_-1"));
        // The key is still written, but empty: giving up adds no record.
        Assert.Equal("", prefs["AbyssRecordListStr2"].GetString());
        Assert.DoesNotContain("Exception", host.Errors);
    }
}

// The abyss hero's rules read in process over the shipped data.
[Collection("game statics")]
public class AbyssHeroRulesTests
{
    [Fact]
    public void ReadingTheThrowTypeKeepsTheCarriedItems()
    {
        // MapDataLib is static and shared by the tests of this collection, so its error id is
        // reset before loading.
        MapDataLib.errorId = 0;
        MapDataLib.Load(File.ReadAllText(System.AppContext.BaseDirectory + "/StreamingAssets/chinese_mapdata.xml"));
        var hunter = new DataAbyssHero { id = 2 };
        hunter.hasList.Add(new DataItem(24, 1, 0, 1));   // an arrow bag, neither thrown nor eaten
        hunter.hasList.Add(new DataItem(40, 1, 0, 2));   // a stone
        Assert.Equal(ThrowTargetType.enemy, hunter.NowCanThrowType);
        // Reading NowCanThrowType must not drop carried items, even the bag that is neither thrown
        // nor eaten.
        Assert.Equal(2, hunter.hasList.Count);
    }
}
