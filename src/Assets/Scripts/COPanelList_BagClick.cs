/*
 * Turns left-button press, drag and release over the 16-cell item board into bag actions, and adds
 * the helpers and buttons that go with them. A press over an occupied or empty cell records where
 * the drag began. Each frame the button stays down, floating hint labels preview what a release
 * would do there, and in abyss mode three extra labels are shown. On release, a move of at most 30
 * pixels counts as a click on a cell. A longer move that ends on a cell is a drop that moves,
 * combines or rewrites items, and a release off the board is a throw. The fields hasClickDown,
 * startPosition, startPositionId, endPosition and endPositionId carry the drag between frames, so
 * the method has to be polled once per frame, because Unity's button-down and button-up flags last
 * only one frame.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Handles at most one of three input phases per call: press, held or released. Because the
    /// phases are tested in an if/else-if chain, the frame of the press only records the start, and
    /// hint updates begin on the next frame.
    /// </summary>
    private void CheckBagCellClick()
    {
        // Input is ignored unless the scene is in play, no message box is open, no speed skip is
        // running and the current sentence does not hide the panel. Because the scene must be
        // playing here, GetCellClickPosition always measures against bagCellBoardCanvas inside
        // this method and never against the shop board.
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn && !GameSlot.IsInSpeedSkip && !GameSlot.IsCurrentSentenceHidePanel)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A press outside every cell returns 0 and leaves hasClickDown unchanged, so a
                // drag that starts off the board is never tracked and its release does nothing.
                if (GetCellClickPosition(Input.mousePosition) > 0)
                {
                    // hasClickDown is what lets the held and released branches run, and it is
                    // cleared on release and on a right-button cancel.
                    hasClickDown = true;
                    startPosition = Input.mousePosition;
                    startPositionId = GetCellClickPosition(Input.mousePosition);
                }
            }
            else if (Input.GetMouseButton(0) && hasClickDown)
            {
                // Hint labels are refreshed only while the pointer is over a cell; off the board
                // both combine labels are hidden by the else branch further down.
                if (GetCellClickPosition(Input.mousePosition) > 0)
                {
                    endPosition = Input.mousePosition;
                    endPositionId = GetCellClickPosition(Input.mousePosition);
                    // The pointer's half of the target cell is taken from the live mouse position:
                    // 1 for the upper half and 2 for the lower half.
                    int upOrDown = GetUpOrDown(Input.mousePosition);
                    // Item ids above 0 are treated as an occupied cell. They index the item
                    // library 1-based, so id n reads item[n - 1].
                    int startItemId = GameSlot.dataBag.GetItemId(startPositionId);
                    int endItemId = GameSlot.dataBag.GetItemId(endPositionId);
                    if (startItemId > 0)
                    {
                        // The 30-pixel threshold matches the release test exactly: a move of 30.0
                        // pixels or less still counts as a click, and only a longer move onto a
                        // different cell previews a drop.
                        if (Vector3.Distance(startPosition, endPosition) > 30f && startPositionId != endPositionId)
                        {
                            if (endItemId > 0)
                            {
                                // A dragged item with id 8 dropped on an item with a different id
                                // gets its own branch ahead of the combine rules. A label appears
                                // only when the target's library entry has isLive equal to 0.
                                if (startItemId == 8 && endItemId != 8)
                                {
                                    if (MapDataLib.mdItemLib.item[endItemId - 1].isLive == 0)
                                    {
                                        // The label sits over the target cell of a 4-column grid
                                        // with 120-pixel spacing. For cell 6, x = -180 + (5 % 4) *
                                        // 120 = -60 and y = 330 - ceil(6 / 4) * 120 = 90. Label 0
                                        // is the upper label, and label 1 uses 270 in place of
                                        // 330, which puts it 60 pixels lower.
                                        dragHintBack[0].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                        dragHintText[0].text = SentenceBank.pack.sentences["copy"].ToString() + MapDataLib.mdItemLib.item[endItemId - 1].name;
                                        dragHintBack[0].transform.localScale = Vector3.one;
                                        dragHintBack[1].transform.localScale = Vector3.zero;
                                    }
                                }
                                else if (GameSlot.IsOpenCombine)
                                {
                                    // The rule for this pair gives the resulting id c and a hint
                                    // type, and the hint type's name is also used as the sentence
                                    // key for the label text.
                                    CombineRule combineRule = MapDataLib.mdItemLib.GetNewItemId(startItemId, endItemId);
                                    int c = combineRule.c;
                                    CombineHintType hintType = combineRule.hintType;
                                    bool isFeedOnly = false;
                                    // isFeedOnly is set when the target id is below 9 and the
                                    // dragged id is above 9. An id of exactly 9 on either side
                                    // never sets it.
                                    if (endItemId < 9 && startItemId > 9)
                                    {
                                        isFeedOnly = true;
                                    }
                                    // When the rule's result equals the target's own id, only the
                                    // lower feed label is shown, as the else branch does.
                                    if (c != endItemId)
                                    {
                                        // With advanced combine open, what is shown depends on
                                        // isFeedOnly first and then on the combine-mode buttons.
                                        // Without it, the rule's hint type alone decides.
                                        if (GameSlot.IsOpenAdvanceCombine)
                                        {
                                            // Feed-only pairs show just the lower feed label,
                                            // whatever combine mode is selected.
                                            if (isFeedOnly)
                                            {
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                                dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.pair)
                                            {
                                                // In pair mode both labels are placed, and the one
                                                // under the pointer is scaled to 1.2 while the other
                                                // shrinks to 0.8. Moving from the upper half to the
                                                // lower half of the same cell swaps which one is
                                                // emphasised.
                                                if (upOrDown == 1 || upOrDown == 2)
                                                {
                                                    dragHintBack[0].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                                    dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                                    dragHintText[0].text = SentenceBank.pack.sentences[combineRule.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[c - 1].name;
                                                    dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                                    if (upOrDown == 1)
                                                    {
                                                        dragHintBack[0].transform.localScale = Vector3.one * 1.2f;
                                                        dragHintBack[1].transform.localScale = Vector3.one * 0.8f;
                                                    }
                                                    else if (upOrDown == 2)
                                                    {
                                                        dragHintBack[0].transform.localScale = Vector3.one * 0.8f;
                                                        dragHintBack[1].transform.localScale = Vector3.one * 1.2f;
                                                    }
                                                }
                                                else
                                                {
                                                    dragHintBack[0].transform.localScale = Vector3.zero;
                                                    dragHintBack[1].transform.localScale = Vector3.zero;
                                                }
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                            {
                                                // In combine_first mode only the upper label is
                                                // shown, naming the item c that the pair would
                                                // produce.
                                                dragHintBack[0].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                                dragHintText[0].text = SentenceBank.pack.sentences[combineRule.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[c - 1].name;
                                                dragHintBack[0].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localScale = Vector3.zero;
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                            {
                                                // In feed_first mode only the lower feed label is
                                                // shown.
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                                dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                            }
                                        }
                                        else if (hintType == CombineHintType.combine)
                                        {
                                            // Without advanced combine, a hint type of combine
                                            // previews the combined result, and every other hint
                                            // type falls to the feed label below.
                                            dragHintBack[0].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                            dragHintText[0].text = SentenceBank.pack.sentences[combineRule.hintType.ToString()].ToString() + MapDataLib.mdItemLib.item[c - 1].name;
                                            dragHintBack[0].transform.localScale = Vector3.one;
                                            dragHintBack[1].transform.localScale = Vector3.zero;
                                        }
                                        else
                                        {
                                            dragHintBack[0].transform.localScale = Vector3.zero;
                                            dragHintBack[1].transform.localScale = Vector3.one;
                                            dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                            dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                        }
                                    }
                                    else
                                    {
                                        // The rule maps the pair back onto the target's id, so
                                        // only feeding is previewed.
                                        dragHintBack[0].transform.localScale = Vector3.zero;
                                        dragHintBack[1].transform.localScale = Vector3.one;
                                        dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                        dragHintText[1].text = SentenceBank.pack.sentences["feed_exp"].ToString();
                                    }
                                }
                                else
                                {
                                    // Combining is locked, so the upper label shows the
                                    // combine_not_open sentence over the target cell.
                                    dragHintBack[0].transform.localScale = Vector3.one;
                                    dragHintBack[1].transform.localScale = Vector3.zero;
                                    dragHintBack[0].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                    dragHintText[0].text = SentenceBank.pack.sentences["combine_not_open"].ToString();
                                }
                            }
                            else
                            {
                                // An empty target cell previews a plain move, using the lower
                                // label's position.
                                dragHintBack[0].transform.localScale = Vector3.zero;
                                dragHintBack[1].transform.localScale = Vector3.one;
                                dragHintBack[1].transform.localPosition = new Vector3(-180 + (endPositionId - 1) % 4 * 120, 270 - Mathf.CeilToInt(endPositionId / 4f) * 120, 0f);
                                dragHintText[1].text = SentenceBank.pack.sentences["move"].ToString();
                            }
                        }
                        else
                        {
                            // A short move, or a move back onto the start cell, shows the choosing
                            // label over the start cell with the dragged item's name, not over the
                            // cell under the pointer.
                            dragHintBack[0].transform.localScale = Vector3.one;
                            dragHintBack[1].transform.localScale = Vector3.zero;
                            dragHintBack[0].transform.localPosition = new Vector3(-180 + (startPositionId - 1) % 4 * 120, 330 - Mathf.CeilToInt(startPositionId / 4f) * 120, 0f);
                            dragHintText[0].text = SentenceBank.pack.sentences["choosing"].ToString() + MapDataLib.mdItemLib.item[startItemId - 1].name;
                        }
                    }
                    else
                    {
                        // The drag began on an empty cell, so there is nothing to preview and both
                        // labels are hidden.
                        dragHintBack[0].transform.localScale = Vector3.zero;
                        dragHintBack[1].transform.localScale = Vector3.zero;
                    }
                }
                else
                {
                    dragHintBack[0].transform.localScale = Vector3.zero;
                    dragHintBack[1].transform.localScale = Vector3.zero;
                }
                // Abyss labels 2 to 4 are handled outside the cell check, so they stay visible
                // while the pointer is off the board, where the release branch resolves throws.
                if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                {
                    if (startPositionId > 0)
                    {
                        int draggedItemId = GameSlot.dataBag.GetItemId(startPositionId);
                        if (draggedItemId > 0)
                        {
                            // All three abyss labels are shown first. Categories without a self or
                            // enemy action then hide labels 2 and 3, while label 4, the throw-out
                            // text, is kept for every item.
                            for (int i = 2; i <= 4; i++)
                            {
                                dragHintBack[i].transform.localScale = Vector3.one;
                            }
                            // The categories are tested in order: food or potion, then arrow bag,
                            // stone or poison, then equipment. An item matching an earlier test
                            // never reaches a later one.
                            if (MapDataLib.mdItemLib.item[draggedItemId - 1].IsFoodOrPotion)
                            {
                                dragHintText[2].text = SentenceBank.pack.sentences["abyss_drag_hint_use"].ToString();
                                dragHintText[3].text = SentenceBank.pack.sentences["abyss_drag_hint_throw_enemy"].ToString();
                            }
                            else if (MapDataLib.mdItemLib.item[draggedItemId - 1].IsArrowBag || MapDataLib.mdItemLib.item[draggedItemId - 1].IsStoneItem || MapDataLib.mdItemLib.item[draggedItemId - 1].IsPoisonItem)
                            {
                                dragHintText[2].text = SentenceBank.pack.sentences["abyss_drag_hint_throw_self"].ToString();
                                dragHintText[3].text = SentenceBank.pack.sentences["abyss_drag_hint_throw_enemy"].ToString();
                            }
                            else if (MapDataLib.mdItemLib.item[draggedItemId - 1].IsEquipment)
                            {
                                dragHintText[2].text = SentenceBank.pack.sentences["abyss_drag_hint_equip"].ToString();
                                dragHintText[3].text = SentenceBank.pack.sentences["abyss_drag_hint_throw_enemy"].ToString();
                            }
                            else
                            {
                                // Any other item keeps only the throw-out label.
                                dragHintBack[2].transform.localScale = Vector3.zero;
                                dragHintBack[3].transform.localScale = Vector3.zero;
                            }
                            dragHintText[4].text = SentenceBank.pack.sentences["abyss_drag_hint_throw_out"].ToString();
                        }
                        else
                        {
                            for (int i = 2; i <= 4; i++)
                            {
                                dragHintBack[i].transform.localScale = Vector3.zero;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 2; i <= 4; i++)
                        {
                            dragHintBack[i].transform.localScale = Vector3.zero;
                        }
                    }
                }
                else
                {
                    for (int i = 2; i <= 4; i++)
                    {
                        dragHintBack[i].transform.localScale = Vector3.zero;
                    }
                }
                // Holding the right button during a drag cancels it. Clearing hasClickDown makes
                // the later left release skip the click, drop and throw branches, and every hint
                // label, including the abyss ones, is hidden.
                if (Input.GetMouseButton(1))
                {
                    hasClickDown = false;
                    for (int i = 1; i <= dragHintBack.Count; i++)
                    {
                        dragHintBack[i - 1].transform.localScale = Vector3.zero;
                    }
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Every hint label is hidden on any release before the outcome is resolved, so no
                // preview outlives the drag.
                for (int i = 1; i <= dragHintBack.Count; i++)
                {
                    dragHintBack[i - 1].transform.localScale = Vector3.zero;
                }
                // Only a release over a cell, after a press that was tracked, counts as a click or
                // a drop. A release off the board falls through to the throw branches.
                if (GetCellClickPosition(Input.mousePosition) > 0 && hasClickDown)
                {
                    hasClickDown = false;
                    int upOrDown = GetUpOrDown(Input.mousePosition);
                    endPosition = Input.mousePosition;
                    // Release distance is measured in screen pixels from the press point. For
                    // example, a press at (100, 200) and a release at (118, 224) are 30 pixels
                    // apart, so the release is a click.
                    if (Vector3.Distance(startPosition, endPosition) <= 30f)
                    {
                        // For a click, the target is taken from the release point. Near a cell
                        // edge this can be a neighbouring cell of the one pressed, because 30
                        // pixels of movement is allowed.
                        startPositionId = GetCellClickPosition(Input.mousePosition);
                        // An order id of 0 means the clicked cell holds no item.
                        if (GameSlot.dataBag.GetItemOrderId(startPositionId) == 0)
                        {
                            // With crystal creation locked, clicking an empty cell plays a
                            // dissolve effect at a random panel point and a system sound, then
                            // calls RushReadStory.
                            if (!GameSlot.IsOpenCreateCrystal)
                            {
                                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0f)));
                                GameSound.PlaySystemSoundByMode(3);
                                RushReadStory();
                            }
                            else if (GameSlot.dataBag.BagEnergy >= MapDataLib.mdItemLib.GetExpNeedByLv(1))
                            {
                                // The chosen cell is stored on the bag before CreateCrystal(1), so
                                // the new crystal is placed in the clicked cell. Creation requires
                                // the bag energy to reach the experience needed for level 1.
                                GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                                CreateCrystal(1);
                            }
                            else
                            {
                                // When there is too little energy, a red floating error text
                                // appears at forgeErrorPosition, and nothing is created.
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["error_notenouphenergy"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), forgeErrorPosition, "", 0.5f));
                            }
                        }
                        else if (GameSlot.IsOpenPanel)
                        {
                            // Clicking an occupied cell records it as the chosen cell before
                            // OpenInfoPanel. When the info panel is locked, the same dissolve,
                            // sound and RushReadStory path as for an empty cell is used.
                            GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                            OpenInfoPanel();
                        }
                        else
                        {
                            GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0f)));
                            GameSound.PlaySystemSoundByMode(3);
                            RushReadStory();
                        }
                    }
                    else
                    {
                        // A drop acts only when the start and end cells differ and the start cell
                        // holds an item. Dropping onto the same cell, or dragging from an empty
                        // cell, does nothing here.
                        endPositionId = GetCellClickPosition(Input.mousePosition);
                        if (startPositionId != endPositionId && GameSlot.dataBag.GetItemOrderId(startPositionId) != 0)
                        {
                            // Dropping onto an empty cell moves the item.
                            if (GameSlot.dataBag.GetItemOrderId(endPositionId) == 0)
                            {
                                // The id, level, experience and generateCD are read out before
                                // RemoveItem so that they can be handed to the new DataItem built
                                // for the target cell.
                                int itemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                                int id = GameSlot.dataBag.item[itemOrderId - 1].id;
                                int lv = GameSlot.dataBag.item[itemOrderId - 1].lv;
                                int exp = GameSlot.dataBag.item[itemOrderId - 1].exp;
                                float generateCD = GameSlot.dataBag.item[itemOrderId - 1].generateCD;
                                RemoveItem(startPositionId);
                                // The insert position is asked for only after the removal, and the
                                // rebuilt item carries endPositionId as its cell.
                                int insertOrderId = GameSlot.dataBag.GetInsertOrderId(endPositionId);
                                GameSlot.dataBag.AddItemByOrder(insertOrderId, new DataItem(id, lv, exp, endPositionId, generateCD));
                                // The per-cell newGenerateCD value of the vacated start cell is
                                // zeroed.
                                bagCellBoardCanvas.newGenerateCD[startPositionId - 1] = 0f;
                            }
                            else
                            {
                                int startItemId = GameSlot.dataBag.GetItemId(startPositionId);
                                int endItemId = GameSlot.dataBag.GetItemId(endPositionId);
                                // The same id-8 special case as the hover preview. The dragged
                                // item's id is overwritten with the target's id when the target's
                                // isLive is 0, and the start cell is marked changed. The target
                                // item itself is left as it is.
                                if (startItemId == 8 && endItemId != 8)
                                {
                                    if (MapDataLib.mdItemLib.item[endItemId - 1].isLive == 0)
                                    {
                                        int itemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                                        GameSlot.dataBag.item[itemOrderId - 1].id = endItemId;
                                        GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                    }
                                }
                                else if (GameSlot.IsOpenCombine)
                                {
                                    // A target cell whose newGenerateCD is still above 0 blocks
                                    // the combine. Where the warning appears depends on
                                    // cellProtectType: 1 gives a floating text, and any other
                                    // value gives a message box.
                                    if (bagCellBoardCanvas.newGenerateCD[endPositionId - 1] > 0f)
                                    {
                                        if (bagCellBoardCanvas.cellProtectType[endPositionId - 1] == 1)
                                        {
                                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["warning_new_item_in_target_cell"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0f, -90f, 0f), "", 0.5f));
                                        }
                                        else
                                        {
                                            COMsgbox.newMsgBoxList.Add(new MsgBox("……", SentenceBank.pack.sentences["warning_new_item_in_target_cell"].ToString(), SystemFunctionType.none, false));
                                        }
                                    }
                                    else
                                    {
                                        // The half used for combining is chosen here. Without
                                        // advanced combine it is always 1. In pair mode the half
                                        // under the pointer is kept, while combine_first forces 1
                                        // and feed_first forces 2.
                                        if (!GameSlot.IsOpenAdvanceCombine)
                                        {
                                            upOrDown = 1;
                                        }
                                        else if (GameStatus.currentCombineMode != CombineBtnMode.pair)
                                        {
                                            if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                            {
                                                upOrDown = 1;
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                            {
                                                upOrDown = 2;
                                            }
                                        }
                                        // The rule is looked up again at drop time instead of
                                        // reusing the hover result, because the hover values are
                                        // local to the held branch.
                                        CombineHintType hintType = MapDataLib.mdItemLib.GetNewItemId(startItemId, endItemId).hintType;
                                        // Pairs whose hint type is combine or none, and every pair
                                        // once advanced combine is open, use the half chosen
                                        // above. Otherwise the pair is forced to 2, so without
                                        // advanced combine only combine or none hints ever pass 1.
                                        if (hintType == CombineHintType.combine || hintType == CombineHintType.none)
                                        {
                                            CombineTwoItem(startPositionId, endPositionId, upOrDown);
                                        }
                                        else if (GameSlot.IsOpenAdvanceCombine)
                                        {
                                            CombineTwoItem(startPositionId, endPositionId, upOrDown);
                                        }
                                        else
                                        {
                                            CombineTwoItem(startPositionId, endPositionId, 2);
                                        }
                                    }
                                }
                                else
                                {
                                    // When combining is locked, a drop onto another item plays the
                                    // dissolve effect and sound and shows the combine_not_open
                                    // text. Both items stay where they are.
                                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f, new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0f)));
                                    GameSound.PlaySystemSoundByMode(3);
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["combine_not_open"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0f, -90f, 0f), "", 0.5f));
                                }
                            }
                        }
                    }
                }
                else if (hasClickDown && GameSlot.IsOpenThrow)
                {
                    // A throw needs a tracked press and the throw feature to be open, and the
                    // release must be off every cell, because releases over a cell were taken by
                    // the branch above.
                    endPosition = Input.mousePosition;
                    // In normal play every off-board release asks for confirmation, wherever it
                    // lands. Other play modes split the screen into target regions.
                    if (GameStatus.CurrentPlayMode == PlayMode.normal)
                    {
                        // The order id is stored on GameSlot rather than in a local, so it is
                        // still available after this frame while the confirmation box is open.
                        GameSlot.ToConfirmThrowItemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                        if (GameSlot.ToConfirmThrowItemOrderId <= 0)
                        {
                            Debug.Log("ToConfirmThrowItemOrderId<0");
                            return;
                        }
                        _ = GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name;
                        Debug.Log(GameSlot.ThrowLevel + "," + GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].ThrowLevel);
                        // An item whose ThrowLevel is above the player's ThrowLevel cannot be
                        // thrown. Equal levels pass, for example a player level of 2 with an item
                        // level of 2.
                        if (GameSlot.ThrowLevel < GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].ThrowLevel)
                        {
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["throw_not_open_lv2"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0f, -90f, 0f), "", 0.5f));
                            return;
                        }
                        else
                        {
                            // The item's Name replaces $i in the confirmation sentence, and the
                            // box is raised with SystemFunctionType.confirmThrowItem.
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["confirm_throw_title"].ToString(), SentenceBank.pack.sentences["confirm_throw_sentence2"].ToString().Replace("$i", GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name), SystemFunctionType.confirmThrowItem, false));
                        }
                    }
                    else
                    {
                        // An empty start cell gives an order id of 0 or less, and the method
                        // returns without acting.
                        int itemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                        if (itemOrderId <= 0)
                        {
                            return;
                        }
                        int itemId = GameSlot.dataBag.item[itemOrderId - 1].id;
                        int itemLv = GameSlot.dataBag.item[itemOrderId - 1].lv;
                        string itemName = GameSlot.dataBag.item[itemOrderId - 1].Name;
                        // Release points are read in screen pixels with the origin at the bottom
                        // left. Below y = 480, the vertical middle of the 960-pixel canvas, the
                        // item is thrown out after confirmation. Above it, x ≤ 270 targets the
                        // hero and x > 270 targets the monster.
                        if (endPosition.y < 480f)
                        {
                            GameSlot.ToConfirmThrowItemOrderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                            _ = GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name;
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["confirm_throw_title"].ToString(), SentenceBank.pack.sentences["confirm_throw_sentence2"].ToString().Replace("$i", itemName), SystemFunctionType.confirmThrowItem, false));
                        }
                        else if (endPosition.x <= 270f)
                        {
                            // For library entries whose id is 80 or 90, the action is refused when
                            // GetMinLevelEquipId is 0 or less. The message depends on whether
                            // MaxEquipLv is above 0, and the early return keeps the item in the
                            // bag. When GetMinLevelEquipId is positive, the item falls through to
                            // the category checks below.
                            if ((MapDataLib.mdItemLib.item[itemId - 1].id == 80 || MapDataLib.mdItemLib.item[itemId - 1].id == 90) && GameSlot.dataBag.hero.GetMinLevelEquipId <= 0)
                            {
                                if (GameSlot.dataBag.hero.MaxEquipLv > 0)
                                {
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_fix_equip_maxout"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-50f, 0f, 0f), "", 0.5f));
                                    return;
                                }
                                else
                                {
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_fix_equip_none"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-50f, 0f, 0f), "", 0.5f));
                                    return;
                                }
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem)
                            {
                                // dataItem is built from the bag entry before RemoveItemByOrder,
                                // and this object is what reaches GetPoison after the bag entry is
                                // gone.
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                // Random.Range with integer bounds excludes the upper bound, so
                                // the second argument is 2, 3, 4 or 5. The damage comes from the
                                // item's id and level through GetThrowAtkValueByIdAndLv.
                                GameSlot.dataBag.hero.RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(itemId, itemLv), Random.Range(2, 6), 0, true, 1f);
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_throw_attack"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-50f, 0f, 0f), "", 0.5f));
                                GameSlot.dataBag.hero.GetPoison(dataItem);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                            {
                                // On the hero side, ExchangeEquipment is passed -1. The
                                // monster-side branch passes 1 with the same type and order id.
                                GameSlot.dataBag.ExchangeEquipment(-1, MapDataLib.mdItemLib.item[itemId - 1].EquipTypeInt, itemOrderId);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsInstantItem && !MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                            {
                                // Instant items that are not arrow bags are taken out of the bag
                                // and given to the hero through RecoverFromFood.
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                GameSlot.dataBag.hero.RecoverFromFood(dataItem, ThrowItemFromType.bag);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                            {
                                // An arrow bag is not always removed. dataItem is built before
                                // UseArrow, and it is dataItem, not the bag entry, that supplies
                                // the arrow_atk value and is passed to RecoverFromFood.
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.item[itemOrderId - 1].UseArrow();
                                GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                // The bag entry is removed only once its level reaches 0 after
                                // UseArrow. Otherwise it stays in its cell, marked changed so the
                                // board redraws it.
                                if (GameSlot.dataBag.item[itemOrderId - 1].lv == 0)
                                {
                                    GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                }
                                // The damage is 10 plus the first arrow_atk value, so an arrow_atk
                                // of 5 deals 15. Its final argument is 0.1f, where stone throws
                                // pass 1f.
                                GameSlot.dataBag.hero.RemoveHP(10 + dataItem.GetValueByAttribute(AttributeType.arrow_atk)[0], Random.Range(2, 6), 0, true, 0.1f);
                                UpdateCurrentItemValue(startPositionId);
                                GameSlot.dataBag.hero.RecoverFromFood(dataItem, ThrowItemFromType.bag);
                                UpdateAbyssBasicValue();
                            }
                        }
                        else if (endPosition.x > 270f && GameSlot.dataBag.IsMonsterAlive)
                        {
                            // currentMonsterId is 1-based into the current stage's monster list,
                            // and the monster id it gives is 1-based into abyssHeroList. The name
                            // is used only in the pick-up message below.
                            int currentMonsterId = GameSlot.dataBag.currentMonsterId;
                            int monsterId = GameSlot.dataBag.CurrentAbyssStage.monsterList[currentMonsterId - 1];
                            string monsterName = MapDataLib.abyss.abyssHeroList[monsterId - 1].name;
                            // The enemy side accepts traps as well as stones. The item leaves the
                            // bag, and the monster takes the throw damage and GetPoison with the
                            // item built before removal.
                            if (MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem || MapDataLib.mdItemLib.item[itemId - 1].IsTrap)
                            {
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                GameSlot.dataBag.monster.RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(itemId, itemLv), Random.Range(2, 6), 0, true, 1f);
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_throw_attack"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(50f, 0f, 0f), "", 0.5f));
                                GameSlot.dataBag.monster.GetPoison(dataItem);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                            {
                                // Equipment dropped on the enemy side goes through
                                // ExchangeEquipment with 1 in place of the hero side's -1.
                                GameSlot.dataBag.ExchangeEquipment(1, MapDataLib.mdItemLib.item[itemId - 1].EquipTypeInt, itemOrderId);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsInstantItem && !MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                            {
                                // An instant item thrown to the monster is removed, then passed to
                                // the monster's RecoverFromFood. Only food or potion items also
                                // raise the pick-up message box.
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                if (MapDataLib.mdItemLib.item[itemId - 1].IsFoodOrPotion)
                                {
                                    // The message box is built from the abyss pick-up title and
                                    // food sentences together with monsterName and itemName, and
                                    // it has no follow-up action.
                                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_food"].ToString().Replace("n", monsterName).Replace("f", itemName), SystemFunctionType.none, false));
                                }
                                GameSlot.dataBag.monster.RecoverFromFood(dataItem, ThrowItemFromType.bag);
                                UpdateAbyssBasicValue();
                            }
                            else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                            {
                                Debug.Log("throw enemy arrowbag");
                                // This mirrors the hero-side arrow bag branch, with the damage and
                                // RecoverFromFood applied to the monster. Here
                                // UpdateCurrentItemValue runs after RecoverFromFood rather than
                                // before it.
                                DataItem dataItem = new DataItem(GameSlot.dataBag.item[itemOrderId - 1]);
                                GameSlot.dataBag.item[itemOrderId - 1].UseArrow();
                                GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                if (GameSlot.dataBag.item[itemOrderId - 1].lv == 0)
                                {
                                    GameSlot.dataBag.RemoveItemByOrder(itemOrderId);
                                }
                                GameSlot.dataBag.monster.RemoveHP(10 + dataItem.GetValueByAttribute(AttributeType.arrow_atk)[0], Random.Range(2, 6), 0, true, 0.1f);
                                GameSlot.dataBag.monster.RecoverFromFood(dataItem, ThrowItemFromType.bag);
                                UpdateCurrentItemValue(startPositionId);
                                UpdateAbyssBasicValue();
                            }
                        }
                    }
                }
                else if (hasClickDown && GameSlot.dataBag.GetItemOrderId(startPositionId) > 0)
                {
                    // A tracked drag released off the board while throwing is locked shows
                    // throw_not_open, but only when the start cell holds an item.
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["throw_not_open"].ToString(), 39, new Color(0.588f, 0.478f, 0.4f), new Vector3(0f, -90f, 0f), "", 0.5f));
                }
                // Every release path that reaches this point ends the drag. The earlier returns in
                // the throw branches leave this line unreached.
                hasClickDown = false;
            }
        }
        else
        {
            Input.GetMouseButtonUp(0);
        }
    }

    //屏幕坐标（左下为原点）转为画布坐标（540x960中心为原点），再减去面板位置，返回中心在60像素内的格子位置1~16，没有为0
    private int GetCellClickPosition(Vector3 screenPos)
    {
        // In the abyss buy state the shop board is hit-tested instead of the bag board. The two
        // boards share cell layout data through COItemBoard.
        COItemBoard board = (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy) ? shopBoardPanelCanvas : bagCellBoardCanvas;
        // Subtracting half the canvas size moves the screen origin from the bottom-left corner to
        // the centre. For example, screen point (330, 600) on a board at local (0, 100) becomes
        // (60, 20).
        Vector3 pos = new Vector3(screenPos.x - 270f, screenPos.y - 480f, 0f) - board.transform.localPosition;
        // Cells are tested from 1 to 16 and the first hit is returned. A point exactly 60 pixels
        // from two neighbouring centres, which sit 120 pixels apart, goes to the lower-numbered
        // cell.
        for (int i = 1; i <= 16; i++)
        {
            if (Mathf.Abs(pos.x - board.cellCenterPosition[i - 1].x) <= 60f && Mathf.Abs(pos.y - board.cellCenterPosition[i - 1].y) <= 60f)
            {
                return i;
            }
        }
        return 0;
    }

    //1=格子上半（合成），2=格子下半（喂养），不在格子上为0
    private int GetUpOrDown(Vector3 screenPos)
    {
        // Halves are only decided over a cell, so any point that GetCellClickPosition maps to 0
        // returns 0.
        int pId = GetCellClickPosition(screenPos);
        if (pId == 0)
        {
            return 0;
        }
        COItemBoard board = (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy) ? shopBoardPanelCanvas : bagCellBoardCanvas;
        // Only the y axis is compared, after the same origin and board shift as the cell test. A
        // point level with the centre counts as the upper half, 1.
        if (screenPos.y - 480f - board.transform.localPosition.y >= board.cellCenterPosition[pId - 1].y)
        {
            return 1;
        }
        return 2;
    }

    //合成方式按钮：1=pair，2=combine_first，3=feed_first
    public void SwitchCombineMode(int mode)
    {
        // The 1-based button number is cast to the enum after subtracting 1, so button 1 selects
        // the enum's first value.
        GameStatus.currentCombineMode = (CombineBtnMode)(mode - 1);
        for (int i = 1; i <= 3; i++)
        {
            // The selected button's background gets std_color_1 and its label std_color_2, and the
            // others get the reverse, so exactly one button appears highlighted.
            btn_combine_mode_image[i - 1].color = (i == mode) ? std_color_1 : std_color_2;
            btn_combine_mode_str_text[i - 1].color = (i == mode) ? std_color_2 : std_color_1;
        }
    }

    //商店页签：1=买（商店面板），2=卖（背包面板，可存取开局布局）
    public void SwitchShopMode(int mode)
    {
        // Any mode other than 1 selects the sell state. Because this state change also switches
        // which board GetCellClickPosition and GetUpOrDown read, hit-testing follows the chosen
        // tab.
        GameStatus.CurrentSceneState = (mode == 1) ? SceneState.abyss_shop_buy : SceneState.abyss_shop_sell;
        // Hiding is done by scaling to zero rather than deactivating, and the same approach is
        // used for the drag hint labels.
        shopBoardPanel.transform.localScale = (mode == 1) ? Vector3.one : Vector3.zero;
        shopRefreshBtn.transform.localScale = (mode == 1) ? Vector3.one : Vector3.zero;
        // The layout save and load buttons appear only for mode 2, and the shop board and refresh
        // button only for mode 1, so any other value hides all four.
        abyssStartLayoutSaveBtn.transform.localScale = (mode == 2) ? Vector3.one : Vector3.zero;
        abyssStartLayoutLoadBtn.transform.localScale = (mode == 2) ? Vector3.one : Vector3.zero;
        for (int i = 1; i <= 2; i++)
        {
            shopBtnImage[i - 1].color = (i == mode) ? shop_color_1 : shop_color_2;
            shopBtnIconImage[i - 1].color = (i == mode) ? shop_color_2 : shop_color_1;
            shopBtnStrText[i - 1].color = (i == mode) ? shop_color_2 : shop_color_1;
        }
        // The item info is refreshed after the state and visibility changes, so it reflects the
        // tab just selected.
        UpdateShopItemInfo();
    }
}
