using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    #region 帷幕落叶动画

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

        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            yield return 0;
        }
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }

    #endregion

    #region 从标题到游戏界面的过程

    #region 开始游戏按钮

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
    
    IEnumerator FromTitleToPlayingIn(bool isNew = true)
    {

        GameStatus.canControl = false;
        //初始化playing界目的部分
        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;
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
            StopCoroutine("CurtainInOut");
            StartCoroutine("CurtainInOut", speedScale);
            StopCoroutine("newGameBtnStartCR");
            StartCoroutine("newGameBtnStartCR", speedScale);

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
            playing.transform.localPosition = new Vector3(-540, 0, 0);
            playing.transform.localScale = new Vector3(1, 1, 1);
            StopCoroutine("CurtainLeafInOut");
            StartCoroutine("CurtainLeafInOut");
        }
    }

    #endregion

    #region 从游戏界面到标题的过程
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
        imageCurtain.color = new Color(0, 0, 0, 0);
        curtain.transform.localScale = new Vector3(0, 1, 1);
    }
    #endregion

    #region 开始游戏并立刻保存

    private void StartGameAndStartNewSentence()
    {
        GameSlot.StartNewSentence();
        UpdatePlayingBack();
    }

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

    private void TrySaveInSlot(int id = 0)
    {
        if (GameSlot.CanSave)
        {
            int savelotId = 0;
            if (id > 0)
            {
                savelotId = (GameSlot.currentSlotPage - 1) * 6 + id;
            }
            if (PlayerPrefs.HasKey("ProgressSlotStr3_" + savelotId))
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
                    SentenceBank.pack.sentences["isOverWriteOrNot"].ToString(),
                    new SystemOrderFunctionUnit(SystemFunctionType.saveSlot, new int[] { savelotId }), false));
            }
            else
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.saveSlot, new int[] { savelotId });
            }
        }

        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                    SentenceBank.pack.sentences["cannot_save_in_this_slot"].ToString(),
                    SystemFunctionType.none, false));
        }
    }

    private void TryLoadInSlot(int id = 0)
    {
        int savelotId = 0;
        if (id > 0)
        {
            savelotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (PlayerPrefs.HasKey("ProgressSlotStr3_" + savelotId))
        {
            if (GameStatus.CurrentSceneState == SceneState.playing_loadlist)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
                SentenceBank.pack.sentences["isLoadHereOrNot"].ToString(),
                new SystemOrderFunctionUnit(SystemFunctionType.loadSlot, new int[] { savelotId }), false));
            }
            else if (GameStatus.CurrentSceneState == SceneState.title_loadlist)
            {
                StopCoroutine("CloseLoadListCR");
                StartCoroutine("CloseLoadListCR");
                GameSlot.InitData();
                GameSlot.LoadSingleSlot(savelotId);
                StopCoroutine("FromTitleToPlayingIn");
                StartCoroutine("FromTitleToPlayingIn", false);
            }
        }

        
    }

    public void TryDeleteSlot(int id = 0)
    {
        int savelotId = 0;
        if (id > 0)
        {
            savelotId = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist
         || GameStatus.CurrentSceneState == SceneState.playing_loadlist
         || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            PlayerPrefs.DeleteKey("ProgressSlotStr3_" + savelotId);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save
            || GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            PlayerPrefs.DeleteKey("abyss_start_layout_" + savelotId);
        }

        UpdateSaveLoadSlotBriefText();
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(),
        SentenceBank.pack.sentences["has_delete_slot"].ToString(),
        SystemFunctionType.none, false));
    }

    #endregion

    #region 开启保存或者读取列表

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

    private void UpdateSaveLoadSlotBriefText()
    {
        btnSaveLoadSlotBriefText[0].text = GameSlot.GetSlotBriefStr(0);
        for (int i = 2; i <= 7; ++i)
        {
            int sid = (GameSlot.currentSlotPage - 1) * 6 + i - 1;
            btnSaveLoadSlotBriefText[i - 1].text = GameSlot.GetSlotBriefStr(sid);
            btnSaveLoadSlotIdText[i - 1].text = "#" + sid;
        }
        saveSlotPageStrText.text = "页：" + GameSlot.currentSlotPage + "/" + 20;
    }

    public void SwitchSaveLoadSlotPage(int delta)
    {
        GameSlot.currentSlotPage += delta;
        if (GameSlot.currentSlotPage < 1) GameSlot.currentSlotPage = 20;
        if (GameSlot.currentSlotPage > 20) GameSlot.currentSlotPage = 1;
        UpdateSaveLoadSlotBriefText();
    }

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
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("PausePlayingCR");  //记得每一个IEnumerator都不要并行的让他们跑两遍
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("PausePlayingCR");
           
        }
    }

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
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["warning"].ToString(),
        SentenceBank.pack.sentences["isClearStoryKnotsOrNot"].ToString(),
        SystemFunctionType.clearSlot, false));
    }
    #endregion
}
