/*
 * Handles the abyss shop grid, discarding items, combining two bag items, and forging or
 * dissolving the selected item from the item info panel. Shop clicks are detected from a press and
 * release over the same grid area. A second click on the same cell confirms the trade; a first
 * click shows a shopkeeper remark. Forging and dissolving run in one of three ways: one step per
 * button press, a coroutine paced by tempo lists, or a tight loop up to the target level. All of
 * them read and write shared static state on GameSlot and GameStatus, mainly dataBag,
 * TargetForgeLv, targetDissolveLv, dissolveUntilTargetLv and itemInfoPanelState. The Open* methods
 * must set the panel state and targets before they start a coroutine, and each coroutine ends once
 * that state changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class COPanelList : MonoBehaviour
{
    //点击商店物品栏事件
    private void CheckShopCellClick()
    {
        // A click needs both a press and a release over a cell, and the two screen points must be
        // at most 30 pixels apart. GetCellClickPosition gives 1-based cell ids, and a result of 0
        // or less is treated as no cell.
        if (Input.GetMouseButtonDown(0))
        {
            //第一次按下
            if (GetCellClickPosition(Input.mousePosition) > 0)
            {
                // The press is remembered only when it lands on a cell, so a drag that starts
                // outside the grid and ends on a cell is never taken as a click.
                hasClickDown = true;
                startPosition = Input.mousePosition;
                // This press-time id is replaced by the release cell at the start of the click
                // handling below.
                startPositionId = GetCellClickPosition(Input.mousePosition);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            //第一次按下之后，只要没有松开just放手，
        }
        else if (Input.GetMouseButtonUp(0))
        {
            //第一次按下后放手
            if (GetCellClickPosition(Input.mousePosition) > 0 && hasClickDown)
            {
                hasClickDown = false;
                GetUpOrDown(Input.mousePosition);;//包含放手去获取单元格位置，并且如果是选择的状态，需要赋好cell的orderId，如果是非选择的状态，cell的orderId为0，然后显示iconicon
                endPosition = Input.mousePosition;
                // Example: a press at (100,200) and a release at (120,215) are 25 apart, so they
                // count as a click. A release at (140,200) is 40 away, so it is ignored as a drag.
                if (Vector3.Distance(startPosition, endPosition) <= 30)
                {
                    //成功检测到一次点击
                    startPositionId = GetCellClickPosition(Input.mousePosition);

                    bool doubleClickFlag = false;   //双击标志位
                    // Clicking the same cell as the previous click counts as a double click. This
                    // method applies no time limit itself; it only reloads prePositionCD from
                    // doubleClickDelta on every click.
                    if (startPositionId == prePositionId)
                    {
                        doubleClickFlag = true;
                    }

                    prePositionId = startPositionId;
                    prePositionCD = doubleClickDelta;

                    // The buy state works on the shop's items. Every other state works on the
                    // player's bag, which is the selling side.
                    if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
                    {
                        // Order id 0 marks an empty cell. The info panel is cleared, and the
                        // previous selection is left as it was.
                        if (GameSlot.shop.GetItemOrderId(startPositionId) == 0)
                        {
                            ClearShopItemInfo();
                        }
                        else
                        {
                            // The selection is stored before the confirm call, so ClickYesInShop
                            // acts on the cell just clicked.
                            GameSlot.shop.currentChoosedPositionId = startPositionId;
                            if (doubleClickFlag)
                            {
                                //第二次点同一位置
                                ClickYesInShop();     //点击确认按键
                            }
                            else
                            {
                                string text = "";
                                // The remark is chosen by price coefficient: below 0.1 gives the
                                // trash line, below 0.99 the bad line, and above 1.01 the good
                                // line. Example: a coefficient of 1.0 matches no branch, so the
                                // bullet is added with an empty string.
                                if (GameSlot.shop.CurrentItem.PriceCoef < 0.1f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_trash_item_buy"].ToString() + "\"";
                                }
                                else if(GameSlot.shop.CurrentItem.PriceCoef < 0.99f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_bad_item_buy"].ToString() + "\"";
                                }
                                else if(GameSlot.shop.CurrentItem.PriceCoef > 1.01f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_good_item_buy"].ToString() + "\"";
                                }
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(text, 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "", 0.5f));
                            }
                        }
                    }
                    else
                    {
                        if (GameSlot.dataBag.GetItemOrderId(startPositionId) == 0)
                        {
                            ClearShopItemInfo();
                        }
                        else
                        {
                            GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                            if (doubleClickFlag)
                            {
                                //第二次点同一位置
                                ClickYesInShop();     //点击确认按键
                            }
                            else
                            {
                                string text = "";
                                // Bag items with id 9 or less get the refusal line before their
                                // price is looked at. CombineTwoItem groups the same id range when
                                // it picks the crystal sound.
                                if (GameSlot.dataBag.CurrentItem.id <= 9)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_refuse_buy_crystal"].ToString() + "\"";
                                }
                                else if (GameSlot.dataBag.CurrentItem.PriceCoef < 0.1f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_trash_item_sell"].ToString() + "\"";
                                }
                                else if(GameSlot.dataBag.CurrentItem.PriceCoef < 0.99f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_bad_item_sell"].ToString() + "\"";
                                }
                                else if(GameSlot.dataBag.CurrentItem.PriceCoef > 1.01f)
                                {
                                    text += SentenceBank.pack.sentences["abyss_shoper"].ToString() + ":\"" + SentenceBank.pack.sentences["abyss_good_item_sell"].ToString() + "\"";
                                }
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(text, 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0), "", 0.5f));
                            }

                        }
                    }

                    // This runs after every detected click, including clicks on empty cells, so
                    // the info area always matches the current selection.
                    UpdateShopItemInfo();
                }
            }
            // The flag is cleared on every release, even one outside the grid, so a stale press
            // can never pair with a later release.
            hasClickDown = false;   //确认**不会持续**
        }
    }

    /// <summary>
    /// The cursor sits 90 units above the centre of the selected cell. cellCenterPosition is
    /// indexed by id minus 1, so only ids 1 to 16 are placed, and any other id parks the cursor at
    /// x = -1000. In a scene state that is neither buy nor sell, the cursor is left where it was.
    /// </summary>
    private void UpdateShopCursor()
    {
        if (!COMsgbox.IsMsgBoxOn)   //如果还在提示框状态下，不检测
        {
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
            {
                if (GameSlot.shop.currentChoosedPositionId >= 1 && GameSlot.shop.currentChoosedPositionId <= 16)
                {
                    abyssShopCursor.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[GameSlot.shop.currentChoosedPositionId - 1] + new Vector3(0, 90, 0);
                    // The colour cycles at 8 radians per second, with the channels offset by 0, 8
                    // and 16 radians, at a fixed alpha of 0.25. Example: at time 0 the colour is
                    // about (1, -0.15, -0.96).
                    abyssShopCursorImage.color = new Color(
                    Mathf.Cos(Time.time * 8),
                    Mathf.Cos(Time.time * 8 + 8),
                    Mathf.Cos(Time.time * 8 + 16),
                    0.25f
                    );
                }
                else
                {
                    abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
                }
            }
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
            {
                if (GameSlot.dataBag.currentChoosedPositionId >= 1 && GameSlot.dataBag.currentChoosedPositionId <= 16)
                {
                    abyssShopCursor.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1] + new Vector3(0, 90, 0);
                    abyssShopCursorImage.color = new Color(
                    Mathf.Cos(Time.time * 8),
                    Mathf.Cos(Time.time * 8 + 8),
                    Mathf.Cos(Time.time * 8 + 16),
                    0.25f
                    );
                }
                else
                {
                    abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
                }
            }
        }
        else
        {
            // While a message box is open the cursor is moved off the board, whatever the scene
            // state.
            abyssShopCursor.transform.localPosition = new Vector3(-1000f, 0f, 0f);
        }
    }

    /// <summary>
    /// Discards the bag item whose 1-based order id is held in GameSlot.ToConfirmThrowItemOrderId.
    /// The item's id and level are read before removal, so the effects further down use the
    /// discarded item's values.
    /// </summary>
    private void ConfirmThrowItem()
    {
        int orderId = GameSlot.ToConfirmThrowItemOrderId;
        int colorId = GameSlot.dataBag.item[orderId - 1].id;
        int numberLv = GameSlot.dataBag.item[orderId - 1].lv;

        if(GameStatus.CurrentPlayMode == PlayMode.surface)
        {
            // In surface mode with throw-jump rules present, IsRefuseTypeThrowJump decides whether
            // the item may be removed. With no rules, or in any other mode, the item is always
            // removed.
            if(GameSlot.current_mss.throwJumpToList.Count > 0)
            {
                if (GameSlot.current_mss.IsRefuseTypeThrowJump(colorId, numberLv))
                {
                    Debug.Log("拒绝丢弃");
                }
                else
                {
                    GameSlot.dataBag.RemoveItemByOrder(orderId);
                }
            }
            else
            {
                GameSlot.dataBag.RemoveItemByOrder(orderId);
            }
        }
        else
        {
            GameSlot.dataBag.RemoveItemByOrder(orderId);
        }

        if(GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            // In abyss mode, discarding id 36 adds the item's level to the rain pool target,
            // capped at 16*60 = 960. Example: 950 + level 20 gives 970, which is clamped to 960.
            if (colorId == 36)
            {
                COWeather.rainPoolTargetLevel += numberLv;
                if (COWeather.rainPoolTargetLevel > 16 * 60)
                {
                    COWeather.rainPoolTargetLevel = 16 * 60;    //最大水量
                }
            }
        }
        else if(GameStatus.CurrentPlayMode == PlayMode.surface)
        {
            // A matchId of 0 means no throw-jump rule took the item. The (id, level) pair is then
            // appended to manualThrowOutItem. CheckThrowJump is called only when the rule list is
            // non-empty.
            int matchId = 0;
            if (GameSlot.current_mss.throwJumpToList.Count > 0)
            {
                Debug.Log("has throw switch");
                matchId = GameSlot.current_mss.CheckThrowJump(colorId, numberLv);
            }
            if (matchId == 0)
            {
                Debug.Log("not match throw switch");
                GameSlot.manualThrowOutItem.Add(new Vector2Int(colorId, numberLv));
            }
        }
    }

    //合成
    private void CombineTwoItem(int costPositionId,int leftPositionId,int side=0)//0 发起者 1目标
    {
        // The item at costPositionId is consumed, and its combine value becomes experience for the
        // item at leftPositionId. The result id comes from the item library's GetNewItemId(costId,
        // leftId).
        int costOrderId = GameSlot.dataBag.GetItemOrderId(costPositionId);
        int costId = GameSlot.dataBag.GetItemId(costPositionId);

        int leftId = GameSlot.dataBag.GetItemId(leftPositionId);

        int targetColorId;

        targetColorId = MapDataLib.mdItemLib.GetNewItemId(costId, leftId).c;

        int value = 0;

        int orderId = GameSlot.dataBag.GetItemOrderId(leftPositionId);
        int oldLv = GameSlot.dataBag.item[orderId - 1].lv;
        int curExp = GameSlot.dataBag.item[orderId - 1].exp;

        value = GameSlot.dataBag.ValueOfCombine(costOrderId);

        int endId = costPositionId;
        //氛围特效
        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2f, Vector3.zero));
        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1f, Vector3.zero));
        int curOutputId = targetColorId;
        // The level cap passed in is bagLevel*10; for example, bagLevel 3 caps the result at 30.
        // The returned progress is stored as the new exp. A higher level triggers the level-up
        // bullet and bag experience. Any overflow beyond the cap is turned into bag energy.
        ItemNewData ret= MapDataLib.mdItemLib.GetNewItemData(oldLv, curExp, value, GameSlot.dataBag.bagLevel*10, 1);
        GameSlot.dataBag.item[orderId - 1].exp = ret.progress;
        if (ret.level > oldLv)
        {
            // The bullet position uses the class field endPositionId, not the local endId, and so
            // do the bag experience call and the icon refresh below.
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (ret.level - oldLv), 39, new Color(0.7f, 0.2f, 0.2f), bagCellBoardCanvas.cellCenterPosition[endPositionId-1], "", 0.5f));
            // The experience passed on is scaled by the bag's total bonus percent. Example: getExp
            // 50 with a bonus of 20 gives round(50*120/100) = 60.
            GameSlot.dataBag.item[orderId - 1].lv = ret.level;

            /// 总装潢/ 装备经验加成修正
            BagAddExp(endPositionId, Mathf.RoundToInt(ret.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f));
        }
        if (ret.overflow > 0)
        {
            BagAddEnergy(ret.overflow);
        }

        bool ifSwap = false;
        // The kept item takes the new id only when three things hold: the combine yields a
        // different id, this call is from the target side (side 1), and the case is not a cost
        // item above 9 going onto a left item of 9 or less. In every other case the left item
        // keeps its id and only gains experience.
        if (curOutputId != leftId)
        {
            if (costId > 9 && leftId <= 9)
            {
                ifSwap = false;
            }
            else if(side==1)
            {
                ifSwap = true;
            }
            else
            {
                ifSwap = false;
            }
        }
        else
        {
            ifSwap = false;
        }
        

        if (ifSwap)
        {
            // Marking the left cell as changed makes the board redraw the kept item under its new
            // id. The consumed item is then removed from endId.
            GameSlot.dataBag.item[orderId - 1].id = curOutputId;
            GameSlot.dataBag.boardHasChanged[leftPositionId - 1] = true;
            RemoveItem(endId);
        }
        else
        {
            RemoveItem(endId);
            // Without a swap, only the icon at endPositionId is refreshed to show its new level
            // and experience.
            bagCellBoardCanvas.itemIconUnitList[endPositionId - 1].ChangeValue();
        }

        // The bag totals are recomputed after the removal, so they no longer count the consumed
        // item.
        UpdateCurrentBagValue();
        if (ifSwap)
        {
            
            // A swap to an id of 9 or less plays the crystal combine sound, and any other swap
            // plays the item sound. A plain experience feed has its own sound.
            if (curOutputId <= 9)
            {
                GameSound.PlayCombineCrystalSound();
            }
            else
            {
                GameSound.PlayCombineItemSound();
            }
        }
        else
        {
            GameSound.PlayFeedExpSound();
        }
    }

    /// <summary>
    /// Both adjusters change their target by delta and then clamp it, so a button can step past a
    /// limit without the stored value leaving its range.
    /// </summary>
    public void AddForgeTargetLv(int delta)
    {
        GameSlot.TargetForgeLv += delta;
        CheckTargetLvLegal();
    }
    public void AddDissolveTargetLv(int delta)
    {
        GameSlot.targetDissolveLv += delta;
        CheckTargetLvLegal();
    }
    /// <summary>
    /// The forge target is clamped to [current level, CurrentMaxLevel], and the dissolve target to
    /// [0, current level]. The upper bound is applied last, so it wins if the two bounds cross.
    /// Example: with level 5 and max 20, a forge target of 25 becomes 20, and a dissolve target of
    /// -3 becomes 0.
    /// </summary>
    private void CheckTargetLvLegal()
    {
        int maxlv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
        if(GameSlot.TargetForgeLv < GameSlot.dataBag.CurrentItem.lv)
        {
            GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.lv;
        }
        if(GameSlot.TargetForgeLv > maxlv)
        {
            GameSlot.TargetForgeLv = maxlv;
        }
        if(GameSlot.targetDissolveLv <0)
        {
            GameSlot.targetDissolveLv = 0;
        }
        if(GameSlot.targetDissolveLv > GameSlot.dataBag.CurrentItem.lv)
        {
            GameSlot.targetDissolveLv = GameSlot.dataBag.CurrentItem.lv;
        }
        Debug.Log("GameSlot.targetForgeLv= " + GameSlot.TargetForgeLv);
        Debug.Log("GameSlot.targetDissolveLv= " + GameSlot.targetDissolveLv);
        UpdateTargetLvText();
    }

    /// <summary>
    /// int.Parse throws on empty, non-numeric or out-of-range text. The bare catch then rewrites
    /// the field from the stored target, which undoes the edit. On success the value is clamped,
    /// and UpdateTargetLvText shows the clamped number.
    /// </summary>
    public void TargetLvForgeValueChanged()
    {
        try
        {
            GameSlot.TargetForgeLv = int.Parse(this.autoForgeTargetLvStrText.text);
            Debug.Log(GameSlot.TargetForgeLv);
            CheckTargetLvLegal();
        }
        catch
        {
            this.autoForgeTargetLvStrText.text = GameSlot.TargetForgeLv.ToString();
        }
    }

    public void TargetLvDissolveValueChanged()
    {
        try
        {
            GameSlot.targetDissolveLv = int.Parse(this.autoDissolveTargetLvStrText.text);
            Debug.Log(GameSlot.targetDissolveLv);
            CheckTargetLvLegal();
        }
        catch
        {
            this.autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
        }
    }

    void UpdateTargetLvText()
    {
        this.autoForgeTargetLvStrText.text = GameSlot.TargetForgeLv.ToString();
        this.autoDissolveTargetLvStrText.text = GameSlot.targetDissolveLv.ToString();
    }

    /// <summary>
    /// Both coroutines are stopped first so they cannot forge at the same time as this loop. The
    /// loop calls TryForge muted until it returns non-zero or the scene leaves the info panel.
    /// TryForge returns 1 when it is blocked; otherwise it returns whatever ItemAddProgress
    /// returns.
    /// </summary>
    public void TryForgeToEnd()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");

            int curLv = GameSlot.dataBag.CurrentItem.lv;
            float missionDeltaTime = 0f;
            int rt;
            for(rt=TryForge(true);rt==0 && GameStatus.CurrentSceneState == SceneState.playing_infopanel;rt = TryForge(true))
            {
                // A limited-time mission timer that is below 1e8 is charged 0.16 or 0.016 per
                // step. Example: at 0.05 in non-real-time mode, the fourth step brings it to
                // -0.014, and the method returns early without the sound or refresh.
                if(GameSlot.toShowMissionList.Count>0 && GameSlot.IsLimitTimeStaticMission && GameSlot.missionCompleteCheckCD < 100000000f)
                {
                    if (GameSlot.IsOpenPanelRealTime)
                    {
                        missionDeltaTime = 0.16f;
                    }
                    else
                    {
                        missionDeltaTime = 0.016f;
                    }
                    GameSlot.missionCompleteCheckCD -= missionDeltaTime;
                    if(GameSlot.missionCompleteCheckCD < 0)   //物品时间到了
                    {
                        return;
                    }
                }
            }

            // The sound and the UI refresh happen once after the whole loop, not once per step.
            GameSound.PlaySystemSound(9);
            UpdateCurrentItemValue(0);
            UpdateCurrentBagValue();
        }
    }

    public void TryDissolveToEnd()
    {
        if(GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            StopCoroutine("OpenPanelAutoForgeCR");
            StopCoroutine("OpenPanelAutoDissolveCR");

            // A knotId of 5 or less makes the dissolve ignore a full bag and run until the target
            // level. Above 5, a full bag stops the dissolve.
            if (GameSlot.current_mss.knotId <= 5)    //谜题只能返回自定义逻辑
            {
                GameSlot.dissolveUntilTargetLv = true;
            }
            else
            {
                GameSlot.dissolveUntilTargetLv = false;
            }


            TryDissolveToEndStep2();
        }
    }

    private void TryDissolveToEndStep2()
    {
        int curLv = GameSlot.dataBag.CurrentItem.lv;
        int curTotalAtk = GameSlot.dataBag.GetTotalForgeAtkPlus();
        int progress = GameSlot.dataBag.CurrentItem.exp;

        // Nothing happens when the item is already at or below the target level: no steps, no
        // sound, no refresh.
        if(GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
        {
            return;
        }


        float missionDeltaTime = 0f;
        int rt;
        // Each muted TryDissolve step continues only while it returns 0. Unlike the forge loop,
        // this loop does not check the scene state. Its own exits are the mission timer, a full
        // bag (unless dissolveUntilTargetLv is set) and reaching the target level.
        for (rt = TryDissolve(true); rt==0; rt = TryDissolve(true))
        {
            if (GameSlot.toShowMissionList.Count > 0 && GameSlot.IsLimitTimeStaticMission && GameSlot.missionCompleteCheckCD < 100000000f)
            {
                if (GameSlot.IsOpenPanelRealTime)
                {
                    missionDeltaTime = 0.16f;
                }
                else
                {
                    missionDeltaTime = 0.016f;
                }
                GameSlot.missionCompleteCheckCD -= missionDeltaTime;
                if (GameSlot.missionCompleteCheckCD < 0)  //物品时间到了
                {
                    return;
                }
            }

            if (!GameSlot.dissolveUntilTargetLv)
            {
                if (GameSlot.dataBag.BagEnergyIsFull)
                    break;
            }
            if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)     //新改的逻辑,小于目标值，进入停止逻辑
                break;
        }

        // The until-target flag is reset once it has been used, so later dissolves fall back to
        // stopping when the bag is full.
        if(GameSlot.dissolveUntilTargetLv)
        {
            Debug.Log("end of dissolve");
            GameSlot.dissolveUntilTargetLv = false;
        }
        else
        {
            // Otherwise, with the panel still open and an item selected, the player gets one of
            // two messages. Reaching the target shows a bullet; anything else shows a message box
            // whose confirm button runs the instant until-target dissolve and whose other button
            // stops.
            if ((GameStatus.CurrentSceneState == SceneState.playing_infopanel) && GameSlot.dataBag.CurrentChoosedOrderId != 0)
            {
                if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(),
                        39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                }
                else
                {
                    //新改的逻辑：如果因为背包溢出停止的 显示消息框
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["bag_energy_has_full"].ToString(),
                        SentenceBank.pack.sentences["dissolve_until_target_lv"].ToString(), SystemFunctionType.autoDissolveUntileTargetLevel_instantly, SentenceBank.pack.sentences["stop_dissolve"].ToString(), SystemFunctionType.none));
                }
            }
        }

        GameSound.PlaySystemSound(10);
        UpdateCurrentItemValue(0);
        UpdateCurrentBagValue();
    }

    /// <summary>
    /// AutoForge是流程最顶端的逻辑 而AutoForgeCR作为服务调用
    /// </summary>
    public void OpenPanelAutoForge()
    {
        // Every press is timestamped, and the list is trimmed to ShouSuTimeListMaxCount by
        // dropping the oldest entry. The label changes only when a trim happens. When
        // ClickPerSecond reaches MaxClickPerSecond, the press is still recorded but is otherwise
        // ignored.
        GameSlot.shousu_time.Add(Time.time);
        if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount)
        {
            GameSlot.shousu_time.RemoveAt(0);
            shousuText.text = "每秒点击次数="+GameSlot.ClickPerSecond.ToString();
        }
        if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond)
        {
            Debug.Log("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["click_too_fast"].ToString(),
                     30, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition + new Vector3(0, 200, 0), "cps", 0.5f, true));
            return;
        }

        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            
            // Pressing while already in auto_forge stops the running coroutine. The state is not
            // changed here.
            if(GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge)    //关闭模式
            {
                StopCoroutine("OpenPanelAutoForgeCR");
                return;
            }
            else
            {
                if (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve || GameSlot.itemInfoPanelState == ItemInfoPanelState.just)
                {
                    GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_forge;
                    StopCoroutine("OpenPanelAutoForgeCR");
                    StopCoroutine("OpenPanelAutoDissolveCR");

                    // In abyss mode, auto-forge always aims at the item's current maximum level.
                    if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                    {
                        GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
                    }
                    // Coroutines are started by name because StopCoroutine with a string only
                    // stops coroutines that were started with the string overload.
                    StartCoroutine("OpenPanelAutoForgeCR");
                }
                
            }
        }
    }

    IEnumerator OpenPanelAutoForgeCR()
    {


        // In surface mode the panel buttons slide toward new offsets for 0.5 seconds. Each frame
        // moves them a speed*deltaTime fraction of the remaining distance, before any forging
        // starts.
        if (GameStatus.CurrentPlayMode == PlayMode.surface)
        {
            for (float t = 0; t <= 0.5; t += Time.deltaTime)
            {
                btnForgePanelPic.transform.localPosition = Vector3.Lerp(btnForgePanelPic.transform.localPosition, new Vector3(20, 0, 0), info_panel_trans_speed1 * Time.deltaTime);


                btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(-100, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

                btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnDissolvePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
                btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
                yield return 0;

            }
        }
        
        float t1 = 0f;
        // The first forge happens at once. deltaT starts at 0, so the first loop frame forges
        // again and loads the first tempo interval.
        int result = TryForge(false);
        Debug.Log("result = " + result);

        int p = 1;
        List<float> deltaTs = new List<float>();
        float deltaT = 0;
        deltaTs = MyStrFunc.getTempoList_4_4();

        int curLv = GameSlot.dataBag.CurrentItem.lv;
        // Forging continues while the result is 0 or -1 and the panel stays in auto_forge. Any
        // other result, such as TryForge's 1 when blocked, ends the coroutine.
        while((result==0 || result== -1) && ((GameStatus.CurrentSceneState == SceneState.playing_infopanel) && (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge)))
        {
            t1 += Time.deltaTime;
            // Leftover time is carried over, so long frames do not drift the rhythm. Example: with
            // a list starting 0.5, 0.25, the next forges come about 0.5 and then 0.25 seconds
            // apart. When the list runs out, a fresh 4/4 list is fetched.
            if (t1 > deltaT)
            {
                t1 -= deltaT;
                if (p <= deltaTs.Count)
                {
                    deltaT = deltaTs[p - 1];
                    p += 1;
                }
                else
                {
                    deltaTs = MyStrFunc.getTempoList_4_4();
                    p = 1;
                    deltaT = deltaTs[p - 1];
                    p += 1;
                }
                result = TryForge(false);
            }
            yield return 0;
        }
    }

    public void OpenPanelAutoDissolve()
    {
        GameSlot.shousu_time.Add(Time.time);
        if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount)
        {
            GameSlot.shousu_time.RemoveAt(0);
            shousuText.text = "每秒点击次数=" + GameSlot.ClickPerSecond.ToString();
        }
        if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond)
        {
            Debug.Log("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["click_too_fast"].ToString(),
                     30, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition + new Vector3(0, 200, 0), "cps", 0.5f, true));
            return;
        }

        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {

            if (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve)    //关闭模式
            {
                StopCoroutine("OpenPanelAutoDissolveCR");
                return;
            }
            else
            {
                if (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge || GameSlot.itemInfoPanelState == ItemInfoPanelState.just)
                {
                    GameSlot.itemInfoPanelState = ItemInfoPanelState.auto_dissolve;
                    StopCoroutine("OpenPanelAutoForgeCR");
                    StopCoroutine("OpenPanelAutoDissolveCR");

                    // In surface mode the until-target behaviour comes from knotId, as in
                    // TryDissolveToEnd. Abyss mode always dissolves until the target level.
                    if (GameStatus.CurrentPlayMode == PlayMode.surface)
                    {
                        if (GameSlot.current_mss.knotId <= 5) //谜题任务结合了 单次提炼一级/完全提炼到0级模式
                        {
                            GameSlot.dissolveUntilTargetLv = true;
                        }
                        else
                        {
                            GameSlot.dissolveUntilTargetLv = false;
                        }
                    }
                    else
                    {
                        GameSlot.dissolveUntilTargetLv = true;

                        int currentBagPositionId = GameSlot.dataBag.currentChoosedPositionId;
                        int curOrderId = GameSlot.dataBag.GetItemOrderId(currentBagPositionId);
                        // In abyss mode, items with the generatePotion or copyItem attribute are
                        // dissolved only down to level 1; every other item goes down to 0.
                        if (GameSlot.dataBag.item[curOrderId - 1].AttriTypeList.Contains(AttributeType.generatePotion) 
                            || GameSlot.dataBag.item[curOrderId - 1].AttriTypeList.Contains(AttributeType.copyItem))
                        {
                            GameSlot.targetDissolveLv = 1;
                        }
                        else
                        {
                            GameSlot.targetDissolveLv = 0;
                        }
                    }
                    StartCoroutine("OpenPanelAutoDissolveCR");
                }

            }
        }
    }

    //严禁在同一帧执行 进入/退出 状态的按钮点击
    private void AutoDissolveUntilDisappear()
    {
        // itemInfoPanelState is not set here, so the restarted coroutine only loops when the panel
        // is already in auto_dissolve.
        GameSlot.dissolveUntilTargetLv = true;
        StopCoroutine("OpenPanelAutoForgeCR");
        StopCoroutine("OpenPanelAutoDissolveCR");
        StartCoroutine("OpenPanelAutoDissolveCR");
    }

    IEnumerator OpenPanelAutoDissolveCR()
    {
        // This slide mirrors the forge one: the dissolve buttons move out, and the forge buttons
        // return to zero.
        if (GameStatus.CurrentPlayMode == PlayMode.surface)
        {
            for (float t = 0; t <= 0.5; t += Time.deltaTime)
            {
                btnForgePanelPic.transform.localPosition = Vector3.Lerp(btnForgePanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
                btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, new Vector3(0, 0, 0), info_panel_trans_speed1 * Time.deltaTime);

                btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnDissolvePanelPic.transform.localPosition, new Vector3(-20, 0, 0), info_panel_trans_speed1 * Time.deltaTime);
                btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, new Vector3(100, 0, 0), info_panel_trans_speed1 * Time.deltaTime);


                yield return 0;
            }

            
        }
        // Without this guard an item already at its target, such as level 0 against target 0,
        // would still get one dissolve step.
        if (GameSlot.dataBag.CurrentItem.lv > GameSlot.targetDissolveLv)   //晶体显然不能执行，否则会报错
        {
            float t1 = 0f;
            int result = TryDissolve(false);
            int p = 1;
            List<float> deltaTs = new List<float>();
            float deltaT = 0;
            deltaTs = MyStrFunc.getTempoList_4_4();

            // Dissolving continues only while TryDissolve returns 0. The loop stops on a full bag
            // unless dissolveUntilTargetLv is set, and stops once the level reaches the target.
            // When the first 4/4 tempo list is used up, 3/4 lists follow.
            while (result == 0 && ((GameStatus.CurrentSceneState == SceneState.playing_infopanel) && (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve)))
            {
                if (!GameSlot.dissolveUntilTargetLv)
                {
                    if (GameSlot.dataBag.BagEnergyIsFull)
                    {
                        break;
                    }
                }
                if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
                {
                    break;
                }

                t1 += Time.deltaTime;
                if (t1 > deltaT)
                {
                    t1 -= deltaT;
                    if (p <= deltaTs.Count)
                    {
                        deltaT = deltaTs[p - 1];
                        p += 1;
                    }
                    else
                    {
                        deltaTs = MyStrFunc.getTempoList_3_4();
                        p = 1;
                        deltaT = deltaTs[p - 1];
                        p += 1;
                    }
                    result = TryDissolve(false);
                }
                yield return 0;
            }

            // Code after the loop runs only when the loop exits by itself. StopCoroutine ends the
            // coroutine at its yield, so dissolveUntilTargetLv keeps its value in that case.
            if (GameSlot.dissolveUntilTargetLv)
            {
                GameSlot.dissolveUntilTargetLv = false;
            }
            else
            {
                if ((GameStatus.CurrentSceneState == SceneState.playing_infopanel) && GameSlot.dataBag.CurrentChoosedOrderId != 0)
                {
                    if (GameSlot.dataBag.CurrentItem.lv <= GameSlot.targetDissolveLv)
                    {
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(),
                            39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                    }
                    else if (GameSlot.itemInfoPanelState != ItemInfoPanelState.just)
                    {
                        //新改的逻辑：如果因为背包溢出停止的 显示消息框
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["bag_energy_has_full"].ToString(),
                            SentenceBank.pack.sentences["dissolve_until_target_lv"].ToString(), SystemFunctionType.autoDissolveUntilTargetLevel, SentenceBank.pack.sentences["stop_dissolve"].ToString(), SystemFunctionType.none));
                    }
                }
            }
        }
    }

    /// <summary>
    /// TryForge returns 1 in these cases: the scene is not the info panel, the level has reached
    /// bagLevel*10, the item cannot be forged, or the item has reached TargetForgeLv. Otherwise it
    /// returns ItemAddProgress's result. Example: bagLevel 4 caps forging at level 40.
    /// </summary>
    private int TryForge(bool isMute = false)
    {
        int currentBagPositionId = GameSlot.dataBag.currentChoosedPositionId;
        int curOrderId = GameSlot.dataBag.GetItemOrderId(currentBagPositionId);
        int id = GameSlot.dataBag.GetItemId(currentBagPositionId);

        int curLv = GameSlot.dataBag.item[curOrderId - 1].lv;

        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            if (curLv >= GameSlot.dataBag.bagLevel * 10) //当前等级到顶
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_maxlv"].ToString(),
                    39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                return 1;
            }
            else if (!GameSlot.dataBag.CurrentItem.CanForge || curLv>=GameSlot.TargetForgeLv)
            {
                UnityEngine.Debug.Log(SentenceBank.pack.sentences["has_reached_target_lv"].ToString());
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_reached_target_lv"].ToString(),
                         39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                return 1;
            }
            else
            {
                // Each step adds 1 plus the bag's total forge bonus. The isMute argument is passed
                // through so loops can forge silently.
                int addDelta = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();
                return ItemAddProgress(currentBagPositionId, addDelta, false, isMute, false, GameSlot.TargetForgeLv, -1);
            }

        }
        return 1;
    }


    Vector3 GetRelativePosition(Vector3 inputPosition, List<Vector3> fatherPositionList)
    {
        // The point is shifted by -(270, 480) and then by every parent offset in turn. Example:
        // (300, 500) with parents [(10, 10)] gives (20, 10).
        Vector3 res = inputPosition - new Vector3(270, 480, 0);

        for (int i = 1; i <= fatherPositionList.Count; i++)
        {
            res -= fatherPositionList[i - 1];
        }
        return res;

    }


    public void Forge()
    {
        int currentBagPositionId = GameSlot.dataBag.currentChoosedPositionId;
        int curOrderId = GameSlot.dataBag.GetItemOrderId(currentBagPositionId);
        int id = GameSlot.dataBag.GetItemId(currentBagPositionId);
        int curLv = GameSlot.dataBag.item[curOrderId - 1].lv;

        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            // A manual forge checks the fixed level 300 before the bag cap, so the two limits show
            // different messages. Example: with bagLevel 35 the cap is 350, but level 300 still
            // stops at the first check.
            if (curLv >= 300)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["has_maxlv"].ToString(),
                        39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "has_maxlv", 0.5f, true));
                return;
            }
            else if (curLv >= GameSlot.dataBag.bagLevel * 10) //当前等级到顶
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphbaglevel"].ToString(),
                        30, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "error_notenouphbaglevel", 0.5f, true));
                return;
            }
            else
            {
                int addDelta = 1 + GameSlot.dataBag.GetTotalForgeAtkPlus();
                // A single unmuted step that passes both targets. The return value is not used, so
                // the outcome shows only through ItemAddProgress's own feedback.
                ItemAddProgress(currentBagPositionId, addDelta, false, false, false, GameSlot.TargetForgeLv, GameSlot.targetDissolveLv);
            }

        }
    }



}
