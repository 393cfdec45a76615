/*
 * Checks DataItem's level, fade, attribute, price and save rules, the save string of
 * DataBagLayout, and how MapDataOfficialSlotComparer orders knot slots. xUnit builds a new
 * instance per test, so the constructor reloads the shipped mapdata before each test, and DataItem
 * reads its values from that table. DataItem's arguments run id, lv, exp, pId and an optional
 * generateCD, as the round-trip test reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// The item rules the bag, the shop and the abyss fights rest on (DataItem over the shipped item table),
// the abyss start layout's save string and the choice between a player's and the official knot slot.
[Collection("game statics")]
public class ItemRulesTests
{
    public ItemRulesTests()
    {
        // errorId is static; it is zeroed so that a value left by an earlier load cannot show up
        // here.
        MapDataLib.errorId = 0;
        MapDataLib.Load(File.ReadAllText(AppContext.BaseDirectory + "/StreamingAssets/chinese_mapdata.xml"));
    }

    [Fact]
    public void ExpToTheNextLevelGrowsByTheStepAndUpgradeCarriesTheRestOver()
    {
        MapDataItemLib lib = MapDataLib.mdItemLib;
        var item = new DataItem(1, 3, 0, 1);
        // A level's need is startExpNeed plus (lv - 1) steps; with a start of 10 and a step of 5,
        // level 3 would need 20.
        Assert.Equal(lib.startExpNeed + 2 * lib.expNeedStep, item.ExpMax);

        int need3 = item.ExpMax, need4 = lib.GetExpNeedByLv(4);
        // Passing need3 + need4 + 2 fills level 3, then level 4, and carries the last 2 exp into
        // level 5.
        item.Upgrade(need3 + need4 + 2);
        Assert.Equal(5, item.lv);
        Assert.Equal(2, item.exp);
        Assert.Equal(2f / item.ExpMax, item.ExpPct);
    }

    [Fact]
    public void AnAbsentBuffStartsAtLevelOneOnlyWhenExpIsGiven()
    {
        var debuff = new DataItem(68, 0, 0, 1);
        // At level 0, zero exp leaves the item absent; any positive exp makes it level 1 and keeps
        // the whole amount as exp.
        debuff.Upgrade(0);
        Assert.Equal(0, debuff.lv);
        debuff.Upgrade(3);
        Assert.Equal(1, debuff.lv);
        Assert.Equal(3, debuff.exp);
    }

    [Fact]
    public void FadeDropsLevelsAndEndsAtLevelZero()
    {
        var item = new DataItem(25, 3, 1, 1);
        // From level 3 with 1 exp, fading 2 drops below zero, so one level is lost and exp becomes
        // level 2's need minus 1.
        item.Fade(2);
        Assert.Equal(2, item.lv);
        Assert.Equal(MapDataLib.mdItemLib.GetExpNeedByLv(2) - 1, item.exp);
        item.Fade(1000);
        Assert.Equal(0, item.lv);
        Assert.Equal(0, item.exp);

        var scroll = new DataItem(74, 7, 0, 1);
        // FadeLevel removes whole levels: 7 - 5 = 2.
        scroll.FadeLevel(5);
        Assert.Equal(2, scroll.lv);
    }

    [Fact]
    public void AttributeValuesFollowTheLevelAndAreZeroWhenAbsent()
    {
        // 药剂: potion_food_recover 5#5 -> 5 + 5·lv
        Assert.Equal(20, new DataItem(10, 3, 0, 1).GetValueByAttribute(AttributeType.potion_food_recover)[0]);
        Assert.Equal(35, new DataItem(10, 6, 0, 1).GetValueByAttribute(AttributeType.potion_food_recover)[0]);
        // 下行卷轴: abyss_port_down "2,30" -> [stages, %]
        Assert.Equal(new List<int> { 2, 30 }, new DataItem(79, 1, 0, 1).GetValueByAttribute(AttributeType.abyss_port_down));
        // Item 10 has no weapon_atk, yet the returned list still has an element 0, and that
        // element is 0.
        Assert.Equal(0, new DataItem(10, 3, 0, 1).GetValueByAttribute(AttributeType.weapon_atk)[0]);
        // 减益在0级时不起作用
        Assert.Equal(0, new DataItem(69, 0, 0, 2).GetValueByAttribute(AttributeType.speed)[0]);
        Assert.True(new DataItem(69, 2, 0, 2).GetValueByAttribute(AttributeType.speed)[0] < 0);
    }

    [Fact]
    public void AGeneratorWaitsTheLastValueOfItsAttribute()
    {
        // 紫晶: generatePotion "1#0.5,30#-0.5#5" -> potion lv 1 + 0.5·lv, every 30/sqrt(lv) + 5 seconds
        var generator = new DataItem(7, 4, 0, 1, 10f);
        // 1 + 0.5 · 4 = 3.
        Assert.Equal(3, generator.GetValueByAttribute(AttributeType.generatePotion)[0]);
        // 30 / sqrt(4) + 5 = 20 seconds; the generateCD of 10 passed to the constructor makes
        // GeneratePct 10 / 20 = 0.5.
        Assert.Equal(20f, generator.MaxGenerateCD);
        Assert.Equal(0.5f, generator.GeneratePct);
        // 猎手虫: attack_target_unit_atk_value "1#1,1,20#-0.5#5" -> [atk, target id, seconds]
        Assert.Equal(19f, new DataItem(30, 2, 0, 1).MaxGenerateCD);
    }

    [Fact]
    public void AnArrowBagHoldsArrowsUntilItsLevelIsSpent()
    {
        var bag = new DataItem(24, 2, 0, 1);
        int shots = 0;
        // Each UseArrow spends from the bag until ArrowCount reaches 0; from level 2 that takes at
        // least two shots and ends at level 0.
        while (bag.ArrowCount > 0)
        {
            bag.UseArrow();
            shots++;
        }
        Assert.Equal(0, bag.lv);
        Assert.True(shots >= 2);
        // Item 22 is a weapon, not an arrow bag, so it holds no arrows.
        Assert.Equal(0, new DataItem(22, 5, 0, 1).ArrowCount);
    }

    [Fact]
    public void AnEmptyEquipSlotIsNoWeaponAndHasNoName()
    {
        var slot = new DataItem(0, 0, 0, 1);
        Assert.Equal(0, slot.WeaponTypeInt);
        Assert.Equal("", slot.Name);
        Assert.Equal(3, new DataItem(23, 1, 0, 1).WeaponTypeInt);
    }

    [Fact]
    public void PricesFollowLevelAndCoefficientAndSellingPaysHalf()
    {
        var sword = new DataItem(22, 4, 0, 1);
        Assert.Equal(sword.ExpMax, sword.Price);
        Assert.Equal(sword.Price / 2, sword.SellPrice);
        var gem = new DataItem(39, 4, 0, 1);
        Assert.True(gem.PriceCoef > 1.01f);
        // This gem's price is three times its ExpMax, while the sword's price equals its ExpMax,
        // so PriceCoef scales the price.
        Assert.Equal(gem.ExpMax * 3, gem.Price);
        Assert.True(new DataItem(36, 4, 0, 1).PriceCoef < 0.1f);
    }

    [Fact]
    public void ForgingStopsAtTheBagLevelCap()
    {
        // bagLevel is static game state, so it is saved here and put back at the end.
        int oldLevel = GameSlot.dataBag.bagLevel;
        GameSlot.dataBag.bagLevel = 2;
        // With bag level 2 the cap is 20: level 19 can still forge and level 20 cannot.
        Assert.Equal(20, new DataItem(1, 5, 0, 1).CurrentMaxLevel);
        Assert.True(new DataItem(1, 19, 0, 1).CanForge);
        Assert.False(new DataItem(1, 20, 0, 1).CanForge);
        GameSlot.dataBag.bagLevel = oldLevel;
    }

    [Fact]
    public void TheSaveStringKeepsEveryFieldAndNoSeparatorOfItsContainers()
    {
        var item = new DataItem(8, 12, 7, 16, 2.5f);
        string s = item.DataStr;
        // None of the separators of the strings that hold an item's DataStr may appear inside it.
        Assert.DoesNotContain(",", s);
        Assert.DoesNotContain("|", s);
        Assert.DoesNotContain("\"", s);
        var back = new DataItem(s);
        Assert.Equal((8, 12, 7, 16, 2.5f), (back.id, back.lv, back.exp, back.pId, back.generateCD));
        var empty = new DataItem(new DataItem(0, 0, 0, 3).DataStr);
        Assert.Equal((0, 0, 3), (empty.id, empty.lv, empty.pId));
    }

    [Fact]
    public void ALayoutRoundTripsItsHeroLevelMoneyAndItems()
    {
        var layout = new DataBagLayout();
        layout.heroId = 2;
        layout.lv = 7;
        layout.money = 150;
        layout.layoutVersion = 1;
        layout.item.Add(new DataItem(10, 3, 4, 1));
        layout.item.Add(new DataItem(24, 7, 0, 5, 1.5f));
        var back = new DataBagLayout(layout.DataStr);
        Assert.Equal((1, 2, 7, 150), (back.layoutVersion, back.heroId, back.lv, back.money));
        Assert.Equal(2, back.item.Count);
        // Comparing the whole DataStr also covers the second item's 1.5 generateCD.
        Assert.Equal(layout.item[1].DataStr, back.item[1].DataStr);
        Assert.Equal((10, 3, 4, 1), (back.item[0].id, back.item[0].lv, back.item[0].exp, back.item[0].pId));

        // An empty layout reads back with no items, not with one empty item.
        var none = new DataBagLayout(new DataBagLayout().DataStr);
        Assert.Empty(none.item);
    }

    [Fact]
    public void APlayersKnotSlotIsWorseByBagLevelThenExpThenItemLevels()
    {
        var comparer = new MapDataOfficialSlotComparer();
        // A slot string is bag level, exp, then id#level pairs; a negative result means the
        // player's slot is worse.
        var official = new MapDataOfficialSlot("3,10,1#5,2#5");
        // Bag level decides first: 2 is below 3 even with 99 exp.
        Assert.True(comparer.Compare(new MapDataOfficialSlot("2,99,1#50"), official) < 0);
        Assert.True(comparer.Compare(new MapDataOfficialSlot("3,9,1#50"), official) < 0);
        Assert.True(comparer.Compare(new MapDataOfficialSlot("3,10,1#4,2#5"), official) < 0);
        // A higher level of item 1 with item 2 missing compares equal, neither worse nor better.
        Assert.Equal(0, comparer.Compare(new MapDataOfficialSlot("3,10,1#10"), official));
        // Bag level 4 beats the official 3 even with no exp and no items.
        Assert.True(comparer.Compare(new MapDataOfficialSlot("4,0"), official) > 0);
    }
}
