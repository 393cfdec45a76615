/*
 * Runs the abyss mode screens: it asks whether to give up or pause a run, hands out experience and
 * leaves, opens and closes the ranking list, hero info and shop panels with timed scale tweens,
 * and handles stealing, drops and unequipping. It also changes the saved alert settings, saves or
 * loads start layouts by slot, and edits each hero's fight layout in edit mode. Most methods read
 * and write the shared GameSlot.dataBag and GameStatus.CurrentSceneState, and the state one method
 * sets is what the next public method checks before it acts. Tweens are started by name, and most
 * callers first stop the matching open and close coroutines so two of them never scale the same
 * panel at once.
 */
using System.Collections;  //IEnumerator使用需要引用这个库。
using System.Collections.Generic;  //List<T>使用需要引用这个库。
using UnityEngine;
using UnityEngine.UI;  //UI类组件使用需要引用这个库。

/// <summary>
/// 管理游戏中的系统功能执行部分，此为子功能列表，包含深渊模式相关功能。
/// </summary>
public partial class COPanelList:MonoBehaviour
{
    /// <summary>
    /// 弹出询问框是否放弃（深渊）。
    /// </summary>
    public void TryGiveUpAndExitAbyss()
    {
        // The box offers two choices, pausing (PauseAbyssAndReturnTitle) or giving up. The give-up
        // label adds the experience earned so far in brackets, for example "(120)", which is the
        // amount GiveUpToExitAbyss then awards.
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_give_up_title"].ToString(), SentenceBank.pack.sentences["abyss_give_up_pause"].ToString(), SystemFunctionType.PauseAbyssAndReturnTitle, SentenceBank.pack.sentences["abyss_give_up_give_up"].ToString() + "(" + GameSlot.dataBag.currentExpGot + ")",SystemFunctionType.GiveUpAndExitAbyss));
    }

    /// <summary>
    /// 从深渊中的屏幕中退出并获得经验。
    /// </summary>
    private void GiveUpToExitAbyss()
    {
        // Reads the run's experience before anything else so the amount awarded is the amount the
        // message box showed.
        int exp1 = GameSlot.dataBag.currentExpGot;
        GameSlot.AddAbyssHeroExp(GameSlot.dataBag.hero.id, exp1);
        // Makes the abyss choice list visible again, and refreshes the ranking texts so the list
        // shows data that includes this run.
        abyss_chooseList_panel.transform.localScale = Vector3.one;
        UpdateAbyssRankinglistTexts();

        // Both pause coroutines are stopped before the exit one restarts, so a half-finished pause
        // or exit tween cannot keep scaling panels against the new one.
        StopCoroutine("PausePlayingInAbyssCR");
        StopCoroutine("ExitPausePlayingInAbyssCR");
        StartCoroutine("ExitPausePlayingInAbyssCR");

        // The key ends in -1, the same slot number PauseAbyssAndReturnTitle passes to
        // GameSlot.SaveSlot. Deleting it means giving up leaves no paused run to resume.
        PlayerPrefs.DeleteKey("ProgressSlotStr3_-1");
        ExitAbyssAfterSaved();
    }

    /// <summary>
    /// 从游戏中的画面到深渊难度选择。用于按钮调整状态后开启协程。
    /// </summary>
    /// <returns></returns>
    private IEnumerator FromPlayingToAbyssRankinglist()
    {
        //界面切换时遮幕。
        StopCoroutine("CurtainInOut"); StartCoroutine("CurtainInOut", 2); //从全黑到全透明。

        // Since t grows by twice the frame time, the loop waits about half a second while the
        // curtain fades. The screen swap below happens behind that fade.
        for (float t = 0f; t <= 1f; t += Time.deltaTime * 2)
        {
            //以下为本协程主体：
            //正常情况下无需再进行什么操作。

            //以上为本协程主体。

            yield return null;
        }
        // Hides the playing screen and switches the music page only after the wait.
        playing.transform.localScale = Vector3.zero;
        GameSound.NewMusicPage(1);

        // The flag is cleared last, once the transition has finished.
        GameSlot.isSystemOrderFunctionOn = false;

    }

    /// <summary>
    /// 更新深渊难度排行榜文本。系统函数。
    /// </summary>
    private void UpdateAbyssRankinglistTexts()
    {
        // Copies the four ready-made ranking strings (order, name, stage, time) from GameSlot into
        // the four columns. Each column is a single text built elsewhere.
        abyss_rankinglist_order_list_text.text = GameSlot.AbyssRankingOrderListStr;
        abyss_rankinglist_name_list_text.text = GameSlot.AbyssRankingNameListStr;
        abyss_rankinglist_stage_list_text.text = GameSlot.AbyssRankingStageListStr;
        abyss_rankinglist_time_list_text.text = GameSlot.AbyssRankingTimeListStr;
    }

