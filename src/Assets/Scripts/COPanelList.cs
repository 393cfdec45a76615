/*
 * Applies forging and dissolving to bag items and animates the item info panel, the bag bars and
 * the title-to-game transitions. ItemAddProgress is the core step: it maps a bag position to a
 * 1-based order id in GameSlot.dataBag.item, turns a signed amount of progress into a new level
 * and progress, spends or refunds bag energy, then levels up, levels down or removes the item, and
 * may close the panel. The update methods do not move bars directly; they add (current, total)
 * targets to the GameStatus queues, and CheckNumAndBarChange drains those queues one head entry at
 * a time. Panel and transition coroutines are started by name, and each is stopped before it is
 * restarted, so only one copy of each runs. GameStatus.CurrentSceneState is set by the open and
 * close coroutines and checked by the dissolve entry points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// 值为正数时为加必开磨，值为负数时为扔。ItemAddProgress 0加必开磨，1扔
    /// </summary>
    int ItemAddProgress(int addPositionId, int forgeAtk, bool isAuto = false, bool isMute = false, bool isBite = false, int maxLv = -1, int minLv = -1)
    {
        // Returns -1 when forging lacks energy, 1 when the item drops to level 0 and is removed, 2
        // when dissolving stops at the target level or a passive item hits its floor in abyss
        // mode, and 0 otherwise. A positive forgeAtk forges and a negative one dissolves.
        int targetPositionId = addPositionId;

        // Positions index board cells and order ids index the item list, both from 1, so every
        // item access below subtracts 1.
        int orderId = GameSlot.dataBag.GetItemOrderId(targetPositionId);
        int itemId = GameSlot.dataBag.GetItemId(targetPositionId);
        int lv = GameSlot.dataBag.item[orderId - 1].lv;
        int exp = GameSlot.dataBag.item[orderId - 1].exp;
        // The item's exp is the progress toward its next level and, with lv, is the input to
        // GetNewItemData.
        int progress = GameSlot.dataBag.item[orderId - 1].exp;

        // Items with generatePotion or copyItem count as passive: their default floor is level 1
        // rather than 0, so a default dissolve cannot take them to the level-0 removal branch.
        bool isPassive = GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.generatePotion)
            || GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.copyItem);
        if (maxLv == -1)
        {
            // -1 is the "use default" sentinel; the default cap is ten levels per bag level, e.g.
            // bag level 3 caps items at 30.
            maxLv = GameSlot.dataBag.bagLevel * 10;
        }
        if (minLv == -1)
        {
            if (isPassive)
            {
                minLv = 1;
            }
            else
            {
                minLv = 0;
            }
        }

        //强制要求能量
        if (forgeAtk > 0 && GameSlot.dataBag.BagEnergy < forgeAtk)
        {
            // Only forging has an energy cost. Without enough energy nothing changes and -1 is
            // returned; auto runs skip the error text so a loop can stop quietly.
            if (!isAuto)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphenergy"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "error_notenouphenergy", 0.5f, true));
            }
            return -1;
        }

        //计算结果
        ItemNewData newItemData = MapDataLib.mdItemLib.GetNewItemData(lv, progress, forgeAtk, maxLv, minLv);
        if (forgeAtk > 0)
        {
            // Forging charges forgeAtk less the overflow the result reports, so that part is not
            // paid; e.g. forgeAtk 10 with overflow 3 charges 7 energy.
            BagAddEnergy(-(forgeAtk - newItemData.overflow), isMute);
        }
        else if (!isBite)
        {
            // Dissolving refunds the computed getEnergy; isBite skips the refund entirely.
            BagAddEnergy(newItemData.getEnergy, isMute);
        }
        // Progress is stored here; the level is written later, only in the branch that changed it.
        GameSlot.dataBag.item[orderId - 1].exp = newItemData.progress;

        // Random spot for dissolve bubbles, x in -150..149 and y in -270..269, because integer
        // Random.Range excludes its maximum.
        Vector3 randomNightmareBubblePos = new Vector3(UnityEngine.Random.Range(-150, 150), UnityEngine.Random.Range(-270, 270), 0);
        #region 播放动画
        // Sounds, particles and the "+n" text only play for manual, unmuted calls.
        if (!isAuto && !isMute)
        {
            if (forgeAtk > 0)
            {

                if (GameSlot.isForgeEffectOn)
                {
                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1,Vector3.zero));
                }

                GameSound.PlayForgeSoundByMode(1, 1);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + forgeAtk, 39, new Color(0.2f, 0.5f, 0.2f), forgeResultPosition));
            }
            else
            {

                if (GameSlot.isForgeEffectOn)
                {
                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 1,randomNightmareBubblePos));

                }
                GameSound.PlayForgeSoundByMode(1, 2);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, forgeAtk.ToString(), 39, new Color(0.2f, 0.5f, 0.2f), forgeResultPosition));
            }
        }
        #endregion
        //经验改变物品等级
        if (newItemData.level > lv)
        {
            if (!isMute)
            {
                if (isAuto)
                {
                    // Auto runs show the level gain over the item's own cell, since the panel may
                    // not show that item.
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (newItemData.level - lv), 39, new Color(0.7f, 0.2f, 0.2f), bagCellBoardCanvas.cellCenterPosition[addPositionId - 1]));
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["lv"] + "+" + (newItemData.level - lv), 39, new Color(0.7f, 0.2f, 0.2f), itemLvUpReportPosition));
                    if (GameSlot.isForgeEffectOn)
                    {

                        GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 2,Vector3.zero));
                    }
                }
            }
            GameSlot.dataBag.item[orderId - 1].lv = newItemData.level;
            // Bag exp gain is scaled by the total exp bonus percent and rounded; e.g. getExp 20
            // with a 50 bonus gives round(20 * 150 / 100) = 30.
            BagAddExp(addPositionId, Mathf.RoundToInt(newItemData.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f), isAuto);
        }
        else if (newItemData.level < lv)
        {

            //溶解
            if (!isMute && GameSlot.isForgeEffectOn)
            {

                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2, randomNightmareBubblePos));
            }


            //直接消除
            if (newItemData.level == 0)
            {
                // Position 0 means no cell is chosen, so the position that was passed in is
                // removed instead.
                if (GameSlot.dataBag.currentChoosedPositionId == 0)
                {
                    RemoveItem(addPositionId);
                }
                else
                {
                    RemoveItem(GameSlot.dataBag.currentChoosedPositionId);
                }

                // The item no longer exists, so the panel is closed before returning 1.
                CloseInfoPanel();
                return 1;
            }
            else //正常减级
            {
                GameSlot.dataBag.item[orderId - 1].lv = newItemData.level;

                if (!isMute)
                {

                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop,SentenceBank.pack.sentences["lv"] + "-" + (lv - newItemData.level), 39, new Color(0.7f, 0.2f, 0.2f), itemLvUpReportPosition));
                }
                // lv is the level before this call. If it was already at or below the dissolve
                // target, the run stops and returns 2; e.g. target 3 and lv 3 dropping to 2 ends
                // here.
                if (lv <= GameSlot.targetDissolveLv)
                {
                    UpdateCurrentItemValue();
                    CloseInfoPanel();
                    return 2;
                }


            }

        }

        //最低级醉生物，直接弹出
        if (newItemData.level == minLv && isPassive && GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            UpdateCurrentItemValue();
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["dissolve_disappear_high_crystal_ban_title"].ToString(), SentenceBank.pack.sentences["dissolve_disappear_high_crystal_ban_desc"].ToString()));
            CloseInfoPanel();
            return 2;
        }


        if (isAuto)
        {
            // Auto runs refresh the cell that was worked on; manual runs refresh the chosen item
            // unless muted.
            UpdateCurrentItemValue(addPositionId);   
        }
        else
        {
            if (!isMute)
            {
                UpdateCurrentItemValue();
            }
        }
        if (!isMute)
        {
            UpdateCurrentBagValue();
        }
        return 0;
    }

    void BagAddExp(int pId, int expValue, bool isAuto = true)
    {
        // Bag exp only accrues below the bag's max level; at max level the gain and its effect are
        // dropped.
        if (GameSlot.dataBag.bagLevel < GameSlot.dataBag.MaxLevel)
        {
            GameSlot.dataBag.BagExp += expValue;

            if (isAuto)
            {
                // Auto runs start the exp flow from the item's cell; manual runs pass 0 so it
                // starts from the default flow position.
                AddExpFlowEffect(pId);
            }
            else
            {
                AddExpFlowEffect(0);
            }
        }
    }

    void BagAddEnergy(int value, bool isMute = false)
    {
        // Energy changes even when muted; mute only suppresses the text and the bar refresh. The
        // value is added as given, with no clamp here.
        GameSlot.dataBag.BagEnergy += value;

        if (!isMute)
        {
            // A zero change shows no text and skips the bag refresh.
            if (value == 0)
            {
                return;
            }
            if (value > 0)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + value, 32, new Color(0.7f, 0.7f, 0.3f), energyGotResultPosition));
            }
            else
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, value.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), energyGotResultPosition));
            }
            UpdateCurrentBagValue();
        }
    }

    void AddExpFlowEffect(int pId)
    {
        Vector3[] endPos = new Vector3[4];
        Vector3 iconPos = expGotFlowStartPosition;
        // With a cell id the icon point is the cell center minus the board's local position;
        // otherwise the fixed start position is used.
        if (pId > 0)
        {
            iconPos = bagCellBoardCanvas.cellCenterPosition[pId - 1]-bagCellBoard.transform.localPosition;
        }
        // Four points, one in each quadrant around the icon, each offset 10..89 on both axes.
        endPos[0] = iconPos + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90), 0);
        endPos[1] = iconPos + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90) * -1, 0);
        endPos[2] = iconPos + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90) * -1, 0);
        endPos[3] = iconPos + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90), 0);

        for (int i = 1; i <= 4; i++)
        {
            // Each of the four effects gets the fixed start position, its quadrant point and the
            // exp result position, with a random dim color whose channels are each 0.3..0.5.
            GameStatus.economyFlowEffectList.Add(new EconomyFlowEffect(expGotFlowStartPosition, endPos[i - 1], expGotResultPosition, new Color(UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f))));
        }
    }


    /// <summary>
    /// 成功溶解时返回0，必须强行溶解时返回1
    /// </summary>
    int TryDissolve(bool isMute = false)
    {

        // Uses the chosen cell, so an item must be selected before calling.
        int currentPositionId = GameSlot.dataBag.currentChoosedPositionId;
        int order = GameSlot.dataBag.GetItemOrderId(currentPositionId);
        int itemId = GameSlot.dataBag.GetItemId(currentPositionId);
        int level = GameSlot.dataBag.item[order - 1].lv;

        // Returns 1 when the info panel is not open.
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return 1;
        }

        // Dissolve strength is twice one plus the total forge bonus; e.g. a bonus of 2 gives 6,
        // passed as -6.
        int fixedAtk = (1 + GameSlot.dataBag.GetTotalForgeAtkPlus()) * 2;

        // Bounds the run to the player's target dissolve and forge levels, so ItemAddProgress
        // returns 2 once the item was already at the dissolve target.
        return ItemAddProgress(currentPositionId, -fixedAtk, isMute: isMute, minLv: GameSlot.targetDissolveLv, maxLv: GameSlot.TargetForgeLv);
    }

    public void Dissolve()
    {
        // Same as TryDissolve, but never muted and the result is discarded; used as the manual
        // entry point.
        int currentPositionId = GameSlot.dataBag.currentChoosedPositionId;
        int order = GameSlot.dataBag.GetItemOrderId(currentPositionId);
        int itemId = GameSlot.dataBag.GetItemId(currentPositionId);
        int level = GameSlot.dataBag.item[order - 1].lv;

        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            return;
        }

        // Same strength formula as TryDissolve: (1 + total forge bonus) * 2.
        int fixedAtk = (1 + GameSlot.dataBag.GetTotalForgeAtkPlus())*2;
        ItemAddProgress(currentPositionId, -fixedAtk, minLv: GameSlot.targetDissolveLv,maxLv:GameSlot.TargetForgeLv);
    }

    void UpdateCurrentItemValue(int autoPositionId = 0)         //参数为0时正常更新，当依赖刷新当前的infopanel更新时，会让格子信息移动到指定位置。
    {
        int currentPositionId = 0;
        int currentOrderId = 0;
        int currentLevel = 0;

        // A nonzero argument refreshes that cell's item; zero refreshes the chosen item.
        if (autoPositionId > 0)
        {
            currentOrderId = GameSlot.dataBag.GetItemOrderId(autoPositionId);
        }
        else
        {
            currentOrderId = GameSlot.dataBag.CurrentChoosedOrderId;
        }

        // An out-of-range order id means the item is gone; only the cell icon is refreshed. The
        // empty catch swallows any error from that refresh, such as index -1 when the position is
        // 0.
        if (currentOrderId < 1 || currentOrderId > GameSlot.dataBag.item.Count)
        {
            Debug.Log("item can't find");
            currentPositionId = autoPositionId > 0 ? autoPositionId : GameSlot.dataBag.currentChoosedPositionId;

            try
            {

                bagCellBoardCanvas.itemIconUnitList[currentPositionId - 1].UpdateItemId(0.5f);
            }
            catch { }
            return;
        }

        if (autoPositionId == 0)
        {
            //刷新后台数值
            currentPositionId = GameSlot.dataBag.currentChoosedPositionId;
            // Refreshes the chosen cell's stored value before the panel text.
            bagCellBoardCanvas.itemIconUnitList[currentPositionId - 1].ChangeValue(currentPositionId);
        }
        else
        {
            bagCellBoardCanvas.itemIconUnitList[autoPositionId - 1].ChangeValue(autoPositionId);
            // Panel text is only rewritten when the auto-refreshed cell is the one shown;
            // otherwise currentPositionId stays 0 and the method returns below.
            if (autoPositionId == GameSlot.dataBag.currentChoosedPositionId)
            {
                currentPositionId = GameSlot.dataBag.currentChoosedPositionId;
            }
        }
        if (currentPositionId == 0)
        {
            return;
        }
        //更新样式


        int currentItemId = GameSlot.dataBag.GetItemId(currentPositionId); //item编号
        currentLevel = GameSlot.dataBag.item[currentOrderId - 1].lv;
        itemNameText.text = GameSlot.dataBag.item[currentOrderId - 1].Name;
        itemLevelText.text = SentenceBank.pack.sentences["lv"].ToString() + "\n" + currentLevel;
        itemDescText.text = GameSlot.dataBag.item[currentOrderId - 1].Desc;

        // Queues (exp, exp needed at this level) for CheckNumAndBarChange instead of setting the
        // bar directly.
        GameStatus.targetItemProgressList.Add(new Vector2Int(GameSlot.dataBag.item[currentOrderId - 1].exp, MapDataLib.mdItemLib.GetExpNeedByLv(currentLevel)));

        return;
    }

    void UpdateCurrentItemValue2(int pId)
    {
    }
    void UpdateCurrentBagValue()
    {
        int lv = GameSlot.dataBag.bagLevel;
        int energy = GameSlot.dataBag.BagEnergy;
        int exp = GameSlot.dataBag.BagExp;

        // Tables are indexed by bag level minus one, so level 1 reads entry 0. Energy is queued
        // against the max energy for that level.
        GameStatus.targetBagEnergyList.Add(new Vector2Int(energy, MapDataLib.mdBag.maxEnergy[lv - 1]));               //新系统，新UI

        // At max level the exp bar is emptied and labelled, and no exp target is queued.
        if (lv == GameSlot.dataBag.MaxLevel)
        {
            bagExpBar.transform.localScale = new Vector3(0, 1, 1);
            bagExpText.text = SentenceBank.pack.sentences["has_maxlv"].ToString();
        }
        else
        {
            GameStatus.targetBagExpList.Add(new Vector2Int(exp, MapDataLib.mdBag.expNeed[lv - 1]));
        }

        bagLvText.text = lv.ToString();


    }

    void RemoveItem(int removePositionId1)
    {
        int order = GameSlot.dataBag.GetItemOrderId(removePositionId1);
        // Items are removed by order id, so the position is translated first.
        GameSlot.dataBag.RemoveItemByOrder(order);
    }

    void CreatePotion(int pId, int lv)
    {
        // The insert slot comes from GetInsertOrderId for the target position; the new item has
        // exp 0.
        int orderNum = GameSlot.dataBag.GetInsertOrderId(pId);
        GameSlot.dataBag.AddItemByOrder(orderNum, new DataItem(10, lv, 0, pId));
    }

    void CreateItem(int itemId, int pId, int lv, int exp = 0)
    {
        int orderNum = GameSlot.dataBag.GetInsertOrderId(pId);
        GameSlot.dataBag.AddItemByOrder(orderNum, new DataItem(itemId, lv, exp, pId));
    }

    void CreateCrystal(int id = 1)
    {
        // Charges the level-1 exp requirement as energy with no balance check, then inserts a
        // level-1 item at the chosen cell.
        BagAddEnergy(-MapDataLib.mdItemLib.GetExpNeedByLv(1));
        int pId = GameSlot.dataBag.currentChoosedPositionId;
        int orderNum = GameSlot.dataBag.GetInsertOrderId(pId);
        GameSlot.dataBag.AddItemByOrder(orderNum, new DataItem(id, 1, 0, pId));
    }

    public void CloseInfoPanel()
    {
        // Bag bars are refreshed whichever path follows.
        UpdateCurrentBagValue();
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            // When the panel is not marked open, the close animation runs anyway to settle any
            // half-played transition.
            StopCoroutine("OpenInfoPanelCR");
            StopCoroutine("CloseInfoPanelCR");
            StartCoroutine("CloseInfoPanelCR");
        }
        else
        {
            switch (GameSlot.itemInfoPanelState)
            {
                case ItemInfoPanelState.normal:
                    StopCoroutine("OpenInfoPanelCR");
                    StopCoroutine("CloseInfoPanelCR");
                    StartCoroutine("CloseInfoPanelCR");
                    break;
                case ItemInfoPanelState.auto_forge:
                    Debug.Log("???");

                    // With no chosen item only the panel closes; otherwise the auto button art is
                    // also pulled back and the panel state returns to normal.
                    if (GameSlot.dataBag.CurrentChoosedOrderId == 0)
                    {
                        StopCoroutine("OpenInfoPanelCR");
                        StopCoroutine("CloseInfoPanelCR");
                        StartCoroutine("CloseInfoPanelCR");
                    }
                    else
                    {
                        StopCoroutine("ExitAutoForgeDissovle");
                        StartCoroutine("ExitAutoForgeDissovle");
                        GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;

                        StopCoroutine("OpenInfoPanelCR");
                        StopCoroutine("CloseInfoPanelCR");
                        StartCoroutine("CloseInfoPanelCR");
                    }

                    break;
                case ItemInfoPanelState.auto_dissolve:
                    Debug.Log("???");

                    if (GameSlot.dataBag.CurrentChoosedOrderId == 0)
                    {
                        StopCoroutine("OpenInfoPanelCR");
                        StopCoroutine("CloseInfoPanelCR");
                        StartCoroutine("CloseInfoPanelCR");
                    }
                    else
                    {
                        StopCoroutine("ExitAutoForgeDissovle");
                        StartCoroutine("ExitAutoForgeDissovle");
                        GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;

                        StopCoroutine("OpenInfoPanelCR");
                        StopCoroutine("CloseInfoPanelCR");
                        StartCoroutine("CloseInfoPanelCR");
                    }

                    break;
            }

        }
    }


    IEnumerator CloseInfoPanelCR()
    {
        // The state changes before the animation, so the dissolve entry points reject input during
        // the close.
        GameStatus.CurrentSceneState = SceneState.playing;
        Vector3 forgeTarget = new Vector3(-400, 120, 0);
        Vector3 dissolveTarget = new Vector3(400, 120, 0);
        // The exit button is hidden immediately by zero scale.
        itemInfoPanelExitBtn.transform.localScale = Vector3.zero;




        // Lerp with speed * deltaTime moves part of the remaining distance each frame and never
        // lands exactly, which is why the values are snapped after the loop.
        for (float t = 0; t <= transTime; t += Time.deltaTime)
        {
            // The panel shrinks toward the chosen cell, or only shrinks in place when none is
            // chosen.
            if(GameSlot.dataBag.currentChoosedPositionId>0)
                infoPanel.transform.localPosition = Vector3.Lerp(infoPanel.transform.localPosition, bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1], info_panel_trans_speed1 * Time.deltaTime);
            infoPanel.transform.localScale = Vector3.Lerp(infoPanel.transform.localScale, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnForgePanel.transform.localPosition = Vector3.Lerp(btnForgePanel.transform.localPosition, forgeTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnDissolvePanel.transform.localPosition = Vector3.Lerp(btnDissolvePanel.transform.localPosition, dissolveTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnForgePanelPic.transform.localPosition = Vector3.Lerp(btnForgePanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnDissolvePanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        // The final position falls back to cell 1 when nothing is chosen, so the index stays
        // valid.
        if (GameSlot.dataBag.currentChoosedPositionId >= 1)
        {
            infoPanel.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1];
        }
        else
        {
            infoPanel.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[0];
        }

        infoPanel.transform.localScale = Vector3.zero;
        btnForgePanel.transform.localPosition = forgeTarget;
        btnDissolvePanel.transform.localPosition = dissolveTarget;

    }

    IEnumerator ExitAutoForgeDissovle()
    {
        // Pulls the auto forge and dissolve button art back to center over half a second, then
        // snaps them there.
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            btnForgePanelPic.transform.localPosition = Vector3.Lerp(btnForgePanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoForgeToEndPanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(btnDissolvePanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);
            btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(btnAutoDissolveToEndPanelPic.transform.localPosition, Vector3.zero, info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        btnForgePanelPic.transform.localPosition = Vector3.zero;
        btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.zero;
        btnDissolvePanelPic.transform.localPosition = Vector3.zero;
        btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.zero;
    }

    void ResetTargetLvPanel(bool strongReset = false)
    {

        // A strong reset first sets the forge target to the current item's max level; both paths
        // then run the legality check and refresh the text.
        if (strongReset)
        {
            GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
            CheckTargetLvLegal();
        }
        else
        {
            CheckTargetLvLegal();

        }
        UpdateTargetLvText();
    }
    void OpenInfoPanel()
    {
        // The close coroutine is stopped first so it cannot fight the opening animation.
        StopCoroutine("CloseInfoPanelCR");
        StopCoroutine("OpenInfoPanelCR");
        StartCoroutine("OpenInfoPanelCR");

        // The target-level panel is reset without a strong reset, so the stored forge target is
        // only checked.
        ResetTargetLvPanel();
    }

    

    IEnumerator OpenInfoPanelCR()
    {
        // Marks the panel open before anything else, so the dissolve entry points accept input,
        // and clears any auto mode.
        GameStatus.CurrentSceneState = SceneState.playing_infopanel;
        GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;
        // Queues the item and bag bar targets so the bars animate while the panel opens.
        UpdateCurrentItemValue();
        UpdateCurrentBagValue();
        Vector3 forgeTarget;
        // With dissolving available the buttons sit at -90 and 90; otherwise the forge button is
        // centered.
        if(GameSlot.IsOpenDissolve)
        {
            forgeTarget = new Vector3(-90, 120, 0);
        }
        else
        {
            forgeTarget = new Vector3(0, 120, 0);
        }
            Vector3 dissolveTarget = new Vector3(90, 120, 0);
        itemInfoPanelExitBtn.transform.localScale = Vector3.one;

        // The panel grows out of the chosen cell, so a cell must be chosen (position 1 or higher)
        // before opening.
        infoPanel.transform.localPosition = bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1];
        infoPanel.transform.localScale = Vector3.zero;
        for (float t = 0; t <= transTime; t += Time.deltaTime)
        {
            infoPanel.transform.localPosition = Vector3.Lerp(infoPanel.transform.localPosition, new Vector3(0, -90, 0), info_panel_trans_speed1 * Time.deltaTime);
            infoPanel.transform.localScale = Vector3.Lerp(infoPanel.transform.localScale, Vector3.one, info_panel_trans_speed1 * Time.deltaTime);

            btnForgePanel.transform.localPosition = Vector3.Lerp(btnForgePanel.transform.localPosition, forgeTarget, info_panel_trans_speed1 * Time.deltaTime);
            btnDissolvePanel.transform.localPosition = Vector3.Lerp(btnDissolvePanel.transform.localPosition, dissolveTarget, info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        // Snaps the end state, because the lerp loop only approaches it.
        infoPanel.transform.localPosition = new Vector3(0, -90, 0);
        infoPanel.transform.localScale = Vector3.one;
        btnForgePanel.transform.localPosition = forgeTarget;
        btnDissolvePanel.transform.localPosition = dissolveTarget;
    }

    void CheckNumAndBarChange()
    {
        //ItemProgressBar
        if (GameStatus.targetItemProgressList.Count > 0)
        {
            // Each queue animates only its head entry. The lerp factor grows with the queue length
            // and is capped at 1, so a backlog catches up faster; e.g. speed 5, deltaTime 0.02 and
            // 3 queued give 0.3.
            if (Mathf.Abs(itemProgressBar.transform.localScale.x - GameStatus.targetItemProgressList[0].x * 1f / (GameStatus.targetItemProgressList[0].y)) > 0.001f)
            {
                itemProgressBar.transform.localScale = Vector3.Lerp(itemProgressBar.transform.localScale, new Vector3(GameStatus.targetItemProgressList[0].x * 1f / (GameStatus.targetItemProgressList[0].y), 1, 1), Mathf.Min(1, bar_trans_speed * Time.deltaTime * (GameStatus.targetItemProgressList.Count)));
                int value = Mathf.RoundToInt(itemProgressBar.transform.localScale.x * (GameStatus.targetItemProgressList[0].y));
                int total = (GameStatus.targetItemProgressList[0].y);
                // The label follows the animated bar width, so the shown number counts toward the
                // target.
                itemProgressValueText.text = value + "/" + total;
            }
            else
            {
                // Within 0.001 of the target the exact value is shown and the entry is dequeued,
                // letting the next target start on a later frame.
                itemProgressValueText.text = GameStatus.targetItemProgressList[0].x + "/" + GameStatus.targetItemProgressList[0].y;
                GameStatus.targetItemProgressList.RemoveAt(0);

            }
        }

        //EnergyBar
        if (GameStatus.targetBagEnergyList.Count > 0)
        {
            if (Mathf.Abs(bagEnergyBar.transform.localScale.x - GameStatus.targetBagEnergyList[0].x * 1f / (GameStatus.targetBagEnergyList[0].y)) > 0.001f)
            {
                bagEnergyBar.transform.localScale = Vector3.Lerp(bagEnergyBar.transform.localScale, new Vector3(GameStatus.targetBagEnergyList[0].x * 1f / (GameStatus.targetBagEnergyList[0].y), 1, 1), Mathf.Min(1, bar_trans_speed * Time.deltaTime * (GameStatus.targetBagEnergyList.Count)));
                int value = Mathf.RoundToInt(bagEnergyBar.transform.localScale.x * (GameStatus.targetBagEnergyList[0].y));
                int total = (GameStatus.targetBagEnergyList[0].y);
                bagEnergyText.text =value+"/"+total;
            }
            else
            {
                // Energy and exp bars are snapped to the exact ratio before their head entry is
                // dequeued.
                bagEnergyBar.transform.localScale = new Vector3(GameStatus.targetBagEnergyList[0].x * 1f / (GameStatus.targetBagEnergyList[0].y), 1, 1);
                bagEnergyText.text = GameStatus.targetBagEnergyList[0].x + "/" + GameStatus.targetBagEnergyList[0].y;
                GameStatus.targetBagEnergyList.RemoveAt(0);

            }
        }

        //ExpBar
        if (GameStatus.targetBagExpList.Count > 0)
        {
            if (Mathf.Abs(bagExpBar.transform.localScale.x - GameStatus.targetBagExpList[0].x * 1f / (GameStatus.targetBagExpList[0].y)) > 0.001f)
            {
                bagExpBar.transform.localScale = Vector3.Lerp(bagExpBar.transform.localScale, new Vector3(GameStatus.targetBagExpList[0].x * 1f / (GameStatus.targetBagExpList[0].y), 1, 1), Mathf.Min(1, bar_trans_speed * Time.deltaTime * (GameStatus.targetBagExpList.Count)));
                int value = Mathf.RoundToInt(bagExpBar.transform.localScale.x * (GameStatus.targetBagExpList[0].y));
                int total = (GameStatus.targetBagExpList[0].y);
                bagExpText.text = value + "/" + total;
            }
            else
            {
                bagExpBar.transform.localScale = new Vector3(GameStatus.targetBagExpList[0].x * 1f / (GameStatus.targetBagExpList[0].y), 1, 1);
                bagExpText.text = GameStatus.targetBagExpList[0].x + "/" + GameStatus.targetBagExpList[0].y;
                GameStatus.targetBagExpList.RemoveAt(0);

            }
        }

    }
    public void FromTitleToPlaying_newgame()
    {
        //timescale归1
        UnityEngine.Time.timeScale = 1;


        // Acts only from the title screen or the mode list, and only while no message box is open;
        // otherwise the press is ignored.
        if (GameStatus.CurrentSceneState == SceneState.title && !COMsgbox.IsMsgBoxOn)//from title screen new game btn to game modelist
        {
            // Game data is reset before the transition coroutine starts, so the transition runs on
            // fresh data.
            GameSlot.InitData();

            StopCoroutine("FromTitleToPlayingIn");
            StartCoroutine("FromTitleToPlayingIn", true);
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_modeList && !COMsgbox.IsMsgBoxOn)
        {
            GameSlot.InitData();

            // From the mode list, the list is closed alongside the transition.
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");

            StopCoroutine("FromTitleToPlayingIn");
            StartCoroutine("FromTitleToPlayingIn", true);
        }

    }

    public void ShowModeList()
    {
        
    }

    IEnumerator CurtainInOut(float speedScale = 1)
    {
        // The curtain is made visible by x scale 1 and faded from clear to black over 1 /
        // speedScale seconds.
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);
        for (float t = 0; t <= 1; t += Time.deltaTime * speedScale)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
        }
        imageCurtain.color = new Color(0, 0, 0, 1);
        // Holds full black for a quarter second before fading back out.
        for (float t = 0; t <= 0.25f; t += Time.deltaTime)
        {
            yield return 0;
        }

        for (float t = 1; t >= 0; t -= Time.deltaTime * speedScale)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
        }

        imageCurtain.color = new Color(0, 0, 0, 0);
        // Collapsing the x scale to 0 hides the curtain once it is fully clear again.
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }

    IEnumerator CurtainLeafInOut()
    {
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);
        // Spawns a 10 by 17 grid of 170 leaves, 80 apart horizontally and 55 vertically, each
        // jittered up to 20 units, shifted left by 540 and tilted up to 30 degrees.
        for (int i = -6; i <= 3; i++)
        {
            for (int j = -8; j <= 8; j++)
            {
                // Random.Range(0, 2) with ints picks leaf prefab 0 or 1; every leaf is kept in
                // leavesInTitle.
                leavesInTitle.Add(Instantiate<GameObject>(leaf[UnityEngine.Random.Range(0, 2)], effectsCurtain.transform));
                leavesInTitle[leavesInTitle.Count - 1].transform.localPosition = new Vector3(i * 80 + UnityEngine.Random.Range(-20, 20) - 540, j * 55 + UnityEngine.Random.Range(-20, 20), 0);
                leavesInTitle[leavesInTitle.Count - 1].transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30, 30));
                leavesInTitle[leavesInTitle.Count - 1].GetComponent<TurningLeafUnit>().startLeaf(UnityEngine.Random.Range(0, 180), new Vector3(660 + UnityEngine.Random.Range(0, 300), 0, 0), 3, LeafTurningType.moveToRight);

            }
        }
        // Over one second the playing screen slides from -540 to 0 while the title slides from 0
        // to 540.
        for (float t = 0; t <= 1; t += Time.deltaTime)
        {
            playing.transform.localPosition = new Vector3(-540 + 540 * t, 0, 0);
            title.transform.localPosition = new Vector3(540 * t, 0, 0);
            yield return 0;
        }
        // The title is then hidden by zero x scale and both screens and the curtain are reset to
        // their rest state.
        title.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localPosition = new Vector3(0, 0, 0);
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }
}
