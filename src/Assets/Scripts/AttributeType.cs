//物品属性：值与地图数据itemTable第4列、attriLib的id一致
public enum AttributeType
{
    /// <summary>
    /// Numbers must equal the itemTable column 4 values and attriLib ids. They run 1 to 52 with no
    /// gaps, so inserting a member shifts every later id.
    /// </summary>
    potion_food_recover = 1, add_hp_generate_exp = 2, hot_potion_cure_exp = 3, cold_potion_cure_exp = 4, erosion_add_protect_exp = 5, fix_worst_equipment = 6,
    add_atk_buff_exp = 7, add_abyss_exp_bonus_buff_exp = 8, add_hpmax_buff_exp = 9,
    hot_poison_lv = 10, cold_poison_lv = 11, erosion_poison_exp = 12,
    stone = 13, jewel = 14, trap = 15,
    add_steal_rate = 16, add_drop_rate = 17, add_abyss_wait_time = 18, add_shop_rate = 19,
    abyss_port_up = 20, abyss_port_down = 21, arrow_atk = 22,
    add_hot_exp_per_attack = 23, add_cold_exp_per_attack = 24, add_hot_exp_from_cloth_perXsec = 25, add_cold_exp_from_cloth_perXsec = 26,
    forgeAtk = 27, autoAtk = 28, autoAtk2 = 29, other = 30, energyPct = 31, dissolvePct = 32, ExpPct = 33,
    generatePotion = 34, copyItem = 35, attack_unit_atk_value = 36, attack_target_unit_atk_value = 37,
    cloth_hp_max = 38, weapon_atk = 39, speed = 40, hp_add_per_second = 41, defence = 42, evade = 43,
    add_erosion_per_attack = 44, abyss_exp_bonus = 45, suck_blood_pml = 46, reflect_demage_pml = 47,
    protect_from_hot = 48, protect_from_cold = 49, fast_debuff_fade = 50, never_fade = 51, evolve_equip = 52
}