    /// <summary>
    /// （在深渊难度排行榜）开启设置页（页面切换）。
    /// </summary>
    public void OpenAbyssRankingList()
    {
        //系统状态无效量判定。
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            // Texts are refreshed before the panel starts to grow, so it never shows stale rows
            // while opening.
            UpdateAbyssRankinglistTexts();

            //开启设置页面状态。
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;

            //开启协程（内部包括关闭和开启设置页面）。
            StopCoroutine("CloseAbyssRankingListCR");
            // Opening from the abyss choice screen sets abyss_ranking_list. CloseAbyssRankingList
            // reads that state to know it must return here.
            StopCoroutine("OpenAbyssRankingListCR");
            StartCoroutine("OpenAbyssRankingListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            // Opening from the title mode list uses the separate state abyss_ranking_list_outside,
            // so closing returns to the title instead of the choice screen. In any other state the
            // call does nothing.
            UpdateAbyssRankinglistTexts();

            //开启设置页面状态。
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list_outside;

            //开启协程（内部包括关闭和开启设置页面）。
            StopCoroutine("CloseAbyssRankingListCR");
            StopCoroutine("OpenAbyssRankingListCR");
            StartCoroutine("OpenAbyssRankingListCR");
        }
    }

    /// <summary>
    /// 开启（深渊难度排行榜）设置页（补间动画）。
    /// </summary>
    /// <returns>返回值。</returns>
    private IEnumerator OpenAbyssRankingListCR()
    {
        // Starts from zero scale. Each frame moves a share min(1, 15*dt) of the remaining gap
        // toward full size. At 60 fps that share is about 0.25, so after the roughly 30 frames in
        // 0.5 s only about 0.75^30 (about 0.0002) of the gap remains.
        abyss_rankinglist_panel.transform.localScale = Vector3.zero;
        //补间动画计时器。
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            abyss_rankinglist_panel.transform.localScale = Vector3.Lerp(abyss_rankinglist_panel.transform.localScale, Vector3.one, Mathf.Min(1, 15f * Time.deltaTime));
            //以上为本协程主体。

            yield return null;
        }

        // Snaps to exactly one, because the frame-rate-dependent easing only gets close.
        abyss_rankinglist_panel.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// （在深渊难度排行榜）关闭设置页（页面切换）。绑定到退出键。
    /// </summary>
    public void CloseAbyssRankingList()
    {
        //系统状态无效量判定。
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            //关闭设置页面状态。
            GameStatus.CurrentSceneState = SceneState.abyss_choose;

            // Returning inside the abyss puts the choice list back at the origin at full size, so
            // it is visible under the closing ranking panel.
            abyss_chooseList_panel.transform.localPosition = Vector3.zero;
            abyss_chooseList_panel.transform.localScale = Vector3.one;

            //开启协程（内部包括关闭和开启设置页面）。
            StopCoroutine("OpenAbyssRankingListCR");
            // The open tween is stopped first so it cannot keep growing the panel while it
            // shrinks.
            StopCoroutine("CloseAbyssRankingListCR");
            StartCoroutine("CloseAbyssRankingListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_outside)
        {
            //关闭设置页面状态。
            GameStatus.CurrentSceneState = SceneState.title_modeList;

            // Returning to the title keeps the choice list at zero scale, because the title mode
            // list is shown instead.
            abyss_chooseList_panel.transform.localPosition = Vector3.zero;
            abyss_chooseList_panel.transform.localScale = Vector3.zero;

            //开启协程（内部包括关闭和开启设置页面）。
            StopCoroutine("OpenAbyssRankingListCR");
            StopCoroutine("CloseAbyssRankingListCR");
            StartCoroutine("CloseAbyssRankingListCR");
        }
    }

    /// <summary>
    /// 关闭（深渊难度排行榜）设置页（补间动画）。
    /// </summary>
    /// <returns></returns>
    private IEnumerator CloseAbyssRankingListCR()
    {
        // Unlike the opening easing, this shrink is linear: scale is 1 - 2t, so at t = 0.25 s the
        // panel is at half size. Because t never passes 0.5 inside the loop, the scale never goes
        // below zero.
        abyss_rankinglist_panel.transform.localScale = Vector3.one;
        //补间动画计时器。
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            abyss_rankinglist_panel.transform.localScale = new Vector3(1 - t * 2f, 1 - t * 2f, 1);
            //以上为本协程主体。

            yield return null;
        }
        // Forces zero scale, since the last frame usually stops just short of 0.5 s.
        abyss_rankinglist_panel.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 由深渊内部界面回到标题界面的方法而放弃。需要弹出消息框确认。
    /// </summary>
    private void PauseAbyssAndReturnTitle()
    {
        //精英怪不存在的状态下，保存退出。
        if (GameSlot.dataBag.monsterWaitCD > 0.1f)
        {
            // Saving to slot -1 is allowed only while monsterWaitCD is above 0.1.
            // AbyssSkipWaitMonster sets it to exactly 0.1, so once the wait is skipped this branch
            // is refused and the fight message below is shown.
            GameSlot.SaveSlot(-1);
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");
            // The exit coroutine is restarted after both pause coroutines are stopped, as in
            // GiveUpToExitAbyss. Unlike that method, the run data stays saved.
            StartCoroutine("ExitPausePlayingInAbyssCR");

            //关闭英雄面板。
            StartCoroutine("CloseInfoPanelCR");

            //页面转场到标题界面。
            abyss_chooseList_panel.transform.localScale = Vector3.zero;
            // Hides both abyss panels, then moves the menu button and the other-function panel to
            // their title positions before the transition to the title starts.
            abyss_rankinglist_panel.transform.localScale = Vector3.zero;
            //面板方向切换到菜单。
            btn_otherModeList.transform.localPosition = catShowPosition;
            panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;
            // Stopped before restarting, so a repeated call does not run two title transitions at
            // once.
            StopCoroutine("FromPlayingToTitleIn");
            StartCoroutine("FromPlayingToTitleIn");
        }
        else
        {
            // Shown when the wait time has reached 0.1 or less. Nothing is saved and the run goes
            // on.
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_can_not_save_in_fight_title"].ToString(), SentenceBank.pack.sentences["abyss_can_not_save_in_fight_desc"].ToString(), SystemFunctionType.none, false));
        }
    }

    /// <summary>
    /// 略过精英怪剩余CD时间。
    /// </summary>
    public void AbyssSkipWaitMonster()
    {
        // Sets the wait to 0.1 rather than zero. That value is not <= 0, so AbyssStealEnemy still
        // waits. It is also not > 0.1, so PauseAbyssAndReturnTitle refuses to save from here on.
        GameSlot.dataBag.monsterWaitCD = 0.1f;
    }

    /// <summary>
    /// 盗窃精英怪/进行战斗。
    /// </summary>
    public void AbyssStealEnemy()  //盗窃敌人
    {
        //处于可行动时：
        if (GameSlot.dataBag.monsterWaitCD <= 0)
        {
            // Logs the monster's HasListStr for debugging.
            Debug.Log(GameSlot.dataBag.monster.HasListStr);
            // Checks run in order: the monster's own steal cooldown first, then a full bag, and
            // only then the steal roll. Any other value of monsterWaitCD above zero ignores the
            // tap.
            if (GameSlot.dataBag.monster.beStolenCDTime > 0f)  //CD中
            {
                // Shows the remaining cooldown rounded up in place of "$s", so 2.3 s reads as 3.
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet((SentenceBank.pack.sentences["abyss_steal_has_steal2"].ToString()).Replace("$s", Mathf.CeilToInt(GameSlot.dataBag.monster.beStolenCDTime).ToString()), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "stealCD", 0.5f, true));
                // Returns at once, so neither the bag check nor the roll runs while the cooldown
                // is active.
                return;
            }
            else if (GameSlot.dataBag.item.Count == 16)   //如果背包满了
            {
                // The bag holds at most 16 items. When it is full, the roll is skipped so a stolen
                // item is not lost.
                string str1 = SentenceBank.pack.sentences["bag_has_full"].ToString();
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            }
            else
            {
                // Rolls the steal list using the hero's BasicStealRate. Only the first entry of
                // the result is used below.
                List<DataItem> stealItem = GameSlot.dataBag.monster.GetDropList(DropItemType.steal,GameSlot.dataBag.hero.BasicStealRate);
                // Called before the result is checked, so it runs on failure as well as on
                // success.
                GameSlot.dataBag.FadeStealScroll();
                if (stealItem.Count == 0)  //获得了空的掉落列表
                {
                    string str1 = SentenceBank.pack.sentences["abyss_steal_fail"].ToString();
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                }
                else
                {
                    // Adds only stealItem[0] with its id, level and experience. Any further
                    // entries in the list are dropped.
                    GameSlot.dataBag.AddNewItem(stealItem[0].id, stealItem[0].lv, stealItem[0].exp);
                    string str1 = (SentenceBank.pack.sentences["abyss_steal_success"].ToString()).Replace("n", stealItem[0].Name);
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                }
            }
        }
    }

