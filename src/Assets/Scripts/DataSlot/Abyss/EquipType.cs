//装备位置：值减1为equip数组的下标（1武器，2头，3身，4腿，5脚）
public enum EquipType
{
    /// <summary>
    /// By the minus-one rule, hand maps to equip index 0.
    /// </summary>
    hand = 1
}
