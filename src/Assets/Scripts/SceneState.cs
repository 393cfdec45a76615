//场景状态：界面当前处于哪一个面板
public enum SceneState
{
    /// <summary>
    /// Values are implicit and counted from loading = 0 in this order. Inserting a name shifts the
    /// value of every later member.
    /// </summary>
    loading, loadingFailed, title, title_modeList, title_other_function, title_authorInfo, title_thankAuthor, title_loadlist,
    transing, playing, playing_chapter, playing_story, playing_infopanel, playing_pause, playing_savelist, playing_loadlist, playing_historySentences,
    /// <summary>
    /// Names are grouped by prefix only for reading. Their numbers still follow this single running
    /// order.
    /// </summary>
    endinglist, endinglist_moreinfo, survey, positive_main, positive_forum_pause, positive_QQGroup_pause,
    abyss_transing, abyss_choose, abyss_choose_ui_setting, abyss_hero_choosed, abyss_hero_info_check, abyss_start_count_down, abyss_fight_ui_setting,
    abyss_shop_buy, abyss_shop_sell, abyss_layout_save, abyss_layout_load, abyss_ranking_list, abyss_ranking_list_help, abyss_ranking_list_outside
}
