/*
 * Drives the title screen's author panels, the in-story reading controls and the per-frame abyss
 * fight UI, all as parts of one panel controller. Entry methods first check
 * GameStatus.CurrentSceneState and return unless the screen is in an expected state. They then
 * restart a named coroutine that animates transforms and moves the state on, so each state is left
 * only by its matching close. Title panels move between title, title_authorInfo and
 * title_thankAuthor. The history window saves PreviousSceneState and restores it on close. The
 * abyss methods read and write the shared GameSlot.dataBag.
 */
using System.Collections;
using UnityEngine;

public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Runs two linear 0.6 s slides in sequence: the function panel moves from its show to its hide
    /// position, then the button moves from its hidden to its shown position. Title state is
    /// restored only at the end.
    /// </summary>
    private IEnumerator CloseOtherFunctionListCR()
    {
        this.btn_otherModeList.transform.localPosition = this.catHidePosition;
        this.panel_otherFunctionList.transform.localPosition = this.otherFunctionPanelShowPosition;
        // t / 0.6 rarely lands on exactly 1 before the loop ends, so the assignment after each
        // loop snaps the transform to its exact end position.
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            this.panel_otherFunctionList.transform.localPosition = this.otherFunctionPanelShowPosition + (this.otherFunctionPanelHidePosition - this.otherFunctionPanelShowPosition) * (t / 0.6f);
            yield return 0;
        }
        this.panel_otherFunctionList.transform.localPosition = this.otherFunctionPanelHidePosition;
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            this.btn_otherModeList.transform.localPosition = this.catHidePosition + (this.catShowPosition - this.catHidePosition) * (t / 0.6f);
            yield return 0;
        }
        this.btn_otherModeList.transform.localPosition = this.catShowPosition;
        // Setting title last means title-only entry points such as OpenAuthorList stay blocked
        // until both slides have finished.
        GameStatus.CurrentSceneState = SceneState.title;
        yield break;
    }

    /// <summary>
    /// Only runs from the plain title state. The version label is rebuilt on every open, with an
    /// extra suffix in test mode.
    /// </summary>
    public void OpenAuthorList()
    {
        if (GameStatus.CurrentSceneState != SceneState.title)
        {
            return;
        }
        if (MapDataLib.mdTestSetting.isTestMode)
        {
            this.versionStrText.text = "版本号：" + Application.version + "（测）";
            this.CheckIsTestModeScript();
        }
        else
        {
            this.versionStrText.text = "版本号：" + Application.version;
        }
        // Stopping by name before starting keeps a repeated tap from running two copies of the
        // same open animation on the same transforms.
        this.StopCoroutine("OpenAuthorListCR");
        this.StartCoroutine("OpenAuthorListCR");
    }

    /// <summary>
    /// Logs how many story sentences remain once the free large-part length is subtracted. In this
    /// file it is called only from OpenAuthorList in test mode.
    /// </summary>
    private void CheckIsTestModeScript()
    {
        int num = MapStory.sentences.Count - MapStory.GetAllFreeLargePartLength();
        Debug.Log("largePartLengthes = " + num);
    }

    /// <summary>
    /// Switches to title_authorInfo at the start rather than the end, so CloseAuthorList is
    /// accepted while the opening animation is still running. Every element is reset to its start
    /// pose first, so the animation always begins from the same place.
    /// </summary>
    private IEnumerator OpenAuthorListCR()
    {
        GameStatus.CurrentSceneState = SceneState.title_authorInfo;
        this.authorInfoTitle.transform.localPosition = this.authorInfoTitleStartPosition;
        this.otherAuthorInfo.transform.localPosition = this.otherAuthorInfoStartPosition;
        this.btn_closeAuthorInfo.transform.localScale = new Vector3(0f, 0f, 1f);
        // The loops index mainAuthor and its pose arrays from 0 to 2, so each of those arrays
        // needs at least three entries.
        for (int i = 1; i <= 3; i++)
        {
            this.mainAuthor[i - 1].transform.localPosition = this.mainAuthorStartPosition[i - 1];
            this.mainAuthor[i - 1].transform.localRotation = Quaternion.Euler(this.mainAuthorStartRotation[i - 1]);
        }
        // Each frame moves a fraction min(1, 15·dt) of the remaining distance, which is an
        // ease-out. At 60 fps that is 0.25 per frame, leaving about 0.75^30 ≈ 0.0002 of the gap
        // after 0.5 s, before the snap below.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            this.authorInfoTitle.transform.localPosition = Vector3.Lerp(this.authorInfoTitle.transform.localPosition, this.authorInfoTitleTargetPosition, Mathf.Min(1f, 15f * Time.deltaTime));
            this.otherAuthorInfo.transform.localPosition = Vector3.Lerp(this.otherAuthorInfo.transform.localPosition, this.otherAuthorInfoTargetPosition, Mathf.Min(1f, 15f * Time.deltaTime));
            this.btn_closeAuthorInfo.transform.localScale = Vector3.Lerp(this.btn_closeAuthorInfo.transform.localScale, new Vector3(1f, 1f, 1f), Mathf.Min(1f, 15f * Time.deltaTime));
            for (int i = 1; i <= 3; i++)
            {
                this.mainAuthor[i - 1].transform.localPosition = Vector3.Lerp(this.mainAuthor[i - 1].transform.localPosition, this.mainAuthorTargetPositionIn[i - 1], Mathf.Min(1f, 15f * Time.deltaTime));
            }
            yield return 0;
        }
        this.authorInfoTitle.transform.localPosition = this.authorInfoTitleTargetPosition;
        this.otherAuthorInfo.transform.localPosition = this.otherAuthorInfoTargetPosition;
        this.btn_closeAuthorInfo.transform.localScale = new Vector3(1f, 1f, 1f);
        for (int i = 1; i <= 3; i++)
        {
            this.mainAuthor[i - 1].transform.localPosition = this.mainAuthorTargetPositionIn[i - 1];
        }
        yield break;
    }

    /// <summary>
    /// Accepted only from title_authorInfo, so it is ignored on the title screen and while the
    /// thank-you panel is open.
    /// </summary>
    public void CloseAuthorList()
    {
        if (GameStatus.CurrentSceneState != SceneState.title_authorInfo)
        {
            return;
        }
        this.StopCoroutine("CloseAuthorListCR");
        this.StartCoroutine("CloseAuthorListCR");
    }

    /// <summary>
    /// Mirrors the open animation toward the start positions. The three main-author elements
    /// instead go to separate out positions and rotations, so the closed pose can differ from the
    /// pose the open animation starts from.
    /// </summary>
    private IEnumerator CloseAuthorListCR()
    {
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            this.authorInfoTitle.transform.localPosition = Vector3.Lerp(this.authorInfoTitle.transform.localPosition, this.authorInfoTitleStartPosition, Mathf.Min(1f, 15f * Time.deltaTime));
            this.otherAuthorInfo.transform.localPosition = Vector3.Lerp(this.otherAuthorInfo.transform.localPosition, this.otherAuthorInfoStartPosition, Mathf.Min(1f, 15f * Time.deltaTime));
            this.btn_closeAuthorInfo.transform.localScale = Vector3.Lerp(this.btn_closeAuthorInfo.transform.localScale, new Vector3(0f, 0f, 1f), Mathf.Min(1f, 15f * Time.deltaTime));
            for (int i = 1; i <= 3; i++)
            {
                this.mainAuthor[i - 1].transform.localPosition = Vector3.Lerp(this.mainAuthor[i - 1].transform.localPosition, this.mainAuthorTargetPositionOut[i - 1], Mathf.Min(1f, 15f * Time.deltaTime));
                // The rotation is eased by lerping Euler angles. eulerAngles comes back in the
                // 0–360 range, so a target given as a negative angle is approached the long way
                // round.
                this.mainAuthor[i - 1].transform.localRotation = Quaternion.Euler(Vector3.Lerp(this.mainAuthor[i - 1].transform.localRotation.eulerAngles, this.mainAuthorTargetRotationOut[i - 1], Mathf.Min(1f, 15f * Time.deltaTime)));
            }
            yield return 0;
        }
        this.authorInfoTitle.transform.localPosition = this.authorInfoTitleStartPosition;
        this.otherAuthorInfo.transform.localPosition = this.otherAuthorInfoStartPosition;
        this.btn_closeAuthorInfo.transform.localScale = new Vector3(0f, 0f, 1f);
        for (int i = 1; i <= 3; i++)
        {
            this.mainAuthor[i - 1].transform.localPosition = this.mainAuthorTargetPositionOut[i - 1];
            this.mainAuthor[i - 1].transform.localRotation = Quaternion.Euler(this.mainAuthorTargetRotationOut[i - 1]);
        }
        // Title is restored only after the snap, so OpenAuthorList is refused during the close
        // animation.
        GameStatus.CurrentSceneState = SceneState.title;
        yield break;
    }

    /// <summary>
    /// The thank-you panel is a sub-layer reachable only while the author info is shown. Closing it
    /// returns to title_authorInfo, not to title.
    /// </summary>
    public void OpenAuthorThank()
    {
        if (GameStatus.CurrentSceneState != SceneState.title_authorInfo)
        {
            return;
        }
        this.StopCoroutine("OpenAuthorThankCR");
        this.StartCoroutine("OpenAuthorThankCR");
    }

    private IEnumerator OpenAuthorThankCR()
    {
        GameStatus.CurrentSceneState = SceneState.title_thankAuthor;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            // Uses the same ease-out as the author panels at rate 10, so about 0.833 of the gap
            // remains after one 60 fps frame.
            this.thankAuthorPanel.transform.localScale = Vector3.Lerp(this.thankAuthorPanel.transform.localScale, new Vector3(1f, 1f, 1f), Mathf.Min(1f, 10f * Time.deltaTime));
            yield return 0;
        }
        this.thankAuthorPanel.transform.localScale = new Vector3(1f, 1f, 1f);
        yield break;
    }

    public void CloseAuthorThank()
    {
        if (GameStatus.CurrentSceneState != SceneState.title_thankAuthor)
        {
            return;
        }
        this.StopCoroutine("CloseAuthorThankCR");
        this.StartCoroutine("CloseAuthorThankCR");
    }

    private IEnumerator CloseAuthorThankCR()
    {
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            this.thankAuthorPanel.transform.localScale = Vector3.Lerp(this.thankAuthorPanel.transform.localScale, new Vector3(0f, 0f, 1f), Mathf.Min(1f, 10f * Time.deltaTime));
            yield return 0;
        }
        this.thankAuthorPanel.transform.localScale = new Vector3(0f, 0f, 1f);
        GameStatus.CurrentSceneState = SceneState.title_authorInfo;
        yield break;
    }

    /// <summary>
    /// Each of these four handlers passes its id straight to MyLinks. They do no state check, so
    /// they work in any scene state.
    /// </summary>
    public void OpenQQGroup(int id)
    {
        MyLinks.OpenQQGroup(id);
    }

    public void OpenWeChatThankPage()
    {
        MyLinks.OpenWeChatThankPage();
    }

    public void OpenBilibiliPage(int id)
    {
        MyLinks.OpenBilibiliPage(id);
    }

    public void OpenForum(int id)
    {
        MyLinks.OpenForum(id);
    }

    /// <summary>
    /// Toggles between manual and automatic reading while playing or paused. The label is refreshed
    /// and the rush power is reset to the default speed, so a rush started in the old mode does not
    /// carry over.
    /// </summary>
    public void ChangeReadMode()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing && GameStatus.CurrentSceneState != SceneState.playing_pause)
        {
            return;
        }
        GameSlot.isManualRead = !GameSlot.isManualRead;
        this.btnReadModeText.text = GameSlot.ReadModeStr;
        GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
    }

    /// <summary>
    /// Acts only on sentences of type 1 or 3. In manual mode it zeroes currentSentenceTime while
    /// the sentence is reading or waiting. In automatic mode it sets playerReadRushPower to 0.05,
    /// which ChangeReadMode later resets to the default speed.
    /// </summary>
    public void RushReadStory()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing && GameStatus.CurrentSceneState != SceneState.playing_story)
        {
            return;
        }
        if (GameSlot.current_mss.sentenceType != 1 && GameSlot.current_mss.sentenceType != 3)
        {
            return;
        }
        if (GameSlot.isManualRead)
        {
            if (GameSlot.currentSentenceState == SentenceState.reading)
            {
                GameSlot.currentSentenceTime = 0f;
                return;
            }
            if (GameSlot.currentSentenceState == SentenceState.wait)
            {
                GameSlot.currentSentenceTime = 0f;
                return;
            }
        }
        else
        {
            GameSlot.playerReadRushPower = 0.05f;
        }
    }

    /// <summary>
    /// Chooses which skip confirmation to show. When the current timeline and knot have a complete
    /// value of 1, the skip is refused while missions are active, while saving is not allowed, or
    /// on an end sentence. Otherwise it shows the complete-story prompt. Any other complete value
    /// gets the uncomplete prompt with no such checks.
    /// </summary>
    public void ManualSkipInPlaying()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing_pause && GameStatus.CurrentSceneState != SceneState.playing)
        {
            return;
        }
        // Missions are checked first, so with both missions active and saving blocked only the
        // mission message appears.
        if (GameSlot.storyCompleteState.GetCompleteValue(GameSlot.currentStoryTimeLine, GameSlot.currentStoryKnot) == 1)
        {
            if (GameSlot.MissionListCount > 0)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["not_now"].ToString(), SentenceBank.pack.sentences["cannot_skip_in_mission"].ToString(), SystemFunctionType.none, false));
                return;
            }
            if (!GameSlot.CanSave)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["not_now"].ToString(), SentenceBank.pack.sentences["cannot_skip_in_action"].ToString(), SystemFunctionType.none, false));
            }
            else if (GameSlot.current_mss.isEndSentence)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["not_now"].ToString(), SentenceBank.pack.sentences["cannot_skip_in_switch"].ToString(), SystemFunctionType.none, false));
            }
            else
            {
                // When paused, the state is set back to playing and the unpause animation starts
                // before the prompt is queued, so the confirmation shows over the running story
                // instead of the pause layer.
                if (GameStatus.CurrentSceneState == SceneState.playing_pause)
                {
                    GameStatus.CurrentSceneState = SceneState.playing;
                    this.StopCoroutine("ExitPausePlayingCR");
                    this.StartCoroutine("ExitPausePlayingCR");
                    this.TrySkipStoryMsgBox(true);
                    return;
                }
                this.TrySkipStoryMsgBox(true);
            }
            return;
        }
        if (GameStatus.CurrentSceneState == SceneState.playing_pause)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            this.StopCoroutine("ExitPausePlayingCR");
            this.StartCoroutine("ExitPausePlayingCR");
            this.TrySkipStoryMsgBox(false);
            return;
        }
        this.TrySkipStoryMsgBox(false);
    }

    /// <summary>
    /// Both variants carry SystemFunctionType.skipStory, so confirming either box starts the same
    /// skip action. Only the title and body keys differ.
    /// </summary>
    private void TrySkipStoryMsgBox(bool hasCompleteStory = true)
    {
        if (hasCompleteStory)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["confirm_speed_title"].ToString(), SentenceBank.pack.sentences["confirm_speed_sentence"].ToString(), SystemFunctionType.skipStory, false));
            return;
        }
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["confirm_speed_title_uncomplete"].ToString(), SentenceBank.pack.sentences["confirm_speed_sentence_uncomplete"].ToString(), SystemFunctionType.skipStory, false));
    }

    /// <summary>
    /// Undoes a speed skip. timeScale returns to 1 and the read mode taken from
    /// preIsManualReadState is restored, so a skip does not leave the player in another mode.
    /// Removal of the curtain is queued as a system order rather than done here.
    /// </summary>
    public void ExitSpeedSkip()
    {
        Debug.Log("stop skip");
        Time.timeScale = 1f;
        GameSlot.isManualRead = GameSlot.preIsManualReadState;
        GameSlot.AddSystemOrderFunction(SystemFunctionType.removeExitSpeedSkipCurtain);
    }

    /// <summary>
    /// The 0.5 s wait is counted with Time.deltaTime, so it follows timeScale. The jump then
    /// targets currentSentenceId + 1, and the bag display is refreshed because the jump can change
    /// the bag.
    /// </summary>
    private IEnumerator SkipInPlayingCR()
    {
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            yield return 0;
        }
        GameSlot.StoryJumpToAndSkipToSwitchMission(GameSlot.currentStoryTimeLine, GameSlot.currentStoryKnot, GameSlot.currentStoryPartSmall, GameSlot.currentSentenceId + 1);
        GameSlot.StartNewSentence();
        this.bagCellBoardCanvas.UpdateItemCell();
        this.UpdateCurrentBagValue();
        yield break;
    }

    /// <summary>
    /// The default read speed can be cycled only from the pause state, and the label is refreshed
    /// from GameSlot after each switch.
    /// </summary>
    public void ChangeSpeedInPlaying()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing_pause)
        {
            return;
        }
        GameSlot.SwitchDefaultReadSpeed();
        this.defaultReadSpeedStrText.text = GameSlot.DefaultReadSpeedStr;
    }

    /// <summary>
    /// Opens the history only in story-and-action mode, while playing or paused, and on sentence
    /// type 1 or 4.
    /// </summary>
    public void OpenHistorySentenceWindow()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing && GameStatus.CurrentSceneState != SceneState.playing_pause)
        {
            return;
        }
        if (GameStatus.CurrentPlayMode != PlayMode.storyAndAction)
        {
            return;
        }
        if (GameSlot.current_mss.sentenceType != 1 && GameSlot.current_mss.sentenceType != 4)
        {
            return;
        }
        this.StopCoroutine("OpenHistorySentenceWindowCR");
        this.StartCoroutine("OpenHistorySentenceWindowCR");
    }

    private IEnumerator OpenHistorySentenceWindowCR()
    {
        // The previous state is saved so the close coroutine can return to either playing or
        // playing_pause, whichever was active on open.
        GameStatus.PreviousSceneState = GameStatus.CurrentSceneState;
        GameStatus.CurrentSceneState = SceneState.playing_historySentences;
        this.historySentenceParaText.text = GameSlot.HistorySentenceParagraph;
        this.appVersionInHistoryLayerText.text = Application.version;
        // The paragraph width is fixed at 466 and its height is set to the text's preferred
        // height, so the rect grows with the history length.
        this.historySentencePara.GetComponent<RectTransform>().sizeDelta = new Vector2(466f, this.historySentenceParaText.preferredHeight);
        // y = max(-386.4, (h - 986)·0.5 - 280). For h = 500: -243 - 280 = -523, clamped to -386.4.
        // For h = 1500: 257 - 280 = -23. Short text therefore sits at the clamp and longer text is
        // placed higher.
        this.historySentencePara.transform.localPosition = new Vector3(272f, Mathf.Max(-386.4f, (this.historySentenceParaText.preferredHeight - 986f) * 0.5f - 280f), 0f);
        this.historySentenceLayer.transform.localPosition = this.targetHistorySentenceWindowsPosition;
        this.historySentenceLayer.transform.localScale = Vector3.zero;
        // This loop counts t down from 0.5 to 0, but it runs for the same 0.5 s as the upward
        // loops elsewhere.
        for (float t = 0.5f; t >= 0f; t -= Time.deltaTime)
        {
            this.historySentenceLayer.transform.localScale = Vector3.Lerp(this.historySentenceLayer.transform.localScale, new Vector3(1f, 1f, 1f), Mathf.Min(1f, Time.deltaTime * 10f));
            this.historySentenceLayer.transform.localPosition = Vector3.Lerp(this.historySentenceLayer.transform.localPosition, new Vector3(0f, 0f, 0f), Mathf.Min(1f, Time.deltaTime * 10f));
            yield return 0;
        }
        this.historySentenceLayer.transform.localPosition = Vector3.zero;
        this.historySentenceLayer.transform.localScale = Vector3.one;
        yield break;
    }

    /// <summary>
    /// Copies the same HistorySentenceParagraph string the window shows, then queues a message box
    /// that asks for no follow-up action.
    /// </summary>
    public void CopyHistoryTextToClipBoard()
    {
        GUIUtility.systemCopyBuffer = GameSlot.HistorySentenceParagraph;
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(), SentenceBank.pack.sentences["history_copyto_clipboard"].ToString(), SystemFunctionType.none, false));
    }

    public void CloseHistorySentenceWindow()
    {
        if (GameStatus.CurrentSceneState != SceneState.playing_historySentences)
        {
            return;
        }
        this.StopCoroutine("CloseHistorySentenceWindowCR");
        this.StartCoroutine("CloseHistorySentenceWindowCR");
    }

    /// <summary>
    /// Shrinks the layer back toward its off-screen position. The state restore comes last, so a
    /// second CloseHistorySentenceWindow during the animation still passes its state check and
    /// restarts the close.
    /// </summary>
    private IEnumerator CloseHistorySentenceWindowCR()
    {
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            this.historySentenceLayer.transform.localScale = Vector3.Lerp(this.historySentenceLayer.transform.localScale, new Vector3(0f, 0f, 1f), Mathf.Min(1f, Time.deltaTime * 10f));
            this.historySentenceLayer.transform.localPosition = Vector3.Lerp(this.historySentenceLayer.transform.localPosition, this.targetHistorySentenceWindowsPosition, Mathf.Min(1f, Time.deltaTime * 10f));
            yield return 0;
        }
        this.historySentenceLayer.transform.localPosition = this.targetHistorySentenceWindowsPosition;
        this.historySentenceLayer.transform.localScale = new Vector3(0f, 0f, 1f);
        GameStatus.CurrentSceneState = GameStatus.PreviousSceneState;
        yield break;
    }

    /// <summary>
    /// Runs one abyss step. It updates the timer text, advances dataBag's fight, refreshes the
    /// cooldown bars, damage flashes and monster wait, then resolves hero death before monster
    /// death. When the hero drops to 0 hp in the same step the monster does, the monster branch is
    /// skipped for that step.
    /// </summary>
    private void UpdateAbyssFight()
    {
        if (Input.GetKeyUp(KeyCode.F5))
        {
            // Releasing F5 sets the monster's hp to -1, which the monster-defeat branch below
            // handles once the wait countdown is over.
            GameSlot.dataBag.monster.hp = -1;
        }
        if (GameSlot.abyssHasCheat)
        {
            this.abyss_roundTime_hint_text.text = "已作弊，成绩无效";
        }
        else if (GameSlot.abyssHasCheat2)
        {
            this.abyss_roundTime_hint_text.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.dataBag.currentAbyssRoundTime) + "(内测)";
        }
        else
        {
            this.abyss_roundTime_hint_text.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.dataBag.currentAbyssRoundTime);
        }
        GameSlot.dataBag.UpdateAbyssFight();
        this.UpdateAbyssRoleCDBar();
        this.UpdateBodyDamageEffect();
        this.UpdateMonsterWait();
        if (GameSlot.dataBag.hero.hp <= 0)
        {
            // Each drop to 0 hp costs one life. If any remain, hp is refilled to the equipment
            // maximum at once and a notice is queued.
            GameSlot.dataBag.hero.lifes--;
            if (GameSlot.dataBag.hero.lifes > 0)
            {
                GameSlot.dataBag.hero.hp = GameSlot.dataBag.hero.HPMaxWithEquipment;
                COMsgbox.newMsgBoxList.Add(new MsgBox("!!!", SentenceBank.pack.sentences["abyss_revive_full_at_once"].ToString(), SystemFunctionType.none, false));
            }
            else
            {
                // Replace swaps each occurrence of the letters t and n in the template. n becomes
                // stageId - 1, the number of floors cleared, so dying on stage 4 reports 3. Stage
                // 1 uses its own text instead.
                string text = SentenceBank.pack.sentences["abyss_current_time"].ToString().Replace("t", MyStrFunc.GetRecordTimeByFloat(GameSlot.currentAbyssRoundResultTime)).Replace("n", (GameSlot.dataBag.currentAbyssStageId - 1).ToString());
                if (GameSlot.dataBag.currentAbyssStageId == 1)
                {
                    text = SentenceBank.pack.sentences["abyss_current_time_on_1st_floor"].ToString();
                }
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_failed_title"].ToString().Replace("n", GameSlot.dataBag.currentAbyssStageId.ToString()), text, SystemFunctionType.GetResultAndExitAbyss, true));
                // The result is taken right after the failure box is queued and before the death
                // animation starts.
                this.GetResultBeforeExitAbyss();
                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    this.StartCoroutine("CloseInfoPanelCR");
                }
                this.StopCoroutine("heroGetDamageCR");
                this.StopCoroutine("heroDeadCR");
                // This fade is started from the IEnumerator rather than by name.
                base.StartCoroutine(this.heroDeadCR());
                if (GameSlot.isVibrationOn)
                {
                    Handheld.Vibrate();
                }
            }
        }
        else if (GameSlot.dataBag.monsterWaitCD <= 0f && GameSlot.dataBag.monster.hp <= 0)
        {
            GameSlot.AddAbyssHeroBeatCount(GameSlot.dataBag.monster.id);
            this.ClearMonsterBuffsIcon();
            this.StopCoroutine("enemyGetDamageCR");
            this.StopCoroutine("enemyDeadCR");
            this.StartCoroutine("enemyDeadCR");
            // Experience is scaled by the hero's abyss bonus in percent and rounded. With a base
            // of 40 and a bonus of 25: 40 · 125 / 100 = 50.
            int addExp = Mathf.RoundToInt(GameSlot.dataBag.CurrentAddExp * (100 + GameSlot.dataBag.hero.AbyssExpBonus) / 100f);
            Debug.Log("addExp =" + addExp);
            GameSlot.dataBag.currentExpGot += addExp;
            this.AbyssDropItem();
            // currentMonsterId is 1-based. Moving past the stage's monsterList count means the
            // beaten monster was the stage's last.
            GameSlot.dataBag.currentMonsterId++;
            if (GameSlot.dataBag.currentMonsterId > GameSlot.dataBag.CurrentAbyssStage.monsterList.Count)
            {
                // The stage id and shop flag are read before FadeTradeScroll runs, so the message
                // and the shop choice use the values from that moment.
                int currentAbyssStageId = GameSlot.dataBag.currentAbyssStageId;
                bool getShopOpen = GameSlot.dataBag.GetShopOpen;
                GameSlot.dataBag.FadeTradeScroll();
                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    this.StartCoroutine("CloseInfoPanelCR");
                }
                if (getShopOpen)
                {
                    this.AbyssOpenShop();
                }
                else
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_complete_stage"].ToString().Replace("n", currentAbyssStageId.ToString()), SentenceBank.pack.sentences["abyss_to_next_stage"].ToString(), SystemFunctionType.abyssNextStage, true));
                }
                if (GameSlot.dataBag.CurrentIsAbyssBossStage)
                {
                    GameSound.NewMusicPage(0);
                }
            }
            else
            {
                int currentMonsterId = GameSlot.dataBag.currentMonsterId;
                // After the increment, currentMonsterId - 1 indexes the wait before the next
                // monster and currentMonsterId - 2 indexes the monster just beaten. Beating the
                // first monster gives id 2, wait index 1 and monster index 0.
                GameSlot.dataBag.monsterWaitCD = GameSlot.dataBag.CurrentAbyssStage.waitSecondsList[currentMonsterId - 1] + GameSlot.dataBag.TotalAddWaitTime;
                GameSlot.dataBag.FadeHideScroll();
                GameSound.NewMusicPage(GameSlot.dataBag.CurrentAbyssStage.BGMId);
                // The slot is saved between monsters, after the wait and music are set, once the
                // kill's experience and drops are applied.
                GameSlot.SaveSlot(-1);
                int monsterId = GameSlot.dataBag.CurrentAbyssStage.monsterList[currentMonsterId - 2];
                // Monster ids in monsterList are 1-based into abyssHeroList, hence the - 1.
                string name = MapDataLib.abyss.abyssHeroList[monsterId - 1].name;
                string text = SentenceBank.pack.sentences["abyss_complete_monster_title"].ToString().Replace("n", name);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(text, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -180f, 0f), "", 0.5f, false));
                this.LoadNextMonsterForPreview();
            }
        }
    }

    /// <summary>
    /// The countdown before each monster both draws the timer and warns when the next hit would be
    /// lethal. The warning compares hero hp with the attacker's predicted attack minus the hero's
    /// defence: during the wait against the next monster, in a fight against the current one.
    /// </summary>
    private void UpdateMonsterWait()
    {
        if (GameSlot.dataBag.monsterWaitCD > 0f)
        {
            GameSlot.dataBag.monsterWaitCD -= Time.deltaTime;
            if (Input.GetMouseButton(1))
            {
                Debug.Log("GameSlot.dataBag.nextMonster.NextPredictAtk = " + GameSlot.dataBag.nextMonster.NextPredictAtk);
            }
            if (GameSlot.dataBag.hero.hp <= GameSlot.dataBag.nextMonster.NextPredictAtk - GameSlot.dataBag.hero.Defence)
            {
                string text = SentenceBank.pack.sentences["abyss_hp_vs_next_warning"].ToString();
                this.abyss_countDown_text.text = SentenceBank.pack.sentences["abyss_count_down"].ToString().Replace("s", Mathf.CeilToInt(GameSlot.dataBag.monsterWaitCD).ToString()) + "\n" + text;
                // abyssNextHitDieWarningCD grows only while the warning holds. Subtracting the
                // interval instead of resetting keeps the remainder, so a bullet fires about every
                // 2 s here and every 1 s in a fight. The two cases share one accumulator.
                this.abyssNextHitDieWarningCD += Time.deltaTime;
                if (this.abyssNextHitDieWarningCD > 2f)
                {
                    this.abyssNextHitDieWarningCD -= 2f;
                    // The bullet is pushed down 40 per weatherAbsorbTextBulletCount, starting at
                    // -100, so a count of 2 gives y = -180.
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(text, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0f), "", 0.5f, false));
                }
            }
            else
            {
                this.abyss_countDown_text.text = SentenceBank.pack.sentences["abyss_count_down"].ToString().Replace("s", Mathf.CeilToInt(GameSlot.dataBag.monsterWaitCD).ToString());
            }
            this.abyss_countDown_skip.transform.localScale = Vector3.one;
            // When the wait crosses zero within this call, the timer and skip button are hidden
            // and the new monster is loaded right away. The else branch below then does not run
            // for this frame.
            if (GameSlot.dataBag.monsterWaitCD <= 0f)
            {
                this.abyss_countDown_text.text = "";
                this.abyss_countDown_skip.transform.localScale = Vector3.zero;
                if (GameSlot.dataBag.CurrentIsAbyssBossStage)
                {
                    GameSound.NewMusicPage(18);
                }
                this.LoadNewMonsterInAbyss();
                return;
            }
        }
        else
        {
            this.abyss_countDown_text.text = "";
            this.abyss_countDown_skip.transform.localScale = Vector3.zero;
            if (GameSlot.dataBag.hero.hp <= GameSlot.dataBag.monster.NextPredictAtk - GameSlot.dataBag.hero.Defence)
            {
                string text = SentenceBank.pack.sentences["abyss_hp_next_will_die_warning"].ToString();
                this.abyss_countDown_text.text = text;
                this.abyssNextHitDieWarningCD += Time.deltaTime;
                if (this.abyssNextHitDieWarningCD > 1f)
                {
                    this.abyssNextHitDieWarningCD -= 1f;
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(text, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0f), "", 0.5f, false));
                }
            }
        }
    }

    /// <summary>
    /// Turns the damage flags raised elsewhere into flash animations and clears each flag, so one
    /// hit starts one flash. A new hit restarts a flash that is still running.
    /// </summary>
    private void UpdateBodyDamageEffect()
    {
        if (GameStatus.heroGetDamage)
        {
            GameStatus.heroGetDamage = false;
            this.StopCoroutine("heroGetDamageCR");
            this.StartCoroutine("heroGetDamageCR");
        }
        if (GameStatus.monsterGetDamage)
        {
            GameStatus.monsterGetDamage = false;
            this.StopCoroutine("enemyGetDamageCR");
            this.StartCoroutine("enemyGetDamageCR");
        }
    }

    /// <summary>
    /// Lowers red and green from 1 to 0 and back at twice real speed, a blue tint of about 0.5 s
    /// each way. The final frame can stop just short of full white.
    /// </summary>
    private IEnumerator heroGetDamageCR()
    {
        for (float t = 1f; t >= 0f; t -= Time.deltaTime * 2f)
        {
            this.heroBodyImage.color = new Color(t, t, 1f, 1f);
            yield return 0;
        }
        for (float t = 0f; t <= 1f; t += Time.deltaTime * 2f)
        {
            this.heroBodyImage.color = new Color(t, t, 1f, 1f);
            yield return 0;
        }
        yield break;
    }

    private IEnumerator enemyGetDamageCR()
    {
        for (float t = 1f; t >= 0f; t -= Time.deltaTime * 2f)
        {
            this.enemyBodyImage.color = new Color(t, t, 1f, 1f);
            yield return 0;
        }
        for (float t = 0f; t <= 1f; t += Time.deltaTime * 2f)
        {
            this.enemyBodyImage.color = new Color(t, t, 1f, 1f);
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Fades the hero image's alpha from 1 to 0 over about 1 s and leaves it transparent. The code
    /// shown here does not restore the alpha.
    /// </summary>
    private IEnumerator heroDeadCR()
    {
        for (float t = 1f; t >= 0f; t -= Time.deltaTime)
        {
            this.heroBodyImage.color = new Color(1f, 1f, 1f, t);
            yield return 0;
        }
        yield break;
    }

    private IEnumerator enemyDeadCR()
    {
        for (float t = 1f; t >= 0f; t -= Time.deltaTime)
        {
            this.enemyBodyImage.color = new Color(1f, 1f, 1f, t);
            yield return 0;
        }
        yield break;
    }

    /// <summary>
    /// Each bar's x scale is attackCD / AttackDelta, so a hero with attackCD 0.3 and AttackDelta
    /// 1.2 shows a quarter-length bar. If reading these values throws, the bar is hidden with a
    /// zero scale, and the two bars fail independently.
    /// </summary>
    private void UpdateAbyssRoleCDBar()
    {
        try
        {
            this.abyss_cdbar_self.transform.localScale = new Vector3(GameSlot.dataBag.hero.attackCD / GameSlot.dataBag.hero.AttackDelta, 1f, 1f);
        }
        catch
        {
            this.abyss_cdbar_self.transform.localScale = Vector3.zero;
        }
        try
        {
            this.abyss_cdbar_enemy.transform.localScale = new Vector3(GameSlot.dataBag.monster.attackCD / GameSlot.dataBag.monster.AttackDelta, 1f, 1f);
        }
        catch
        {
            this.abyss_cdbar_enemy.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Fills the hero's and the enemy's name, hp and attack labels. While a monster wait is
    /// running, the enemy fields show ??? and both debuff icons are hidden, so the next monster
    /// stays unrevealed.
    /// </summary>
    private void UpdateAbyssBasicValue()
    {
        this.abyss_name_self_text.text = GameSlot.dataBag.hero.NameWithLv;
        this.abyss_hp_self_text.text = GameSlot.dataBag.hero.hp + "/" + GameSlot.dataBag.hero.HPMaxWithEquipment;
        // floor(log10(x)) + 1 is the digit count of x ≥ 1, so this totals the digits of hp and of
        // max hp. For 12345/99999 the total is 4 + 4 + 2 = 10, which switches to the smaller font
        // size 18.
        if (Mathf.FloorToInt(Mathf.Log10(GameSlot.dataBag.hero.hp)) + Mathf.FloorToInt(Mathf.Log10(GameSlot.dataBag.hero.HPMaxWithEquipment)) + 2 >= 10)
        {
            this.abyss_hp_self_text.fontSize = 18;
        }
        else
        {
            this.abyss_hp_self_text.fontSize = 20;
        }
        this.abyss_atk_self_text.text = GameSlot.dataBag.hero.ATKWithLowHPBonus.ToString();
        this.UpdateAbyssHeroBuffs();
        if (GameSlot.dataBag.monsterWaitCD > 0f)
        {
            this.abyss_name_enemy_text.text = "???";
            this.abyss_hp_enemy_text.text = "???";
            this.abyss_atk_enemy_text.text = "???";
            this.monsterDebuffs[0].transform.localScale = Vector3.zero;
            this.monsterDebuffs[1].transform.localScale = Vector3.zero;
            return;
        }
        this.abyss_name_enemy_text.text = GameSlot.dataBag.monster.NameWithLv;
        this.abyss_hp_enemy_text.text = GameSlot.dataBag.monster.hp + "/" + GameSlot.dataBag.monster.HPMaxWithEquipment;
        if (Mathf.FloorToInt(Mathf.Log10(GameSlot.dataBag.monster.hp)) + Mathf.FloorToInt(Mathf.Log10(GameSlot.dataBag.monster.HPMaxWithEquipment)) + 2 >= 10)
        {
            this.abyss_hp_enemy_text.fontSize = 18;
        }
        else
        {
            this.abyss_hp_enemy_text.fontSize = 20;
        }
        this.abyss_atk_enemy_text.text = GameSlot.dataBag.monster.ATKWithLowHPBonus.ToString();
        this.UpdateAbyssMonsterBuffs();
    }
}
