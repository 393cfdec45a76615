/*
 * Runs the abyss play mode of this panel: it mirrors hero and monster buff state from
 * GameSlot.dataBag onto UI slots, runs a shake-to-collect-water action, animates the pause
 * overlay, and moves between the choose list, a new or continued run, stages, monsters and the
 * final result. Most public entry points first check GameStatus.CurrentSceneState and change it
 * before starting work, so a second call made while a transition runs is ignored. Coroutines are
 * started and stopped by their string names, so each restart first cancels the earlier run of the
 * same routine. A run is set up with GameSlot.InitData, a hero load, a next-monster preview and a
 * UI refresh. After a one-second wait a coroutine calls InitAbyssGamePublic. AbyssNextStage saves
 * slot -1 on each stage change, and GetResultBeforeExitAbyss deletes the PlayerPrefs key that
 * TryEnterAbyssModeChooseList checks before it offers to continue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public partial class COPanelList : MonoBehaviour
{


    #region 通用
    /// <summary>
    /// Shows each of the hero's two debuff slots and the erosion-defence slot only while its level
    /// is above zero, and hides a slot by scaling it to zero. Each bar shows progress by stretching
    /// its x-scale to ExpPct, so an ExpPct of 0.4 draws the bar at 40% width.
    /// </summary>
    private void UpdateAbyssHeroBuffs()
    {
        // The loop is 1-based and indexes with i-1, so the debuff data and the three UI arrays
        // need at least two entries.
        for (int i = 1; i <= 2; i++)
        {
            if (GameSlot.dataBag.hero.debuff[i - 1].lv > 0)
            {
                heroDebuffs[i-1].transform.localScale = Vector3.one;
                heroDebuffsBar[i-1].transform.localScale = new Vector3(GameSlot.dataBag.hero.debuff[i - 1].ExpPct, 1, 1);
                heroDebuffsLvText[i-1].text = GameSlot.dataBag.hero.debuff[i - 1].lv.ToString();
            }
            else
            {
                heroDebuffs[i-1].transform.localScale = Vector3.zero;
            }
        }
        if (GameSlot.dataBag.hero.erosionDefence.lv > 0)
        {
            heroErosionDef.transform.localScale = Vector3.one;
            heroErosionDefBar.transform.localScale = new Vector3(GameSlot.dataBag.hero.erosionDefence.ExpPct, 1, 1);
            heroErosionDefLvText.text = GameSlot.dataBag.hero.erosionDefence.lv.ToString();
        }
        else
        {
            heroErosionDef.transform.localScale = Vector3.zero;
        }
        // Buff slots are filled in list order. The hiding loop below only runs up to slot 3, so
        // the layout holds at most three buffs.
        int showCount = GameSlot.dataBag.hero.buff.Count;
        for (int i = 1; i <= showCount; i++)
        {
            heroBuffs[i - 1].transform.localScale = Vector3.one;
            heroBuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.hero.buff[i - 1].ExpPct, 1, 1);
            heroBuffsLvText[i - 1].text = GameSlot.dataBag.hero.buff[i - 1].lv.ToString();

            #region 按物品信息设置buff条的颜色
            // Item ids are 1-based, so a buff with id 5 takes its number and bar colours from
            // item[4].
            int tmpID = GameSlot.dataBag.hero.buff[i - 1].id;
            Color tmpNumColor = MapDataLib.mdItemLib.item[tmpID - 1].numColor;
            Color tmpBarColor = MapDataLib.mdItemLib.item[tmpID - 1].barColor;

            heroBuffsLvText[i-1].color = tmpNumColor;
            heroBuffsBarImage[i-1].color = tmpBarColor;
            #endregion
        }
        // Hides the slots left unused. With one buff, slots 2 and 3 are scaled to zero. With three
        // buffs, this loop does not run.
        for (int i = showCount+1; i <= 3; i++)
        {
            heroBuffs[i - 1].transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Monster counterpart of UpdateAbyssHeroBuffs. It uses the same rules for level, ExpPct and
    /// item colour, applied to the monster's UI arrays.
    /// </summary>
    private void UpdateAbyssMonsterBuffs()
    {
        for (int i = 1; i <= 2; i++)
        {
            if (GameSlot.dataBag.monster.debuff[i - 1].lv > 0)
            {
                monsterDebuffs[i - 1].transform.localScale = Vector3.one;
                monsterDebuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.monster.debuff[i - 1].ExpPct, 1, 1);
                monsterDebuffsLvText[i - 1].text = GameSlot.dataBag.monster.debuff[i - 1].lv.ToString();
            }
            else
            {
                monsterDebuffs[i - 1].transform.localScale = Vector3.zero;
            }
        }
        if (GameSlot.dataBag.monster.erosionDefence.lv > 0)
        {
            monsterErosionDef.transform.localScale = Vector3.one;
            monsterErosionDefBar.transform.localScale = new Vector3(GameSlot.dataBag.monster.erosionDefence.ExpPct, 1, 1);
            monsterErosionDefLvText.text = GameSlot.dataBag.monster.erosionDefence.lv.ToString();
        }
        else
        {
            monsterErosionDef.transform.localScale = Vector3.zero;
        }
        int showCount = GameSlot.dataBag.monster.buff.Count;
        for (int i = 1; i <= showCount; i++)
        {
            monsterBuffs[i - 1].transform.localScale = Vector3.one;
            monsterBuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.monster.buff[i - 1].ExpPct, 1, 1);
            monsterBuffsLvText[i - 1].text = GameSlot.dataBag.monster.buff[i - 1].lv.ToString();

            #region 按物品信息设置buff条的颜色
            int tmpID = GameSlot.dataBag.monster.buff[i - 1].id;
            Color tmpNumColor = MapDataLib.mdItemLib.item[tmpID - 1].numColor;
            Color tmpBarColor = MapDataLib.mdItemLib.item[tmpID - 1].barColor;

            monsterBuffsLvText[i - 1].color = tmpNumColor;
            monsterBuffsBarImage[i - 1].color = tmpBarColor;
            #endregion
        }
        for (int i = showCount + 1; i <= 3; i++)
        {
            monsterBuffs[i - 1].transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Sets buff icon sprites by building a new sprite from the item picture each time. Hero icons
    /// are always refreshed. Monster icons are refreshed only once monsterWaitCD has run out; while
    /// it is still counting down, the monster slots keep whatever they showed before.
    /// </summary>
    private void UpdateAbyssBuffsIcon()
    {
        int showCount = GameSlot.dataBag.hero.buff.Count;
        for (int i = 1; i <= showCount; i++)
        {
            heroBuffs[i - 1].transform.localScale = Vector3.one;
            Texture2D tmpTex = MapDataLib.mdItemLib.item[GameSlot.dataBag.hero.buff[i - 1].id - 1].pic;
            // Cuts the bottom-left 112×112 pixel region of the item texture, with a centred pivot.
            heroBuffsIconImage[i - 1].sprite = Sprite.Create(tmpTex, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        }
        for (int i = showCount + 1; i <= 3; i++)
        {
            heroBuffs[i - 1].transform.localScale = Vector3.zero;
        }
        if (GameSlot.dataBag.monsterWaitCD <= 0)
        {
            int monsterShowCount = GameSlot.dataBag.monster.buff.Count;
            for (int i = 1; i <= monsterShowCount; i++)
            {
                monsterBuffs[i - 1].transform.localScale = Vector3.one;
                Texture2D tmpTex = MapDataLib.mdItemLib.item[GameSlot.dataBag.monster.buff[i - 1].id - 1].pic;
                monsterBuffsIconImage[i - 1].sprite = Sprite.Create(tmpTex, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
            }
            for (int i = monsterShowCount + 1; i <= 3; i++)
            {
                monsterBuffs[i - 1].transform.localScale = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Hides every monster indicator: the three buff slots, the two debuff slots and erosion
    /// defence.
    /// </summary>
    private void ClearMonsterBuffsIcon()
    {
        for (int i = 1; i <= 3; i++)
        {
            monsterBuffs[i - 1].transform.localScale = Vector3.zero;
        }
        for (int i = 1; i <= 2; i++)
        {
            monsterDebuffs[i - 1].transform.localScale = Vector3.zero;
        }
        monsterErosionDef.transform.localScale = Vector3.zero;
    }
    #endregion


    #region 环境-摇晃吸水
    /// <summary>
    /// Uses Time.deltaTime for its countdowns, so it expects one call per frame. It acts only while
    /// playing in abyss mode. A trigger is either a device acceleration above 2 g or the flag set
    /// by TrySuckWaterWithOutShake.
    /// </summary>
    void CheckShakeSuckWater()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            // shakeCD below 0.01 means the action is ready. While the cooldown runs, the else
            // branch clears any pending trigger, so a press made during the cooldown is dropped
            // and does not fire later.
            if (COWeather.shakeCD < 0.01f)
            {
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                    // The pool level is rounded before the comparison, so 7.6 counts as 8 against
                    // waterDeepLevel.
                    if (Mathf.RoundToInt(COWeather.rainPoolTargetLevel) >= COWeather.waterDeepLevel)
                    {
                        // The 10-second cooldown is set before the bag check, so a full-bag
                        // message also starts the cooldown.
                        COWeather.shakeCD = 10;
                        if (GameSlot.dataBag.item.Count < 16)
                        {
                            #region 正常吸水
                            string suckStr = SentenceBank.pack.sentences["abyss_shake_suck_water"].ToString();
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(suckStr, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100f, 0), "", 0.5f));

                            // Takes the smaller of the rounded pool and bagLevel × 10. With a pool
                            // of 35 and bagLevel 2, 20 is collected as item 36 and 15 stays in the
                            // pool.
                            int tmpWater = Mathf.Min(Mathf.RoundToInt(COWeather.rainPoolTargetLevel), GameSlot.dataBag.bagLevel * 10);
                            COWeather.rainPoolTargetLevel -= tmpWater;
                            GameSlot.dataBag.AddNewItem(36, tmpWater);
                            #endregion
                        }
                        else
                        {
                            #region 背包已满
                            string suckFailedStr = SentenceBank.pack.sentences["abyss_shake_suck_water_failed"].ToString();
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(suckFailedStr, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100f, 0), "", 0.5f));
                            #endregion
                        }
                    }
                    else
                    {
                        // The too-low hint is limited to once per second by lowWaterLevelHintCD.
                        if (lowWaterLevelHintCD <= 0)
                        {
                            #region 水太少
                            string tooFewStr = SentenceBank.pack.sentences["abyss_shake_suck_water_too_low"].ToString();
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(tooFewStr, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100f, 0), "", 0.5f));
                            lowWaterLevelHintCD = 1;
                            #endregion
                        }
                    }
                }
            }
            else
            {
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                }
                COWeather.shakeCD -= Time.deltaTime;
            }
            // Decremented on every playing frame and never clamped, so it goes below zero, which
            // the <= 0 check accepts.
            lowWaterLevelHintCD -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Only raises a flag. The next CheckShakeSuckWater call made in the playing state consumes it,
    /// either by collecting water or by discarding it during the cooldown.
    /// </summary>
    public void TrySuckWaterWithOutShake()
    {
        hasTrySuckWaterWithOutShake = true;
    }
    #endregion


    #region 头顶按钮-暂停界面
    /// <summary>
    /// Dispatches the pause button by state. Shop states ignore it. Playing pauses the game. The
    /// info panel and hero info states close their panel. Any other state goes to
    /// ExitPausePlayingInAbyss, which sets the state back to playing.
    /// </summary>
    public void ClickPauseBtnInAbyss()
    {
        if (GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
            {
                return;
            }
            if (GameStatus.CurrentSceneState == SceneState.playing)
            {
                Debug.Log("into pause");
                PausePlayingInAbyss();
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            {
                Debug.Log("in playing_infopanel");
                CloseInfoPanel();
            }
            else if (GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check)
            {
                Debug.Log("in abyss_hero_info_check");
                AbyssCloseHeroInfoPanel();
            }
            else
            {
                ExitPausePlayingInAbyss();
            }
        }

    }
    /// <summary>
    /// Pauses only from the playing state with no message box open. The state changes before the
    /// animation starts, and both overlay coroutines are stopped so a fade-in and a fade-out never
    /// run together.
    /// </summary>
    public void PausePlayingInAbyss()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && COMsgbox.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");
            StartCoroutine("PausePlayingInAbyssCR");
        }
    }
    /// <summary>
    /// Type 0 collapses buttons 2 and 3 onto the first stored position at zero scale and makes the
    /// background transparent. Any other value places them at their own stored positions at full
    /// scale with an opaque background. Button 1 is never moved here.
    /// </summary>
    void ResetAbyssPauseBtnsPosition(int type = 0)
    {
        //0：收回原来的玩法中的那些按钮
        if (type == 0)
        {
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = btnsAbyssPausePosition[0];
                btnsAbyssPause[i - 1].transform.localScale = Vector3.zero;
            }

            pause_abyss_back_image.color = new Color(0, 0, 0, 0);
        }
        //1：展示玩法中的暂停按钮
        else
        {
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = btnsAbyssPausePosition[i - 1];
                btnsAbyssPause[i - 1].transform.localScale = Vector3.one;
            }

            pause_abyss_back_image.color = new Color(1, 1, 1, 1);
        }

    }
    /// <summary>
    /// Shows the background, then fades its alpha from 0 to 1 over 0.5 seconds while pulling
    /// buttons 2 and 3 toward their positions. The final reset snaps everything to its end values.
    /// </summary>
    IEnumerator PausePlayingInAbyssCR()
    {
        ResetPauseBtnsPosition();
        pause_abyss_back_image.transform.localScale = Vector3.one;
        // Alpha is t × 2, so at t = 0.25 the background is half opaque. Each frame the Lerp covers
        // 40% of the remaining distance, so the motion depends on frame rate.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            pause_abyss_back_image.color = new Color(1, 1, 1, t * 2);

            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localPosition, btnsAbyssPausePosition[i - 1], 0.4f);
                btnsAbyssPause[i - 1].transform.localScale = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localScale, Vector3.one, 0.4f);
            }
            yield return 0;
        }
        ResetPauseBtnsPosition(1);
    }
    /// <summary>
    /// Whenever no message box is open, sets the state to playing, whatever the previous state was,
    /// then plays the closing animation.
    /// </summary>
    public void ExitPausePlayingInAbyss()
    {
        if (COMsgbox.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");
            StartCoroutine("ExitPausePlayingInAbyssCR");
        }
    }
    /// <summary>
    /// Reverse of the pause animation: alpha goes from 1 down to 0 and the buttons shrink toward
    /// the first stored position. The background is then scaled to zero so it is hidden.
    /// </summary>
    IEnumerator ExitPausePlayingInAbyssCR()
    {
        ResetPauseBtnsPosition(1);

        for (float t = 0.5f; t >= 0f; t -= Time.deltaTime)
        {
            pause_abyss_back_image.color = new Color(1, 1, 1, t * 2);

            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localPosition, btnsAbyssPausePosition[0], 0.4f);
                btnsAbyssPause[i - 1].transform.localScale = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localScale, Vector3.zero, 0.4f);
            }
            yield return 0;
        }
        pause_abyss_back_image.transform.localScale = Vector3.zero;
        ResetPauseBtnsPosition();
    }
    /// <summary>
    /// Reads the hero id, level and starting weapon from the current run before GameSlot.InitData
    /// and LoadAbyssHeroSlot, so the restart reuses them. startWeaponId minus 20 gives the initial
    /// weapon type, so weapon 21 gives type 1. The state is not checked here.
    /// </summary>
    public void RestartAbyss()
    {
        GameSlot.currentChoosedAbyssHero = GameSlot.dataBag.hero.id;
        COAbyss.restrictLevel = GameSlot.dataBag.hero.lv;
        COAbyss.initWeaponType = GameSlot.dataBag.hero.startWeaponId - 20;

        StopCoroutine("PausePlayingInAbyssCR");
        StopCoroutine("ExitPausePlayingInAbyssCR");
        StartCoroutine("ExitPausePlayingInAbyssCR");

        GameSlot.InitData();
        GameSlot.dataBag.LoadAbyssHeroSlot(COAbyss.restrictLevel);//重新读取关卡英雄
        Debug.Log(GameSlot.dataBag.hero.startWeaponId);
        // Puts the starting weapon back into equipment slot 0 of the freshly loaded hero.
        GameSlot.dataBag.hero.equip[0].id = GameSlot.dataBag.hero.startWeaponId;
        LoadNextMonsterForPreview();//重新读取怪物
        heroBodyImage.color = Color.white;
        enemyBodyImage.color = new Color(1, 1, 1, 0);

        UpdateAbyssBasicValue();//更新UI
        UpdateAbyssBGMAndScene(true);
        GameSlot.dataBag.currentAbyssRoundTime = 0;

        StopCoroutine("StartNewAbyssGameCR");
        StartCoroutine("StartNewAbyssGameCR");

    }
    #endregion
    


    #region 入口-选择界面
    /// <summary>
    /// Does nothing while a message box is showing. If saved abyss progress exists, asks the
    /// player: yes runs ContinueAbyssGame and no opens the choose list.
    /// </summary>
    public void TryEnterAbyssModeChooseList()
    {
        if (COMsgbox.IsMsgBoxOn)
        {
            return;
        }
        if (PlayerPrefs.HasKey("ProgressSlotStr3_-1"))
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(
            SentenceBank.pack.sentences["abyss_continue_title"].ToString(),
            SentenceBank.pack.sentences["abyss_continue_yes"].ToString(),
            SystemFunctionType.ContinueAbyssGame,
            SentenceBank.pack.sentences["abyss_continue_no"].ToString(),
            SystemFunctionType.EnterAbyssModeChooseList));
        }
        else
        {
            EnterAbyssModeChooseList();
        }
    }
    /// <summary>
    /// Acts only from the mode list. It sets abyss_transing so input is blocked until the curtain
    /// coroutine finishes.
    /// </summary>
    public void EnterAbyssModeChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");

            GameStatus.CurrentSceneState = SceneState.abyss_transing;
            StopCoroutine("EnterAbyssModeChooseListCR");
            StartCoroutine("EnterAbyssModeChooseListCR");
        }
    }
    /// <summary>
    /// Waits one second at speedScale 1 while the curtain plays. It then restores the hero list
    /// scroll position, places the choose panel at the origin and sets the abyss_choose state.
    /// </summary>
    IEnumerator EnterAbyssModeChooseListCR()
    {
        float speedScale = 1;
        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", speedScale);
        for (float t = 0; t <= 1; t += Time.deltaTime * speedScale)
        {
            yield return 0;
        }
        heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value = COAbyss.heroListLastScrollPosition;
        Debug.Log(heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value);
        abyss_chooseList_panel.transform.localPosition = Vector3.zero;
        abyss_chooseList_panel.transform.localScale = Vector3.one;
        GameStatus.CurrentSceneState = SceneState.abyss_choose;
    }
    /// <summary>
    /// Leaves the choose list only from abyss_choose, blocking input with abyss_transing during the
    /// transition.
    /// </summary>
    public void ExitAbyssModeChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_transing;
            StopCoroutine("ExitAbyssModeChooseListCR");
            StartCoroutine("ExitAbyssModeChooseListCR");
        }
    }
    /// <summary>
    /// After the one-second curtain, moves the choose panel off-screen to x = 3000 and returns to
    /// the title state.
    /// </summary>
    IEnumerator ExitAbyssModeChooseListCR()
    {
        btn_otherModeList.transform.localPosition = catShowPosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;
        float speedScale = 1;
        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", speedScale);
        for (float t = 0; t <= 1; t += Time.deltaTime * speedScale)
        {

            yield return 0;
        }
        abyss_chooseList_panel.transform.localPosition = new Vector3(3000f, 0f, 0f);
        GameStatus.CurrentSceneState = SceneState.title;
    }
    #endregion


    #region 开始-继续上次的一局
    /// <summary>
    /// Restores the run from slot -1. The next monster is previewed only while monsterWaitCD is
    /// still positive. If the picture or UI setup throws, an error box is queued that leads to the
    /// choose list, but ContinueAbyssGameCR is started either way.
    /// </summary>
    void ContinueAbyssGame()
    {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");
        }


        GameStatus.CurrentSceneState = SceneState.transing;

        //关卡初始化
        GameSlot.InitData();
        GameSlot.LoadSingleSlot(-1);
        GameSlot.currentChoosedAbyssHero = GameSlot.dataBag.hero.id;
        if (GameSlot.dataBag.monsterWaitCD > 0f)
        {
            LoadNextMonsterForPreview();
        }
        try
        {
            LoadAbyssSelfRolePic(GameSlot.currentChoosedAbyssHero);
            heroBodyImage.color = Color.white;
            enemyBodyImage.color = new Color(1, 1, 1, 0);
            UpdateAbyssBGMAndScene(true);
            UpdateAbyssBasicValue();
        }
        catch
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(
                       SentenceBank.pack.sentences["error"].ToString(),
                       SentenceBank.pack.sentences["abyss_continue_wrong"].ToString(),
                       SystemFunctionType.EnterAbyssModeChooseList, true));
        }
        StopCoroutine("ContinueAbyssGameCR");
        StartCoroutine("ContinueAbyssGameCR");
    }
    #endregion


    #region 开始-开始一个新的一局
    /// <summary>
    /// currentMonsterId is 1-based and indexes both monsterList and lvList, so monster 2 uses index
    /// 1 of each list to build nextMonster.
    /// </summary>
    void LoadNextMonsterForPreview()
    {
        int nextMonsterID = GameSlot.dataBag.currentMonsterId;
        GameSlot.dataBag.nextMonster = new DataAbyssHero(GameSlot.dataBag.CurrentAbyssStage.monsterList[nextMonsterID - 1], GameSlot.dataBag.CurrentAbyssStage.lvList[nextMonsterID - 1]);
    }
    /// <summary>
    /// Acts only from abyss_choose or abyss_hero_choosed. A nonzero restrictLv is always used.
    /// Otherwise COAbyss.restrictLevel is used if IsRestrictLevel is set, and 0 if not. For
    /// example, restrictLv 0 with a restriction of 30 loads level 30. The hero picture comes from
    /// currentChoosedAbyssHero, which is not set here.
    /// </summary>
    public void StartNewAbyssGame(int restrictLv = 0)
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose || GameStatus.CurrentSceneState == SceneState.abyss_hero_choosed)
        {
            GameSlot.InitData();
            if (restrictLv == 0)
            {
                if (COAbyss.IsRestrictLevel)
                {
                    GameSlot.dataBag.LoadAbyssHeroSlot(COAbyss.restrictLevel);
                }
                else
                {
                    GameSlot.dataBag.LoadAbyssHeroSlot(restrictLv);
                }
            }
            else
            {
                GameSlot.dataBag.LoadAbyssHeroSlot(restrictLv);
            }



            StopCoroutine("CloseHeroChoosedInAbyssCR");
            StartCoroutine("CloseHeroChoosedInAbyssCR");

            LoadAbyssSelfRolePic(GameSlot.currentChoosedAbyssHero);
            LoadNextMonsterForPreview();
            heroBodyImage.color = Color.white;
            enemyBodyImage.color = new Color(1, 1, 1, 0);

            UpdateAbyssBasicValue();
            UpdateAbyssBGMAndScene(true);
            GameSlot.dataBag.currentAbyssRoundTime = 0;

            StopCoroutine("StartNewAbyssGameCR");
            StartCoroutine("StartNewAbyssGameCR");
        }
    }
    /// <summary>
    /// Uses the whole hero texture, with index id − 1, as the sprite. fightUIRect supplies both the
    /// body position (x, y) and the body size (width, height).
    /// </summary>
    void LoadAbyssSelfRolePic(int id)
    {
        Rect tmpRect = MapDataLib.abyss.abyssHeroList[id - 1].fightUIRect;
        heroBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        heroBody.transform.localPosition = new Vector3(tmpRect.x, tmpRect.y,0);
        heroBody.GetComponent<RectTransform>().sizeDelta = new Vector2(tmpRect.width, tmpRect.height);
    }
    /// <summary>
    /// Same layout as the hero picture, but mirrored: x is negated, so a rect x of 120 places the
    /// enemy at −120.
    /// </summary>
    void LoadAbyssEnemyRolePic(int id)
    {
        Rect tmpRect = MapDataLib.abyss.abyssHeroList[id - 1].fightUIRect;
        enemyBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        enemyBody.transform.localPosition = new Vector3(-tmpRect.x, tmpRect.y, 0);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(tmpRect.width, tmpRect.height);
    }

    /// <summary>
    /// Shrinks the chosen-hero panel for 0.6 seconds with a factor of min(1, 15 × deltaTime), which
    /// is 0.25 per frame at 60 fps, then snaps it to zero.
    /// </summary>
    IEnumerator CloseHeroChoosedInAbyssCR()
    {

        heroChoosedPanelInAbyss.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            heroChoosedPanelInAbyss.transform.localScale = Vector3.Lerp(heroChoosedPanelInAbyss.transform.localScale, Vector3.zero, Mathf.Min(1f, 15 * Time.deltaTime));
            yield return 0;
        }
        heroChoosedPanelInAbyss.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// A continued run skips the shop. After the one-second transition it goes straight to the
    /// start count-down state.
    /// </summary>
    IEnumerator ContinueAbyssGameCR()
    {
        GameStatus.CurrentPlayMode = PlayMode.abyss;

        ResetPlayingUIUnits();

        //过渡
        for (float t = 0; t <= 1f; t += Time.deltaTime)
        {

            yield return 0;
        }



        //显示和隐藏必须元素



        InitAbyssGamePublic();



        GameStatus.CurrentSceneState = SceneState.abyss_start_count_down;

        //开始游戏
        panelLockHint.transform.localScale = Vector3.one;
        // Shows the number 3 directly. stateReadyCDTime is set to 3 and stateReadyShowCount to 1,
        // so the count-down state carries on from these values.
        GameStatus.stateReadyCDTime = 3;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.pack.sentences["ready_count_down"].ToString().Replace("$n", "3"), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -150f, 0), "", 0.5f));
        GameStatus.stateReadyShowCount = 1;//设定下一个提示数字



    }

    /// <summary>
    /// Same setup as a continued run. It then sets the stage id to 0 before opening the shop, so
    /// the first stage change starts from stage 0.
    /// </summary>
    IEnumerator StartNewAbyssGameCR()
    {
        GameStatus.CurrentPlayMode = PlayMode.abyss;


        ResetPlayingUIUnits();

        //过渡
        for (float t = 0; t <= 1f; t += Time.deltaTime)
        {

            yield return 0;
        }



        //显示和隐藏必须元素



        InitAbyssGamePublic();

        GameSlot.dataBag.currentAbyssStageId = 0;

        
        AbyssOpenShop();




    }

    /// <summary>
    /// Shared setup for new and continued runs. It shows the playing panel, refreshes the bag,
    /// queues an UpdateAbyssBuffsIcon call, clears isSystemOrderFunctionOn and enables control.
    /// </summary>
    void InitAbyssGamePublic()
    {
        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1, 1, 1);

        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();

        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBuffsIcon);
        GameSlot.isSystemOrderFunctionOn = false;

        GameStatus.canControl = true;
    }
    /// <summary>
    /// Waits one second, the length of the curtain started alongside it. Music, the stage title and
    /// the background therefore change while the screen is covered.
    /// </summary>
    IEnumerator AbyssChangeSceneCR()
    {

        for (float t = 0; t <= 1f; t += Time.deltaTime)
        {

            yield return 0;
        }


        GameSound.NewMusicPage(GameSlot.dataBag.BGMId);

        // Builds the stage title: the stage-number sentence, a newline, then the stage name.
        abyss_stageName_text.text = SentenceBank.pack.sentences["abyss_stage_id"].ToString().Replace("n", GameSlot.dataBag.currentAbyssStageId.ToString()) + "\n" + GameSlot.dataBag.CurrentAbyssStage.name;
        int tmpPicID = GameSlot.dataBag.ScenePicId;
        // ScenePicId is 1-based, and the sprite uses the 540×960 region of that background
        // texture.
        abyssSceneBackPicImage.sprite = Sprite.Create(abyssScenePrefab[tmpPicID - 1], new Rect(0, 0, 540, 960), new Vector2(0.5f, 0.5f));

        abyss_stageName.transform.localPosition = GameSlot.dataBag.CurrentAbyssStage.stageNamePosition;
        abyss_stageName_text.color = GameSlot.dataBag.CurrentAbyssStage.stageNameFontColor;
        abyss_roundTime_hint_text.color = GameSlot.dataBag.CurrentAbyssStage.timeHintFontColor;
        Debug.Log("scenePicId = " + tmpPicID);



    }

    /// <summary>
    /// picRefresh true swaps everything behind a curtain through AbyssChangeSceneCR. False changes
    /// the music and title at once and leaves the background as it is.
    /// </summary>
    void UpdateAbyssBGMAndScene(bool picRefresh = false)
    {
        if (picRefresh)
        {
            StopCoroutine("CurtainInOut");
            StartCoroutine("CurtainInOut", 1);
            StopCoroutine("AbyssChangeSceneCR");
            StartCoroutine("AbyssChangeSceneCR");
            Debug.Log("change all");
        }
        else
        {
            GameSound.NewMusicPage(GameSlot.dataBag.BGMId);
            abyss_stageName_text.text = SentenceBank.pack.sentences["abyss_stage_id"].ToString().Replace("n", GameSlot.dataBag.currentAbyssStageId.ToString()) + "\n" + GameSlot.dataBag.CurrentAbyssStage.name;
            Debug.Log("only change stage");
        }

    }

    /// <summary>
    /// Reads the scene picture of the current stage, with the stage id clamped to
    /// 1…AbyssRealStageCount, so stage 0 reads stage 1. That value is compared below to decide
    /// whether a curtain swap is needed.
    /// </summary>
    void AbyssNextStage()
    {
        int oldStageSceneId = MapDataLib.abyss.stageList[Mathf.Min(MapDataLib.abyss.AbyssRealStageCount, Mathf.Max(1, GameSlot.dataBag.currentAbyssStageId)) - 1].scenePicId;
        if (GameSlot.dataBag.currentAbyssStageId < MapDataLib.abyss.AbyssRealStageCount)
        {
            if (GameSlot.dataBag.currentAbyssStageId == 0)
            {
                GameSlot.dataBag.TryPort();
            }
            else
            {
                GameSlot.dataBag.TryPort();
            }
        }
        else
        {
            // Past the last real stage, the id is simply incremented, which leads to the finish
            // branch below.
            GameSlot.dataBag.currentAbyssStageId++;
        }

        GameSlot.currentAbyssRoundResultTime = GameSlot.dataBag.currentAbyssRoundTime;
        // Finishing clamps the id to count + 1, so "n" in the result becomes the real stage count.
        // For example, 20 stages give n = 20. The run time is put in as "t".
        if (GameSlot.dataBag.currentAbyssStageId > MapDataLib.abyss.AbyssRealStageCount)
        {
            GameSlot.dataBag.currentAbyssStageId = MapDataLib.abyss.AbyssRealStageCount + 1;
            string reachAndScore = SentenceBank.pack.sentences["abyss_current_time"].ToString().Replace("t", MyStrFunc.GetRecordTimeByFloat(GameSlot.currentAbyssRoundResultTime)).Replace("n", (GameSlot.dataBag.currentAbyssStageId - 1).ToString());
            COMsgbox.newMsgBoxList.Add(new MsgBox(
                SentenceBank.pack.sentences["abyss_beat_half"].ToString().Replace("$v", Application.version),
                reachAndScore,
                SystemFunctionType.GetResultAndExitAbyss, true));
            GetResultBeforeExitAbyss();
            return;
        }
        else
        {
            if (MapDataLib.abyss.stageList[GameSlot.dataBag.currentAbyssStageId - 1].scenePicId != oldStageSceneId)
            {
                UpdateAbyssBGMAndScene(true);//更新背景
            }
            else
            {
                UpdateAbyssBGMAndScene();
            }
        }

        GameSlot.dataBag.currentMonsterId = 1;
        // Starts the new stage at monster 1. The wait is the stage's first wait plus
        // TotalAddWaitTime, for example 5 + 2 gives 7 seconds.
        GameSlot.dataBag.monsterWaitCD = GameSlot.dataBag.CurrentAbyssStage.waitSecondsList[0] + GameSlot.dataBag.TotalAddWaitTime;
        GameSlot.dataBag.FadeHideScroll();

        // The save comes after the stage fields are reset, so a continued run resumes at monster 1
        // of the new stage.
        GameSlot.SaveSlot(-1);
        LoadNextMonsterForPreview();
        UpdateAbyssBasicValue();//更新UI
    }
    /// <summary>
    /// Replaces the active monster with a new one built from currentMonsterId. The monster's hero
    /// id also selects its picture, through the same hero picture table the player uses.
    /// </summary>
    void LoadNewMonsterInAbyss()
    {
        int nowMonsterID = GameSlot.dataBag.currentMonsterId;
        GameSlot.dataBag.monster = new DataAbyssHero(GameSlot.dataBag.CurrentAbyssStage.monsterList[nowMonsterID - 1], GameSlot.dataBag.CurrentAbyssStage.lvList[nowMonsterID - 1]);
        heroBodyImage.color = Color.white;

        int monsterPicIdInAbyss = GameSlot.dataBag.CurrentAbyssStage.monsterList[nowMonsterID - 1];
        LoadAbyssEnemyRolePic(monsterPicIdInAbyss);
        enemyBodyImage.color = Color.white;

        UpdateAbyssBasicValue();//更新UI
    }
    void AbyssNextMonster()
    {
        LoadNewMonsterInAbyss();
    }

    /// <summary>
    /// Grants the run's currentExpGot to the hero and updates the ranking texts. It then deletes
    /// the progress key, so the next entry no longer offers to continue this finished run.
    /// </summary>
    void GetResultBeforeExitAbyss()
    {
        GameSlot.CheckNewRecord();
        int tmpAbyssOldExp = GameSlot.dataBag.currentExpGot;
        GameSlot.AddAbyssHeroExp(GameSlot.dataBag.hero.id, tmpAbyssOldExp);
        abyss_chooseList_panel.transform.localScale = Vector3.one;
        UpdateAbyssRankinglistTexts();

        PlayerPrefs.DeleteKey("ProgressSlotStr3_-1");//删除当前主线进度（避免重进时读到未完成的进度）
    }
    /// <summary>
    /// Starts the closing, transition and ranking coroutines without stopping earlier runs of them.
    /// It resets the mode-list button and panel positions and switches to the ranking state.
    /// </summary>
    void ExitAbyssAfterSaved()//退出到成绩单
    {
        StartCoroutine("CloseInfoPanelCR");
        StartCoroutine("FromPlayingToAbyssRankinglist");
        StartCoroutine("OpenAbyssRankingListCR");
        btn_otherModeList.transform.localPosition = catShowPosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;

        GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
    }
    #endregion

}
