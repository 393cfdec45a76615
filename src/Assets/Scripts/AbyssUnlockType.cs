//深渊角色解锁条件：值来自地图数据unlockCase的第一个数
public enum AbyssUnlockType
{
    /// <summary>
    /// Numbers come from map data, so renumbering a member breaks existing data.
    /// </summary>
    none = 0, no = 1, completeSurvey = 2, gameCompletePct = 3, normalEndingGot = 4, eggEndingGot = 5, bigEndingGot = 6,
    totalPlayTime = 7, abyssTime = 8, abyssRecordStage = 9, beatTheMonsterTimes = 10, hasBoughtByCoin = 11
}
