/*
 * Drives the screen changes of a Unity UI panel: title to story and back, the pause menu, the save
 * and load slot lists, and the per-frame display of story sentences as speech bubbles, full-screen
 * paragraphs and mission text. Most visual changes are coroutines started and stopped by string
 * name, so a caller first stops any running copy and its opposite animation before starting a new
 * one. Panels are hidden by setting their x scale to 0 and shown with scale 1. Entry points check
 * the shared GameStatus.CurrentSceneState, most also refuse while COMsgbox.IsMsgBoxOn, and they
 * set the next state before the animation plays. Slot and story data live in GameSlot: the
 * per-frame methods read its sentence state and timers, advance them, and copy the result onto the
 * UI text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    #region 帷幕落叶动画

    /// <summary>
    /// Spawns a field of leaves over a transparent curtain, waits about one second of frame time,
    /// then collapses the curtain. The loops run 10 × 17 = 170 times. i only sets the count, while
    /// j spreads the x of the vector passed to startLeaf from 330 (j = -8) to 1130 (j = 8) in steps
    /// of 50. The integer Random.Range calls exclude their upper bound, so the prefab index is 0 or
    /// 1, the offsets are -50..49 and the tilt is -30..29 degrees. Leaves are appended to
    /// leavesInTitle and are not removed here.
    /// </summary>
    IEnumerator CurtainLeafInOutInPlaying()
    {
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);

        for (int i = -6; i <= 3; ++i)
        {
            for (int j = -8; j <= 8; ++j)
            {
                leavesInTitle.Add(GameObject.Instantiate(leaf[UnityEngine.Random.Range(0, 2)], effectsCurtain.transform));
                leavesInTitle[leavesInTitle.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50), 0);
                leavesInTitle[leavesInTitle.Count - 1].transform.localRotation =
                    Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30, 30));
                leavesInTitle[leavesInTitle.Count - 1].GetComponent<TurningLeafUnit>().startLeaf(UnityEngine.Random.Range(0, 180), new Vector3(330 + (j + 8) * 50, 0, 0), 2.0f, LeafTurningType.swirlOutside);
                
            }
        }

        // Waits until the summed deltaTime passes 1; the curtain is collapsed only after that.
        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            yield return 0;
        }
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }

    #endregion

    #region 从标题到游戏界面的过程

    #region 开始游戏按钮

    /// <summary>
    /// Zooms the title layer and shifts it toward the upper left as t goes from 0 to 1 at
    /// speedScale per second. It then snaps the layer back to its rest transform and hides the
    /// title with a zero x scale. Example at t = 0.5: scale 1.4 and position (-106.5, 186); at t =
    /// 1: scale 1.8 and (-213, 372). After the reset, only the title's zero x scale keeps it out of
    /// view.
    /// </summary>
    IEnumerator newGameBtnStartCR(float speedScale=1)
    {
        float t = 0.0f;
        while (t <= 1.0f)
        {
            title_total_layer.transform.localScale = new Vector3(1 + t * 0.8f, 1 + t * 0.8f, 1);
            title_total_layer.transform.localPosition = new Vector3((0 - t) * 213, t * 372, 1);
            yield return 0;
            t += Time.deltaTime * speedScale;
        }
        title_total_layer.transform.localScale = new Vector3(1, 1, 1);
        title_total_layer.transform.localPosition = new Vector3(0, 0, 0);
        title.transform.localScale = new Vector3(0, 1, 1);
    }

    #endregion
    
    /// <summary>
    /// Sets the shared state to story play and refreshes the playing UI before any animation. It
    /// then plays the new-game transition (isNew) or, for a load from the title, places the playing
    /// panel directly. canControl is false during the refresh calls and is set back to true once
    /// they return, provided the state is still playing.
    /// </summary>
    IEnumerator FromTitleToPlayingIn(bool isNew = true)
    {

        GameStatus.canControl = false;
        //初始化playing界目的部分
        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;
        // These calls run after the state and mode are set and, on the title load path, after
        // GameSlot.LoadSingleSlot, so they work from the data already in GameSlot.
        ResetPlayingUIUnits();
        //播放初始故事段落
        StartGameAndStartNewSentence();
        bagCellBoardCanvas.UpdateItemCell();
        //设置变化条
        UpdateCurrentBagValue();
        float speedScale = 1.0f;
        if (GameStatus.CurrentSceneState == SceneState.playing)
        {
            GameStatus.canControl = true;
        }
        speedScale = 1.0f;
        if (isNew)
        {
            // The curtain and the title zoom run in parallel with the wait loop below. Stopping by
            // name first leaves a single copy of each, and this works only because they are also
            // started by name.
            StopCoroutine("CurtainInOut");
            StartCoroutine("CurtainInOut", speedScale);
            StopCoroutine("newGameBtnStartCR");
            StartCoroutine("newGameBtnStartCR", speedScale);

            // Waits the same 1/speedScale seconds as the title zoom, so the playing panel is
            // placed once the zoom has finished.
            float t = 0.0f;
            while (t <= 1.0f)
            {
                yield return 0;
                t += Time.deltaTime * speedScale;
            }
            playing.transform.localPosition = new Vector3(0, 0, 0);
            playing.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            // Loading from the title has no zoom: the panel is put at x = -540 and the
            // leaf-curtain coroutine is restarted by name.
            playing.transform.localPosition = new Vector3(-540, 0, 0);
            playing.transform.localScale = new Vector3(1, 1, 1);
            StopCoroutine("CurtainLeafInOut");
            StartCoroutine("CurtainLeafInOut");
        }
    }

    #endregion

    #region 从游戏界面到标题的过程
    /// <summary>
    /// Returns to the title from the pause menu, and is ignored unless control is enabled and the
    /// game is paused. It folds the pause buttons at once, stops any paragraph animation and starts
    /// the curtain transition. It also runs the pause-exit animation, which fades out the dimmed
    /// pause background.
    /// </summary>
    public void FromPlayingToTitle()
    {
        if (GameStatus.canControl && GameStatus.CurrentSceneState == SceneState.playing_pause)
        {
            ResetPauseBtnsPosition(0);
            StopCoroutine("StoryParagraphAnimationCRFull");
            StopCoroutine("StoryParagraphAnimationCR");
            StopCoroutine("FromPlayingToTitleIn");
            StartCoroutine(FromPlayingToTitleIn());
            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("ExitPausePlayingCR");
        }
    }

    /// <summary>
    /// Sets the state to title at once, so other state-gated entry points see title for the whole
    /// two-second transition. The black curtain fades in over about a second, the panels are
    /// swapped while the screen is fully black, and the curtain then fades out over about a second
    /// and collapses.
    /// </summary>
    IEnumerator FromPlayingToTitleIn()
    {
        
        GameStatus.CurrentSceneState = SceneState.title;

        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(1, 1, 1);
        for (float t = 0; t <= 1; t += Time.deltaTime)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
        }
        // Snaps to fully opaque because the loop can end just below alpha 1. The panel swap below
        // happens behind the opaque curtain: the paragraph layers and the playing panel collapse,
        // and the title and ending list appear.
        imageCurtain.color = new Color(0, 0, 0, 1);

        //初始化title中的UI unit
        storyParagraphBackLayer.transform.localScale = new Vector3(0, 1, 1);
        storyParagraphBackBack.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localScale = new Vector3(1, 1, 1);
        playing.transform.localScale = new Vector3(0, 1, 1);
        endingList.transform.localScale = new Vector3(1, 1, 1);


        for (float t = 1; t >= 0; t -= Time.deltaTime)
        {
            imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;
        }
        // Snaps to zero because the falling loop can stop with a small positive alpha.
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }
    #endregion

    #region 开始游戏并立刻保存

    /// <summary>
    /// Starts the current sentence in GameSlot and then refreshes the playing background.
    /// FromTitleToPlayingIn calls this for both new and loaded games.
    /// </summary>
    private void StartGameAndStartNewSentence()
    {
        GameSlot.StartNewSentence();
        UpdatePlayingBack();
    }

    /// <summary>
    /// Routes a slot button press to save, load, or abyss layout save or load, chosen by the
    /// current scene state; in any other state the press does nothing. id 0 is the fixed slot shown
    /// first, and ids above 0 are positions on the current page.
    /// </summary>
    public void TrySaveOrLoadInSlot(int id = 0)
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            TrySaveInSlot(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_loadlist
              || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            TryLoadInSlot(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            AbyssStartLayoutSave(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            AbyssStartLayoutLoad(id);
        }
    }

    /// <summary>
    /// Saves only when GameSlot.CanSave. The slot id stays 0 for id 0, otherwise it is (page - 1) *
    /// 6 + id; for example, page 2 button 3 gives slot 9. An existing "ProgressSlotStr3_" key for
    /// that slot puts the saveSlot order inside an overwrite confirmation box instead of queuing it
    /// at once. Neither path writes the save in this method.
    /// </summary>
    private void TrySaveInSlot(int id = 0)
    {
        if (GameSlot.CanSave)
        {
            int slotId = 0;
            if (id > 0)
            {
                slotId = (GameSlot.currentSlotPage - 1) * 6 + id;
            }
            if (PlayerPrefs.HasKey("ProgressSlotStr3_" + slotId))
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
                    SentenceBank.pack.sentences["isOverWriteOrNot"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.saveSlot, new int[] { slotId }), false));
            }
            else
            {
                // No existing key, so the saveSlot order goes straight to GameSlot without a
                // prompt.
                GameSlot.AddSystemOrderFunction(SystemFunctionType.saveSlot, new int[] { slotId });
            }
        }

        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                    SentenceBank.pack.sentences["cannot_save_in_this_slot"].ToString(),
                    SystemFunctionType.none, false));
        }
    }

    /// <summary>
    /// Uses the same slot id mapping as saving, and an empty slot (no key) makes the call do
    /// nothing. In the playing load list the load waits for confirmation in a message box; from the
    /// title it loads at once with no prompt.
    /// </summary>
    private void TryLoadInSlot(int id = 0)
    {
        int slotId = 0;
        if (id > 0)
        {
            slotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (PlayerPrefs.HasKey("ProgressSlotStr3_" + slotId))
        {
            if (GameStatus.CurrentSceneState == SceneState.playing_loadlist)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
                SentenceBank.pack.sentences["isLoadHereOrNot"].ToString(),
                new SystemOrderFunctionUnit(SystemFunctionType.loadSlot, new int[] { slotId }), false));
            }
            else if (GameStatus.CurrentSceneState == SceneState.title_loadlist)
            {
                // Order matters here. The list starts closing, GameSlot is reinitialised and the
                // slot is loaded, and only then does FromTitleToPlayingIn(false) start.
                // StartCoroutine runs that coroutine up to its first yield at once, and its false
                // branch has no yield, so the state becomes playing before this method returns.
                StopCoroutine("CloseLoadListCR");
                StartCoroutine("CloseLoadListCR");
                GameSlot.InitData();
                GameSlot.LoadSingleSlot(slotId);
                StopCoroutine("FromTitleToPlayingIn");
                StartCoroutine("FromTitleToPlayingIn", false);
            }
        }

        
    }

    /// <summary>
    /// Deletes with the same slot id mapping: the progress key in the save and load lists, or the
    /// abyss layout key in the layout lists. The brief text refresh and the "deleted" message
    /// follow in every state, whether or not a key existed.
    /// </summary>
    public void TryDeleteSlot(int id = 0)
    {
        int slotId = 0;
        if (id > 0)
        {
            slotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist
         || GameStatus.CurrentSceneState == SceneState.playing_loadlist
         || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            PlayerPrefs.DeleteKey("ProgressSlotStr3_" + slotId);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save
            || GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            PlayerPrefs.DeleteKey("abyss_start_layout_" + slotId);
        }

        UpdateSaveLoadSlotBriefText();
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(),
        SentenceBank.pack.sentences["has_delete_slot"].ToString(),
        SystemFunctionType.none, false));
    }

    #endregion

    #region 开启保存或者读取列表

    /// <summary>
    /// Opens the save list only from the pause menu with no message box showing. If
    /// GameSlot.CanSave is false, an error box appears and the state stays paused. The state is set
    /// before the coroutine starts because OpenSaveListCR reads it to choose its heading.
    /// </summary>
    public void OpenSaveMenuInPlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            if (GameSlot.CanSave)
            {
                GameStatus.CurrentSceneState = SceneState.playing_savelist;
                StopCoroutine("OpenSaveListCR");
                StopCoroutine("CloseSaveListCR");
                StartCoroutine("OpenSaveListCR");
                UpdateSaveLoadSlotBriefText();
            }
            else
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                    SentenceBank.pack.sentences["cannot_save_in_changing"].ToString(),
                    SystemFunctionType.none, false));
            }
        }
    }

    /// <summary>
    /// Follows the save menu pattern without the CanSave check. The state is set first so
    /// OpenLoadListCR chooses the load heading.
    /// </summary>
    public void OpenLoadMenuInPlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_loadlist;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("OpenLoadListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }

    /// <summary>
    /// timeScale is reset to 1 before the guard, so it applies even when the menu does not open. If
    /// a progress key for slot -1 exists, a two-choice box offers ContinueAbyssGame or
    /// openLoadMenuInTitle; otherwise the list opens directly.
    /// </summary>
    public void OpenLoadMenuInTitle()
    {
        Time.timeScale = 1;
        if (GameStatus.CurrentSceneState == SceneState.title && !COMsgbox.IsMsgBoxOn)
        {
            if (PlayerPrefs.HasKey("ProgressSlotStr3_-1"))
            {
                COMsgbox.newMsgBoxList.Add(
                    new MsgBox(SentenceBank.pack.sentences["abyss_continue_title"].ToString(),
                    SentenceBank.pack.sentences["abyss_continue_yes"].ToString(), SystemFunctionType.ContinueAbyssGame,
                    SentenceBank.pack.sentences["abyss_continue_no_in_title_load"].ToString(), SystemFunctionType.openLoadMenuInTitle)
                    );
            }
            else
            {
                OpenLoadMenuInTitle_step2();
            }
        }
    }

    /// <summary>
    /// Second stage of opening the title load list. Setting title_loadlist sends later slot presses
    /// down TryLoadInSlot's title path.
    /// </summary>
    private void OpenLoadMenuInTitle_step2()
    {
        GameStatus.CurrentSceneState = SceneState.title_loadlist;
        StopCoroutine("OpenLoadListCR");
        StopCoroutine("CloseLoadListCR");
        StartCoroutine("OpenLoadListCR");
        UpdateSaveLoadSlotBriefText();
    }

    #endregion
    #region 保存和读取列表

    /// <summary>
    /// Close-button dispatch: the two save-type states go to CloseSaveList and the three load-type
    /// states go to CloseLoadList, and each of those picks the state to return to.
    /// </summary>
    public void CloseSaveOrLoadList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            CloseSaveList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_loadlist
              || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            CloseLoadList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            CloseSaveList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            CloseLoadList();
        }
    }

    /// <summary>
    /// Fills the fixed slot (text index 0, slot 0) and six page slots. Text index k (1..6) shows
    /// slot (page - 1) * 6 + k, so page 3 covers slots 13..18. Id labels are set only for the page
    /// slots.
    /// </summary>
    private void UpdateSaveLoadSlotBriefText()
    {
        btnSaveLoadSlotBriefText[0].text = GameSlot.GetSlotBriefStr(0);
        for (int i = 2; i <= 7; ++i)
        {
            int sid = (GameSlot.currentSlotPage - 1) * 6 + i - 1;
            btnSaveLoadSlotBriefText[i - 1].text = GameSlot.GetSlotBriefStr(sid);
            btnSaveLoadSlotIdText[i - 1].text = "#" + sid;
        }
        saveSlotPageStrText.text = "页：" + GameSlot.currentSlotPage + "/" + GameSlot.maxSlotPage;
    }

    /// <summary>
    /// Wraps at both ends: going back from page 1 lands on maxSlotPage, and going past the maximum
    /// lands on 1. A delta larger than one step also lands on the far end; for example, with a
    /// maximum of 5, page 4 plus 3 gives page 1.
    /// </summary>
    public void SwitchSaveLoadSlotPage(int delta)
    {
        GameSlot.currentSlotPage += delta;
        if (GameSlot.currentSlotPage < 1) GameSlot.currentSlotPage = GameSlot.maxSlotPage;
        if (GameSlot.currentSlotPage > GameSlot.maxSlotPage) GameSlot.currentSlotPage = 1;
        UpdateSaveLoadSlotBriefText();
    }

    /// <summary>
    /// Puts every element in its hidden pose and chooses the heading by state. It then eases them
    /// toward their shown pose for 0.5 s and snaps them there. The save list moves button indices
    /// 1..7 only, leaving index 0 in place. Each frame covers a 15 * deltaTime share of the
    /// remaining distance, which is 25% at 60 fps and leaves about 0.02% after 30 frames. Lerp
    /// clamps its factor, so a frame of 1/15 s or longer jumps straight to the target.
    /// </summary>
    IEnumerator OpenSaveListCR()
    {

        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 0);
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            saveLoadTitleStrText.text = SentenceBank.pack.sentences["save_slots"].ToString();
        } else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            saveLoadTitleStrText.text = SentenceBank.pack.sentences["save_layouts"].ToString();
        }
        UpdateSaveLoadSlotBriefText();

        for (int i = 2; i <= 8; ++i)
        {
            btnSaveLoadSlot[i - 1].transform.localPosition = btnSaveSlotStartPosition[i - 1];
        }
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.one, 15 * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleEndPosition, 15 * Time.deltaTime);
            for (int i = 2; i <= 8; ++i)
            {
                btnSaveLoadSlot[i-1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[i - 1].transform.localPosition, btnSaveSlotEndPosition[i - 1], 15 * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1, 1, 1, 1), 15 * Time.deltaTime);
            yield return 0;
        }
        //扫尾
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 1);
        for (int i = 2; i <= 8; ++i)
        {
            btnSaveLoadSlot[i- 1].transform.localPosition = btnSaveSlotEndPosition[i- 1];
        }
    }

    /// <summary>
    /// Closes only while no message box is open, so an overwrite prompt keeps the list up. The game
    /// save list returns to the pause state, and the layout save list returns to abyss_shop_sell.
    /// </summary>
    private void CloseSaveList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("CloseSaveListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("CloseSaveListCR");
        }
    }

    /// <summary>
    /// Mirror of OpenSaveListCR. It starts from the shown pose, eases toward the hidden pose for
    /// 0.5 s and then snaps, over the same button indices 1..7.
    /// </summary>
    IEnumerator CloseSaveListCR()
    {

        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 1);
        for (int i = 2; i <= 8; ++i)
        {
            btnSaveLoadSlot[i-1].transform.localPosition = btnSaveSlotEndPosition[i - 1];
        }

        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.zero, 15 * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleStartPosition, 15 * Time.deltaTime);
            for (int i = 2; i <= 8; ++i)
            {
                btnSaveLoadSlot[i-1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[i-1].transform.localPosition, btnSaveSlotStartPosition[i-1], 15 * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1, 1, 1, 0), 15 * Time.deltaTime);
            yield return 0;
        }
        //扫尾
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 0);
        for (int i = 2; i <= 8; ++i)
        {
            btnSaveLoadSlot[i-1].transform.localPosition = btnSaveSlotStartPosition[i - 1];
        }
    }

    /// <summary>
    /// Like OpenSaveListCR but uses the load positions and moves all eight buttons, including index
    /// 0. The fixed slot's button is therefore animated only in the load list.
    /// </summary>
    IEnumerator OpenLoadListCR()
    {

        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 0);
        if (GameStatus.CurrentSceneState == SceneState.playing_loadlist || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            saveLoadTitleStrText.text = SentenceBank.pack.sentences["load_slots"].ToString();
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            saveLoadTitleStrText.text = SentenceBank.pack.sentences["load_layouts"].ToString();
        }
        UpdateSaveLoadSlotBriefText();

        for (int i = 1; i <= 8; ++i)
        {
            btnSaveLoadSlot[i - 1].transform.localPosition = btnLoadSlotStartPosition[i - 1];
        }
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.one, 15 * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleEndPosition, 15 * Time.deltaTime);
            for (int i = 1; i <= 8; ++i)
            {
                btnSaveLoadSlot[i-1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[i-1].transform.localPosition, btnLoadSlotEndPosition[i - 1], 15 * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1, 1, 1, 1), 15 * Time.deltaTime);
            yield return 0;
        }
        //扫尾
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 1);
        for (int i = 1; i <= 8; ++i)
        {
            btnSaveLoadSlot[i-1].transform.localPosition = btnLoadSlotEndPosition[i - 1];
        }
    }

    /// <summary>
    /// Picks the return state by list: the playing load list goes back to pause, the title load
    /// list to title, and the abyss layout load list to abyss_shop_sell. Nothing happens while a
    /// message box is open.
    /// </summary>
    private void CloseLoadList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_loadlist && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        }
        else if(GameStatus.CurrentSceneState == SceneState.title_loadlist && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.title;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        } else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load  && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        }
    }

    /// <summary>
    /// Mirror of OpenLoadListCR over all eight buttons, using the load start and end positions.
    /// </summary>
    IEnumerator CloseLoadListCR()
    {

        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 1);
        for (int i = 1; i <= 8; ++i)
        {
            btnSaveLoadSlot[i-1].transform.localPosition = btnLoadSlotEndPosition[i - 1];
        }

        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.zero, 15 * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleStartPosition, 15 * Time.deltaTime);
            for (int i = 1; i <= 8; ++i)
            {
                btnSaveLoadSlot[i-1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[i-1].transform.localPosition, btnLoadSlotStartPosition[i-1], 15 * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1, 1, 1, 0), 15 * Time.deltaTime);
            yield return 0;
        }
        //扫尾
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1, 1, 1, 0);
        for (int i = 1; i <= 8; ++i)
        {
            btnSaveLoadSlot[i-1].transform.localPosition = btnLoadSlotStartPosition[i - 1];
        }
    }

    #endregion

    #region 暂停按钮和退出暂停按钮

    /// <summary>
    /// Toggles pause. It pauses only when playing and the current sentence allows it, and it
    /// refreshes the read-speed label for the menu. While paused, it resumes instead.
    /// </summary>
    public void ClickPauseBtn()
    {
        if(GameStatus.CurrentSceneState == SceneState.playing && GameSlot.current_mss.CanPause)
        {
            PausePlaying();
            defaultReadSpeedStrText.text = GameSlot.DefaultReadSpeedStr;
        }else
            if(GameStatus.CurrentSceneState == SceneState.playing_pause)
        {
            ExitPausePlaying();
        }
    }

    void PausePlaying()
    {
        // The state switches to playing_pause before the animation, so a second press during the
        // fade-in already takes the resume path.
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("PausePlayingCR");  //记得每一个IEnumerator都不要并行的让他们跑两遍
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("PausePlayingCR");
           
        }
    }

    /// <summary>
    /// Type 0 folds the pause buttons at indices 1..6 onto btnsPausePosition[0] at zero scale over
    /// a clear background. Any other type puts them at their own positions at full scale over an
    /// opaque background. btnsPause[0] is never touched, and btnsPausePosition[0] serves only as
    /// the gathering point.
    /// </summary>
    void ResetPauseBtnsPosition(int type = 0)
    {
        if (type == 0)
        {
            for (int i = 2; i <= 7; ++i)
            {
                btnsPause[i - 1].transform.localPosition = btnsPausePosition[0];
                btnsPause[i - 1].transform.localScale = Vector3.zero;
            }
            pauseBackImage.color = new Color(0, 0, 0, 0);
        }
        else
        {
            for (int i = 2; i <= 7; ++i)
            {
                btnsPause[i - 1].transform.localPosition = btnsPausePosition[i - 1];
                btnsPause[i - 1].transform.localScale = Vector3.one;
            }
            pauseBackImage.color = new Color(0, 0, 0, 1);
        }
    }

    /// <summary>
    /// Starts from the folded layout. Over 0.5 s the background alpha rises as 2t, from 0 to about
    /// 1, while each button covers 40% of its remaining distance per frame. Because 0.4 is a
    /// per-frame factor, the ease runs faster at higher frame rates. The coroutine ends by snapping
    /// to the open layout.
    /// </summary>
    IEnumerator PausePlayingCR()
    {
        ResetPauseBtnsPosition(0);
        pauseBack.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            pauseBackImage.color = new Color(0, 0, 0, t * 2.0f);
            for (int i = 2; i <= 7; ++i)
            {
                btnsPause[i - 1].transform.localPosition = Vector3.Lerp(btnsPause[i - 1].transform.localPosition, btnsPausePosition[i - 1], 0.4f);
                btnsPause[i - 1].transform.localScale = Vector3.Lerp(btnsPause[i - 1].transform.localScale, Vector3.one, 0.4f);
            }
            yield return 0;
        }
        //扫尾
        ResetPauseBtnsPosition(1);
    }
    public void ExitPausePlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause  && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("ExitPausePlayingCR");           
        }
    }

    /// <summary>
    /// Reverse of PausePlayingCR: the alpha falls as 2t from 1, and the buttons shrink and ease
    /// back toward btnsPausePosition[0]. The background is then collapsed and the buttons folded.
    /// </summary>
    IEnumerator ExitPausePlayingCR()
    {
        ResetPauseBtnsPosition(1);
        for (float t = 0.5f; t >= 0; t -= Time.deltaTime)
        {
            pauseBackImage.color = new Color(0, 0, 0, t * 2.0f);
            for (int i = 2; i <= 7; ++i)
            {
                btnsPause[i - 1].transform.localPosition = Vector3.Lerp(btnsPause[i - 1].transform.localPosition, btnsPausePosition[0], 0.4f);
                btnsPause[i - 1].transform.localScale = Vector3.Lerp(btnsPause[i - 1].transform.localScale, Vector3.zero, 0.4f);
            }
            yield return 0;
        }
        //扫尾
        pauseBack.transform.localScale = Vector3.zero;
        ResetPauseBtnsPosition(0);
    }

    #endregion

    #region 清除故事knot
    public void ClearStoryKnots()
    {
        // Only queues a confirmation box carrying the clearSlot order; nothing is cleared in this
        // method.
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
        SentenceBank.pack.sentences["isClearStoryKnotsOrNot"].ToString(),
        SystemFunctionType.clearSlot, false));
    }
    #endregion

    #region 剧情播放：对话泡泡、全屏段落、任务

    /// <summary>
    /// Rebuilt on the first frame of each paragraph sentence in UpdateShowStoryParagraph, and the
    /// sentence being shown is appended to it every frame.
    /// </summary>
    string storyParagraphPageStr = "";//当前段落页里已显示完的句子

    //当前句子已显示的字数：按阅读时间(currentSentenceTime倒数到0)逐字出现，等待时全部显示
    int ShownLength(int length)
    {
        // Returns the full text while waiting or when textFlowTime is not positive; the second
        // case also keeps the division below from running with a zero divisor.
        if (GameSlot.currentSentenceState == SentenceState.wait || GameSlot.textFlowTime <= 0)
        {
            return length;
        }
        if (GameSlot.currentSentenceState == SentenceState.readyToStart)
        {
            return 0;
        }
        // Example: length 10, textFlowTime 2 s and currentSentenceTime 1.5 s give 10 * (1 - 0.75)
        // = 2.5, rounded up to 3 characters. A currentSentenceTime above textFlowTime gives a
        // negative count, which is clamped to 0.
        return Mathf.Max(0, Mathf.Min(length, Mathf.CeilToInt(length * (1 - GameSlot.currentSentenceTime / GameSlot.textFlowTime))));
    }

    //句子的进行：readyToStart出现 → reading按阅读速度显示文字 → wait句后等待（手动阅读时等点击）→ 下一句或跳转
    private void UpdateShowStorySpeak()
    {
        // Runs each frame on GameSlot.current_mss, advancing its state machine and then updating
        // the newest bubble's text. Branches that move to another sentence return early, skipping
        // the text update for that frame.
        MapStorySentence mss = GameSlot.current_mss;
        if (GameSlot.currentSentenceState == SentenceState.readyToStart)
        {
            // Only sentence types 1 and 5 create bubbles. The stack holds six: index 5 is
            // destroyed and indices 0..4 move up one slot, so a shifted element at index k sits on
            // line k + 1, k bubble heights above its startPosition, with its hint hidden. The new
            // bubble at index 0 comes from bubblePrefab[diaBoxType - 1], so diaBoxType starts at
            // 1. Types 1 and 2 use the first start position, and higher types use the second.
            if (mss.sentenceType == 1 || mss.sentenceType == 5)
            {
                //新泡泡在最下面，旧泡泡各上移一行，第6个以上的消失
                if (bubbleArray[5] != null)
                {
                    Destroy(bubbleArray[5]);
                }
                for (int i = 6; i >= 2; i--)
                {
                    bubbleArray[i - 1] = bubbleArray[i - 2];
                    bubbleUnitArray[i - 1] = bubbleUnitArray[i - 2];
                    if (bubbleArray[i - 1] != null)
                    {
                        bubbleUnitArray[i - 1].currentLine = i;
                        bubbleUnitArray[i - 1].hint.transform.localScale = Vector3.zero;
                        bubbleArray[i - 1].transform.localPosition = bubbleUnitArray[i - 1].startPosition + new Vector3(0, (i - 1) * bubbleHeight, 0);
                    }
                }
                bubbleArray[0] = Instantiate(bubblePrefab[mss.diaBoxType - 1], LayerSpeakCenter.transform);
                bubbleArray[0].transform.localPosition = startBubblePosition[mss.diaBoxType <= 2 ? 0 : 1];
                bubbleUnitArray[0] = bubbleArray[0].GetComponent<SpeakBubbleUnit>();
                bubbleUnitArray[0].StartAnimation(mss);
            }
            if (GameSlot.currentSentenceTime <= 0)//读档时接着存档里的时间
            {
                GameSlot.currentSentenceTime = GameSlot.textFlowTime;
            }
            GameSlot.currentSentenceState = SentenceState.reading;
        }
        else if (GameSlot.currentSentenceState == SentenceState.reading)
        {
            // Rush power is subtracted once per frame rather than scaled by deltaTime, so its
            // speed-up grows with the frame rate. When the reading time runs out, the pause after
            // the sentence begins; for example, msAfterSentence 500 gives 0.5 s.
            GameSlot.currentSentenceTime -= Time.deltaTime + GameSlot.RealReadRushPower;
            if (GameSlot.currentSentenceTime <= 0)
            {
                GameSlot.currentSentenceState = SentenceState.wait;
                GameSlot.currentSentenceTime = mss.msAfterSentence * 0.001f;
            }
        }
        else
        {
            // In manual reading the timer does not count down here, so the wait holds until
            // currentSentenceTime is set to 0 or below elsewhere. hasClickManualComplete then
            // becomes true, which hides the click hint.
            if (GameSlot.IsRealManualRead)
            {
                GameSlot.hasClickManualComplete = GameSlot.currentSentenceTime <= 0;//RushReadStory点击后为0
            }
            else
            {
                GameSlot.currentSentenceTime -= Time.deltaTime + GameSlot.RealReadRushPower;
            }
            // Checks run in this order: still waiting, a pending switch, the next sentence of the
            // same part, then an automatic jump to autoJumpTo (x, y, z). A type 4 sentence with
            // waitMissionId 0 keeps waiting even after its timer ends. If nothing applies, the
            // sentence stays in the wait state.
            if (GameSlot.currentSentenceTime > 0 || (mss.sentenceType == 4 && mss.waitMissionId == 0))
            {
                //还在等待；任务句等任务完成或失败时跳转
            }
            else if (GameSlot.HasSwitch)
            {
                GameSlot.CheckSwitchCase();
                return;
            }
            else if (!GameSlot.justEndOfPart)
            {
                GameSlot.currentSentenceId++;
                GameSlot.StartNewSentence();
                return;
            }
            else if (mss.canAutoJump)
            {
                GameSlot.StoryJumpTo(mss.autoJumpTo.x, mss.autoJumpTo.y, mss.autoJumpTo.z);
                GameSlot.StartNewSentence();
                return;
            }
            //小段落结束而不自动跳转：等选择框或结局的操作
        }
        // Retypes the newest bubble from fullStr every frame while it exists. The hint shows only
        // while the sentence waits for a manual click that has not come yet.
        if ((mss.sentenceType == 1 || mss.sentenceType == 5) && bubbleUnitArray[0] != null)
        {
            bubbleUnitArray[0].sentenceText.text = bubbleUnitArray[0].fullStr.Substring(0, ShownLength(bubbleUnitArray[0].fullStr.Length));
            bubbleUnitArray[0].hint.transform.localScale = (GameSlot.currentSentenceState == SentenceState.wait && GameSlot.IsRealManualRead && !GameSlot.hasClickManualComplete) ? Vector3.one : Vector3.zero;
        }
    }

    //全屏段落：进入时展开面板（或换背景），同一背景的句子接在同一页，有说话者时说话者是标题
    private void UpdateShowStoryParagraph()
    {
        // Starts the paragraph panel animation whenever GameSlot's flag is set, even for
        // non-paragraph sentences, and after that handles only type 3. A collapsed back panel (x
        // scale under 0.1) gets the full unfold, while an open one only swaps its background.
        MapStorySentence mss = GameSlot.current_mss;
        if (GameSlot.toChangeFromPlayingToStory)
        {
            GameSlot.toChangeFromPlayingToStory = false;
            StopCoroutine("StoryParagraphAnimationCRFull");
            StopCoroutine("StoryParagraphAnimationCR");
            StartCoroutine(storyParagraphBackBack.transform.localScale.x < 0.1f ? "StoryParagraphAnimationCRFull" : "StoryParagraphAnimationCR");
        }
        if (mss.sentenceType != 3)
        {
            return;
        }
        // A showParagraphTime of 0 marks a sentence's first frame here. The page prefix becomes
        // the text shown so far plus a line break when the story continues on the same page;
        // otherwise the page and the title both start empty.
        if (GameSlot.showParagraphTime == 0)
        {
            storyParagraphPageStr = GameSlot.toContinueStory ? storyParagraphStrText.text + "\n" : "";
            if (!GameSlot.toContinueStory)
            {
                storyParagraphTitleStrText.text = "";
            }
        }
        GameSlot.showParagraphTime += Time.deltaTime;
        // With a speaker, ShownLength paces the speaker name instead of the sentence, and the
        // whole sentence appears once the name is complete. For example, a four-letter name with
        // two letters shown leaves only the page prefix in the body.
        if (mss.speaker != "")
        {
            //标题按阅读速度出现，标题出完后正文整句出现
            int n = ShownLength(mss.speaker.Length);
            storyParagraphTitleStrText.text = mss.speaker.Substring(0, n);
            storyParagraphStrText.text = storyParagraphPageStr + (n < mss.speaker.Length ? "" : mss.Sentence);
        }
        else
        {
            storyParagraphStrText.text = storyParagraphPageStr + mss.Sentence.Substring(0, ShownLength(mss.Sentence.Length));
        }
    }

    //从游戏界面进入段落：清掉泡泡，背景换成该句的，整个段落面板展开
    IEnumerator StoryParagraphAnimationCRFull()
    {
        // Unfolds over about 0.5 s, since t rises at twice deltaTime. Bubbles are cleared first,
        // and the background prefab is chosen by diaBoxType - 1, the same way as for bubbles.
        ClearAllBubble();
        Destroy(storyParaBack);
        storyParaBack = Instantiate(storyParaBackPrefab[GameSlot.current_mss.diaBoxType - 1], storyParagraphBackLayer.transform);
        for (float t = 0; t <= 1; t += Time.deltaTime * 2)
        {
            storyParagraphBackBack.transform.localScale = new Vector3(t, 1, 1);
            storyParagraphBackLayer.transform.localScale = new Vector3(t, 1, 1);
            yield return 0;
        }
        storyParagraphBackBack.transform.localScale = Vector3.one;
        storyParagraphBackLayer.transform.localScale = Vector3.one;
    }

    //段落中换背景：背景层收起，换成该句的背景，再展开
    IEnumerator StoryParagraphAnimationCR()
    {
        // backId is read before the fold so the new background matches the sentence that started
        // the animation, even if current_mss changes during the fold. Each half takes about 0.25
        // s.
        int backId = GameSlot.current_mss.diaBoxType;
        for (float t = 1; t >= 0; t -= Time.deltaTime * 4)
        {
            storyParagraphBackLayer.transform.localScale = new Vector3(t, 1, 1);
            yield return 0;
        }
        Destroy(storyParaBack);
        storyParaBack = Instantiate(storyParaBackPrefab[backId - 1], storyParagraphBackLayer.transform);
        for (float t = 0; t <= 1; t += Time.deltaTime * 4)
        {
            storyParagraphBackLayer.transform.localScale = new Vector3(t, 1, 1);
            yield return 0;
        }
        storyParagraphBackLayer.transform.localScale = Vector3.one;
    }

    //段落后接着非段落的句子：收起段落面板，清空段落文字
    private void CheckExitStoryParagraph()
    {
        if (GameSlot.toChangeFromStoryToPlaying)
        {
            // Collapses the panel at once without animation, and stops any unfold still running,
            // which would otherwise keep raising the scale and reopen the panel.
            GameSlot.toChangeFromStoryToPlaying = false;
            StopCoroutine("StoryParagraphAnimationCRFull");
            StopCoroutine("StoryParagraphAnimationCR");
            storyParagraphBackBack.transform.localScale = new Vector3(0, 1, 1);
            storyParagraphBackLayer.transform.localScale = new Vector3(0, 1, 1);
            storyParagraphStrText.text = "";
            storyParagraphTitleStrText.text = "";
        }
    }

    private void ClearAllBubble()
    {
        // Destroys all six bubbles and sets both arrays to null, so UpdateShowStorySpeak's null
        // checks see an empty stack.
        for (int i = 1; i <= 6; i++)
        {
            if (bubbleArray[i - 1] != null)
            {
                Destroy(bubbleArray[i - 1]);
            }
            bubbleArray[i - 1] = null;
            bubbleUnitArray[i - 1] = null;
        }
    }

    //回到标题或结局树后，清掉故事界面留下的泡泡、段落和任务文字
    private void CheckClear()
    {
        // Clears the story leftovers on every call while the title or ending list state is set.
        if (GameStatus.CurrentSceneState == SceneState.title || GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            ClearAllBubble();
            storyParagraphStrText.text = "";
            storyParagraphTitleStrText.text = "";
            currentMissionText.text = "";
        }
    }

    //任务的完成（物品达到）与失败（限时到或物品没了）及跳转
    private void CheckMissionComplete()
    {
        GameSlot.CheckMissionComplete();
    }

    //任务列表变了：显示当前任务，刚完成的显示勾，刚失败的显示叉
    private void CheckMissionDisplay()
    {
        // missionListChanged is consumed here, so the text and icons update once per change. The
        // check and fail flags are cleared after use, so the next change hides each icon unless
        // its flag is set again.
        if (GameSlot.missionListChanged)
        {
            GameSlot.missionListChanged = false;
            currentMissionText.text = GameSlot.GetMissionListStr();
            missionCheck.transform.localScale = GameSlot.missionCheckedToShow ? Vector3.one : Vector3.zero;
            missionFail.transform.localScale = GameSlot.missionFailedToShow ? Vector3.one : Vector3.zero;
            GameSlot.missionCheckedToShow = false;
            GameSlot.missionFailedToShow = false;
        }
    }

    //任务栏和背包格从两边滑入
    IEnumerator ShowPlayingUIItemAndMissionCR()
    {
        // isHidingPanel changes before the slide starts. The Lerp factor is min(1, 10 *
        // deltaTime), which is 1/6 per frame at 60 fps, and a frame longer than 0.1 s moves
        // straight to the target. After 0.5 s the panels snap into place.
        GameSlot.isHidingPanel = false;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            playingPanelMission.transform.localPosition = Vector3.Lerp(playingPanelMission.transform.localPosition, playingPanelMissionShowPosition, Mathf.Min(1, 10 * Time.deltaTime));
            playingPanelItemCell.transform.localPosition = Vector3.Lerp(playingPanelItemCell.transform.localPosition, playingPanelItemCellShowPosition, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        playingPanelMission.transform.localPosition = playingPanelMissionShowPosition;
        playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
    }

    //任务栏和背包格滑出两边
    IEnumerator HidePlayingUIItemAndMissionCR()
    {
        // Uses the same easing as the show coroutine, toward the hide positions; isHidingPanel is
        // true from the first frame.
        GameSlot.isHidingPanel = true;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            playingPanelMission.transform.localPosition = Vector3.Lerp(playingPanelMission.transform.localPosition, playingPanelMissionHidePosition, Mathf.Min(1, 10 * Time.deltaTime));
            playingPanelItemCell.transform.localPosition = Vector3.Lerp(playingPanelItemCell.transform.localPosition, playingPanelItemCellHidePosition, Mathf.Min(1, 10 * Time.deltaTime));
            yield return 0;
        }
        playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
        playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
    }

    #endregion
}
