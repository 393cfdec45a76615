//系统指令：值来自剧情文件和面板按钮，0为无指令；名字由GetSystemFunctionTypeByStr查找
public enum SystemFunctionType
{
    /// <summary>
    /// none is 0, the value of any unset field of this type.
    /// </summary>
    none = 0,
    /// <summary>
    /// The numbers are written out, so reordering the members keeps the values that story files and
    /// buttons refer to.
    /// </summary>
    clearSlot = 1, updateBagValues = 2, autoDissolveUntilTargetLevel = 3, autoDissolveUntileTargetLevel_instantly = 4, forceUpdateAllItemIcon = 5,
    updateItemPanel = 6, updateSlotBrief = 7, advancedCrystalDissolveWarning = 8, forge = 9, confirmThrowItem = 10,
    cellCoverProtect = 11, abyssMonsterDropAfterTake = 12, showPlayingUIItemAndMission = 13, hidePlayingUIItemAndMission = 14, clearAllBubble = 15,
    closeInfoPanel = 16, skipStory = 17, fromPlayingToEndingList = 18, startNewAbyssGame = 19, abyssNextStage = 20,
    GetResultAndExitAbyss = 21, PauseAbyssAndReturnTitle = 22, UpdateAbyssBasicValue = 23, AbyssNextMonster = 24, UpdateAbyssSettingText = 25,
    StartNewAbyssGameWithLevelOne = 26, GiveUpAndExitAbyss = 27, EnterAbyssModeChooseList = 28, StartSurvey = 29, ContinueAbyssGame = 30,
    EnterAbyssModeChooseList2 = 31, PayToRefreshShopItems = 32, UpdateAbyssBuffsIcon = 33, restartAbyss = 34, recoverToBasicItem = 35,
    recoverToCrystal = 36, timelineIconChange = 37, showSpiritComputerScreenAnimation = 38, recoverMindAni_1 = 39, recoverMindAni_2 = 40,
    stopChangeAni_1 = 41, removeExitSpeedSkipCurtain = 42, removeExitSpeedSkipCurtain2 = 43, stopChangeAni_2 = 44, openLoadMenuInTitle = 45,
    link_to_abyss_secret_club = 46, saveSlot = 47, loadSlot = 48, saveLayout = 49, loadLayout = 50,
    /// <summary>
    /// The numbers jump from 53 to 61. A cast from 54 to 60 yields a value with no name.
    /// </summary>
    StartGameFromKnot = 51, StartGameFromKnotAtSwitchMission = 52, jumpToSentence = 53,
    /// <summary>
    /// The positive_ functions form their own block, starting at 61.
    /// </summary>
    positive_open_panel = 61, positive_add_coin_daily_kind = 62, positive_add_coin_daily_up = 63, positive_add_coin_daily_health = 64,
    positive_add_coin_forum = 65, positive_add_coin_QQGroup = 66, positive_cost_to_upgrade_hero_max_lv = 67, positive_exit_forum = 68, positive_exit_QQGroup = 69
}
