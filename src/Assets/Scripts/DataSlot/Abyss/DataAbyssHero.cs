/*
 * Holds the live state of one abyss fighter (id, level, hp, lives, side, five equipment slots,
 * carried items, two debuffs, an erosion-protection item and a short buff list) and derives its
 * combat numbers from it. Most derived properties read the hero's static row at
 * MapDataLib.abyss.abyssHeroList[id - 1] and add bonuses summed from equipped items and buffs
 * through GetValueByAttribute(...)[0]. The timed updaters (ItemGenerate, UpdateDebuffFade,
 * UpdateBuffFade, UpdatePoisonEquip, UpdateStolenCD) add Time.deltaTime to their own CD field on
 * each call and, once it passes the delta, subtract the delta so the remainder carries into the
 * next period. Damage and healing methods change hp, push floating text into
 * SuperTextBullet.superTextBulletList and queue UpdateAbyssBasicValue through GameSlot. DataStr
 * and the string constructor round-trip a comma-separated record whose inner lists are joined with
 * '|'.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataAbyssHero
{
    /// <summary>
    /// One-based index into abyssHeroList; every static lookup uses [id - 1], so id must be between
    /// 1 and the list's count before any derived stat is read.
    /// </summary>
    public int id = 1;

    // abyss hero basic stats
    public int lv = 1;

    /// <summary>
    /// Current hit points. Healing paths clamp it to HPMaxWithEquipment, but the damage methods
    /// subtract with no lower bound, so it can go below zero.
    /// </summary>
    public int hp = 1;

    // abyss hero extra stats
    public int lifes = 1;

    // abyss hero campo stats
    public int side = -1;

    // abyss hero extra 3 stats
    public DataItem[] equip = new DataItem[5];

    // abyss hero basic belongings stats
    public List<DataItem> hasList = new List<DataItem>();

    /// <summary>
    /// Index 0 is the hot poison, read for hp_add_per_second and cured by hot potions; index 1 is
    /// the cold poison, read for speed. Each counts as active only while its lv is above 0.
    /// </summary>
    public DataItem[] debuff = new DataItem[2];

    /// <summary>
    /// Accumulator for UpdateDebuffFade. DataStr saves it, so the timer's progress survives a save
    /// and load.
    /// </summary>
    public float debuffFadeCD = 0f;

    /// <summary>
    /// Seconds between debuff ticks.
    /// </summary>
    public const int DebuffFadeDelta = 1;

    /// <summary>
    /// Active buffs. AddBuff keeps at most three by dropping the oldest, and UpdateBuffFade removes
    /// entries whose lv has reached 0.
    /// </summary>
    public List<DataItem> buff = new List<DataItem>();

    /// <summary>
    /// Accumulator for UpdateBuffFade. DataStr does not write it, so a loaded hero restarts this
    /// timer at zero.
    /// </summary>
    public float buffFadeCD = 0f;

    public const int BuffFadeDelta = 1;

    /// <summary>
    /// Saved and restored with the record at field index 5.
    /// </summary>
    public float attackCD = 0f;

    public float AttackDelta
    {
        get
        {
            // Static per-hero attack interval from the hero table. It is not scaled by equipment.
            return MapDataLib.abyss.abyssHeroList[id - 1].atkDelta;
        }
    }

    public string Name
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].name;
        }
    }

    public string NameWithLv
    {
        get
        {
            // Replace swaps every 'n' character in the localized template for the level, then the
            // hero name is appended.
            return SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", lv.ToString()) + Name;
        }
    }

    public int BasicHpMax
    {
        get
        {
            // Evaluates the hero's hp coefficient list at the current lv, so raising lv raises the
            // base maximum without any stored field.
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].hpFuncCoefList, lv);
        }
    }

    public int BasicATK
    {
        get
        {
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkFuncCoefList, lv);
        }
    }

    public int ThrowPower
    {
        get
        {
            // Percentage used by CurrentThrowAtk: a value of 150 makes a throw hit 1.5 times the
            // item's throw attack.
            return MapDataLib.abyss.abyssHeroList[id - 1].throwPower;
        }
    }

    public int AttackRange
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].attackRange;
        }
    }

    public bool CanWear
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].canWear;
        }
    }

    public List<float> WeaponPowerList
    {
        get
        {
            // Indexed by the weapon's one-based WeaponTypeInt minus 1. Entry index 3 is also used
            // as the bare-hand and throw power by CurrentWeaponPowerStr and CanThrow.
            return MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList;
        }
    }

    public int HPMaxWithEquipment
    {
        get
        {
            // Sums cloth_hp_max from all five slots and from every buff, then adds BasicHpMax. The
            // slot check only tests id > 0, whereas ExistEquip also requires lv > 0.
            int val = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].id > 0)
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0];
                } // 角色附加的衣服加成hp
            }
            for (int i = 1; i <= buff.Count; i++)
            {
                val += buff[i - 1].GetValueByAttribute(AttributeType.cloth_hp_max)[0]; // 角色附加的唯一buff加成hp
            }
            return BasicHpMax + val; // 计算总最大hp
        }
    }

    public string CurrentWeaponPowerStr
    {
        get
        {
            string s = "";
            int wpower;
            float wx100;
            // With a weapon, the weapon's power entry is rounded to a whole percent and labelled
            // bad below 80, good above 120 and even from 80 to 120 inclusive. For example, an
            // entry of 135 gives "good: x1.35".
            if (ExistEquip(1))
            {
                int wTypeInt = equip[0].WeaponTypeInt;
                wpower = Mathf.RoundToInt(WeaponPowerList[wTypeInt - 1]);
                wx100 = wpower * 0.01f;
                if (wpower < 80)
                {
                    s += SentenceBank.pack.sentences["abyss_weapon_power_bad"].ToString() + ": x";
                }
                else if (wpower > 120)
                {
                    s += SentenceBank.pack.sentences["abyss_weapon_power_good"].ToString() + ": x";
                }
                else
                {
                    s += SentenceBank.pack.sentences["abyss_weapon_power_even"].ToString() + ": x";
                }
                s += wx100;
            }
            else
            {
                // Without a weapon, entry index 3 is shown as a throw coefficient only when the
                // rounded value passes 120, the same threshold CanThrow applies. Otherwise only
                // the bare-hand text is returned.
                wpower = Mathf.RoundToInt(WeaponPowerList[3]);
                wx100 = wpower * 0.01f;
                if (wpower > 120)
                {
                    s += SentenceBank.pack.sentences["abyss_weapon_power_throwCoef"].ToString() + ":" + wx100;
                }
                else
                {
                    s += SentenceBank.pack.sentences["abyss_weapon_power_blank_hand"].ToString();
                }
            }
            return s;
        }
    }

    public int ATKWithEquipment
    {
        get
        {
            int val = 0;
            if (ExistEquip(1))
            {
                int wtype = equip[0].WeaponTypeInt;
                float wpower = WeaponPowerList[wtype - 1];
                val += Mathf.RoundToInt(equip[0].GetValueByAttribute(AttributeType.weapon_atk)[0] * wpower * 0.01f);
            } // 角色附加的武器攻击力x武器威力
            // Slots 2 to 5 add their weapon_atk unscaled, and only when their id is above 0.
            for (int i = 2; i <= 5; i++)
            {
                if (equip[i - 1].id > 0)
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0];
                } // 角色附加的装备攻击力
            }
            for (int i = 1; i <= buff.Count; i++)
            {
                val += buff[i - 1].GetValueByAttribute(AttributeType.weapon_atk)[0]; // 角色附加的唯一buff加成攻击力
            }
            return BasicATK + val; // 计算总攻击力
        }
    }

    public int LowHPBonus
    {
        get
        {
            // Turns current hp into a whole percent of HPMaxWithEquipment, clamped to 0 to 100,
            // and feeds it as the level argument to the hero's low-hp coefficient list. For
            // example, hp 30 of 120 evaluates the list at 25. The result is used as a percentage
            // multiplier.
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].lessHpAtkBonusCoefList, Mathf.Min(100, Mathf.Max(0, Mathf.RoundToInt(hp * 100f / HPMaxWithEquipment))));
        }
    }

    public int ATKWithLowHPBonus
    {
        get
        {
            // The low-hp bonus is a percentage on equipped attack. For example, attack 200 with a
            // bonus of 150 gives 300.
            return Mathf.RoundToInt(ATKWithEquipment * LowHPBonus / 100f);
        }
    }

    public int CurrentThrowAtk
    {
        get
        {
            // Returns 0 when the hero cannot throw or carries no throw item, which lets
            // NextPredictAtk fall back to melee attack.
            if (!CanThrow || FirstThrowId == 0)
            {
                return 0;
            }
            // Multiplies the first throw item's attack (looked up by its id and lv) by ThrowPower
            // percent and then by LowHPBonus percent. For example, 40 * 150 / 100 * 100 / 100
            // rounds to 60.
            return Mathf.RoundToInt(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(hasList[FirstThrowId - 1].id, hasList[FirstThrowId - 1].lv) * ThrowPower / 100f * LowHPBonus / 100f);
        }
    }

    public int SpeedDebuffValue
    {
        get
        {
            // Reads the cold debuff's speed value. TotalSpeedWithAll adds it directly to the
            // equipment speed.
            return debuff[1].GetValueByAttribute(AttributeType.speed)[0];
        }
    }
    public int HPDropDebuffValue
    {
        get
        {
            // Reads the hot debuff's per-second hp change. UpdateDebuffFade applies it only when
            // it is negative.
            return debuff[0].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
        }
    }
    public int HPRiseBuffValue
    {
        get
        {
            // Sums hp_add_per_second over every buff and every existing equipment slot.
            // UpdateBuffFade applies it only when it is positive.
            int val = 0;
            // 角色附加的唯一buff加成hp
            for (int i = 1; i <= buff.Count; i++)
            {
                val += buff[i - 1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
            }
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.hp_add_per_second)[0];
                }
            }
            return val;
        }
    }

    public int Defence
    {
        get
        {
            // Defence comes only from existing equipment; the hero row adds no base value here.
            int val = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.defence)[0];
                }
            }

            return val;
        }
    }

    public int BasicEvade
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].evadeRate;
        }
    }

    public int TotalEvadeWithEquipment
    {
        get
        {
            // Starts from the hero's base evade rate and adds each existing slot's evade
            // attribute.
            int val = BasicEvade;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.evade)[0];
                }
            }

            return val;
        }
    }

    public int GetErosionAttackValue
    {
        get
        {
            // Only the weapon slot carries erosion per attack; with no weapon the value is 0.
            if (!ExistEquip(1))
            {
                return 0;
            }
            else
            {
                return equip[0].GetValueByAttribute(AttributeType.add_erosion_per_attack)[0];
            }
        }
    }

    public int TotalSpeedWithAll
    {
        get
        {
            // Adds equipment speed and the cold debuff's speed value. ItemGenerate caps this sum
            // at 60 when it converts it into a rate.
            int val = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.speed)[0];
                }
            }
            val += SpeedDebuffValue;
            return val;
        }
    }

    public int AbyssExpBonus
    {
        get
        {
            // Comes only from buffs; equipment adds nothing to the abyss experience bonus.
            int val = 0;
            // 角色附加的唯一buff加成深渊经验
            for (int i = 1; i <= buff.Count; i++)
            {
                val += buff[i - 1].GetValueByAttribute(AttributeType.abyss_exp_bonus)[0];
            }
            return val;
        }
    }

    public float SuckBloodPct
    {
        get
        {
            // Equipment adds its per-mille attribute times 0.1 on top of the base percentage. For
            // example, 25 per mille adds 2.5.
            float val = MapDataLib.abyss.abyssHeroList[id - 1].suckBloodPct;

            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.suck_blood_pml)[0] * 0.1f;
                } // 汲血
            }
            return val;
        }
    }

    public float ReflectDamagePct
    {
        get
        {
            // Same per-mille to percent conversion as SuckBloodPct, using the reflect attribute.
            float val = MapDataLib.abyss.abyssHeroList[id - 1].reflectDamagePct;

            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.reflect_demage_pml)[0] * 0.1f;
                } // 反射
            }
            return val;
        }
    }
    public List<int> LandWaterHPDropRate1000
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].landWaterHPDropRate1000;
        }
    }

    public int DefaultAIEat
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].defaultAIEat;
        }
    }

    public int IsSealPanel
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].isSealPanel;
        }
    }

    public int BuffTimeMultipleX100
    {
        get
        {
            // Slows buff decay in UpdateBuffFade. For example, 50 divides each frame's time by
            // 1.5, so buffs last 1.5 times as long.
            return MapDataLib.abyss.abyssHeroList[id - 1].buffTimeMultipleX100;
        }
    }

    public int AtkTimeBonus
    {
        get
        {
            // Evaluates the hero's coefficient list at the current abyss round time, rounded to
            // whole units, instead of at the level.
            return MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].atkTimeBonusCoefList, Mathf.RoundToInt(GameSlot.dataBag.currentAbyssRoundTime));
        }
    }

    public HeroSpecialSkill SpecialSkill
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].specialSkill;
        }
    }

    public int StartMoney
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].startMoney;
        }
    }

    public int BasicShopRate
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].shopRate;
        }
    }


    public bool FreeShopRefresh
    {
        get
        {
            bool freeShopRefresh = false;
            // A shop rate of 100 or more also grants free refreshes.
            if (MapDataLib.abyss.abyssHeroList[id - 1].shopRate >= 100)
            {
                freeShopRefresh = true;
            }
            return freeShopRefresh;
        }
    }


    public int BasicDropRate
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].dropRate;
        }
    }

    public int BasicStealRate
    {
        get
        {
            return MapDataLib.abyss.abyssHeroList[id - 1].stealRate;
        }
    }

    public int NextPredictAtk
    {
        get
        {
            // When the hero can throw, the stronger of the throw and melee attack is predicted.
            // CurrentThrowAtk is 0 without a throw item, so melee wins in that case.
            if (CanThrow)
            {
                return Mathf.Max(CurrentThrowAtk, ATKWithLowHPBonus);
            }
            else
            {
                return ATKWithLowHPBonus;
            }
        }
    }

    public List<int> HotPoisonDefenceLv
    {
        get
        {
            // Returns exactly five entries, one per slot in position order, with 0 for slots whose
            // lv is 0. The gate here is lv rather than id.
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].lv > 0)
                {
                    list.Add(equip[i - 1].GetValueByAttribute(AttributeType.protect_from_hot)[0]);
                }
                else
                {
                    list.Add(0);
                }
            }
            return list;
        }
    }

    public int HotPoisonAverageDefenceLv
    {
        get
        {
            // Sums the five slots' hot protection and scales the sum by a quarter, rounding up.
            // For example, a sum of 6 gives CeilToInt(1.5) = 2.
            int sum = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].lv > 0)
                {
                    sum += equip[i - 1].GetValueByAttribute(AttributeType.protect_from_hot)[0];
                }
            }
            return Mathf.CeilToInt(sum * 0.25f);
        }
    }

    public List<int> ColdPoisonDefenceLv
    {
        get
        {
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].lv > 0)
                {
                    list.Add(equip[i - 1].GetValueByAttribute(AttributeType.protect_from_cold)[0]);
                }
                else
                {
                    list.Add(0);
                }
            }
            return list;
        }
    }

    public int ColdPoisonAverageDefenceLv
    {
        get
        {
            // Same quarter-and-round-up rule as the hot average, using cold protection.
            int sum = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].lv > 0)
                {
                    sum += equip[i - 1].GetValueByAttribute(AttributeType.protect_from_cold)[0];
                }
            }
            return Mathf.CeilToInt(sum * 0.25f);
        }
    }

    public List<int> PoisonDefenceLv(AttributeType attributeType)
    {
        // The level attribute and the per-attack experience attribute of the same poison map to
        // the same protection list. Any other attribute type gets five zeros.
        if (attributeType == AttributeType.hot_poison_lv || attributeType == AttributeType.add_hot_exp_per_attack)
        {
            Debug.Log("HotPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(HotPoisonDefenceLv));
            return HotPoisonDefenceLv;
        }
        else if (attributeType == AttributeType.cold_poison_lv || attributeType == AttributeType.add_cold_exp_per_attack)
        {
            Debug.Log("ColdPoisonDefenceLv = " + MyStrFunc.ListIntCombineStr(ColdPoisonDefenceLv));
            return ColdPoisonDefenceLv;
        }
        else
        {
            List<int> list = new List<int>();
            for (int i = 1; i <= 5; i++)
            {
                list.Add(0);
            }
            return list;
        }
    }


    public int PoisonAverageDefenceLv(AttributeType attributeType)
    {
        // Uses the same mapping as PoisonDefenceLv. GetPoison calls this for every poison type,
        // and unmapped types such as erosion get 0.
        if (attributeType == AttributeType.hot_poison_lv || attributeType == AttributeType.add_hot_exp_per_attack)
        {
            return HotPoisonAverageDefenceLv;
        }
        else if (attributeType == AttributeType.cold_poison_lv || attributeType == AttributeType.add_cold_exp_per_attack)
        {
            return ColdPoisonAverageDefenceLv;
        }

        return 0;
    }


    public int TotalHotPoisonEquipAddExp
    {
        get
        {
            // Per-tick hot poison that worn items feed into debuff[0] through UpdatePoisonEquip.
            int val = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.add_hot_exp_from_cloth_perXsec)[0];
                }
            }
            return val;
        }
    }

    public int TotalColdPoisonEquipAddExp
    {
        get
        {
            int val = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.add_cold_exp_from_cloth_perXsec)[0];
                }
            }
            return val;
        }
    }
    public int TotalWeaponHotPoisonAddExp
    {
        get
        {
            int val = 0;
            // Only the weapon slot contributes per-attack hot poison experience.
            if (ExistEquip(1))
            {
                val += equip[0].GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
            }
            return val;
        }
    }

    public int TotalWeaponColdPoisonAddExp
    {
        get
        {
            int val = 0;
            if (ExistEquip(1))
            {
                val += equip[0].GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];
            }
            return val;
        }
    }

    public int TotalBowErosionPoisonAddExp
    {
        get
        {
            // Only the weapon slot contributes erosion poison experience.
            int val = 0;
            if (ExistEquip(1))
            {
                val += equip[0].GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
            }
            return val;
        }
    }
    /// <summary>
    /// Protection item whose lv lowers incoming erosion in GetPoison. GetErosionProtect raises it,
    /// and UpdateBuffFade wears it down. Init creates it at lv 0.
    /// </summary>
    public DataItem erosionDefence;

    public int TotalDebuffSpeedUpBonus
    {
        get
        {
            // A percentage that speeds the debuff fade in UpdateDebuffFade. For example, 50 makes
            // each tick remove 1.5 times the base 20%.
            int val = 0;

            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i))
                {
                    val += equip[i - 1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
                }
            }
            for (int i = 1; i <= buff.Count; i++)
            {
                val += buff[i - 1].GetValueByAttribute(AttributeType.fast_debuff_fade)[0];
            }
            return val;
        }
    }

    public bool CanThrow
    {
        get
        {
            // Throwing depends only on the hero's static power entry at index 3 being above 120;
            // carried items do not affect it.
            if (MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList[3] > 120)
            {
                return true;
            }
            return false;
        }
    }

    public ThrowTargetType NowCanThrowType
    {
        get
        {
            if (!CanThrow)
            {
                return ThrowTargetType.none;
            }
            // Scans hasList in order and answers from the first item that is throwable or
            // food/potion, so a food item ahead of a throw item yields self. An item that is both
            // is reported as enemy, because the throw test runs first.
            int i = 1;
            while (i <= hasList.Count)
            {
                if (hasList[i - 1].IsThrowItem)
                {
                    return ThrowTargetType.enemy;
                }
                else if (hasList[i - 1].IsFoodOrPotion)
                {
                    return ThrowTargetType.self;
                }
                else
                {
                    i++;
                }
            }

            return ThrowTargetType.none;
        }
    }

    public int FirstHasFoodOrPotionId
    {
        get
        {
            // Returns the one-based order of the first food or potion, or 0 when there is none.
            for (int i = 1; i <= hasList.Count; i++)
            {
                if (hasList[i - 1].IsFoodOrPotion)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public int FirstHasFoodId
    {
        get
        {
            // Like FirstHasFoodOrPotionId but matches only IsFood. AIEatFood uses this one.
            for (int i = 1; i <= hasList.Count; i++)
            {
                if (hasList[i - 1].IsFood)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public int FirstHasHotCurePotionId
    {
        get
        {
            // Matches by the presence of the cure attribute in AttriTypeList, not by item
            // category.
            for (int i = 1; i <= hasList.Count; i++)
            {
                if (hasList[i - 1].AttriTypeList.Contains(AttributeType.hot_potion_cure_exp))
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public int FirstHasColdCurePotionId
    {
        get
        {
            for (int i = 1; i <= hasList.Count; i++)
            {
                if (hasList[i - 1].AttriTypeList.Contains(AttributeType.cold_potion_cure_exp))
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public int FirstThrowId
    {
        get
        {
            // CurrentThrowAtk reads hasList[FirstThrowId - 1], so it checks for 0 first.
            for (int i = 1; i <= hasList.Count; i++)
            {
                if (hasList[i - 1].IsThrowItem)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public int FirstArrowBagOrderId
    {
        get
        {
            for (int i = 1; i <= hasList.Count; i++)
            {
                // The first carried item with arrows left, or 0 when none has any.
                if (hasList[i - 1].ArrowCount > 0)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    public string HasListStr
    {
        get
        {
            string str = "";
            // Joins the items' DataStr with '|' and adds no trailing separator, matching the split
            // in the string constructor.
            for (int i = 1; i <= hasList.Count; i++)
            {
                str += hasList[i - 1].DataStr;
                if (i < hasList.Count)
                {
                    str += "|";
                }
            }
            return str;
        }
    }

    // extra-slot stats
    public int startWeaponId = 21;

    // itemGenerateCD
    public float itemGenerateCD = 0f;

    /// <summary>
    /// Seconds between generated items. The full constructor sets it from the hero's coefficient
    /// list when the hero has a generate list; otherwise it keeps this default.
    /// </summary>
    public float itemGenerateDelta = 1f;

    /// <summary>
    /// Level given to every item ItemGenerate creates. It is set the same way as itemGenerateDelta.
    /// </summary>
    public int itemGenerateLv = 1;

    public List<int> GenerateItemIdList
    {
        get
        {
            // A non-empty list is what enables ItemGenerate; each item is drawn from it uniformly.
            return MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList;
        }
    }

    public int MaxEquipLv
    {
        get
        {
            // Highest lv over all five slots, empty ones included, so it returns 0 when nothing is
            // equipped.
            int maxLv = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (equip[i - 1].lv > maxLv)
                {
                    maxLv = equip[i - 1].lv;
                }
            }
            return maxLv;
        }
    }

    /// <summary>
    /// 客栈人物
    /// </summary>
    public DataAbyssHero()
    {
        // Only fills the slot arrays; id, lv, hp and the other fields keep their field
        // initializers.
        Init();
    }
    /// <summary>
    /// 深渊人物
    /// </summary>
    /// <param name="newId"></param>
    /// <param name="newLv"></param>
    public DataAbyssHero(int newId, int newLv, int newSide = 1)
    {
        // Init must run first, so the rolled equipment below overwrites the empty placeholders and
        // the lists start empty.
        Init();
        id = newId;
        lv = newLv;
        // Entries 1 to 5 of initItemList seed the equipment slots: x is the item id (0 for no
        // item) and y is the percent chance. Random.Range(1, 101) yields 1 to 100, so y 100 always
        // equips the item and y 0 never does. Each item gets experience one below
        // GetExpNeedByLv(lv).
        for (int i = 1; i <= 5; i++)
        {
            Vector2Int item = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
            if (item.x > 0)
            {
                if (UnityEngine.Random.Range(1, 101) <= item.y)
                {
                    int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;
                    equip[i - 1] = new DataItem(item.x, lv, exp, i);
                }
            }
        }
        // Set after the equipment roll so that cloth hp from the rolled items counts toward the
        // starting hp.
        hp = HPMaxWithEquipment;
        lifes = MapDataLib.abyss.abyssHeroList[id - 1].lifes;
        side = newSide;
        beStolenCDTime = 0f;
        // Entries 6 to 9 seed carried items. Side 1 keeps every successful roll. Any other side
        // keeps items only if the hero can throw, and then only throw items or food.
        if (side == 1)
        {
            for (int i = 6; i <= 9; i++)
            {
                Vector2Int item = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                if (item.x > 0)
                {
                    if (UnityEngine.Random.Range(1, 101) <= item.y)
                    {
                        int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;
                        hasList.Add(new DataItem(item.x, lv, exp, hasList.Count + 1));
                    }
                }
            }
        }
        else
        {
            // 只有第二角色才会投掷，第一角色必须是持投掷武器的。
            // 投掷武器
            if (CanThrow)
            {
                for (int i = 6; i <= 9; i++)
                {
                    Vector2Int item = MapDataLib.abyss.abyssHeroList[id - 1].initItemList[i - 1];
                    if (item.x > 0)
                    {
                        if (UnityEngine.Random.Range(1, 101) <= item.y)
                        {
                            int itemId = item.x;
                            if (MapDataLib.mdItemLib.item[itemId - 1].IsThrowItem || MapDataLib.mdItemLib.item[itemId - 1].IsFood)
                            {
                                // 投掷等级仅从等级计算
                                int exp = MapDataLib.mdItemLib.GetExpNeedByLv(lv) - 1;
                                hasList.Add(new DataItem(item.x, lv, exp, hasList.Count + 1));
                            }
                        }
                    }
                }
            }
        }
        // Without a generate list, the generator fields keep their defaults and ItemGenerate does
        // nothing anyway.
        if (MapDataLib.abyss.abyssHeroList[id - 1].generateItemIdList.Count > 0)
        {
            // 随机道具的冷却期，和概率发生的等级
            itemGenerateDelta = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemCDCoefList, lv);
            itemGenerateLv = MyMathf.GetFuncValueByCoefAndLv(MapDataLib.abyss.abyssHeroList[id - 1].generateItemLvCoefList, lv);
        }
    }

    public DataAbyssHero(string dataStr)
    {
        Init();
        // An empty record leaves the hero as Init and the field initializers built it.
        if (dataStr == "")
        {
            return;
        }
        // Field order is id, lv, hp, side, debuffFadeCD, attackCD, equipment, carried items,
        // debuffs, erosion defence, buffs, lifes and startWeaponId, matching DataStr.
        List<string> substrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        id = int.Parse(substrList[0]);
        lv = int.Parse(substrList[1]);
        hp = int.Parse(substrList[2]);
        side = int.Parse(substrList[3]);
        debuffFadeCD = float.Parse(substrList[4]);
        attackCD = float.Parse(substrList[5]);
        List<string> equipListStr = MyStrFunc.GetSplitStringByChar(substrList[6], '|');
        List<string> hasListStr = MyStrFunc.GetSplitStringByChar(substrList[7], '|');
        List<string> debuffListStr = MyStrFunc.GetSplitStringByChar(substrList[8], '|');

        string erosionDefenceStr = substrList[9];
        List<string> buffListStr = MyStrFunc.GetSplitStringByChar(substrList[10], '|');
        lifes = int.Parse(substrList[11]);
        // When the record has no field 12, or it does not parse, startWeaponId falls back to 23
        // and an error bullet is printed instead of the load failing.
        try
        {
            startWeaponId = int.Parse(substrList[12]);
        }
        catch
        {
            startWeaponId = 23;
            TextBullet.printErrorInfoBullet("旧版无储存初始武器深渊存档");
        }
        // Expects at least five '|'-separated equipment entries and two debuff entries; fewer
        // would throw on indexing. Buff and generator timers are not read and keep their defaults.
        for (int i = 1; i <= 5; i++)
        {
            equip[i - 1] = new DataItem(equipListStr[i - 1]);
        }
        for (int i = 1; i <= hasListStr.Count; i++)
        {
            hasList.Add(new DataItem(hasListStr[i - 1]));
        }
        debuff[0] = new DataItem(debuffListStr[0]);
        debuff[1] = new DataItem(debuffListStr[1]);
        erosionDefence = new DataItem(erosionDefenceStr);
        for (int i = 1; i <= buffListStr.Count; i++)
        {
            buff.Add(new DataItem(buffListStr[i - 1]));
        }
    }

    public string DataStr
    {
        get
        {
            string str = "";
            // Writes the fields in the order the string constructor reads them; a new field must
            // be appended at the end in both places.
            str += id + "," + lv + "," + hp + "," + side + "," + debuffFadeCD + "," + attackCD + ",";
            str += EquipStr + "," + HasListStr + ",";
            // Debuffs are joined with '|' inside one field, and the erosion defence item has its
            // own field.
            str += debuff[0].DataStr + "|" + debuff[1].DataStr + "," + erosionDefence.DataStr+",";
            for (int i = 1; i <= buff.Count; i++)
            {
                str += buff[i - 1].DataStr;
                if (i < buff.Count)
                {
                    str += "|";
                }
            }
            str += "," + lifes;
            str += "," + startWeaponId;
            return str;
        }
    }

    public string EquipStr
    {
        get
        {
            string str = "";
            // Always writes all five slots, empty ones included, so the loader finds exactly five
            // entries.
            for (int i = 1; i <= 4; i++)
            {
                str += equip[i - 1].DataStr + "|";
            }
            str += equip[4].DataStr;
            return str;
        }
    }

    public string EquipBriefText
    {
        get
        {
            string str = "";
            // Includes empty slots' NameWithLv; EquipmentNameWithLv is the per-slot version that
            // shows "---" for empty slots.
            for (int i = 1; i <= 4; i++)
            {
                str += equip[i - 1].NameWithLv + "|";
            }
            str += equip[4].NameWithLv;
            return str;
        }
    }

    public string EquipmentNameWithLv(int equipPosition)
    {
        if (ExistEquip(equipPosition))
        {
            return equip[equipPosition - 1].NameWithLv;
        }
        else
        {
            return "---";
        }
    }

    private void Init()
    {
        // Each empty slot keeps its own position as the last constructor argument.
        for (int i = 1; i <= 5; i++)
        {
            equip[i - 1] = new DataItem(0, 0, 0, i);
        }
        hasList.Clear();
        buff.Clear();
        // The two debuffs and the erosion defence start at lv 0 from fixed item ids, so they stay
        // inactive until something upgrades them.
        debuff[0] = new DataItem(68, 0, 0, 1);
        debuff[1] = new DataItem(69, 0, 0, 2);
        erosionDefence = new DataItem(70, 0, 0, 3);
    }
    public bool ExistEquip(int equipPosition)
    {
        // A slot counts only when both id and lv are positive; position must be 1 to 5 or the
        // array index throws.
        if (equip[equipPosition - 1].id > 0 && equip[equipPosition - 1].lv > 0)
        {
            return true;
        }
        return false;
    }

    public void DeleteEquip(int equipPosition)
    {
        // Only id and lv are cleared, which is enough for ExistEquip to report the slot as empty.
        equip[equipPosition - 1].id = 0;
        equip[equipPosition - 1].lv = 0;
    }

    /// <summary>
    /// A positive value is damage and a negative value is healing clamped to HPMaxWithEquipment.
    /// Zero changes no hp and shows no text, but still fades equipment when isFadeEquip is true.
    /// Because EquipFade indexes equip[position - 1], callers passing equipPart 0 must also pass
    /// isFadeEquip false, as GetPoison does.
    /// </summary>
    public void RemoveHP(int value, int equipPart, int fadeValue = 0, bool isFadeEquip = true, float pctMultiple = 1f)
    {
        if (value > 0)
        {
            hp = hp - value;

            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, "-" + value.ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f, false));

            // Damage to side 1 raises the monster flag; damage to any other side raises the hero
            // flag.
            if (side == 1)
            {
                GameStatus.monsterGetDamage = true;
            }
            else
            {
                GameStatus.heroGetDamage = true;
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
        else if (value < 0)
        {
            // Subtracting a negative value adds hp; the clamp follows right after.
            hp = hp - value;

            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, "+" + (-value).ToString(), 30, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 240, 0), "", 0.5f, false));

            if (hp > HPMaxWithEquipment)
            {
                hp = HPMaxWithEquipment;
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
        
        // 腐蚀，腐蚀物件的属性
        if (isFadeEquip)
        {
            // Runs after the hp change, so a hit both damages and wears the slot named by
            // equipPart, scaled by pctMultiple.
            EquipFade((EquipType)equipPart, fadeValue, pctMultiple);
        }
        
    }

    /// <summary>
    /// Adds value with an upper clamp only; the text template's 'n' characters are replaced by the
    /// amount.
    /// </summary>
    public void RecoverHPBySuck(int value)
    {
        hp = hp + value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_suck_blood"].ToString().Replace("n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false));

        if (hp > HPMaxWithEquipment)
        {
            hp = HPMaxWithEquipment;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }


    /// <summary>
    /// Reflected damage changes hp and flags the hit but does not wear any equipment.
    /// </summary>
    public void RemoveHPByReflect(int value)
    {
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_reflect_damage"].ToString().Replace("n", value.ToString()), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 210, 0), "", 0.5f, false));
        
        if (side == 1)
        {
            GameStatus.monsterGetDamage = true;
        }
        else
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    
    public void RemoveHPByDrown(int value)
    {
        // Drowning damage has no lower clamp and no equipment fade, the same as reflect.
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_drown_damage"].ToString()+"-" + value.ToString(), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 210, 0), "", 0.5f, false));
        
        if (side == 1)
        {
            GameStatus.monsterGetDamage = true;
        }
        else
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }
    
    public void RemoveHPByDrought(int value)
    {
        hp -= value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.pack.sentences["abyss_drought_damage"].ToString() + "-" + value.ToString(), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 210, 0), "", 0.5f, false));
        if (side == 1)
        {
            GameStatus.monsterGetDamage = true;
        }
        else
        {
            GameStatus.heroGetDamage = true;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }

    /// <summary>
    /// Water healing is clamped to HPMaxWithEquipment, like the other heals.
    /// </summary>
    public void RecoverHPByDrown(int value)
    {
        hp += value;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_fish_in_water"].ToString() + "+" + value.ToString(), 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false));
        if (hp > HPMaxWithEquipment)
        {
            hp = HPMaxWithEquipment;
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
    }

    public void ItemGenerate()
    {
        if (GenerateItemIdList.Count > 0)
        {
            // 深渊速度加成增益道具发生器加成率
            float ratio = 100f / (100 - Mathf.Min(60, TotalSpeedWithAll));
            // Speed scales generator time by 100 / (100 - min(60, speed)). For example, speed 20
            // gives 1.25 and any speed of 60 or more gives 2.5, while a negative speed such as -25
            // slows it to 0.8.
            itemGenerateCD = itemGenerateCD + Time.deltaTime * ratio;
            if (itemGenerateCD > itemGenerateDelta)
            {
                // Subtracting the delta keeps the overflow, but at most one item is created per
                // call even if several deltas have passed.
                itemGenerateCD = itemGenerateCD - itemGenerateDelta;
                int ranGetItemOrder = UnityEngine.Random.Range(1, GenerateItemIdList.Count + 1);
                int newItemId = GenerateItemIdList[ranGetItemOrder - 1];
                // Generated items start at itemGenerateLv with 0 experience and order 0, and
                // hasList has no size limit here.
                hasList.Add(new DataItem(newItemId, itemGenerateLv, 0, 0));
                Debug.Log("side = " + side + ",haslist=" + HasListStr);
            }
        }
    }

    public void UpdateDebuffFade()
    {
        debuffFadeCD = debuffFadeCD + Time.deltaTime;
        if (debuffFadeCD > DebuffFadeDelta)
        {
            debuffFadeCD = debuffFadeCD - DebuffFadeDelta;
            // The hot debuff's hp loss is read and applied before this tick's fade, so it uses the
            // debuff's strength from before the decay. No lower clamp is applied.
            if (HPDropDebuffValue < 0)
            {
                hp = hp + HPDropDebuffValue;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, HPDropDebuffValue.ToString(), 29, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 270, 0), "", 0.5f, false));
            }
            for (int i = 2; i >= 1; i--)
            {
                if (debuff[i - 1].lv > 0)
                {
                    // Each active debuff loses 20% of its ExpMax, scaled by the speed-up bonus.
                    // For example, ExpMax 100 with a bonus of 50 fades RoundToInt(100 * 0.2 * 1.5)
                    // = 30.
                    debuff[i - 1].Fade(Mathf.RoundToInt(debuff[i - 1].ExpMax * 0.2f * (1f + TotalDebuffSpeedUpBonus / 100f)));
                }
            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
    }

    public void UpdateBuffFade()
    {
        // Dividing deltaTime by the multiplier stretches the buff period. For example,
        // BuffTimeMultipleX100 100 makes each tick take two seconds of frame time.
        buffFadeCD = buffFadeCD + Time.deltaTime / (1f + BuffTimeMultipleX100 * 0.01f); // 因数消耗减缓
        if (buffFadeCD > BuffFadeDelta)
        {
            buffFadeCD = buffFadeCD - BuffFadeDelta;
            // Healing from buffs and equipment is applied before the buffs fade, and is clamped to
            // the maximum.
            if (HPRiseBuffValue > 0)
            {
                hp = hp + HPRiseBuffValue;
                if (hp > HPMaxWithEquipment)
                {
                    hp = HPMaxWithEquipment;
                }
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, HPRiseBuffValue.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 150, 270, 0), "", 0.5f, false));
            }
            if (erosionDefence.lv > 0)
            {
                // Erosion protection decays by 20% of its ExpMax per tick, without the debuff
                // speed-up bonus.
                erosionDefence.Fade(Mathf.RoundToInt(erosionDefence.ExpMax * 0.2f));
            }
            // Walks backward so that RemoveAt does not shift entries not yet visited. An entry is
            // dropped if it is already at lv 0, or if this tick's fade takes it to 0.
            for (int i = buff.Count; i >= 1; i--)
            {
                if (buff[i - 1].lv <= 0)
                {
                    buff.RemoveAt(i - 1);
                }
                else
                {
                    buff[i - 1].Fade(Mathf.RoundToInt(buff[i - 1].ExpMax * 0.2f));
                    if (buff[i - 1].lv <= 0)
                    {
                        buff.RemoveAt(i - 1);
                    }
                }

            }
            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
        }
    }

    public void AIEatFood()
    {
        // Eats only below DefaultAIEat percent of maximum hp. For example, a maximum of 200 with
        // 40 eats below 80.
        if (hp < (HPMaxWithEquipment * DefaultAIEat / 100f))
        {
            int orderOfFeed = FirstHasFoodId;
            if (orderOfFeed > 0)
            {
                // The item is applied before it is removed, because RecoverFromFood reads its
                // attributes from the list entry.
                RecoverFromFood(hasList[orderOfFeed - 1], ThrowItemFromType.self);
                hasList.RemoveAt(orderOfFeed - 1);
            }
        }
    }

    public void AICureHotPoison()
    {
        // Uses a potion only while the hot debuff is active, and takes the first carried item with
        // the hot cure attribute.
        if (debuff[0].lv > 0)
        {
            int orderOfPotion = FirstHasHotCurePotionId;
            if (orderOfPotion > 0)
            {
                RecoverFromFood(hasList[orderOfPotion - 1], ThrowItemFromType.self);
                hasList.RemoveAt(orderOfPotion - 1);
            }
        }
    }

    public void AICureColdPoison()
    {
        // Same as AICureHotPoison, for the cold debuff and the cold cure attribute.
        if (debuff[1].lv > 0)
        {
            int orderOfPotion = FirstHasColdCurePotionId;
            if (orderOfPotion > 0)
            {
                RecoverFromFood(hasList[orderOfPotion - 1], ThrowItemFromType.self);
                hasList.RemoveAt(orderOfPotion - 1);
            }
        }
    }

    public void RecoverFromFood(DataItem food, ThrowItemFromType fromType = ThrowItemFromType.self)
    {
        int value = food.GetValueByAttribute(AttributeType.potion_food_recover)[0];
        int cureHot = food.GetValueByAttribute(AttributeType.hot_potion_cure_exp)[0];
        int cureCold = food.GetValueByAttribute(AttributeType.cold_potion_cure_exp)[0];
        int damage = 0;
        // A stone item deals its weapon_atk as damage and wears a random slot from 2 to 5, since
        // Random.Range(2, 6) returns 2 to 5.
        if (food.IsStoneItem)
        {
            // -hp by weapon
            damage = food.GetValueByAttribute(AttributeType.weapon_atk)[0];
            Debug.Log("stone attack!");
            RemoveHP(damage, UnityEngine.Random.Range(2, 6), 0, true, 1f);
        }
        // Erosion protection, buffs and poisons are applied for every item, before the early
        // return, so even an item with no healing or cure still takes effect.
        GetErosionProtect(food);
        GetBuff(food);
        GetPoison(food);
        if (value == 0 && cureHot == 0 && cureCold == 0)
        {
            return;
        }
        // A negative recover value lowers hp here with no lower clamp; only the upper clamp
        // applies.
        hp = hp + value;
        if (hp > HPMaxWithEquipment)
        {
            hp = HPMaxWithEquipment;
        }
        string textHot = "";
        string textCold = "";
        // A cure fades its debuff and shows text only when that debuff is active and the cure
        // amount is positive.
        if (debuff[0].lv > 0 && cureHot > 0)
        {
            textHot = SentenceBank.pack.sentences["abyss_eat_hot_cure_result"].ToString();
            debuff[0].Fade(cureHot);
            // cure hot posion
        }
        if (debuff[1].lv > 0 && cureCold > 0)
        {
            textCold = SentenceBank.pack.sentences["abyss_eat_cold_cure_result"].ToString();
            debuff[1].Fade(cureCold);
            // cure cold posion
        }

        string fromStr = "";
        string valueText = "";
        if (value > 0)
        {
            valueText = "+" + value;
            valueText = SentenceBank.pack.sentences["abyss_eat_hp_result"].ToString().Replace("n", valueText);
        }
        else if (value < 0)
        {
            valueText = value.ToString();
            valueText = SentenceBank.pack.sentences["abyss_eat_hp_result"].ToString().Replace("n", valueText);
        }
        else
        {
            valueText = "";
        }

        // Any fromType other than bag or self leaves the source text empty.
        if (fromType == ThrowItemFromType.bag)
        {
            fromStr = SentenceBank.pack.sentences["abyss_eat_by_bag"].ToString().Replace("$i", food.Name) + ",";
        }
        else if (fromType == ThrowItemFromType.self)
        {
            fromStr = SentenceBank.pack.sentences["abyss_eat_by_self"].ToString().Replace("$i", food.Name) + ",";
        }
        string str = fromStr + " " + valueText + "\n"+ textHot +" "+ textCold;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(135 * side, 180f, 0), "", 0.5f, false));
    }

    public void GetErosionProtect(DataItem thatItem)
    {
        int valueErosion = thatItem.GetValueByAttribute(AttributeType.erosion_add_protect_exp)[0];
        // Adds the item's erosion protection experience to erosionDefence; the amount is passed
        // straight through.
        erosionDefence.Upgrade(valueErosion);
    }
    public void GetBuff(DataItem thatItem)
    {
        // 技能等级
        int valueEatAtkBuff = thatItem.GetValueByAttribute(AttributeType.add_atk_buff_exp)[0];
        // Each positive attribute is handled on its own, so a single item can grant several buffs
        // and also repair equipment.
        int valueFixEquipment = thatItem.GetValueByAttribute(AttributeType.fix_worst_equipment)[0];
        int valueHpGenerateBuff = thatItem.GetValueByAttribute(AttributeType.add_hp_generate_exp)[0];
        int valueAbyssExpBuff = thatItem.GetValueByAttribute(AttributeType.add_abyss_exp_bonus_buff_exp)[0];
        int valueHpMaxBuff = thatItem.GetValueByAttribute(AttributeType.add_hpmax_buff_exp)[0];
        
        if (valueEatAtkBuff > 0)
        {
            AddBuff(AttributeType.add_atk_buff_exp, valueEatAtkBuff); // 加攻击
        }
        if (valueFixEquipment > 0)
        {
            Debug.Log("side = " + side + ",fix value = " + valueFixEquipment);
            FixEquipment(valueFixEquipment); // 强化最低等级装备
        }
        if (valueHpGenerateBuff > 0)
        {
            AddBuff(AttributeType.add_hp_generate_exp, valueHpGenerateBuff); // hp自动生成
        }
        if (valueAbyssExpBuff > 0)
        {
            AddBuff(AttributeType.add_abyss_exp_bonus_buff_exp, valueAbyssExpBuff); // 深渊角经验加持
        }
        if (valueHpMaxBuff > 0)
        {
            AddBuff(AttributeType.add_hpmax_buff_exp, valueHpMaxBuff); // 增加hp最大值buff
        }

    }

    private void AddBuff(AttributeType attributeType, int exp)
    {
        int bOrder = 0;
        // Maps the experience attribute an item carries to the stat attribute the buff item holds,
        // which is how an existing buff of the same kind is found. Unmapped types keep weapon_atk.
        AttributeType findBAttri = AttributeType.weapon_atk; // 性能跟其他item不一样，不能用itemRef的ItemValueId。
        if (attributeType == AttributeType.add_atk_buff_exp)
        {
            findBAttri = AttributeType.weapon_atk; // +5% weapon_atk，这是一种变相解决因为价格不能调整情况下提升性价比的方法。
        }
        else if (attributeType == AttributeType.add_hp_generate_exp)
        {
            findBAttri = AttributeType.hp_add_per_second; // += lv /s
        }
        else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp)
        {
            findBAttri = AttributeType.abyss_exp_bonus; // += +(lv*5)%
        }
        else if (attributeType == AttributeType.add_hpmax_buff_exp)
        {
            findBAttri = AttributeType.cloth_hp_max; // += +(lv*5)%
        }

        // Keeps the last matching buff, because the loop does not stop at the first match.
        for (int i = 1; i <= buff.Count; i++)
        {
            if (buff[i - 1].AttriTypeList.Contains(findBAttri))
            {
                bOrder = i;
            }
        }
        if (bOrder > 0)
        {
            // An existing buff of this kind is upgraded rather than duplicated.
            buff[bOrder - 1].Upgrade(exp);
        }
        else
        {
            int buffId = 0;
            if (attributeType == AttributeType.add_atk_buff_exp)
            {
                buffId = 85;
            }
            else if (attributeType == AttributeType.add_hp_generate_exp)
            {
                buffId = 86;
            }
            else if (attributeType == AttributeType.add_abyss_exp_bonus_buff_exp)
            {
                buffId = 87;
            }
            else if (attributeType == AttributeType.add_hpmax_buff_exp)
            {
                buffId = 88; // hp max buff
            }
            // A new buff starts at lv 1 and is then upgraded by exp - 5. An attribute type not
            // listed above leaves buffId at 0.
            buff.Add(new DataItem(buffId, 1, 0, 0));
            buff[buff.Count - 1].Upgrade(exp - 5);

            // Removing index 0 drops the oldest buff, so the one just appended always survives and
            // the list stays at three.
            if (buff.Count > 3)
            {
                buff.RemoveAt(0);
            }
        }
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBuffsIcon);
    }

    private void FixEquipment(int value)
    {
        // The repair goes to the lowest-level eligible slot; when no slot qualifies, nothing
        // happens.
        int equipOrderId = GetMinLevelEquipId;
        if (equipOrderId > 0)
        {
            int lvOld = equip[equipOrderId - 1].lv;
            equip[equipOrderId - 1].Upgrade(value);
            int lvNew = equip[equipOrderId - 1].lv;
            // Text is shown only when the upgrade actually raised the level; experience gained
            // without a level-up is silent.
            if (lvNew > lvOld)
            {
                string equipName = equip[equipOrderId - 1].Name;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_fix_up"].ToString().Replace("$e",equipName).Replace("$n", lvNew.ToString()), 26, new Color(0.7f, 0.2f, 0.2f), new Vector3(150 * side, 180f, 0), "", 0.5f, false));
            }
        }
    }

    public int GetMinLevelEquipId
    {
        get
        {
            // Candidates are existing slots at or below the bag's normal maximum level, packed as
            // (slot, lv, exp). The lowest lv wins, then the lowest exp, and a full tie keeps the
            // earlier slot. For example, slot 2 at lv 3 exp 10 and slot 4 at lv 3 exp 5 give 4.
            List<Vector3Int> arr = new List<Vector3Int>();
            for (int i = 1; i <= 5; i++)
            {
                if (ExistEquip(i) && equip[i - 1].lv <= GameSlot.dataBag.NormalItemMaxLevel)
                {
                    arr.Add(new Vector3Int(i, equip[i - 1].lv, equip[i - 1].exp));
                }
            }
            if (arr.Count > 0)
            {
                int order = 1;
                for (int i = 2; i <= arr.Count; i++)
                {
                    if (arr[i - 1].y < arr[order - 1].y)
                    {
                        order = i;
                    }
                    else if (arr[i - 1].y == arr[order - 1].y)
                    {
                        if (arr[i - 1].z < arr[order - 1].z)
                        {
                            order = i;
                        }
                    }
                }
                return arr[order - 1].x;
            }
            return 0;
        }
    }


    public void GetPoison(DataItem thatItem)
    {
        // 技能等级
        int valueHotPoison = thatItem.GetValueByAttribute(AttributeType.hot_poison_lv)[0];
        int valueColdPoison = thatItem.GetValueByAttribute(AttributeType.cold_poison_lv)[0];
        int valueErosionPoison = thatItem.GetValueByAttribute(AttributeType.erosion_poison_exp)[0];
        int valueHotPoisonExp = thatItem.GetValueByAttribute(AttributeType.add_hot_exp_per_attack)[0];
        int valueColdPoisonExp = thatItem.GetValueByAttribute(AttributeType.add_cold_exp_per_attack)[0];

        // Each of the five poison attributes is passed on; the overload ignores values of zero or
        // below.
        GetPoison(AttributeType.hot_poison_lv, valueHotPoison);
        GetPoison(AttributeType.cold_poison_lv, valueColdPoison);
        GetPoison(AttributeType.erosion_poison_exp, valueErosionPoison);
        GetPoison(AttributeType.add_hot_exp_per_attack, valueHotPoisonExp);
        GetPoison(AttributeType.add_cold_exp_per_attack, valueColdPoisonExp);
    }

    public void GetPoison(AttributeType poisonType, int attackLvOrValue)
    {
        if (attackLvOrValue <= 0)
        {
            return;
        }
        // The slot that erosion would hit, from 2 to 5, is chosen up front even for poison types
        // that never use it.
        int equipPosition = UnityEngine.Random.Range(2, 6);
        
        int poisonLv = PoisonAverageDefenceLv(poisonType);
        int poisonLvExp = 0;

        int poisonExp = 0;

        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv)
        {
            // For hot and cold levels, both attack and defence levels are converted through
            // expNeedSum, so attackLvOrValue must be a valid level index from 1 upward.
            poisonExp = MapDataLib.mdItemLib.expNeedSum[attackLvOrValue - 1];
        }
        else
        {
            poisonExp = attackLvOrValue;
        }
        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv)
        {
            poisonLvExp = poisonLv > 0 ? MapDataLib.mdItemLib.expNeedSum[poisonLv - 1] : 0;
        }


        if (poisonType == AttributeType.erosion_poison_exp)
        {
            // Erosion subtracts the cumulative experience at erosionDefence's level; per-attack
            // poison types subtract nothing, so their value passes through in full.
            poisonLvExp = erosionDefence.lv > 0 ? MapDataLib.mdItemLib.expNeedSum[erosionDefence.lv - 1] : 0;
        }

        int poisonExtraExp = poisonExp - poisonLvExp;
        int tempLv = MapDataLib.mdItemLib.GetLvByProgress(poisonExtraExp) - 1;

        // Hot and cold levels are finally decided by level difference. For example, attack 5
        // against average defence 2 gives tempLv 3 and expNeedSum[2] as the experience; equal or
        // higher defence gives 0 and no effect.
        if (poisonType == AttributeType.hot_poison_lv || poisonType == AttributeType.cold_poison_lv)
        {
            tempLv = attackLvOrValue - poisonLv;
            poisonExtraExp = tempLv > 0 ? MapDataLib.mdItemLib.expNeedSum[tempLv - 1] : 0;
        }

        if (poisonExtraExp > 0)
        {

            if (poisonType == AttributeType.hot_poison_lv)
            {
                // For side -1 with fewer than 16 bag items, the poison goes into the bag as item
                // 14 at tempLv and that cell is protected, instead of raising debuff[0].
                if (GameSlot.dataBag.item.Count < 16 && side == -1)
                {
                    int newOrder = GameSlot.dataBag.AddNewItem(14, tempLv);
                    string str = SentenceBank.pack.sentences["abyss_bag_absorb_hot"].ToString();
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0), "", 0.5f, false));
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { newOrder, 1 });
                }
                else
                {
                    debuff[0].Upgrade(poisonExtraExp);
                }
            }
            else if (poisonType == AttributeType.cold_poison_lv)
            {
                if (GameSlot.dataBag.item.Count < 16 && side == -1)
                {
                    int newOrder = GameSlot.dataBag.AddNewItem(15, tempLv);
                    string str = SentenceBank.pack.sentences["abyss_bag_absorb_cold"].ToString();
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0), "", 0.5f, false));
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { newOrder, 1 });
                }
                else
                {
                    debuff[1].Upgrade(poisonExtraExp);
                }
            }
            else if (poisonType == AttributeType.add_hot_exp_per_attack)
            {
                debuff[0].Upgrade(poisonExtraExp);
            }
            else if (poisonType == AttributeType.add_cold_exp_per_attack)
            {
                debuff[1].Upgrade(poisonExtraExp);
            }
            else if (poisonType == AttributeType.erosion_poison_exp)
            {
                // When the chosen slot has lv 0, erosion becomes direct hp damage equal to item
                // 16's throw attack at tempLv, with no equipment fade.
                if (equip[equipPosition - 1].lv == 0)
                {
                    Debug.Log("side = " + side + "直接腐蚀伤害");
                    RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(16, tempLv), 0, 0, false);
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_erosion_damage"].ToString(), 28, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 180, 0), "", 0.5f, false));
                }
                else
                {
                    Debug.Log("side = " + side + ",erosion = " + poisonExtraExp);
                    // Otherwise the slot loses the extra experience. If that destroys it on side
                    // -1 and the bag has room, item 16 at tempLv is added to the bag and its cell
                    // is protected.
                    equip[equipPosition - 1].Fade(poisonExtraExp); // 腐败
                    if (equip[equipPosition - 1].lv == 0 && GameSlot.dataBag.item.Count < 16 && side == -1)
                    {
                        int newOrder = GameSlot.dataBag.AddNewItem(16, tempLv);
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { newOrder, 1 });
                        string str = SentenceBank.pack.sentences["abyss_erosion_equip_put_in"].ToString();
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "", 0.5f, false));
                    }
                }
            }


        }
    }

    public void UseArrow()
    {

    }


    public void EquipFade(EquipType position, int erosionValue = 0, float pctMultiple = 1f)
    {
        if (ExistEquip((int)position))
        {
            float expDelta = 0f;
            // expDelta is the fraction of the item's ExpMax removed per hit; a negative value
            // makes the item gain experience instead. The weapon uses 0 (never fades), -1.25, 5
            // for erosion weapons and 0.1 otherwise.
            if (position == EquipType.hand)
            {
                if (equip[0].AttriTypeList.Contains(AttributeType.never_fade))
                {
                    // 无限耐久
                    expDelta = 0f;
                }
                else if (equip[0].AttriTypeList.Contains(AttributeType.evolve_equip))
                {
                    expDelta = -1.25f; // 弓箭的损耗加剧
                }
                else if (equip[0].AttriTypeList.Contains(AttributeType.add_erosion_per_attack))
                {
                    expDelta = 5f;
                }
                else
                {
                    expDelta = 0.1f;
                }
            }
            else
            {
                if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.never_fade))
                {
                    // 无限耐久
                    expDelta = 0f;
                }
                else if (equip[(int)position - 1].AttriTypeList.Contains(AttributeType.evolve_equip))
                {
                    // An evolving non-weapon item gets a max(0, 50 - BasicEvade) percent chance to
                    // trigger EquipEvolveWhileEvade and skip any loss. For example, base evade 20
                    // gives a 30% chance.
                    int basicEvadeReduce = Mathf.Max(0, 50 - BasicEvade);
                    if (UnityEngine.Random.Range(1, 101) <= basicEvadeReduce)
                    {
                        EquipEvolveWhileEvade();
                        return;
                    }
                    // 进化也许发生在任何容器，衣服除外
                    expDelta = -8f; // 添加进化继承诅咒的减损
                }
                else
                {
                    expDelta = 0.5f;
                }
            }

            // Growth stops once the item is at the bag's evolve cap; wear still applies at the
            // cap.
            if (expDelta < 0 && equip[(int)position - 1].lv >= GameSlot.dataBag.EvolveMaxLevel)
            {
                return;
            }

            // 对可消耗物品的事件倍率增减
            expDelta *= pctMultiple;

            int lvOld = equip[(int)position - 1].lv;

            // Experience removed is the scaled fraction of ExpMax plus the flat erosion value. For
            // example, ExpMax 200, delta 0.1 and erosion 3 remove 23. The sign of this sum chooses
            // between wear and growth.
            int expNeed = Mathf.RoundToInt(equip[(int)position - 1].ExpMax * expDelta) + erosionValue;

            equip[(int)position - 1].exp -= expNeed;
            if (expNeed >= 0)
            {
                // Each time exp goes negative, the level drops and the ExpMax read after the
                // decrement is added back, until exp is non-negative or the level falls below 1.
                while (equip[(int)position - 1].exp < 0)
                {
                    equip[(int)position - 1].lv--;
                    if (equip[(int)position - 1].lv < 1)
                    {
                        break;
                    }
                    equip[(int)position - 1].exp += equip[(int)position - 1].ExpMax;
                }
                // 如果经验条归零继续扣，已经掉级的物品就毁坏了。
                if (equip[(int)position - 1].lv < 1)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_destory"].ToString().Replace("$e", equip[(int)position - 1].Name), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f, false));
                    DeleteEquip((int)position);
                }
                else if (equip[(int)position - 1].lv < lvOld)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_down"].ToString().Replace("$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f, false));
                }
            }
            else
            {
                // 可消耗道具直接使用时的进化
                // 如果要升级
                while (equip[(int)position - 1].exp >= equip[(int)position - 1].ExpMax)
                {
                    equip[(int)position - 1].exp -= equip[(int)position - 1].ExpMax;
                    equip[(int)position - 1].lv++;
                    if (equip[(int)position - 1].lv >= GameSlot.dataBag.EvolveMaxLevel)
                    {
                        equip[(int)position - 1].lv = GameSlot.dataBag.EvolveMaxLevel;
                        equip[(int)position - 1].exp = 0;
                        break;
                    }
                }


                if (equip[(int)position - 1].lv > lvOld)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_lv_up"].ToString().Replace("$e", equip[(int)position - 1].Name).Replace("$n", equip[(int)position - 1].lv.ToString()), 21, new Color(0.7f, 0.2f, 0.2f), new Vector3(side * 135, 240, 0), "", 0.5f, false));

                }
            }

        }
    }

    public void EquipEvolveWhileEvade()
    {
        // Every evolving item in slots 2 to 5 gains two levels at once, capped at the evolve cap;
        // exp is left as it was.
        for (int i = 2; i <= 5; i++)
        {
            if (ExistEquip(i) && equip[i - 1].AttriTypeList.Contains(AttributeType.evolve_equip))
            {
                equip[i - 1].lv += 2; // 闪避成功直接升级
                if (equip[i - 1].lv > GameSlot.dataBag.EvolveMaxLevel)
                {
                    equip[i - 1].lv = GameSlot.dataBag.EvolveMaxLevel;
                }
            }
        }
    }

    public void UpdatePoisonEquip()
    {
        poisonEquipCD = poisonEquipCD + Time.deltaTime;
        // Once per PoisonEquipDelta, worn items feed their hot and cold poison experience straight
        // into the debuffs, without the defence reduction that GetPoison applies.
        if (poisonEquipCD > PoisonEquipDelta)
        {
            poisonEquipCD = poisonEquipCD - PoisonEquipDelta;

            // 装备衍生衣服蕴含的毒药
            if (TotalHotPoisonEquipAddExp > 0)
            {
                debuff[0].Upgrade(TotalHotPoisonEquipAddExp);
            }
            if (TotalColdPoisonEquipAddExp > 0)
            {
                debuff[1].Upgrade(TotalColdPoisonEquipAddExp);
            }
        }
    }
    public List<DataItem> GetDropList(DropItemType dType, int heroAddRate = 0)
    {
        List<DataItem> list = new List<DataItem>();
        List<int> rateList = new List<int>();
        int addedRate = 0;
        // A steal uses the stage's steal rates and starts the 30-second stolen timer; a drop uses
        // the drop rates. The hero's rate and the bag-wide rate are added to each roll.
        if (dType == DropItemType.steal)
        {
            rateList = GameSlot.dataBag.CurrentAbyssStage.stealRate;
            beStolenCDTime = stoleCD;
            addedRate = heroAddRate + GameSlot.dataBag.TotalAddStealRate;
        }
        else
        {
            rateList = GameSlot.dataBag.CurrentAbyssStage.dropRate;
            addedRate = heroAddRate + GameSlot.dataBag.TotalAddDropRate;
        }
        Debug.Log("addrate = " + addedRate);
        // Entries 0 to 4 of the rate list are per-slot percentages. Each dropped item is copied
        // into the result before its slot is cleared, and a steal stops after its first success.
        for (int i = 1; i <= equip.Length; i++)
        {
            if (ExistEquip(i) && UnityEngine.Random.Range(1, 101) <= rateList[i - 1] + addedRate)
            {
                list.Add(new DataItem(equip[i - 1]));
                DeleteEquip(i);
                if (dType == DropItemType.steal)
                {
                    return list;
                }
            }
        }
        // Every carried item rolls against entry 5 of the rate list. The loop runs backward so
        // that RemoveAt does not shift unvisited entries. If the list has no entry 5, the index
        // throws, the exception is caught and logged, and no carried item drops.
        for (int i = hasList.Count; i >= 1; i--)
        {
            int ranNum = UnityEngine.Random.Range(1, 101);
            try
            {
                if (ranNum <= rateList[5] + addedRate)
                {
                    list.Add(new DataItem(hasList[i - 1]));
                    hasList.RemoveAt(i - 1);
                    if (dType == DropItemType.steal)
                    {
                        return list;
                    }
                }
            }
            catch
            {
                Debug.Log("i=" + i);
            }
        }
        return list;
    }
    /// <summary>
    /// Seconds between UpdatePoisonEquip ticks; it is not saved with DataStr.
    /// </summary>
    public const int PoisonEquipDelta = 1;
    public float poisonEquipCD = 0f;

    /// <summary>
    /// Value given to beStolenCDTime each time GetDropList performs a steal.
    /// </summary>
    public const float stoleCD = 30f;
    /// <summary>
    /// Zeroed by the full constructor. UpdateStolenCD counts it down with no floor, so it keeps
    /// decreasing below zero.
    /// </summary>
    public float beStolenCDTime = 0f;

    public void UpdateStolenCD()
    {
        beStolenCDTime -= Time.deltaTime;
    }

    public bool isToMoveAway = false;
}