    /// <summary>
    /// 深渊掉落物品，一次性获得所有掉落物品。
    /// </summary>
    private void AbyssDropItem()
    {
        // Rolls the drop list with the hero's BasicDropRate, and calls FadeDropScroll whether or
        // not anything dropped.
        List<DataItem> dropItem = GameSlot.dataBag.monster.GetDropList(DropItemType.drop,GameSlot.dataBag.hero.BasicDropRate);
        GameSlot.dataBag.FadeDropScroll();

        //如果有掉落物品
        if (dropItem.Count != 0)
        {
            // Uses a 1-based counter: i - 1 indexes the list, and i spaces the messages, so they
            // stack at y = -50, -100, -150.
            for (int i = 1; i <= dropItem.Count; i++)
            {
                // Checked on every item, because each add fills a slot. With 15 items and 3 drops,
                // the first is added and the other two only show the bag-full message.
                if (GameSlot.dataBag.item.Count == 16)   //如果背包满了
                {
                    string str1 = SentenceBank.pack.sentences["bag_has_full"].ToString();
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                }
                else
                {

                    // AddNewItem returns the id of the new cell. That id is then passed to
                    // CellCoverProtect with 2.
                    int newId = GameSlot.dataBag.AddNewItem(dropItem[i - 1].id, dropItem[i - 1].lv, dropItem[i - 1].exp);
                    string str1 = (SentenceBank.pack.sentences["abyss_drop_success"].ToString()).Replace("n", dropItem[i - 1].Name);
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -50 * i, 0)));
                    // Applied only to items that were actually added, never to ones refused for a
                    // full bag.
                    CellCoverProtect(newId, 2);
                }
            }
        }
    }

    /// <summary>
    /// 系统掉落物品（直接掉落）。和精英怪掉落不同的是，此方法处理结果后不需要修改近期掉落量表。
    /// </summary>
    /// <param name="id1">物品id。</param>
    /// <param name="lv1">物品等级。</param>
    /// <param name="exp1">物品经验。</param>
    /// <param name="isMonsterSwap">是否引起怪物更替。处理提示窗提示字符时控制。</param>
    private void SystemDropNewItem(int id1, int lv1, int exp1,bool isMonsterSwap = true)
    {
        // Unlike AbyssDropItem, there is no drop roll and no bag-size check here. The item is
        // added as given.
        int newId = GameSlot.dataBag.AddNewItem(id1, lv1, exp1);
        // Item ids are 1-based, so id1 = 1 reads entry 0 of the item library.
        string nameStr = MapDataLib.mdItemLib.item[id1 - 1].name;
        if (isMonsterSwap)
        {
            // isMonsterSwap only picks which sentence key is used for the message. The added item
            // and the protection step are the same on both paths.
            string str1 = (SentenceBank.pack.sentences["abyss_drop_success_after_take"].ToString()).Replace("n", nameStr);
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, 0f, 0)));
        }
        else
        {
            string str1 = (SentenceBank.pack.sentences["abyss_drop_success"].ToString()).Replace("n", nameStr);
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, 0f, 0)));
        }
        CellCoverProtect(newId, 2);
    }

    /// <summary>
    /// 摘下当前装备。
    /// </summary>
    /// <param name="pId">装备栏位置。</param>
    public void AbyssUnequipEquipment(int pId)
    {
        // pId is a 1-based slot from 1 to 5, read from equip[pId - 1]. An empty slot does nothing.
        if (GameSlot.dataBag.hero.ExistEquip(pId))
        {
            if (GameSlot.dataBag.item.Count < 16)   //如果背包未满
            {
                // Id, name, level and experience are read before DeleteEquip, because after
                // deletion the slot no longer holds them. The item is created in the first empty
                // bag position.
                int firstAvailablePosition = GameSlot.dataBag.GetFirstEmptyPosition();
                int takeItemId = GameSlot.dataBag.hero.equip[pId - 1].id;
                string takeItemName = GameSlot.dataBag.hero.equip[pId - 1].Name;
                CreateItem(takeItemId, firstAvailablePosition, GameSlot.dataBag.hero.equip[pId - 1].lv, GameSlot.dataBag.hero.equip[pId - 1].exp);
                GameSlot.dataBag.hero.DeleteEquip(pId);
                // Resets the equip alert to -1, the lowest value AddHeroSettingEquipAlert allows.
                GameSlot.abyss_hero_equip_alert = -1;
                // Recomputes the base values and redraws the hero panel, so the stats shown drop
                // the removed gear.
                UpdateAbyssBasicValue();
                UpdateAbyssHeroInfoPanelTextAndBar();

                string str1 = (SentenceBank.pack.sentences["abyss_equip_take_down"].ToString()).Replace("n", takeItemName);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));

                // Removing gear can lower the maximum. For example, hp 120 with a new maximum of
                // 100 is clamped to 100.
                if (GameSlot.dataBag.hero.hp > GameSlot.dataBag.hero.HPMaxWithEquipment)
                { GameSlot.dataBag.hero.hp = GameSlot.dataBag.hero.HPMaxWithEquipment; }
            }
            else
            {
                // With 16 items the gear stays equipped and only the bag-full message appears.
                string str1 = SentenceBank.pack.sentences["bag_has_full"].ToString();
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str1, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            }
        }
    }

    /// <summary>
    /// 在深渊游玩界面点击查看英雄信息按钮后在此协程内更新提示文本。
    /// </summary>
    public void AbyssOpenHeroInfoPanel()
    {
        // Acts only during abyss play. The open coroutine changes the scene state, so a second tap
        // while the panel is open is ignored.
        if (GameStatus.CurrentSceneState == SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            UpdateAbyssHeroInfoPanelTextAndBar();
            StopCoroutine("AbyssOpenHeroInfoPanelCR");
            StopCoroutine("AbyssCloseHeroInfoPanelCR");
            StartCoroutine("AbyssOpenHeroInfoPanelCR");
        }
    }

    /// <summary>
    /// 在深渊开局准备界面进行UI更新。系统函数。
    /// </summary>
    private void UpdateAbyssHeroInfoPanelTextAndBar()
    {
        // Walks slots 1 to 5 and uses index a - 1. Filled slots show their take-down button and an
        // experience bar whose x scale is the item's ExpPct. Empty slots hide both at zero scale.
        for (int a = 1; a <= 5; a++)
        {
            if (GameSlot.dataBag.hero.ExistEquip(a))
            {
                abyss_takeDownEquip_btns[a - 1].transform.localScale = Vector3.one;
                abyss_equip_exp_bar[a - 1].transform.localScale = new Vector3(GameSlot.dataBag.hero.equip[a - 1].ExpPct, 1, 1);
            }
            else { abyss_takeDownEquip_btns[a - 1].transform.localScale = Vector3.zero; abyss_equip_exp_bar[a - 1].transform.localScale = Vector3.zero; }
        }

        // The text fields map slots 1 to 5 to weapon, head, body, leg and foot, in the same order
        // the loop above uses.
        abyss_hero_name_text.text = GameSlot.dataBag.hero.NameWithLv;
        abyss_hero_weapon_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(1);
        abyss_hero_head_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(2);
        abyss_hero_body_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(3);
        abyss_hero_leg_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(4);
        abyss_hero_foot_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(5);
        abyss_hero_weapon_power_hint_text.text = GameSlot.dataBag.hero.CurrentWeaponPowerStr;
        UpdateAbyssSettingText();
    }

    /// <summary>
    /// 更新深渊中的设置页面文本。
    /// </summary>
    private void UpdateAbyssSettingText()
    {
        // Shows the current strings for the eat alert, the equip alert and the brief-window
        // setting, as GameSlot formats them.
        abyss_hero_set_eat_alert_text.text = GameSlot.Abyss_hero_eat_alert_str;
        abyss_hero_set_equip_alert_text.text = GameSlot.Abyss_hero_equip_alert_str;
        abyss_hero_set_brief_window_text.text = GameSlot.IsEquipBriefInfoWindowOn_str;
    }

    /// <summary>
    /// 设置英雄信息。（补间动画）。
    /// </summary>
    /// <returns></returns>
    private IEnumerator AbyssOpenHeroInfoPanelCR()
    {
        // The state is set at the start of the open tween and stays set until
        // AbyssCloseHeroInfoPanelCR finishes. This blocks AbyssOpenHeroInfoPanel from reopening
        // the panel while it is shown or closing.
        GameStatus.CurrentSceneState = SceneState.abyss_hero_info_check;
        abyss_hero_info_panel.transform.localScale = Vector3.zero;
        //补间动画计时器。
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            abyss_hero_info_panel.transform.localScale = Vector3.Lerp(abyss_hero_info_panel.transform.localScale, Vector3.one, Mathf.Min(1, 15f * Time.deltaTime));
            //以上为本协程主体。

            yield return null;
        }

        // Snaps to full size after the 0.5 s easing, which only gets close to one.
        abyss_hero_info_panel.transform.localScale = Vector3.one;

    }

    /// <summary>
    /// 关闭英雄信息。
    /// </summary>
    public void AbyssCloseHeroInfoPanel()
    {
        // Stops both coroutines before the close one restarts, so a half-finished open cannot
        // fight the close. Nothing checks the scene state first.
        StopCoroutine("AbyssOpenHeroInfoPanelCR");
        StopCoroutine("AbyssCloseHeroInfoPanelCR");
        StartCoroutine("AbyssCloseHeroInfoPanelCR");
    }

    /// <summary>
    /// 关闭深渊中的英雄信息。（补间动画）。
    /// </summary>
    /// <returns></returns>
    private IEnumerator AbyssCloseHeroInfoPanelCR()
    {
        // Eases toward zero at the same frame-rate-dependent rate as opening.
        abyss_hero_info_panel.transform.localScale = Vector3.one;

        //补间动画计时器。
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            abyss_hero_info_panel.transform.localScale = Vector3.Lerp(abyss_hero_info_panel.transform.localScale, Vector3.zero, Mathf.Min(1, 15f * Time.deltaTime));
            //以上为本协程主体。

            yield return null;
        }

        // Play resumes only after the panel has reached zero scale, so input stays in the info
        // state while it shrinks.
        abyss_hero_info_panel.transform.localScale = Vector3.zero;
        // This is the only place in this code that returns to playing from the info state, so
        // stopping this coroutine early leaves the state as abyss_hero_info_check.
        GameStatus.CurrentSceneState = SceneState.playing;
    }

    /// <summary>
    /// 更换吃药/吃食物提示阈值。绑定加减按钮。
    /// </summary>
    /// <param name="delta">变化值。</param>
    public void AddHeroSettingEatAlert(int delta)
    {
        // Clamped to 0 to 100, so 95 + 10 gives 100 and 3 - 5 gives 0.
        GameSlot.abyss_hero_eat_alert += delta;
        if (GameSlot.abyss_hero_eat_alert < 0)
        { GameSlot.abyss_hero_eat_alert = 0; }
        else if (GameSlot.abyss_hero_eat_alert > 100)
        { GameSlot.abyss_hero_eat_alert = 100; }
        // Saved at once, then the setting text is redrawn.
        GameSlot.SaveSetting();
        UpdateAbyssSettingText();
    }

    /// <summary>
    /// 更换装备位置耐久度提示阈值。绑定加减按钮。
    /// </summary>
    /// <param name="delta">变化值。</param>
    public void AddHeroSettingEquipAlert(int delta)
    {
        // Clamped between -1 and MaxLevel * 10. With MaxLevel 5 the top is 50, so 48 + 5 gives 50.
        // -1 is the same value AbyssUnequipEquipment resets to.
        GameSlot.abyss_hero_equip_alert += delta;
        if (GameSlot.abyss_hero_equip_alert < -1)
        { GameSlot.abyss_hero_equip_alert = -1; }
        else if (GameSlot.abyss_hero_equip_alert > GameSlot.dataBag.MaxLevel * 10)
        { GameSlot.abyss_hero_equip_alert = GameSlot.dataBag.MaxLevel * 10; }
        GameSlot.SaveSetting();
        UpdateAbyssSettingText();
    }

    /// <summary>
    /// 更改合并物品简略窗口是否显示。绑定加减按钮。
    /// </summary>
    public void ChangeHeroSettingBriefWindow()
    {
        // Flips the flag, saves it and redraws the setting text. Each press toggles once.
        GameSlot.isEquipBriefInfoWindowOn = !GameSlot.isEquipBriefInfoWindowOn;
        GameSlot.SaveSetting();
        UpdateAbyssSettingText();
    }

    /// <summary>
    /// 开启游戏内触屏/点击手机震动。绑定加减按钮。
    /// </summary>
    public void ChangeHeroSettingVibration()
    {
        // Flips the vibration flag and saves it straight away.
        GameSlot.isVibrationOn = !GameSlot.isVibrationOn;
        GameSlot.SaveSetting();
        UpdateAbyssSettingText();
    }

    /// <summary>
    /// 尝试支出刷新商店商品。
    /// </summary>
    public void TryPayToRefreshShopItems()
    {
        // Refreshing is allowed only on the buy page. In the sell state the button does nothing.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
        {
            PayToRefreshShopItems();
        }
    }

    /// <summary>
    /// 支出刷新商店商品。
    /// </summary>
    private void PayToRefreshShopItems()
    {
        // If money is short, a message box appears, nothing is charged and the stock stays.
        if (GameSlot.dataBag.money < GameSlot.dataBag.ShopRefreshPrice)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("……", SentenceBank.pack.sentences["abyss_not_enough_money"].ToString()));
            return;
        }
        // Pays first, then counts the refresh. AbyssOpenShop resets this counter to 0 each time
        // the shop is entered.
        GameSlot.dataBag.money -= GameSlot.dataBag.ShopRefreshPrice;
        GameSlot.dataBag.shopRefreshTimes++;
        RefreshShopItems();
    }

    /// <summary>
    /// 刷新商店商品。
    /// </summary>
    private void RefreshShopItems()
    {
        // New stock is generated before the info text and the item cells read it.
        GameSlot.GenerateShopItem();
        UpdateShopItemInfo();
        shopBoardPanelCanvas.UpdateItemCell();
    }

    /// <summary>
    /// 在深渊中打开商店。
    /// </summary>
    private void AbyssOpenShop()
    {
        //首次遭遇/非首次遭遇。
        if (GameSlot.dataBag.currentAbyssStageId > 0)
        {
            // A stage id above 0 shows the normal shop greeting. Stage 0 shows the opening one.
            COMsgbox.newMsgBoxList.Add(new MsgBox("！！！", SentenceBank.pack.sentences["abyss_meet_shop"].ToString(), SystemFunctionType.none, false));
        }
        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("！！！", SentenceBank.pack.sentences["abyss_meet_shop_init"].ToString(), SystemFunctionType.none, false));
        }

        //进入商店刷新器归0.
        GameSlot.dataBag.shopRefreshTimes = 0;

        //当前选中背包位置归零。
        GameSlot.dataBag.currentChoosedPositionId = 0;

        // Selects mode 1, restocks, and then sets the buy state that the buy-side checks in this
        // class require.
        SwitchShopMode(1);
        RefreshShopItems();
        GameStatus.CurrentSceneState = SceneState.abyss_shop_buy;
        // The board is shown at once, while the outer panel grows in the coroutine below.
        shopBoardPanel.transform.localScale = Vector3.one;

        StopCoroutine("AbyssOpenShopCR");
        StartCoroutine("AbyssOpenShopCR");
    }

    /// <summary>
    /// 在深渊中打开商店（补间动画）。
    /// </summary>
    /// <returns></returns>
    private IEnumerator AbyssOpenShopCR()  //在深渊中打开商店的协程
    {
        // Same easing as the other panels, but over 0.6 s, then snapped to full size.
        shopTotalPanel.transform.localScale = Vector3.zero;

        //补间动画计时器。
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            shopTotalPanel.transform.localScale = Vector3.Lerp(shopTotalPanel.transform.localScale, Vector3.one, Mathf.Min(1, 15f * Time.deltaTime));
            //以上为本协程主体。

            yield return null;
        }

        shopTotalPanel.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 在深渊中关闭商店。
    /// </summary>
    public void AbyssCloseShop()
    {
        // Leaving the shop at stage 0 saves the layout to slot 0 and shows a rising note about the
        // auto-save.
        if (GameSlot.dataBag.currentAbyssStageId == 0)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["abyss_has_auto_save_layout"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 150, 0)));
            GameSlot.SaveLayout(0);
        }

        // Starts the shrink, sets the state back to playing, then moves to the next stage. The
        // panel is still shrinking while the next stage begins.
        StopCoroutine("AbyssCloseShopCR");
        StartCoroutine("AbyssCloseShopCR");
        GameStatus.CurrentSceneState = SceneState.playing;
        AbyssNextStage();
    }

    /// <summary>
    /// 在深渊中关闭商店（补间动画）。
    /// </summary>
    /// <returns></returns>
    private IEnumerator AbyssCloseShopCR()  //在深渊中关闭商店的协程
    {
        // Shrinks toward zero over 0.6 s, then forces zero scale.
        shopTotalPanel.transform.localScale = Vector3.one;

        //补间动画计时器。
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            //以下为本协程主体：
            shopTotalPanel.transform.localScale = Vector3.Lerp(shopTotalPanel.transform.localScale, Vector3.zero, Mathf.Min(1, 15f * Time.deltaTime));
            //以上为本协程主体。

            yield return null;
        }

        shopTotalPanel.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 绑定到深渊商店页的Yes按钮点击后执行的方法。绑定后系统执行购买或出售动作。
    /// </summary>
    public void ClickYesInShop()
    {
        // The scene state decides the action: on the buy page the shop selection is bought, and in
        // any other state the bag selection is sold.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
        {
            if (GameSlot.shop.CurrentChoosedOrderId > 0)
            {
                // An order id of 0 or less means nothing is selected, and the click is ignored.
                int isTrue;  //判定购买是否成功。
                isTrue = GameSlot.TryBuyItem(GameSlot.shop.currentChoosedPositionId);
                // The info area and money are refreshed whether or not the buy succeeded. Both
                // grids are rebuilt only on success, because items moved.
                UpdateShopItemInfo();

                if (isTrue > 0)
                {
                    //生成物品UI。
                    shopBoardPanelCanvas.UpdateItemCell();
                    bagCellBoardCanvas.UpdateItemCell();
                }
            }
        }
        else
        {

            if (GameSlot.dataBag.CurrentChoosedOrderId > 0)
            {
                // Mirrors the buy path: a result above 0 counts as success.
                int isTrue;  //判定出售是否成功。
                isTrue = GameSlot.TrySellItem(GameSlot.dataBag.currentChoosedPositionId);
                UpdateShopItemInfo();

                if (isTrue > 0)
                {
                    //生成物品UI。
                    shopBoardPanelCanvas.UpdateItemCell();
                    bagCellBoardCanvas.UpdateItemCell();
                }
            }
        }
    }

    /// <summary>
    /// 更新商店商品信息提示区内的文本。
    /// </summary>
    private void UpdateShopItemInfo()  //商店介绍区文本更新
    {
        // Buying shows Price with the buy confirmation, selling shows SellPrice with the sell
        // confirmation, and no selection clears the fields.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
        {
            // Logs the selected shop order id on every buy-side refresh.
            Debug.Log("GameSlot.shop.CurrentChoosedOrderId = " + GameSlot.shop.CurrentChoosedOrderId);
            if (GameSlot.shop.CurrentChoosedOrderId > 0)
            {
                shopItemNameStrText.text = GameSlot.shop.CurrentItem.NameWithLv;
                shopItemPriceStrText.text = GameSlot.shop.CurrentItem.Price.ToString();
                shopItemDescStrText.text = GameSlot.shop.CurrentItem.Desc;
                shopItemConfirmStrText.text = SentenceBank.pack.sentences["abyss_confirm_buy"].ToString();
            }
            else
            {
                ClearShopItemInfo();
            }
        }
        else
        {
            if (GameSlot.dataBag.CurrentChoosedOrderId > 0)
            {
                shopItemNameStrText.text = GameSlot.dataBag.CurrentItem.NameWithLv;
                shopItemPriceStrText.text = GameSlot.dataBag.CurrentItem.SellPrice.ToString();
                shopItemDescStrText.text = GameSlot.dataBag.CurrentItem.Desc;
                shopItemConfirmStrText.text = SentenceBank.pack.sentences["abyss_confirm_sell"].ToString();
            }
            else
            {
                ClearShopItemInfo();
            }
        }
        // Money text is updated on every path, including after a failed buy or sell.
        UpdateAbyssMoneyText();
    }

    /// <summary>
    /// 更新深渊内金钱UI。
    /// </summary>
    private void UpdateAbyssMoneyText()
    {
        // Writes the bag's current money as plain text.
        shopMoneyStrText.text = GameSlot.dataBag.money.ToString();
    }

    /// <summary>
    /// 清除商店商品信息提示区文本。
    /// </summary>
    private void ClearShopItemInfo()  //商店介绍区文本更新
    {
        // Empties all four info fields, including the confirm label.
        shopItemNameStrText.text = "";
        shopItemPriceStrText.text = "";
        shopItemDescStrText.text = "";
        shopItemConfirmStrText.text = "";
    }

    /// <summary>
    /// （深渊）弹出存档栏位置选择界面。
    /// </summary>
    public void OpenSaveLayoutList()
    {
        // Opens only from the sell state when no message box is up, so a layout list cannot open
        // over a pending dialog.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell&&!COMsgbox.IsMsgBoxOn)
        {
            // The state is set before the tween starts, and the slot texts are refreshed after it
            // starts.
            GameStatus.CurrentSceneState = SceneState.abyss_layout_save;
            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("OpenSaveListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }

    /// <summary>
    /// （深渊）弹出读取栏位置选择界面。
    /// </summary>
    public void OpenLoadLayoutList()
    {
        // Same conditions as saving, but it switches to the load state and runs the load list
        // tweens.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell&&!COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_layout_load;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("OpenLoadListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }

    /// <summary>
    /// （深渊）开始保存布局数据，进行参数转换并执行。
    /// </summary>
    /// <param name="id">位置的id（1~6）。</param>
    public void AbyssStartLayoutSave(int id)
    {
        // Maps the on-page button to a global slot as (page - 1) * 6 + id. Page 2, button 3 gives
        // 9. An id of 0 or less stays 0, the slot that AbyssCloseShop auto-saves to.
        int PlayerSlotId = 0;
        if (id > 0)  //无效包括=0和<0.
        {
            PlayerSlotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }

        //如果存档有数据。
        if (PlayerPrefs.HasKey("abyss_start_layout_" + PlayerSlotId))
        {
            // A filled slot asks before overwriting. The message box carries the saveLayout order
            // with the slot id.
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(), SentenceBank.pack.sentences["isOverWriteOrNot_layout"].ToString()
                , new SystemOrderFunctionUnit(SystemFunctionType.saveLayout, new int[] { PlayerSlotId }), false));
        }
        else
        {
            // An empty slot is saved straight away by queuing the same order.
            GameSlot.AddSystemOrderFunction(SystemFunctionType.saveLayout, new int[] { PlayerSlotId });
        }
    }

    /// <summary>
    /// （深渊）开始读取布局数据，进行参数转换并执行。
    /// </summary>
    /// <param name="id">位置的id（1~6）。</param>
    public void AbyssStartLayoutLoad(int id)  //开始读取数据，进行参数转换并执行
    {
        int PlayerSlotId = 0;
        if (id > 0)  //无效包括=0和<0.
        {
            // Uses the same page-to-slot mapping as saving.
            PlayerSlotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }

        //如果存档有数据。
        if (PlayerPrefs.HasKey("abyss_start_layout_" + PlayerSlotId))
        {
            // Parsing runs inside the try, so any exception from reading the stored string is
            // shown as the same not-exist error as a missing key.
            try
            {
                DataBagLayout tdbl = new DataBagLayout(PlayerPrefs.GetString("abyss_start_layout_" + PlayerSlotId));
                // A layout loads only for the same hero, and only if the hero's level is at least
                // the layout's. A layout saved at level 5 is refused for a level 4 hero.
                if (GameSlot.dataBag.hero.id == tdbl.heroId)  //同英雄
                {
                    if (GameSlot.dataBag.hero.lv >= tdbl.lv)   //读取可以
                    {
                        // Even a valid layout needs confirmation. The load order is queued only
                        // through the message box.
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(), SentenceBank.pack.sentences["isLoadHereOrNot_layout"].ToString()
                            , new SystemOrderFunctionUnit(SystemFunctionType.loadLayout, new int[] { PlayerSlotId }), false));
                    }
                    else
                    {
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_start_layout_cannot_load_lv"].ToString(), SystemFunctionType.none, false));
                    }
                }
                else
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_start_layout_cannot_load_role"].ToString(), SystemFunctionType.none, false));
                }
            }
            catch
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_start_layout_not_exist"].ToString(), SystemFunctionType.none, false));
            }
        }
        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), SentenceBank.pack.sentences["abyss_start_layout_not_exist"].ToString(), SystemFunctionType.none, false));
        }
    }

    public void SwitchToAbyssFightUISetting()
    {
        // Works only in edit mode. It switches the state and play mode to the fight layout editor
        // and brings the playing screen into view at full size.
        if (isEditModeOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_fight_ui_setting;
            GameStatus.CurrentPlayMode = PlayMode.abyss_setting;
            playing.transform.localPosition = Vector3.zero;
            playing.transform.localScale = Vector3.one;
            // Editing always starts with the first hero in the abyss hero list.
            editAbyssHeroId = 1;
            UpdateHeroIdInAbyssFightUISetting();
            UpdateHeroRectInAbyssFightUISetting();
            ResetPlayingUIUnits();
        }
    }

    public void SwitchHeroIdInAbyssFightUISetting(int delta)
    {
        // Wraps around the list. With 4 heroes, 4 + 1 gives 1 and 1 - 1 gives 4. A larger step
        // past the end lands on 1 rather than wrapping by the remainder.
        editAbyssHeroId += delta;
        if(editAbyssHeroId > MapDataLib.abyss.abyssHeroList.Count)
        {
            editAbyssHeroId = 1;
        }
        if (editAbyssHeroId < 1)
        {
            editAbyssHeroId = MapDataLib.abyss.abyssHeroList.Count;
        }
        UpdateHeroIdInAbyssFightUISetting();
        UpdateHeroRectInAbyssFightUISetting();
    }
    public void ChangeHeroXInAbyssFightUISetting(int delta)
    {
        // Rect is a struct, so the changed copy must be written back into the list for the edit to
        // last.
        Rect newRect = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect;
        newRect = new Rect(newRect.x + delta, newRect.y, newRect.width, newRect.height);
        MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect = newRect;
        abyssFightUISettingXText.text = newRect.x.ToString();

        // The enemy is mirrored across the vertical axis. A hero x of 120 puts the enemy at -120,
        // at the same height.
        heroBody.transform.localPosition = new Vector3(newRect.x, newRect.y, 0f);
        enemyBody.transform.localPosition = new Vector3(-newRect.x, newRect.y, 0f);
    }
    public void ChangeHeroYInAbyssFightUISetting(int delta)
    {
        // Only y changes, and both bodies take the same height.
        Rect newRect = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect;
        newRect = new Rect(newRect.x, newRect.y + delta, newRect.width, newRect.height);
        MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect = newRect;
        abyssFightUISettingYText.text = newRect.y.ToString();

        heroBody.transform.localPosition = new Vector3(newRect.x, newRect.y, 0f);
        enemyBody.transform.localPosition = new Vector3(-newRect.x, newRect.y, 0f);
    }
    public void ChangeHeroWidthInAbyssFightUISetting(int delta)
    {
        // Changes width only. Both bodies are resized to the new width and the unchanged height.
        Rect newRect = MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect;
        newRect = new Rect(newRect.x , newRect.y, newRect.width + delta, newRect.height);
        MapDataLib.abyss.abyssHeroList[editAbyssHeroId - 1].fightUIRect = newRect;
        abyssFightUISettingWidthText.text = newRect.width.ToString();
        heroBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(newRect.width, newRect.height);
    }
}
