/*
 * Holds the game's shared session state in static fields, and runs story playback, missions,
 * saving and the abyss mode's hero and ranking records. StartNewSentence is the central step: it
 * loads the sentence at the current timeline, knot, part and sentence position into current_mss,
 * then applies that sentence's item changes, scene-state switches and missions, and may autosave.
 * StoryJumpTo, CheckSwitchCase and CheckMissionComplete move that position and then call
 * StartNewSentence again. Most visible effects are not performed here; they are queued for other
 * components through AddSystemOrderFunction, COMsgbox.newMsgBoxList and the SuperTextBullet list.
 * Settings, progress slots, abyss hero stats and ranking records are turned into strings and kept
 * in PlayerPrefs. LoadGlobalSlot must run before the counters and abyss lists hold meaningful
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
public class GameSlot
{
    /// <summary>
    /// ClickPerSecond returns a fixed 1 until shousu_time holds at least this many timestamps.
    /// </summary>
    public const int ShouSuTimeListMaxCount = 10;
    public const float MaxClickPerSecond = 10f;
    /// <summary>
    /// ChangeMissionList uses this as the countdown for a mission whose msAfterSentence is 0.
    /// Stored in the float missionCompleteCheckCD, 99999999 rounds to 100000000, so the `&lt; 1e8`
    /// test in CheckMissionComplete fails and such a mission never times out.
    /// </summary>
    public const int MaxMissionMS = 99999999;

    /// <summary>
    /// The player's bag, which the story, missions and abyss shop all read and change. shop is a
    /// second DataBag that serves as the abyss shop's stock: TrySellItem refuses once it holds 16
    /// items and GenerateShopItem refills it with 14.
    /// </summary>
    public static DataBag dataBag = new DataBag();
    public static DataBag shop = new DataBag();

    /// <summary>
    /// Per-knot reach and complete values. LoadGlobalSlot creates it, or ClearStoryKnots does when
    /// nothing is saved, so it must exist before StoryJumpTo, StartNewSentence or the ending
    /// counters run.
    /// </summary>
    public static StoryCompleteState storyCompleteState;

    /// <summary>
    /// In manual read mode, StartNewSentence adds the finished sentence's wait time
    /// (msAfterSentence / 1000) to this value.
    /// </summary>
    public static float energyRecoverCD = 0; //能量恢复时间，1秒增加1，刚好对接魔笔版
    /// <summary>
    /// Four timers that are always advanced together in StartNewSentence and zeroed together in
    /// InitData; both loops assume exactly four entries.
    /// </summary>
    public static float[] autoForgeCD = new float[4];

    public static float autoSaveCD = 0;

    /// <summary>
    /// The sentence being played. Most properties below dereference it with no null check, so in
    /// story mode StartNewSentence or LoadProgressSlotStr must have set it before they are read.
    /// </summary>
    public static MapStorySentence current_mss;

    /// <summary>
    /// CheckMissionComplete and CheckSwitch paths set this to 4 just before calling
    /// StartNewSentence. IsCurrentSentenceHidePanel then keeps the panel visible for the new
    /// sentence, and StartNewSentence puts it back to 0 only after that check.
    /// </summary>
    public static int preSentenceType = 0;

    public static ItemInfoPanelState itemInfoPanelState = ItemInfoPanelState.normal;

    public static int targetForgeLv = 1;
    /// <summary>
    /// The setter logs each assignment. targetForgeLv is public, so code that writes the field
    /// directly bypasses the log.
    /// </summary>
    public static int TargetForgeLv
    {
        get { 
            return targetForgeLv; 
        }
        set 
        {
            Debug.Log("value = " + value);
            targetForgeLv = value;
        }
    }

    public static int targetDissolveLv = 0;


    public static float currentPlayingDragTime = 0;
    /// <summary>
    /// With currentSentenceId, these 1-based ids address the sentence that MapStory.GetSentence
    /// loads in StartNewSentence. StoryJumpTo resets the sentence id to 1.
    /// </summary>
    public static int currentStoryTimeLine = 1;
    public static int currentStoryKnot = 1;
    public static int currentStoryPartSmall = 1;

    public static int currentSentenceId = 1;

    /// <summary>
    /// StartNewSentence leaves this at readyToStart. LoadProgressSlotStr sets it to reading for
    /// saves newer than the 775 version threshold.
    /// </summary>
    public static SentenceState currentSentenceState = SentenceState.readyToStart;
    public static float currentSentenceTime = 0;

    /// <summary>
    /// Seconds the text takes to roll out; StartNewSentence computes it as msPerWord / 1000 times a
    /// character count.
    /// </summary>
    public static float textFlowTime = 0;
    /// <summary>
    /// Copied from current_mss.isEndSentence. StartNewSentence also forces it true when a put-in
    /// item does not fit and the sentence has a jump target.
    /// </summary>
    public static bool justEndOfPart = false;

    public static float showParagraphTime = 0;

    public static Vector3Int tempJumpFrom = Vector3Int.zero;

    /// <summary>
    /// StartNewSentence writes the state the new sentence wants into nextStoryState, compares it
    /// with currentStoryState to raise the toChange flags, and only then copies it across. That is
    /// why the flags reflect a real change between playing and story view.
    /// </summary>
    public static SceneState currentStoryState = SceneState.playing;
    public static SceneState nextStoryState = SceneState.playing;
    /// <summary>
    /// The diaBoxType of the last type-3 sentence. A new type-3 sentence that arrives with a
    /// different value re-runs the playing-to-story change instead of continuing.
    /// </summary>
    public static int preStoryBackId = 0;
    public static bool toChangeFromPlayingToStory = false;
    public static bool toChangeFromStoryToPlaying = false;
    public static bool toContinueStory = false;

    /// <summary>
    /// Uses the same three defaultReadSpeed bands as DefaultReadSpeedStr: near 0 gives 0.5, the
    /// band around 0.025 and the band around 0.05 both give 0.25, and anything outside the bands
    /// gives 0.5.
    /// </summary>
    public static float bubbleShiftInTime
    {
        get
        {
            if(defaultReadSpeed>-0.01f&&defaultReadSpeed<0.01f)
            {
                return 0.5f;
            }
            else if(defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f)
            {
                return 0.25f;
            }
            else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f)
            {
                return 0.25f;
            }
            else
            {
                return 0.5f;
            }
        }
    }

    /// <summary>
    /// Pending missions in the order they were added. ChangeMissionList appends and removes by a
    /// 1-based index; CheckMissionComplete scans from the newest entry.
    /// </summary>
    public static List<MapStorySentence> toShowMissionList = new List<MapStorySentence>();

    /// <summary>
    /// True outside story mode, and on a type-4 sentence that also opens crystal creation.
    /// CheckMissionComplete uses it to decide whether the info panel counts mission time at full
    /// rate or at one tenth.
    /// </summary>
    public static bool IsOpenPanelRealTime
    {
        get
        {
            return (GameStatus.CurrentPlayMode != PlayMode.story)
                ||(current_mss.sentenceType == 4&& current_mss.IsOpenCreateCrystal);
        }
    }

    public static int MissionListCount
    {
        get
        {
            return toShowMissionList.Count;
        }
    }


    /// <summary>
    /// Each overload appends a unit to systemOrderFunctionList. Nothing in this class runs the
    /// queue; it only fills it.
    /// </summary>
    public static void AddSystemOrderFunction(SystemFunctionType funType1)
    {
        systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1));
    }

    public static void AddSystemOrderFunction(SystemFunctionType funType1, params int[] coef1)
    {
        systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1, coef1));
    }
    public static void AddSystemOrderFunction(SystemFunctionType funType1, List<int> coef1)
    {
        systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1, coef1));
    }

    /// <summary>
    /// Queues a new unit built from the given unit's funType and coef, not the unit object itself.
    /// </summary>
    public static void AddSystemOrderFunction(SystemOrderFunctionUnit fun)
    {
        AddSystemOrderFunction(fun.funType, fun.coef);
    }

    /// <summary>
    /// Abyss mode never hides the panel. Nor does a story sentence while any mission is pending, or
    /// right after a mission or switch resolved (preSentenceType 4). Only otherwise does the
    /// sentence's own isHideBagPanel decide.
    /// </summary>
    public static bool IsCurrentSentenceHidePanel
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            if (toShowMissionList.Count > 0||preSentenceType==4)
            {
                return false;
            }
            return current_mss.isHideBagPanel;
        }
    }

    public static List<Vector2Int> systemPutInItemIdList = new List<Vector2Int>();
    public static List<Vector2Int> systemGetOutItemIdList = new List<Vector2Int>();

    /// <summary>
    /// One flag per bag slot, 16 in all, matching the 16-slot loops in InitData and
    /// StartNewSentence.
    /// </summary>
    public static bool[] itemIconIsMoving = new bool[16];

    /// <summary>
    /// StartNewSentence sets newDayNightTime and oldDayNightTime together, and only when the
    /// sentence's target time differs from oldDayNightTime. Repeated sentences with the same target
    /// therefore trigger no new change.
    /// </summary>
    public static int newDayNightTime = 0;
    public static int oldDayNightTime = 0;
    public static int currentDayNightTime = 0;
    
    public static float titleDayNightTime = 8;
    public static float titleDayNightPreT = 7;
    /// <summary>
    /// Wraps a negative hour into 0..24. For example, a titleDayNightTime of -3 gives 21, and 8
    /// stays 8.
    /// </summary>
    public static float titleT
    {
        get
        {
            if(titleDayNightTime<0)
            {
                return titleDayNightTime + 24;
            }
            else
            {
                return titleDayNightTime;
            }
        }
    }
    
    /// <summary>
    /// Raised by jumps and slot loads so the day/night change applies at once rather than
    /// gradually.
    /// </summary>
    public static bool instantTimeChange = false;

    /// <summary>
    /// -99999 is the "nothing restored" sentinel. StartNewSentence treats any value above -99998 as
    /// a saved sentence time, uses it once, and resets it to the sentinel.
    /// </summary>
    public static float slotSaved_waitSentenceCD = -99999;

    /// <summary>
    /// The queue filled by AddSystemOrderFunction and drained by components outside this class.
    /// </summary>
    public static List<SystemOrderFunctionUnit> systemOrderFunctionList = new List<SystemOrderFunctionUnit>();
    public static bool isSystemOrderFunctionOn = false;
    public static float isSystemOrderFunctionOnTime = 0;

    public static bool dissolveUntilTargetLv = false;


    public static bool isStoryModePanelOn = false;

    public static bool isHidingPanel = false;

    public static int returnTargetOrderId = 1;
    public static int returnTargetPositionId = 1;

    public static int returnToItemId = 10;
    public static int returnToCrystalId = 1;

    /// <summary>
    /// SwitchDefaultReadSpeed and LoadProgressSlotStr copy defaultReadSpeed into this field, so it
    /// follows the read-speed setting.
    /// </summary>
    public static float playerReadRushPower = 0;//快读功能，影响标准版和试玩版的剧情，魔笔版默认是关闭状态的，一次读完

    /// <summary>
    /// The player's rush power applies only outside abyss mode, when no mission is pending, and
    /// when the current sentence neither takes items out nor puts items in. In every other case it
    /// returns 0 so item and mission sentences play at normal pace.
    /// </summary>
    public static float RealReadRushPower
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return 0;
            }
            if (MissionListCount == 0
                && current_mss.getOutItemIdList.Count == 0
                && current_mss.putInItemIdList.Count == 0)
            {
                return playerReadRushPower;
            }
            return 0;
        }
    }

    /// <summary>
    /// Manual reading takes effect only outside abyss mode, when the manual flag is set, and when
    /// the sentence moves no items. The sentence must also be of type 1 or 3 with the story-mode
    /// panel closed. StartNewSentence uses this to credit the finished sentence's wait time to
    /// timers.
    /// </summary>
    public static bool IsRealManualRead
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            if (isManualRead
                &&current_mss.getOutItemIdList.Count==0
                &&current_mss.putInItemIdList.Count==0
            )
            {
                if (
                    (
                        current_mss.sentenceType == 1
                        ||current_mss.sentenceType == 3
                    )
                    &&(!isStoryModePanelOn)
                )
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Any time scale above 1.1 counts as speed skip; for instance the title-screen digit sequence
    /// in AddCheatCode sets 12. StartNewSentence drops back to scale 1 on type 2 and 4 sentences.
    /// </summary>
    public static bool IsInSpeedSkip
    {
        get
        {
            if(Time.timeScale>1.1f)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Three values are meaningful: 0, 0.025 and 0.05. The range checks below and in
    /// bubbleShiftInTime match them with a tolerance band.
    /// </summary>
    public static float defaultReadSpeed = 0.025f;
    /// <summary>
    /// Picks a localized label by the same bands: near 0, the band around 0.025, the band around
    /// 0.05, and an error label for any other value.
    /// </summary>
    public static string DefaultReadSpeedStr
    {

        get
        {
            string result = "";
            if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f)
            {
                result = SentenceBank.pack.sentences["speed_multiple_1X"].ToString();// "当前速度1X";
            }
            else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f)
            {
                result = SentenceBank.pack.sentences["speed_multiple_2X"].ToString();//"当前速度2X";
            }
            else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f)
            {
                result = SentenceBank.pack.sentences["speed_multiple_3X"].ToString();//"当前速度3X";
            }
            else
            {
                result = SentenceBank.pack.sentences["speed_multiple_error"].ToString();//"当前速度超出预期范围！";
            }
            return result;
        }

    }

    /// <summary>
    /// Cycles 0 → 0.025 → 0.05 → 0; any value outside the bands also returns to 0. The new value
    /// becomes the live rush power, and the whole settings string is saved at once.
    /// </summary>
    public static void SwitchDefaultReadSpeed()
    {
        
        if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f)
        {
            defaultReadSpeed = 0.025f;
        }
        else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f)
        {
            defaultReadSpeed = 0.05f;
        }
        else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f)
        {
            defaultReadSpeed = 0;
        }
        else
        {
            defaultReadSpeed = 0;
        }

        playerReadRushPower = defaultReadSpeed;
        SaveSetting();
    }

    /// <summary>
    /// preIsManualReadState holds the mode to restore when StartNewSentence leaves speed skip.
    /// </summary>
    public static bool isManualRead = true;
    public static bool preIsManualReadState = true;

    public static string ReadModeStr
    {
        get {
            if(isManualRead)
            {
                return SentenceBank.pack.sentences["manual"].ToString();
            }
            else
            {
                return SentenceBank.pack.sentences["auto"].ToString();
            }
        }
    }




    public static bool hasClickManualComplete = false;//在一些句子上，点击就相当于已经完成了该句意义的动作，直接跳过，按钮有特殊标记

    /// <summary>
    /// Auto reading always recovers. Manual reading recovers only on a type-4 sentence whose
    /// waitMissionId is 0.
    /// </summary>
    public static bool IsRecoverByReadMode
    {
        get
        {
            if(IsRealManualRead)
            {
                if(current_mss.sentenceType==4 && current_mss.waitMissionId == 0)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }
    }



    //秘籍检测

    public static List<int> cheatCodeList = new List<int>();
    /// <summary>
    /// Joins the stored digits in order, so [1,2,3,4] becomes "1234", which AddCheatCode compares
    /// as a four-character string.
    /// </summary>
    private static string CurrentCheatCode
    {
        get
        {
            string result = "";
            for (int i = 1; i <= cheatCodeList.Count; i++)
            {
                result += cheatCodeList[i-1];
            }
            return result;
        }
    }

    /// <summary>
    /// CheckNewRecord records no ranking result when abyssHasCheat is set. abyssHasCheat2 has the
    /// same effect, but only outside the editor.
    /// </summary>
    public static bool abyssHasCheat = false;
    public static bool abyssHasCheat2 = false;

    /// <summary>
    /// Keeps a sliding window of the last four inputs and acts when the window matches one of the
    /// fixed sequences. Most matches clear the window, so the next sequence starts fresh.
    /// </summary>
    public static void AddCheatCode(int n)
    {
        cheatCodeList.Add(n);
        Debug.Log("current cheat code = " + CurrentCheatCode);

        // Once a fifth input arrives, the oldest is dropped. For example, inputs 9,1,2,3,4 leave
        // [1,2,3,4].
        if (cheatCodeList.Count > 4)
        {
            cheatCodeList.RemoveAt(0);
        }
        // With fewer than four inputs no sequence can match yet.
        if (cheatCodeList.Count < 4)
        {
            return;
        }

        if (CurrentCheatCode == "1234")
        {
            FullStoryKnots();
            COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——记忆解放！", "所有剧情节点被激活了！"));
            cheatCodeList.Clear();
        }
        else if (CurrentCheatCode == "1122")
        {
            // Refills energy to the maximum for the current bag level; maxEnergy is indexed by
            // bagLevel - 1.
            dataBag.BagEnergy = MapDataLib.mdBag.maxEnergy[dataBag.bagLevel - 1];
            COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——大富翁！", "能量回复满了！"));
            cheatCodeList.Clear();

        }
        else if (CurrentCheatCode == "3311")
        {
            // The level rises by one at most, and never past 30.
            if(dataBag.bagLevel<30)
            {
                dataBag.bagLevel++;
            }
            COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——进化！", "升级了！"));
            cheatCodeList.Clear();
        }
        else if (CurrentCheatCode == "1413")
        {
            // This sequence acts in abyss mode only while paused, queueing the next stage and
            // flagging the run so CheckNewRecord skips it. On the ending list it instead prints
            // the unlock count, and the window is not cleared in that case.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause)
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.abyssNextStage);
                abyssHasCheat = true;
                COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊下一层！（已作弊，本轮成绩不计入排行榜）"));

                cheatCodeList.Clear();
            }
            else if (GameStatus.CurrentSceneState == SceneState.endinglist)
            {
                TextBullet.printErrorInfoBullet("总时间线进度=" + GameSlot.UnlockCalcKnotCount);
            }
        }
        else if(CurrentCheatCode=="1414")
        {
            // In paused abyss mode this adds every (id, level) pair from
            // MapDataAbyss.cheatCodeGiveItem to the bag and flags the run. On the ending list it
            // calls OpenKnotBeforeFirstTimeLock.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause)
            {
                for (int i = 1; i <= MapDataAbyss.cheatCodeGiveItem.Count; i++)
                {
                    dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[i - 1].x, MapDataAbyss.cheatCodeGiveItem[i - 1].y);
                }
                abyssHasCheat = true;
                COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊获得道具！（已作弊，本轮成绩不计入排行榜）"));

                cheatCodeList.Clear();
            }
            else if (GameStatus.CurrentSceneState == SceneState.endinglist)
            {
                OpenKnotBeforeFirstTimeLock();

                COMsgbox.newMsgBoxList.Add(new MsgBox("二分之一剧情！", "激活且仅激活了第一个时间锁前的节点！"));
                cheatCodeList.Clear();
            }
        }
        else if(CurrentCheatCode=="1111" && GameStatus.CurrentSceneState== SceneState.title)
        {
            // Only on the title screen. The window is not cleared, so IsInSpeedSkip stays true
            // until a type-2 or type-4 sentence resets the scale.
            Time.timeScale = 12;
        }
    }

    /// <summary>
    /// Rewrites every knot's progress: knots listed in stageBeforeFirstTimeLockList become reached
    /// and all others unreached, and completion is cleared for every knot. The two flags ask the
    /// ending list and ending tree to rebuild.
    /// </summary>
    public static void OpenKnotBeforeFirstTimeLock()
    {
        for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
        {
            int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
            int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;

            if (MapDataLib.mdTestSetting.stageBeforeFirstTimeLockList.Contains(new Vector2Int(tlId, kId)))
            {
                storyCompleteState.SetReachValue(tlId, kId, 1);
            }
            else
            {
                storyCompleteState.SetReachValue(tlId, kId, 0);
            }

            storyCompleteState.SetCompleteValue(tlId, kId, 0);
        }
        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }


    /// <summary>
    /// Click timestamps that ClickPerSecond reads; this class never adds to or trims the list.
    /// </summary>
    public static List<float> shousu_time = new List<float>();

    /// <summary>
    /// Returns 1 until the list holds ShouSuTimeListMaxCount entries. After that it returns the
    /// reciprocal of MyMathf.AverageDelta over the list.
    /// </summary>
    public static float ClickPerSecond
    {
        get
        {
            if(shousu_time.Count< ShouSuTimeListMaxCount)
            {
                return 1;
            }
            else
            {
                return 1 / MyMathf.AverageDelta(shousu_time);
            }
        }
    }

    //深渊设定
    public static int abyss_hero_eat_alert = 30;//自动吃高级的最低血量
    public static int abyss_hero_equip_alert = 3;//高级装备预警线

    /// <summary>
    /// At 100 or more shows "&lt;100%", at 0 or below shows the localized "never" text, otherwise
    /// "&lt;=" plus the value, such as "&lt;=30%".
    /// </summary>
    public static string Abyss_hero_eat_alert_str
    {
        get
        {
            if(abyss_hero_eat_alert>=100)
            {
                return "<100%";
            }
            else if(abyss_hero_eat_alert<=0)
            {
                return SentenceBank.pack.sentences["never"].ToString();
            }
            else
            {
                return "<=" + abyss_hero_eat_alert + "%";
            }
        }
    }

    /// <summary>
    /// -1 or below and 0 each map to their own localized text. Any positive value goes through the
    /// level template.
    /// </summary>
    public static string Abyss_hero_equip_alert_str
    {
        get
        {
            if (abyss_hero_equip_alert <= -1)
            {
                return SentenceBank.pack.sentences["abyss_equip_alert_never"].ToString();
            }
            else if (abyss_hero_equip_alert == 0)
            {
                return SentenceBank.pack.sentences["abyss_equip_alert_broken"].ToString();
            }
            else
            {
                // Replace("n", …) substitutes the number for every "n" character in the localized
                // template, not just a single placeholder.
                return "<=" + SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", abyss_hero_equip_alert.ToString());
            }
        }
    }


    public static bool isVibrationOn = false;//震动

    /// <summary>
    /// This and the two similar properties below only turn a boolean setting into the localized
    /// on/off label.
    /// </summary>
    public static string IsVibrationOn_str
    {
        get {
            if(isVibrationOn)
            {
                return SentenceBank.pack.sentences["on"].ToString();
            }
            else
            {
                return SentenceBank.pack.sentences["off"].ToString();
            }
        }
    }


    public static bool isEquipBriefInfoWindowOn = true;

    public static string IsEquipBriefInfoWindowOn_str
    {
        get
        {
            if (isEquipBriefInfoWindowOn)
            {
                return SentenceBank.pack.sentences["on"].ToString();
            }
            else
            {
                return SentenceBank.pack.sentences["off"].ToString();
            }
        }
    }

    public static bool isForgeEffectOn = true;

    public static string IsForgeEffectOn_str
    {
        get
        {
            if (isForgeEffectOn)
            {
                return SentenceBank.pack.sentences["on"].ToString();
            }
            else
            {
                return SentenceBank.pack.sentences["off"].ToString();
            }
        }
    }

    public static string userId = "";//用于问卷和完成历程上传


    /// <summary>
    /// Set only when every UploadSurvey event succeeds, and then also stored in PlayerPrefs under
    /// the same name.
    /// </summary>
    public static bool HasCompleteSurvey = false;
    /// <summary>
    /// A single dictionary reused across all six survey events in UploadSurvey. It is cleared at
    /// the start of each upload.
    /// </summary>
    private static Dictionary<string, object> BasicSurveyProperties = new Dictionary<string, object>();

    /// <summary>
    /// Field order is fixed and LoadSetting reads by position: eat alert, equip alert, vibration,
    /// forge volume, music volume, other volume, read speed, forge effect. Read speed uses the
    /// invariant culture so a decimal point, not a comma, is written and the comma split stays
    /// correct.
    /// </summary>
    public static string SettingStr
    {
        get
        {
            string result= abyss_hero_eat_alert + "," 
                + abyss_hero_equip_alert + "," 
                + isVibrationOn.ToString() + ",";

            result += GameSound.volume_forge + "," +
                GameSound.volume_music + "," +
                GameSound.volume_other;
            result += "," + defaultReadSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture);
            result += "," + isForgeEffectOn.ToString();

            return result;

        }
    }

    /// <summary>
    /// Overwrites the whole settings string each time; no per-field keys exist.
    /// </summary>
    public static void SaveSetting()
    {
        PlayerPrefs.SetString("setting", SettingStr);
    }

    /// <summary>
    /// Reads the fields by index in SettingStr's order. Saves with only six fields get the 0.025
    /// read speed, and the forge-effect flag keeps its current value when field 7 is missing. Any
    /// parse failure is swallowed, so fields parsed before the failure keep their new values and
    /// the rest keep their old ones.
    /// </summary>
    public static void LoadSetting(string dataStr)
    {
        string[] settingStrs = dataStr.Split(',');
        try
        {
            abyss_hero_eat_alert = int.Parse(settingStrs[0]);
            abyss_hero_equip_alert = int.Parse(settingStrs[1]);
            isVibrationOn = bool.Parse(settingStrs[2]);
            GameSound.volume_forge = int.Parse(settingStrs[3]);
            GameSound.volume_music = int.Parse(settingStrs[4]);
            GameSound.volume_other = int.Parse(settingStrs[5]);
            if (settingStrs.Length > 6)
            {
                defaultReadSpeed = float.Parse(settingStrs[6], System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                defaultReadSpeed = 0.025f;
            }
            if (settingStrs.Length > 7)
            {
                isForgeEffectOn = bool.Parse(settingStrs[7]);
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Play-time counters. SaveSlot writes them as floored ints, and LoadGlobalSlot reads them back
    /// as whole numbers.
    /// </summary>
    public static float totalPlayingTime = 0;
    public static float currentRoundPlayingTime = 0;
    public static float totalAbyssPlayingTime = 0;
    public static float currentAbyssRoundResultTime = 0;

    /// <summary>
    /// When set, the next StartNewSentence shows an error, resets the bag and restarts at knot 2,
    /// then clears the flag.
    /// </summary>
    public static bool readWrongStory = false;

    public static string checkString = "";

    /// <summary>
    /// Reports progress as the 0–10000 completion value, plus play time and knot and ending counts.
    /// Hours come from dividing by 3600 and rounding, so 7200 becomes 2.
    /// </summary>
    public static void UploadLevelToTapDB()
    {
        TapDB.setLevel(CompletePctInt10000);

        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("total_playing_time", Mathf.RoundToInt(totalPlayingTime / 3600f));
        props.Add("normal_knot_count_type", KnotReachCount);
        props.Add("normal_ending_count_type", NormalEndingGotCount);
        props.Add("egg_ending_count_type", EggEndingGotCount);
        props.Add("big_ending_count_type", BigEndingGotCount);

        TapDB.onEvent("story_complete", props);
    }

    /// <summary>
    /// Sends the abyss summary event; CheckNewRecord calls it after each stored result. Hours are
    /// rounded the same way as in UploadLevelToTapDB.
    /// </summary>
    public static void UploadAbyssCompleteToTapDB()
    {
        //当前在玩深渊的时间，格式转换一下
        Dictionary<string, object> props = new Dictionary<string, object>();
        props.Add("total_abyss_playing_hours", Mathf.RoundToInt(totalAbyssPlayingTime / 3600f));
        props.Add("best_stage_type", AbyssBestStage);
        props.Add("hero_unlock_count_type", AbyssHeroUnlockCount);
        props.Add("hero_max_lv_type", AbyssHeroMaxLv);

        TapDB.onEvent("abyss_complete", props);
    }

    /// <summary>
    /// Sends the survey as six TapDB events. The first carries the ten base answers. Each later
    /// event drops the previous event's extra key and adds its own, so each carries the first nine
    /// answers plus one question-specific field. A failure in any send is caught and only recorded,
    /// so the remaining parts are still attempted.
    /// </summary>
    public static void UploadSurvey()
    {
        bool isErrMsg = false;


        // Clearing first makes a repeated upload start from the same key set; Dictionary.Add would
        // otherwise throw on the keys left from the last run.
        BasicSurveyProperties.Clear();

        //年龄
        BasicSurveyProperties.Add("player_age", MapDataLib.survey.questions[0].ChooseUploadList[0]);
        //职业
        BasicSurveyProperties.Add("player_job", MapDataLib.survey.questions[1].ChooseUploadList[0]);
        //发行面额
        BasicSurveyProperties.Add("player_cost_per_month", MapDataLib.survey.questions[2].ChooseUploadList[0]);
        // 平台
        BasicSurveyProperties.Add("favorite_game_platform", MapDataLib.survey.questions[3].ChooseUploadListStr);
        //喜欢的类型
        BasicSurveyProperties.Add("favorite_game_type", MapDataLib.survey.questions[4].ChooseUploadListStr);
        //剧情程度
        BasicSurveyProperties.Add("favorite_story_type", MapDataLib.survey.questions[5].ChooseUploadListStr);
        //美术风格
        BasicSurveyProperties.Add("favorite_art_part", MapDataLib.survey.questions[6].ChooseUploadListStr);
        //游戏风格与目的
        BasicSurveyProperties.Add("art_purpose", MapDataLib.survey.questions[7].ChooseUploadListStr);
        //付费意向
        BasicSurveyProperties.Add("favorite_pay_type", MapDataLib.survey.questions[8].ChooseUploadListStr);
        //获知渠道
        BasicSurveyProperties.Add("where_know_this_game", MapDataLib.survey.questions[9].ChooseUploadList[0]);
        // Logs the exact key set about to be sent for this part.
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_1", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }

        // The ten-answer key set is reduced to nine here, and every later event keeps those nine.
        BasicSurveyProperties.Remove("where_know_this_game");
        //喜欢的环节
        BasicSurveyProperties.Add("love_which_part_this_game",   MapDataLib.survey.questions[10].ChooseUploadListStr);
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_2", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }

        BasicSurveyProperties.Remove("love_which_part_this_game");

        //难度评价
        BasicSurveyProperties.Add("how_hard_story_this_game", MapDataLib.survey.questions[11].ChooseUploadList[0]);
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_3", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }
        BasicSurveyProperties.Remove("how_hard_story_this_game");

        //愿意购买
        BasicSurveyProperties.Add("want_to_pay_for_this_game", MapDataLib.survey.questions[12].ChooseUploadList[0]);
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_4", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }
        BasicSurveyProperties.Remove("want_to_pay_for_this_game");

        //最期望追加
        BasicSurveyProperties.Add("most_want_in_this_game", MapDataLib.survey.questions[13].ChooseUploadListStr);
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_5", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }
        BasicSurveyProperties.Remove("most_want_in_this_game");

        //我们应该扩展的方面
        BasicSurveyProperties.Add("expands_for_this_game", MapDataLib.survey.questions[14].ChooseUploadListStr);
        OutputBasicSurveyProperties();
        try
        {
            TapDB.onEvent("survey_part_6", BasicSurveyProperties);
        }
        catch
        {
            isErrMsg = true;
        }



        // The survey counts as done, and is stored in PlayerPrefs, only if none of the six sends
        // threw. Otherwise an error message is queued and the flag stays false.
        if(isErrMsg)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                SentenceBank.pack.sentences["abyss_survey_upload_wrong"].ToString()));
        }
        else
        {
            HasCompleteSurvey = true;
            PlayerPrefs.SetInt("HasCompleteSurvey", 1);
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_survey_upload_complete_title"].ToString(),
                SentenceBank.pack.sentences["abyss_survey_upload_complete_desc"].ToString()));
        }
    }

    /// <summary>
    /// Writes pairs as key;value back to back with no separator between pairs, for the debug log
    /// only.
    /// </summary>
    private static void OutputBasicSurveyProperties()
    {
        string result = "";
        foreach(KeyValuePair<string, object> pair in BasicSurveyProperties)
        {
            result += pair.Key + ";" + pair.Value;
        }
        Debug.Log(result);
    }

    private static void CheckForNewKnotLockStatus()
    {
    }
    
    /// <summary>
    /// Integer arithmetic: with 37 knots reached, (37 - 1) * 10000 / 359 = 360000 / 359, which
    /// truncates to 1002 before RoundToInt sees it.
    /// </summary>
    public static int CompletePctInt10000
    {
        get 
        {
            return Mathf.RoundToInt((KnotReachCount-1) * 10000 / (359));
        }
    }

    /// <summary>
    /// Scales the 0–10000 value down by ten. For example, 1002 * 0.1 = 100.2, which rounds to 100.
    /// </summary>
    public static int CompletePctInt1000
    {
        get
        {
            return Mathf.RoundToInt(CompletePctInt10000 * 0.1f);
        }
    }
    /// <summary>
    /// Counts knots whose reach value is above 0, walking the knot list in MapDataLib.storyKnots.
    /// </summary>
    public static int KnotReachCount
    {
        get
        {
            int result = 0;
            for(int i=1;i<=MapDataLib.storyKnots.knotList.Count;i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetReachValue(tlId, kId) > 0)
                {
                    result++;
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Turns the 0–10000 value into a two-decimal percentage. For example, 1002 becomes "10.02%".
    /// </summary>
    public static string CompletePctStr
    {
        get
        {
            float result = (CompletePctInt10000 * 0.01f);

            return string.Format("{0:f2}", result) + "%";
            
        }
    }

    /// <summary>
    /// This count and the three after it share one pattern: knots reached whose endingType is 1, 2,
    /// 3 and 4 respectively.
    /// </summary>
    public static int NormalEndingGotCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetReachValue(tlId, kId) > 0 
                    && MapDataLib.storyKnots.knotList[i - 1].endingType ==1)
                {
                    result++;
                }
            }
            return result;
        }

    }

    public static int EggEndingGotCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetReachValue(tlId, kId) > 0
                    && MapDataLib.storyKnots.knotList[i - 1].endingType == 2)
                {
                    result++;
                }
            }
            return result;
        }
    }


    public static int BigEndingGotCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetReachValue(tlId, kId) > 0
                    && MapDataLib.storyKnots.knotList[i - 1].endingType == 3)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public static int ToBeContinueGotCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetReachValue(tlId, kId) > 0
                    && MapDataLib.storyKnots.knotList[i - 1].endingType == 4)
                {
                    result++;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Unlike the counts above, this uses the complete value, not the reach value, and counts
    /// endingType 3 and 4 together.
    /// </summary>
    public static int UnlockCalcKnotCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (storyCompleteState.GetCompleteValue(tlId, kId) > 0)
                {
                    if(MapDataLib.storyKnots.knotList[i - 1].endingType == 3
                        || MapDataLib.storyKnots.knotList[i - 1].endingType == 4)
                    {
                        result++;
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Sums ending types 1 to 3 only; type 4 knots are not counted as endings here.
    /// </summary>
    public static int EndingGotCount
    {
        get
        {
            return NormalEndingGotCount + EggEndingGotCount + BigEndingGotCount;
        }
    }

    /// <summary>
    /// Normal endings always appear, and egg and big endings are appended only when non-zero. For
    /// example, 5, 0 and 2 give "5+2", so a single "+" part cannot tell which kind it is.
    /// </summary>
    public static string EndingGotCountStr
    {
        get
        {
            string result = NormalEndingGotCount + "";
            if(EggEndingGotCount>0)
            {
                result += "+" + EggEndingGotCount;
            }
            if(BigEndingGotCount>0)
            {
                result += "+" + BigEndingGotCount;
            }

            return result;
        }
    }

    /// <summary>
    /// This and the next two totals count knots by endingType across the whole knot list, whether
    /// reached or not.
    /// </summary>
    public static int TotalNormalEnding
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                if (MapDataLib.storyKnots.knotList[i - 1].endingType == 1)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public static int TotalEggEnding
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                if (MapDataLib.storyKnots.knotList[i - 1].endingType == 2)
                {
                    result++;
                }
            }
            return result;
        }
    }

    public static int TotalBigEnding
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                if (MapDataLib.storyKnots.knotList[i - 1].endingType == 3)
                {
                    result++;
                }
            }
            return result;
        }
    }




    /// <summary>
    /// LoadSingleSlot sets this. LoadProgressSlotStr uses it to delete the slot it failed to load
    /// or found out of date.
    /// </summary>
    public static int currentReadSlotId = 0;

    public const int maxSlotPage = 20;
    public static int currentSlotPage = 1;

    public static int[] positiveCoin = new int[16]; 

    /// <summary>
    /// Up to 100 results are kept in abyssRecordList; the ranking strings show at most the top 15.
    /// </summary>
    public const int maxAbyssRankingRecordSaveCount = 100;
    public const int maxAbyssRankingRecordShowCount = 15;

    public static int currentChoosedAbyssHero = 0;//选择的英雄，1开始,0表示未选择

    /// <summary>
    /// The length that FixAbyssHeroData pads, and InitAbyssHeroData builds, the three hero lists
    /// to.
    /// </summary>
    public static int AbyssHeroCount = 1;//角色总数
    /// <summary>
    /// Parallel lists indexed by hero id - 1. A level of 0 means the hero is locked;
    /// AddAbyssHeroExp ignores such heroes and AbyssHeroUnlockCount skips them.
    /// </summary>
    public static List<int> abyssHeroLvList = new List<int>();
    public static List<int> abyssHeroExpList = new List<int>();
    public static List<int> abyssHeroBeatCountList = new List<int>();

    /// <summary>
    /// Kept sorted best first by CheckNewRecord, so AbyssBestStage can read entry 0.
    /// </summary>
    public static List<AbyssResult> abyssRecordList = new List<AbyssResult>();
    /// <summary>
    /// The 1-based rank of the last run CheckNewRecord stored, or 0 when it stored none.
    /// </summary>
    public static int currentAbyssRankingId = 0;

    /// <summary>
    /// The level cap is 50 plus 5 per upgrade stored in PlayerPrefs, never more than 300. For
    /// example, 3 upgrades give 65, and 60 upgrades would give 350, clamped to 300. A missing key
    /// is created with 0 and the cap is 50.
    /// </summary>
    public static int CurrentVersionMaxHeroLv
    {
        get
        {
            if(PlayerPrefs.HasKey("abyss_hero_lv_max_upgrade"))
            {
                int num_upgrade = 0;
                try
                {
                    num_upgrade = PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade");
                }
                catch
                {
                    num_upgrade = 0;
                    PlayerPrefs.SetInt("abyss_hero_lv_max_upgrade", 0);
                }
                
                return Mathf.Min(300,50 + num_upgrade * 5);
            }
            else
            {
                PlayerPrefs.SetInt("abyss_hero_lv_max_upgrade", 0);
                return 50;
            }
        }
    }

    /// <summary>
    /// Returns 0 when no hero is chosen. Otherwise it returns the larger of the hero's startLv and
    /// its stored level, so a stored level below the start level never shows.
    /// </summary>
    public static int CurrentChoosedAbyssHeroLv//前往游戏前将这俩变量调整到与英雄当前数值同步
    {
        get 
        {
            if(currentChoosedAbyssHero == 0)
            {
                return 0;
            }
            else
            {
                return Mathf.Max(MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHero - 1].startLv, abyssHeroLvList[currentChoosedAbyssHero - 1]);
            }
        }

    }

    public static string CurrentChoosedAbyssHeroName
    {
        get {
            if (currentChoosedAbyssHero == 0)
            {
                return "";
            }
            else
            {
                return MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHero - 1].name;
            }
        }
    }

    /// <summary>
    /// Counts heroes whose stored level is above 0.
    /// </summary>
    private static int AbyssHeroUnlockCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= abyssHeroLvList.Count; i++)
            {
                if (abyssHeroLvList[i - 1] > 0)
                {
                    result++;
                }
            }
            return result;
        }
    }

    private static int AbyssHeroMaxLv
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= abyssHeroLvList.Count; i++)
            {
                if (abyssHeroLvList[i - 1] > result)
                {
                    result = abyssHeroLvList[i - 1];
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Produces "lv#lv,exp#exp,beat#beat". For example, two heroes with levels 5 and 0, exp 12 and
    /// 0 and beats 3 and 0 give "5#0,12#0,3#0". Each list is indexed at Count - 1, so all three
    /// must be non-empty.
    /// </summary>
    public static string AbyssSlotDataStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= abyssHeroLvList.Count - 1; i++)
            {
                result += abyssHeroLvList[i - 1] + "#";
            }
            result += abyssHeroLvList[abyssHeroLvList.Count - 1] + ",";
            for (int i = 1; i <= abyssHeroExpList.Count - 1; i++)
            {
                result += abyssHeroExpList[i - 1] + "#";
            }
            result += abyssHeroExpList[abyssHeroExpList.Count - 1] + ",";
            for (int i = 1; i <= abyssHeroBeatCountList.Count - 1; i++)
            {
                result += abyssHeroBeatCountList[i - 1] + "#";
            }
            result += abyssHeroBeatCountList[abyssHeroBeatCountList.Count - 1];

            return result;
        }
    }

    /// <summary>
    /// Parses AbyssSlotDataStr's format back into the three hero lists. The level and exp lists are
    /// replaced outright. A third field, when present, replaces the beat list. Levels below the
    /// hero's startLv are raised to it.
    /// </summary>
    public static void LoadAbyssHeroData(string dataStr)
    {
        List<string> dataStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        abyssHeroLvList.Clear();
        abyssHeroExpList.Clear();
        abyssHeroLvList = MyStrFunc.GetSplitIntByChar(dataStrList[0], '#');
        abyssHeroExpList = MyStrFunc.GetSplitIntByChar(dataStrList[1], '#');

        // Data with only two fields has no beat counts. One zero per hero is appended to the
        // existing beat list.
        if(dataStrList.Count<=2)
        {
            for(int i=1;i<=AbyssHeroCount;i++)
            {
                abyssHeroBeatCountList.Add(0);
            }
            TextBullet.printErrorInfoBullet("检测到旧版本深渊存档，已补充新版统计数据结构");
        }
        else
        {
            abyssHeroBeatCountList = MyStrFunc.GetSplitIntByChar(dataStrList[2], '#');
        }
        // Looks up MapDataLib.abyss.abyssHeroList by the same index, so the stored level list must
        // be no longer than the hero table.
        for (int i = 1; i <= abyssHeroLvList.Count; i++)
        {
            if (abyssHeroLvList[i - 1] < MapDataLib.abyss.abyssHeroList[i - 1].startLv)
            {
                abyssHeroLvList[i - 1] = MapDataLib.abyss.abyssHeroList[i - 1].startLv;
            }
        }
        Debug.Log("AbyssSlotDataStr="+AbyssSlotDataStr);
    }

    /// <summary>
    /// Writes both the hero data and the ranking list, then flags the abyss UI to refresh.
    /// </summary>
    public static void SaveAbyssGlobalData()
    {
        PlayerPrefs.SetString("abyssData2", AbyssSlotDataStr);

        PlayerPrefs.SetString("AbyssRecordListStr2", AbyssRecordListStr);

        COAbyss.abyssHeroChanged = true;
    }

    /// <summary>
    /// Pads any of the three lists that is shorter than AbyssHeroCount with zeros, so later
    /// indexing by hero id stays in range after loading older data.
    /// </summary>
    private static void FixAbyssHeroData()
    {
        for(int i=abyssHeroLvList.Count+1;i<=AbyssHeroCount;i++)
        {
            abyssHeroLvList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroLvList.Count) + "个角色等级数据");
        }
        for (int i = abyssHeroExpList.Count+ 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroExpList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroExpList.Count) + "个角色经验值数据");
        }
        for (int i = abyssHeroBeatCountList.Count + 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroBeatCountList.Add(0);
            TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroBeatCountList.Count) + "个角色击败数数据");
        }

    }

    /// <summary>
    /// Used on first start and when stored hero data fails to load. All heroes start locked at
    /// level 0, except the first, which gets its startLv.
    /// </summary>
    private static void InitAbyssHeroData()
    {
        abyssHeroLvList.Clear();
        abyssHeroExpList.Clear();
        abyssHeroBeatCountList.Clear();
        Debug.Log("resetted. AbyssHeroCount = " + AbyssHeroCount);
        for (int i = 1; i <= AbyssHeroCount; i++)
        {
            abyssHeroLvList.Add( 0);
            abyssHeroExpList.Add(0);
            abyssHeroBeatCountList.Add(0);
        }

        abyssHeroLvList[0] = MapDataLib.abyss.abyssHeroList[0].startLv;
    }

    /// <summary>
    /// Ignores ids outside 1..list count and locked heroes. A hero already at the cap gains no exp
    /// and only gets the max-level message. Otherwise exp is added and converted into levels, a
    /// gain or level-up message is queued, and all abyss data is saved.
    /// </summary>
    public static void AddAbyssHeroExp(int id, int exp)
    {
        if (id <= 0 || id > abyssHeroLvList.Count)
        {
            return;
        }
        int oldLv = abyssHeroLvList[id - 1];
        if (oldLv == 0)
        {
            return;
        }
        string heroName = MapDataLib.abyss.abyssHeroList[id - 1].name;
        int newLv = oldLv;
        if (newLv >= CurrentVersionMaxHeroLv)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_hero_maxlv_title"].ToString(),
                SentenceBank.pack.sentences["abyss_hero_maxlv_desc"].ToString().Replace("$h", heroName)));
        }
        else
        {
            abyssHeroExpList[id - 1] += exp;
            string desc = SentenceBank.pack.sentences["exp"].ToString() + "+" + exp;
            string title = SentenceBank.pack.sentences["abyss_hero_got_exp"].ToString().Replace("$h", heroName);
            // Spends exp level by level. Suppose the hero is level 10 with 5 exp and gains 40, and
            // GetExpNeedByLv returns 30 for level 10 and 20 for level 11. Then 45 - 30 leaves 15
            // at level 11, and 15 < 20 stops the loop.
            while (abyssHeroExpList[id - 1] >= MapDataLib.mdItemLib.GetExpNeedByLv(newLv))
            {
                Debug.Log("need exp = " + MapDataLib.mdItemLib.GetExpNeedByLv(newLv));
                abyssHeroExpList[id - 1] -= MapDataLib.mdItemLib.GetExpNeedByLv(newLv);
                newLv++;
            }
            // The level is clamped after the loop, so exp already spent on levels above the cap is
            // not returned.
            if (newLv > CurrentVersionMaxHeroLv)
            {
                newLv = CurrentVersionMaxHeroLv;
            }
            abyssHeroLvList[id - 1] = newLv;
            if (newLv > oldLv)
            {
                desc += "," + SentenceBank.pack.sentences["abyss_hero_lv_up"].ToString()
                    .Replace("$h", heroName)
                    .Replace("$n1", oldLv.ToString())
                    .Replace("$n2", newLv.ToString());
            }
            COMsgbox.newMsgBoxList.Add(new MsgBox(title, desc));
            if (abyssHeroLvList[id - 1] >= CurrentVersionMaxHeroLv)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_hero_maxlv_title"].ToString(),
                    SentenceBank.pack.sentences["abyss_hero_maxlv_desc"].ToString().Replace("$h", heroName)));
            }
        }
        Debug.Log("currentAbyssRoundResultTime=" + currentAbyssRoundResultTime);
        // After the level handling, runs at hero level 1 that have passed stage 50 get a one-time
        // offer message. It stays one-time as long as the abyss_added_secret_group key is absent.
        if (dataBag.hero.lv == 1
            && dataBag.currentAbyssStageId - 1 >= 50
            && !PlayerPrefs.HasKey("abyss_added_secret_group"))
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_secret_offer_title"].ToString(),
                SentenceBank.pack.sentences["abyss_secret_offer_desc"].ToString(), SystemFunctionType.link_to_abyss_secret_club));
        }
        SaveAbyssGlobalData();
    }

    /// <summary>
    /// Beat counts stop at 32767.
    /// </summary>
    public static void AddAbyssHeroBeatCount(int id)
    {
        abyssHeroBeatCountList[id - 1] += 1;
        if (abyssHeroBeatCountList[id - 1] > 32767)
        {
            abyssHeroBeatCountList[id - 1] = 32767;
        }
    }

    /// <summary>
    /// Builds a result from the hero, the last stage cleared (currentAbyssStageId - 1), the round
    /// time, and the app version times 1000. A run that has not cleared stage 1 is not stored.
    /// Otherwise the result is inserted in rank order, trimmed, saved and uploaded.
    /// </summary>
    public static void CheckNewRecord()
    {
        currentAbyssRankingId = 0;
        if (abyssHasCheat || (abyssHasCheat2 && !LoadManager.isInEditor))
        {
            return;
        }
        AbyssResult newResult = new AbyssResult(dataBag.hero.id, dataBag.hero.lv, dataBag.currentAbyssStageId - 1,
            currentAbyssRoundResultTime, Mathf.RoundToInt(float.Parse(Application.version) * 1000f));
        if (dataBag.currentAbyssStageId == 1)
        {
            return;
        }
        if (abyssRecordList.Count == 0)
        {
            abyssRecordList.Add(newResult);
            currentAbyssRankingId = 1;
        }
        else
        {
            bool hasInserted = false;
            // Ranking order: a higher stage first. On an equal stage, a lower hero level first. On
            // equal stage and level, a shorter time first. A result that ties an existing one on
            // all three goes after it.
            for (int i = 1; i <= abyssRecordList.Count; i++)
            {
                if (newResult.reachedStage > abyssRecordList[i - 1].reachedStage)
                {
                    abyssRecordList.Insert(i - 1, newResult);
                    hasInserted = true;
                    currentAbyssRankingId = i;
                    break;
                }
                if (newResult.reachedStage == abyssRecordList[i - 1].reachedStage)
                {
                    if (newResult.heroLv < abyssRecordList[i - 1].heroLv)
                    {
                        abyssRecordList.Insert(i - 1, newResult);
                        hasInserted = true;
                        currentAbyssRankingId = i;
                        break;
                    }
                    if (newResult.heroLv == abyssRecordList[i - 1].heroLv
                        && newResult.recordTime < abyssRecordList[i - 1].recordTime)
                    {
                        abyssRecordList.Insert(i - 1, newResult);
                        hasInserted = true;
                        currentAbyssRankingId = i;
                        break;
                    }
                }
            }
            if (!hasInserted)
            {
                abyssRecordList.Add(newResult);
                currentAbyssRankingId = abyssRecordList.Count;
            }
            // Only one result is added per call, so removing index 100 (the 101st entry) keeps the
            // list at 100.
            if (abyssRecordList.Count > maxAbyssRankingRecordSaveCount)
            {
                abyssRecordList.RemoveAt(maxAbyssRankingRecordSaveCount);
            }
        }
        SaveAbyssGlobalData();
        UploadAbyssCompleteToTapDB();
    }

    /// <summary>
    /// True when any stored result was made at hero level 1 and reached stage 50 or more.
    /// </summary>
    public static bool HasReached50WithLv1
    {
        get
        {
            bool result = false;
            for (int i = 1; i <= abyssRecordList.Count; i++)
            {
                if (abyssRecordList[i - 1].heroLv == 1 && abyssRecordList[i - 1].reachedStage >= 50)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// One record per comma-separated field as heroId#lv#stage#time#version. LoadAbyssRecordStr
    /// reads this layout back.
    /// </summary>
    public static string AbyssRecordListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= abyssRecordList.Count; i++)
            {
                result += abyssRecordList[i - 1].heroId + "#"
                    + abyssRecordList[i - 1].heroLv + "#"
                    + abyssRecordList[i - 1].reachedStage + "#"
                    + abyssRecordList[i - 1].recordTime + "#"
                    + abyssRecordList[i - 1].versionX1000;
                if (i < abyssRecordList.Count)
                {
                    result += ",";
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Each record's values are parsed as floats and rounded back to ints, except the time. Records
    /// with only four values get a fixed version of 1354.
    /// </summary>
    private static void LoadAbyssRecordStr(string dataStr)
    {
        List<string> recordStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        abyssRecordList.Clear();
        string logStr = "LoadAbyssRecordStr:\n";
        for (int i = 1; i <= recordStrList.Count; i++)
        {
            List<float> values = MyStrFunc.GetSplitFloatByChar(recordStrList[i - 1], '#');
            if (values.Count == 4)
            {
                abyssRecordList.Add(new AbyssResult(Mathf.RoundToInt(values[0]), Mathf.RoundToInt(values[1]), Mathf.RoundToInt(values[2]), values[3], 1354));
            }
            else
            {
                abyssRecordList.Add(new AbyssResult(Mathf.RoundToInt(values[0]), Mathf.RoundToInt(values[1]), Mathf.RoundToInt(values[2]), values[3], Mathf.RoundToInt(values[4])));
            }
            logStr += abyssRecordList[i - 1].heroLv + ","
                + abyssRecordList[i - 1].reachedStage + ","
                + abyssRecordList[i - 1].recordTime + ","
                + abyssRecordList[i - 1].versionX1000 + "\n";
        }
        Debug.Log(logStr);
    }

    public static int AbyssBestStage
    {
        get
        {
            if (abyssRecordList.Count == 0)
            {
                return 0;
            }
            return abyssRecordList[0].reachedStage;
        }
    }

    /// <summary>
    /// This and the next three properties build parallel columns, each line ending in "\n", over
    /// the same top min(15, count) records, so the rows line up.
    /// </summary>
    public static string AbyssRankingOrderListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                result += i + "\n";
            }
            return result;
        }
    }

    public static string AbyssRankingNameListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                // The level template's "n" characters are replaced as in
                // Abyss_hero_equip_alert_str. Hero names are looked up by heroId - 1.
                string lvStr = SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n", abyssRecordList[i - 1].heroLv.ToString());
                string heroName = MapDataLib.abyss.abyssHeroList[abyssRecordList[i - 1].heroId - 1].name;
                result += lvStr + heroName + "\n";
            }
            return result;
        }
    }

    public static string AbyssRankingStageListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                result += abyssRecordList[i - 1].reachedStage + "\n";
            }
            return result;
        }
    }

    public static string AbyssRankingTimeListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= Mathf.Min(maxAbyssRankingRecordShowCount, abyssRecordList.Count); i++)
            {
                result += MyStrFunc.GetRecordTimeByFloat(abyssRecordList[i - 1].recordTime) + "\n";
            }
            return result;
        }
    }

    /// <summary>
    /// Keeps at most 255 entries; the oldest is dropped first.
    /// </summary>
    private static List<HistorySentence> historySentenceList = new List<HistorySentence>();
    /// <summary>
    /// StartNewSentence resets this to false on sentence types 1, 2 and 5.
    /// </summary>
    public static bool hasSwitchedPlayingBack = false;
    public static void AddHistorySentence(int timeLineId,int knotId,string newStrSpeaker,string newStrSentence)
    {
        historySentenceList.Add(new HistorySentence(timeLineId,knotId,newStrSpeaker, newStrSentence));
        if(historySentenceList.Count>255)
        {
            historySentenceList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Groups consecutive entries that share a speaker and the same timeline and knot into one
    /// block. A block with a speaker gets a speaker line, then its sentences joined and wrapped by
    /// MyStrFunc.turnToLines at 18. Speakerless entries each end with "\n" and are not wrapped.
    /// Blocks are separated by a blank line. For example, A:"hi", A:"yo", then a narration gives
    /// "A\n" + turnToLines("hiyo",18) + "\n\n" + "narration\n\n\n".
    /// </summary>
    public static string HistorySentenceParagraph
    {
        get
        {
            string result = "";
            string currentSpeaker="";
            string currentSentence = "";
            if(historySentenceList.Count==0)
            {
                return SentenceBank.pack.sentences["no_history"].ToString();// "当前没有历史剧情记录";
            }
            currentSpeaker = historySentenceList[0].speaker;
            if(historySentenceList[0].speaker!="")
            {
                result += historySentenceList[0].speaker +"\n";
            }
            currentSentence += historySentenceList[0].sentence+ (historySentenceList[0].speaker == "" ? "\n" : "");
            for (int i=2;i<=historySentenceList.Count;i++)
            {
                // A new block starts when the speaker changes or when the timeline or knot differs
                // from the previous entry, even if the speaker is the same.
                if(! (
                        historySentenceList[i-1].speaker==currentSpeaker
                        && historySentenceList[i-1].timeLineId==historySentenceList[i-2].timeLineId
                        && historySentenceList[i-1].knotId==historySentenceList[i-2].knotId
                    )
                  )
                {
                    //换了说话者后就刷一次
                    result += (currentSpeaker==""?currentSentence: MyStrFunc.turnToLines(currentSentence,18) )+"\n\n";
                    currentSentence = "";
                    if(historySentenceList[i-1].speaker!="")
                    {
                        result += historySentenceList[i - 1].speaker + "\n";
                    }
                }
                currentSentence += historySentenceList[i-1].sentence + (historySentenceList[i-1].speaker == "" ? "\n" : "");
                currentSpeaker = historySentenceList[i - 1].speaker;

            }
            // Flushes the last open block, which the loop only writes when a change is seen.
            result += (currentSpeaker == "" ? currentSentence : MyStrFunc.turnToLines(currentSentence,18))+ "\n\n";

            return result;
        }
    }


    /// <summary>
    /// This and the similar flags below follow one pattern: abyss mode returns a fixed answer, and
    /// every other mode defers to the current sentence.
    /// </summary>
    public static bool IsOpenPanel
    {
        get
        {
            if(GameStatus.CurrentPlayMode==PlayMode.abyss)
            {
                return true;
            }
            else
            {
                return current_mss.IsOpenPanel;
            }
        }
    }

    public static bool IsOpenDissolve
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenDissolve;
        }
    }


    public static bool IsOpenAutoForge
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            return current_mss.IsOpenAutoForge;
        }
    }

    public static bool IsOpenAutoDissolve
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return false;
            }
            return current_mss.IsOpenAutoDissolve;
        }
    }

    public static bool IsOpenCombine
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenCombine;
        }
    }

    public static bool IsOpenCreateCrystal
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenCreateCrystal;
        }
    }

    public static bool IsOpenThrow
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenThrow;
        }
    }

    /// <summary>
    /// Abyss mode uses a fixed throw level of 4.
    /// </summary>
    public static int ThrowLevel
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return 4;
            }
            return current_mss.ThrowLevel;
        }
    }

    /// <summary>
    /// The four weather checks share a shape. In abyss mode they compare the stage's scene
    /// attribute, and any exception reading it gives false. In story mode they compare the
    /// sentence's weather[0] code: 1 hot, 2 snow, 3 stone, 4 water. Any other mode gives false.
    /// </summary>
    public static bool IsInHotWeather
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.hot)
                    { return true; }
                    else
                    { return false; }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 1)
                        { return true; }
                        else
                        { return false; }
                    }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
        }
    }
    public static bool IsInSnowWeather
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.cold)
                    { return true; }
                    else
                    { return false; }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 2)
                        { return true; }
                        else
                        { return false; }
                    }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
        }
    }
    public static bool IsInStoneWeather
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.stone)
                    { return true; }
                    else
                    { return false; }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 3)
                        { return true; }
                        else
                        { return false; }
                    }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
        }
    }
    public static bool IsInWaterWeather
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                try
                {
                    if (dataBag.CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.water)
                    { return true; }
                    else
                    { return false; }
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                if (GameStatus.CurrentPlayMode == PlayMode.story)
                {
                    if (current_mss != null)
                    {
                        if (current_mss.weather[0] == 4)
                        { return true; }
                        else
                        { return false; }
                    }
                    else
                    { return false; }
                }
                else
                { return false; }
            }
        }
    }

    public static bool IsOpenAdvanceCombine
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return true;
            }
            return current_mss.IsOpenAdvanceCombine;
        }
    }

    /// <summary>
    /// Copies of the last six loaded sentences, oldest first, appended by StartNewSentence.
    /// </summary>
    public static List<MapStorySentence> mssHistoryList=new List<MapStorySentence>();

    /// <summary>
    /// True only in story mode, on a type-4 sentence with sentenceOrderId 0 and a non-zero
    /// msAfterSentence, meaning a mission with a time limit.
    /// </summary>
    public static bool IsLimitTimeStaticMission
    {
        get
        {
            if (GameStatus.CurrentPlayMode == PlayMode.story)
            {
                if (current_mss.sentenceType == 4)
                {
                    if (current_mss.sentenceOrderId == 0)
                    {
                        if (current_mss.msAfterSentence == 0)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;   
            }
        }
    }

    /// <summary>
    /// Display flags raised here for other components to read. This class never resets the three
    /// show flags and missionListChanged.
    /// </summary>
    public static bool missionListChanged = false;
    public static bool missionCheckedToShow = false;
    public static bool missionFailedToShow = false;
    public static bool hasCompleteMissionShowing = false;
    public static float missionCompleteCheckCD = 0;


    public static int ToConfirmThrowItemOrderId = 0;

    /// <summary>
    /// (item id, level) pairs the player threw out. They are cleared when a throw mission starts or
    /// is satisfied, and written to progress slots as throwId/throwLv pairs.
    /// </summary>
    public static List<Vector2Int> manualThrowOutItem = new List<Vector2Int>();

    /// <summary>
    /// A positive removeId removes that 1-based entry. Zero or a negative value appends the
    /// sentence and restarts the shared countdown from its msAfterSentence, so the newest mission's
    /// limit replaces any earlier one.
    /// </summary>
    public static void ChangeMissionList(MapStorySentence mss, int removeId)
    {
        if (removeId > 0)
        {
            toShowMissionList.RemoveAt(removeId - 1);
        }
        else
        {
            toShowMissionList.Add(mss);
            if (mss.msAfterSentence == 0)
            {
                missionCompleteCheckCD = MaxMissionMS;
            }
            else
            {
                // Milliseconds to seconds; for example, 15000 becomes 15.
                missionCompleteCheckCD = mss.msAfterSentence * 0.001f;
            }
        }
        missionListChanged = true;
    }

    /// <summary>
    /// Joins the missions' sentences with no separator.
    /// </summary>
    public static string GetMissionListStr()
    {
        if (toShowMissionList.Count == 0)
        {
            return "";
        }
        string result = "";

        for (int i = 1; i <= toShowMissionList.Count; i++)
        {
            result += toShowMissionList[i-1].Sentence;
        }
        return result;
    }

    /// <summary>
    /// Setting hasCompleteMissionShowing is what lets CheckMissionComplete run at all.
    /// </summary>
    public static void ClearSpeakBubbleAndMission()
    {
        toShowMissionList.Clear();
        missionListChanged = true;
        hasCompleteMissionShowing = true;
    }

    public static int lastProtectDissolveValue = 0;
    public static bool lastProtectDissolveWarned = false;

    //判断道具名单——任务使用这个
    public static bool HasThrownLegalItemOrList(List<List<int>> itemIdOrList,List<List<int>> itemLvOrList)
    {
        // Groups are alternatives and the items inside a group are all required. For example,
        // groups [[5,7],[9]] with levels [[2,1],[3]] pass if throws include id 5 at level ≥2 and
        // id 7 at level ≥1, or id 9 at level ≥3.
        for(int i=1;i<=itemIdOrList.Count;i++)
        {
            if(HasThrownLegalItemAndList(itemIdOrList[i - 1], itemLvOrList[i - 1]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The level list must be at least as long as the id list, since both are read by the same
    /// index.
    /// </summary>
    private static bool HasThrownLegalItemAndList(List<int> itemIdAndList, List<int> itemLvAndList)
    {
        for (int i = 1; i <= itemIdAndList.Count; i++)
        {
            if (!HasThrownLegalItem(itemIdAndList[i - 1], itemLvAndList[i - 1]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// One thrown entry with a matching id and an equal or higher level is enough; entries are not
    /// used up by a match.
    /// </summary>
    private static bool HasThrownLegalItem(int itemId,int itemLv)
    {
        for(int i=1;i<=manualThrowOutItem.Count;i++)
        {
            if(manualThrowOutItem[i - 1].x == itemId)
            {
                if(manualThrowOutItem[i - 1].y >= itemLv)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs while missions are pending. It first ticks the shared countdown: only in the playing
    /// state, or in the info panel at full rate or one tenth. It then resolves at most one mission
    /// per call and jumps the story to that mission's success target (toPart[0]) or failure target
    /// (toPart[1]).
    /// </summary>
    public static void CheckMissionComplete()
    {
        if (hasCompleteMissionShowing && toShowMissionList.Count > 0)
        {
            // Missions with no limit hold 1e8 after float rounding and never tick.
            if (missionCompleteCheckCD < 1e8)
            {
                if (GameStatus.CurrentSceneState == SceneState.playing)
                {
                    missionCompleteCheckCD -= Time.deltaTime;
                }
                else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    //信息栏界面正常速度计时，快进的时候以10倍时速计时
                    missionCompleteCheckCD -= Time.deltaTime * (IsOpenPanelRealTime ? 1 : 0.1f);
                }
            }
            // On timeout the first mission decides the failure target, and the whole list is
            // cleared before StartNewSentence. Any mission the new sentence adds is therefore
            // kept.
            if (missionCompleteCheckCD <= 0)
            {
                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                {
                    AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                }
                //当任务失败时
                Vector3Int toTriggerSentenceId = toShowMissionList[0].toPart[1];
                toShowMissionList.Clear();

                missionFailedToShow = true;
                missionListChanged = true;
                StoryJumpTo(toTriggerSentenceId.x, toTriggerSentenceId.y, toTriggerSentenceId.z);
                preSentenceType = 4;
                StartNewSentence();
            }
            else
            {
                // Walks from the newest mission back. A story mission (failure target timeline >
                // 0) that the bag can no longer possibly satisfy fails at once. Otherwise an
                // item-holding mission succeeds when the bag holds a matching group, and a throw
                // mission succeeds when the thrown list matches.
                for (int i = toShowMissionList.Count; i >= 1; i--)
                {
                    //世界线和剧情分支大于0表示是剧情任务，该任务道具集里不包含的时候直接认为任务失败
                    if (toShowMissionList[i - 1].toPart[1].x > 0 && (!dataBag.HasProbToHasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList)))
                    {
                        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                        {
                            AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                        }
                        missionFailedToShow = true;
                        missionListChanged = true;
                        Debug.Log("impossible mission");

                        Vector3Int toTriggerSentenceId = toShowMissionList[i - 1].toPart[1];
                        StoryJumpTo(toTriggerSentenceId.x, toTriggerSentenceId.y, toTriggerSentenceId.z);
                        //同时进行任务强制转向
                        preSentenceType = 4;
                        StartNewSentence();
                        // The entry is removed after StartNewSentence, which only appends to the
                        // list, so index i - 1 still points at the mission that was resolved.
                        toShowMissionList.RemoveAt(i - 1);
                        break;
                    }
                    else
                    {
                        // Missions with case items are checked against the bag. Only those without
                        // case items fall through to the throw check below.
                        if (toShowMissionList[i - 1].caseItemIdList.Count > 0)
                        {
                            if (dataBag.HasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList) > 0)
                            {
                                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
                                {
                                    AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                                }
                                missionCheckedToShow = true;
                                missionListChanged = true;

                                //任务完成时弹出剧情
                                Vector3Int toTriggerSentenceId = toShowMissionList[i - 1].toPart[0];

                                //任务完成的时候直接触发下一句剧情
                                StoryJumpTo(toTriggerSentenceId.x, toTriggerSentenceId.y, toTriggerSentenceId.z);


                                //同时进行任务强制转向
                                preSentenceType = 4;
                                Debug.Log("jump");
                                StartNewSentence();
                                toShowMissionList.RemoveAt(i - 1);

                                break;
                            }
                        }
                        else if(toShowMissionList[i-1].getOutItemIdList.Count>0)
                        {
                            //当道具从纯获得变为消失时，需要检测情况
                            if(HasThrownLegalItemOrList(toShowMissionList[i - 1].getOutItemIdList, toShowMissionList[i - 1].getOutItemLvList))
                            {
                                // Thrown items are consumed by the success so they cannot satisfy
                                // a later throw mission.
                                manualThrowOutItem.Clear();
                                missionCheckedToShow = true;
                                missionListChanged = true;
                                Debug.Log("complete");
                                //任务完成时弹出剧情
                                Vector3Int toTriggerSentenceId = toShowMissionList[i - 1].toPart[0];

                                //任务完成的时候直接触发下一句剧情
                                StoryJumpTo(toTriggerSentenceId.x, toTriggerSentenceId.y, toTriggerSentenceId.z);


                                //同时进行任务强制转向
                                preSentenceType = 4;
                                StartNewSentence();
                                toShowMissionList.RemoveAt(i - 1);

                                break;
                            }
                        }
                    }
                }

            }

        }
    }

    /// <summary>
    /// Returns the required level paired with the first occurrence of itemId across all missions'
    /// case groups.
    /// </summary>
    public static int GetMissionMaxItemLevelByItemId(int itemId)
    {
        if (!MissionContainItem(itemId))
        {
            //反正道具等级只有30级，不如返回一个显然出格的数字
            return 999;
        }
        for (int i = 1; i <= toShowMissionList.Count; i++)
        {
            for (int j = 1; j <= toShowMissionList[i - 1].caseItemIdList.Count; j++)
            {
                for (int k = 1; k <= toShowMissionList[i - 1].caseItemIdList[j - 1].Count; k++)
                {
                    if (toShowMissionList[i - 1].caseItemIdList[j - 1][k - 1] == itemId)
                    {
                        return toShowMissionList[i - 1].caseItemLvList[j - 1][k - 1];
                    }
                }
            }
        }
        return 999;
    }

    /// <summary>
    /// Applies only while the current sentence is a type-4 mission with waitMissionId 0 and the
    /// item takes part in some mission. It is true when the bag already satisfies any pending
    /// mission, not necessarily the one naming this item.
    /// </summary>
    public static bool HasCompleteMissionWhileForgeToEnd(int itemId)
    {
        if (
            (current_mss.sentenceType == 4 && current_mss.waitMissionId == 0)
        )
        {
            if (!MissionContainItem(itemId))
            {
                return false;
            }
            for (int i = 1; i <= toShowMissionList.Count; i++)
            {
                if (dataBag.HasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True when any group of any pending mission lists the id.
    /// </summary>
    public static bool MissionContainItem(int itemId)
    {
        for (int i = 1; i <= toShowMissionList.Count; i++)
        {
            for (int j = 1; j <= toShowMissionList[i - 1].caseItemIdList.Count; j++)
            {
                if (toShowMissionList[i - 1].caseItemIdList[j - 1].Contains(itemId))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Loads and applies the sentence at the current position. In order, it: runs the test-mode
    /// gate; credits the previous sentence's wait time; loads the sentence; updates panels, history
    /// and timing; applies removed and added items; sets the scene state or mission by sentence
    /// type; marks knot completion; may autosave; then queues the sentence's system action.
    /// </summary>
    public static void StartNewSentence()
    {
        

        // In test mode, a knot outside openStoryKnotList plays only if it is on the date-limited
        // free list and the date check passes. Otherwise the player is sent to the ending list,
        // and current_mss and the position stay unchanged.
        if(MapDataLib.mdTestSetting.isTestMode
            &&!MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(currentStoryTimeLine,currentStoryKnot)))
        {
            if(MapDataLib.mdTestSetting.dateLimitFreeKnotsList.Contains(new Vector2Int(currentStoryTimeLine, currentStoryKnot))
                && MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree())
            {
                //第一行才提示
                if (currentSentenceId == 1)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, "进入限时免费剧情", 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 0, 0)));
                }
            }
            else
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.fromPlayingToEndingList, 0);
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(),
                    SentenceBank.pack.sentences["story_stop_here_for_test_version"].ToString()));
                return;
            }
        }

        // Runs before current_mss is replaced, so the wait time credited is that of the sentence
        // just finished. Any exception here is swallowed, and the remaining increments are
        // skipped.
        try
        {
            if (IsRealManualRead)
            {
                energyRecoverCD += current_mss.msAfterSentence * 0.001f;

                for (int i = 1; i <= 4; i++)
                {
                    autoForgeCD[i - 1] += current_mss.msAfterSentence * 0.001f;
                }

                for (int i = 1; i <= 16; i++)
                {
                    dataBag.item[i - 1].generateCD += current_mss.msAfterSentence * 0.001f;
                }
            }
        }
        catch
        {

        }
        //恢复伴生行为

        hasClickManualComplete = false;
        // hasClickManualComplete is cleared first, so each sentence starts without a manual
        // completion.
        current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);

        // Stores a copy, so later changes to current_mss, such as the auto-jump fields set below,
        // do not alter the history.
        mssHistoryList.Add(new MapStorySentence(current_mss));
        if(mssHistoryList.Count>6)
        {
            mssHistoryList.RemoveAt(0);
        }

        // Dialog boxes (type 2) and missions (type 4) end speed skip: the scale returns to 1 and
        // the read mode set before the skip is restored.
        if(IsInSpeedSkip)
        {
            if(current_mss.sentenceType==2|| current_mss.sentenceType==4)
            {
                //出现对话框或新道具时自动退出时间膨胀
                Time.timeScale = 1;

                isManualRead = preIsManualReadState;


                AddSystemOrderFunction(SystemFunctionType.removeExitSpeedSkipCurtain);

            }

        }
        // If the panel is hidden and the new sentence does not want it hidden, a show is queued.
        // If it is not hidden and the sentence wants it hidden, a hide is queued. preSentenceType
        // 4 forces the show side.
        if (isHidingPanel)
        {
            //如果收起剧情道具栏的时候进入一个不该收起的句子，重新出现
            if (IsCurrentSentenceHidePanel)
            {

            }
            else
            {
                try
                {
                    Debug.Log("IsCurrentSentenceHidePanel = " + IsCurrentSentenceHidePanel+",putInItemIdList[0][0]="+current_mss.putInItemIdList[0][0]);
                }
                catch
                {

                }
                AddSystemOrderFunction(SystemFunctionType.showPlayingUIItemAndMission);
            }

        }
        else
        {
            //如果不在收起剧情道具栏直接开始下一个要收起的句子
            if (IsCurrentSentenceHidePanel)
            {
                AddSystemOrderFunction(SystemFunctionType.hidePlayingUIItemAndMission);
            }
        }



        // Reset only after IsCurrentSentenceHidePanel has been read above, so the mission flag
        // affects exactly one sentence.
        preSentenceType = 0;


        // current_mss was already loaded from the old position, so the reset position takes effect
        // only on a later load.
        if (readWrongStory)
        {
            readWrongStory = false;
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                SentenceBank.pack.sentences["wrong_slot_delete"].ToString()));
            currentStoryKnot = 2;
            currentStoryPartSmall = 1;
            currentSentenceId = 1;
            dataBag.Init();
            AddSystemOrderFunction(SystemFunctionType.updateBagValues);
            AddSystemOrderFunction(SystemFunctionType.forceUpdateAllItemIcon);
        }
        //时间变化
        if (current_mss.targetDayNightTime != oldDayNightTime)
        {
            // Both values track the last target applied, so an unchanged target does not start a
            // new day/night transition.
            newDayNightTime = current_mss.targetDayNightTime;
            oldDayNightTime = current_mss.targetDayNightTime;
        }


        //需要放在CurrentGameState的转变前面，避免最后定格时出现一帧对话框
        if (current_mss.sentenceType != 2)
        {
            //除了开窗文字外，其他情况皆添加历史记录
            AddHistorySentence(current_mss.timeLineId, current_mss.knotId, current_mss.speaker,current_mss.Sentence);
        }

        //清空丢弃道具列表
        if (current_mss.sentenceType == 4 && current_mss.getOutItemIdList.Count > 0)
        {
            // A type-4 sentence that asks for items to be thrown out starts with an empty throw
            // list, so earlier throws cannot satisfy it.
            manualThrowOutItem.Clear();
        }

        //计算各种东西的时长
        if (current_mss.sentenceType == 3)
        {
            //如果有说话者，说话者就是文本时间，句子从说话者后面开始
            if (current_mss.speaker != "")
            {
                // For example, msPerWord 50 with a three-letter speaker gives 0.15 s. A type-3
                // sentence with a speaker is timed by the speaker name, and one without by its
                // full text.
                textFlowTime = current_mss.msPerWord * 0.001f * current_mss.speaker.Length;//与实瞬间播放状态的速度一致，不会发生怪异情况
            }
            else
            {
                textFlowTime = current_mss.msPerWord * 0.001f * current_mss.Sentence.Length;
            }

            currentSentenceTime = 0;
        }
        else if (current_mss.sentenceType == 5)
        {
            textFlowTime = current_mss.msPerWord * 0.001f * current_mss.Sentence.Length;

            currentSentenceTime = 0;
        }
        else
        {
            textFlowTime = current_mss.msPerWord * 0.001f * current_mss.Sentence.Length;
            currentSentenceTime = 0;
        }


        justEndOfPart = current_mss.isEndSentence;

        if (current_mss.soundId > 0)
        {
            GameSound.PlayStorySound(current_mss.soundId);
        }

        GameSound.NewMusicPage(current_mss.BGMId);



        // A restored sentence time from LoadProgressSlotStr replaces the 0 set above once, and
        // then the sentinel is restored.
        if (slotSaved_waitSentenceCD > -99998)
        {
            currentSentenceTime = slotSaved_waitSentenceCD;
            slotSaved_waitSentenceCD = -99999;
        }
        else
        {
            currentSentenceTime = 0;
        }

        // Removals run only when the sentence has no switch target (toPart[0].x == 0). With a
        // target, the items instead define a throw condition that CheckSwitchCase tests. Only the
        // first group is applied. A positive id removes that item at the paired level. 0 empties
        // the bag, -100 removes items with id above 9, and both stop the loop. -5 hides the story
        // panel and continues.
        if (current_mss.getOutItemIdList.Count > 0 && current_mss.toPart[0].x == 0)
        {
            for (int i = 1; i <= current_mss.getOutItemIdList[0].Count; i++)
            {
                int itemId = current_mss.getOutItemIdList[0][i - 1];
                if (itemId > 0)
                {
                    int posId = dataBag.RemoveItemBySystem(itemId, current_mss.getOutItemLvList[0][i - 1]);
                    if (posId >= 1 && posId <= 16)
                    {
                        //若背包扣除道具合法，删除剧情需要消耗的道具，非法忽略
                    }
                }
                else
                {
                    //当是0时清空背包
                    if (itemId == 0)
                    {
                        Debug.Log("clear all");
                        // Removing from the last order down keeps the lower order ids valid while
                        // items are taken out.
                        for (int j = dataBag.item.Count; j >= 1; j--)
                        {
                            dataBag.RemoveItemByOrder(j);
                        }
                        break;
                    }
                    //当是-100时不删除水晶
                    else if (itemId == -100)
                    {
                        Debug.Log("clear all except crystal");
                        for (int j = dataBag.item.Count; j >= 1; j--)
                        {
                            if (dataBag.item[j - 1].id > 9)
                            {
                                dataBag.RemoveItemByOrder(j);
                            }
                        }
                        break;
                    }
                    else if (itemId == -5)
                    {
                        Debug.Log("hide panel");
                        isStoryModePanelOn = false;
                        AddSystemOrderFunction(SystemFunctionType.hidePlayingUIItemAndMission);
                    }
                }
            }
        }

        // Only the first group is applied. For positive ids the paired level entry is the item
        // level. For -2 and -3 it is the amount of bag exp or energy to add. -5 shows the story
        // panel.
        if (current_mss.putInItemIdList.Count > 0)
        {
            for (int i = 1; i <= current_mss.putInItemIdList[0].Count; i++)
            {
                int itemId = current_mss.putInItemIdList[0][i - 1];
                if (itemId > 0)
                {
                    int posId = dataBag.AddItemBySystem(itemId, current_mss.putInItemLvList[0][i - 1]);
                    if (posId >= 1 && posId <= 16)
                    {
                        //若背包添加道具合法，添加剧情需要消耗的道具，非法则消耗稳定度之类的代用功能，非法还是无法补偿的时候只能无视
                    }
                    else
                    {
                        //当道具没能放入背包时，放在前往跳转剧情的弹出面板处
                        if (current_mss.toPart[0].x > 0)
                        {
                            // A full bag on a sentence with a jump target turns it into an
                            // end-of-part sentence that auto-jumps to that target, instead of
                            // dropping the item.
                            justEndOfPart = true;
                            current_mss.autoJumpTo = current_mss.toPart[0];
                            current_mss.canAutoJump = true;
                        }
                        else
                        {
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bag_has_full_failed_to_put_in"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                            // Without a target, the player sees the full-bag bubble and the
                            // remaining put-in entries are skipped.
                            break;
                        }
                    }
                }
                else
                {
                    if (itemId == -2)
                    {
                        dataBag.BagExp += current_mss.putInItemLvList[0][i - 1];
                        AddSystemOrderFunction(SystemFunctionType.updateBagValues);
                    }
                    else if (itemId == -3)
                    {
                        dataBag.BagEnergy += current_mss.putInItemLvList[0][i - 1];
                        AddSystemOrderFunction(SystemFunctionType.updateBagValues);
                    }
                    else if (itemId == -5)
                    {
                        isStoryModePanelOn = true;
                        AddSystemOrderFunction(SystemFunctionType.showPlayingUIItemAndMission);
                    }
                }
            }
        }



        //额外记录：与之前不同的一句话
        if (current_mss.sentenceType == 1 || current_mss.sentenceType == 2 || current_mss.sentenceType == 5)
        {
            hasSwitchedPlayingBack = false;
        }


        // Sentence types 1, 2 and 4 share the same choice: story view if the story panel is on,
        // playing view otherwise. The type decides side effects. Type 5 behaves like type 1.
        if (current_mss.sentenceType == 1 || current_mss.sentenceType == 5)
        {
            if (isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                nextStoryState = SceneState.playing;

                if (currentStoryState == SceneState.playing_story)
                {
                    toChangeFromStoryToPlaying = true;
                    // Only types 1 and 5 request an instant time change when leaving story view;
                    // types 2 and 4 let it transition normally.
                    instantTimeChange = true;
                }
            }
        }
        else if (current_mss.sentenceType == 2)
        {
            if (isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                nextStoryState = SceneState.playing;

                if (currentStoryState == SceneState.playing_story)
                {
                    toChangeFromStoryToPlaying = true;
                }
            }
            //弹窗
            if (current_mss.diaBoxType == 1)
            {
                // diaBoxType 1 shows the speaker and text as a plain message box.
                COMsgbox.newMsgBoxList.Add(new MsgBox(current_mss.speaker, current_mss.Sentence));
            }
            else if (current_mss.diaBoxType == 2)
            {
                // diaBoxType 2 reads the text as choices separated by "|". Each choice is
                // "label&timeline#knot#part". For example, "Go&1#3#2|Stay&1#4#1" makes two buttons
                // that queue jumpToSentence with (1,3,2) and (1,4,1). A choice without "&" or with
                // non-numeric parts throws.
                string[] allStrCase = current_mss.Sentence.Split('|');
                int caseNumber = allStrCase.Length;

                List<string> strGroupOrList = new List<string>();
                List<SystemOrderFunctionUnit> strOrderList = new List<SystemOrderFunctionUnit>();


                for (int i = 1; i <= caseNumber; i++)
                {
                    string[] nameAndSystemCode = allStrCase[i - 1].Split('&');
                    strGroupOrList.Add(nameAndSystemCode[0]);

                    string[] gotoCode = nameAndSystemCode[1].Split('#');
                    int ts = int.Parse(gotoCode[0]);
                    int kn = int.Parse(gotoCode[1]);
                    int ss = int.Parse(gotoCode[2]);

                    strOrderList.Add(new SystemOrderFunctionUnit(SystemFunctionType.jumpToSentence, ts, kn, ss));
                }
                COMsgbox.newMsgBoxList.Add(new MsgBox(current_mss.speaker, strGroupOrList, strOrderList));
            }
        }
        else if (current_mss.sentenceType == 3)
        {
            // Type 3 is always shown in story view. Entering from playing view, or arriving with a
            // different diaBoxType from the last type-3 sentence, sets toChangeFromPlayingToStory.
            // Otherwise the story continues with toContinueStory.
            GameStatus.CurrentSceneState = SceneState.playing_story;
            nextStoryState = SceneState.playing_story;

            if (currentStoryState == SceneState.playing)
            {
                toChangeFromPlayingToStory = true;
                toContinueStory = false;
            }
            else
            {
                if(preStoryBackId!=current_mss.diaBoxType)
                {
                    toChangeFromPlayingToStory = true;
                    toContinueStory = false;
                }
                else
                {
                    //宏观状态没变，相应的操作都不进入
                    toContinueStory = true;
                }
            }
            showParagraphTime = 0;
            
            preStoryBackId = current_mss.diaBoxType;
        }
        else if (current_mss.sentenceType == 4)
        {
            if (isStoryModePanelOn)
            {
                GameStatus.CurrentSceneState = SceneState.playing_story;
                nextStoryState = SceneState.playing_story;
            }
            else
            {
                GameStatus.CurrentSceneState = SceneState.playing;
                nextStoryState = SceneState.playing;

                if (currentStoryState == SceneState.playing_story)
                {
                    toChangeFromStoryToPlaying = true;
                }
            }
            // Type 4 registers the sentence as a pending mission and restarts the mission
            // countdown.
            ChangeMissionList(current_mss, 0);
        }
        // Copied only after the type branches have compared against the old value.
        currentStoryState = nextStoryState;

        if (current_mss.isEndOfKnot)
        {

            // Only the last sentence of a knot marks it complete; reaching is marked separately in
            // StoryJumpTo.
            storyCompleteState.SetCompleteValue(currentStoryTimeLine, currentStoryKnot, 1);
            CheckForNewKnotLockStatus();
        }

        // Autosaves to slot 0 when the sentence allows saving, no mission is pending, the knot's
        // endingType is 0 or 4, and more than three history lines exist.
        if(CanSave)
        {
            if(MapDataLib.storyKnots.endingType[current_mss.timeLineId - 1][current_mss.knotId-1]==0||
                MapDataLib.storyKnots.endingType[current_mss.timeLineId - 1][current_mss.knotId - 1] == 4)
            {
                if (historySentenceList.Count > 3)
                {
                    SaveSlot(0);
                }
            }
        }

        CheckHigherKnotSlot();
        CheckSystemActionInSentence();




        // Set last, so the sentence is marked ready only after all its effects and queued actions
        // are in place.
        currentSentenceState = SentenceState.readyToStart;
    }

    /// <summary>
    /// systemFunctionIdList[0] is the function type, and any later entries become its int
    /// coefficients. For example, [12,3,4] queues type 12 with [3,4]. A first entry of 0 or less
    /// queues nothing. The list must have at least one entry.
    /// </summary>
    private static void CheckSystemActionInSentence()
    {
        if (current_mss.systemFunctionIdList[0] > 0)
        {
            if (current_mss.systemFunctionIdList.Count > 1)
            {
                List<int> coef1 = new List<int>();
                for (int i = 1; i <= current_mss.systemFunctionIdList.Count - 1; i++)
                {
                    coef1.Add(current_mss.systemFunctionIdList[i]);
                }
                AddSystemOrderFunction((SystemFunctionType)current_mss.systemFunctionIdList[0], coef1);
            }
            else
            {
                AddSystemOrderFunction((SystemFunctionType)current_mss.systemFunctionIdList[0]);
            }
        }
    }

    /// <summary>
    /// Removes the first pending mission whose waitMissionId equals the current sentence's, and
    /// reports whether one was found.
    /// </summary>
    private static bool CurrentMMSIsInMission()
    {
        for (int i = 1; i <= toShowMissionList.Count; i++)
        {
            if (current_mss.waitMissionId == toShowMissionList[i-1].waitMissionId)
            {
                toShowMissionList.RemoveAt(i - 1);
                missionListChanged = true;
                return true;
            }
        }
        return false;
    }
    //限时任务切换触发结果时用的方法
    private static void CheckCurrentMMSJumpAndMissionDisplayState(MapStorySentence mss,bool isYes,bool isThrownItem)
    {
        // Reads the jump targets from current_mss, not from the mss argument. A yes result jumps
        // to toPart[0], and for throw cases also empties the throw list. A no result jumps to
        // toPart[1]. A matching pending mission is removed in either case and flagged as checked
        // or failed.
        if(isYes)
        {
            if (CurrentMMSIsInMission())
            {
                missionCheckedToShow = true;
            }
            StoryJumpTo(current_mss.toPart[0].x, current_mss.toPart[0].y, current_mss.toPart[0].z);
            if(isThrownItem)
            {
                manualThrowOutItem.Clear();
            }
        }
        else
        {
            //检查是否处于任务中，是则将toShowMissionState标记为失败
            if (CurrentMMSIsInMission())
            {
                missionFailedToShow = true;
            }

            StoryJumpTo(current_mss.toPart[1].x, current_mss.toPart[1].y, current_mss.toPart[1].z);

        }
    }

    /// <summary>
    /// True when the sentence has a jump target and either case items or items to throw out. These
    /// are the cases CheckSwitchCase decides.
    /// </summary>
    public static bool HasSwitch
    {
        get
        {
            if(current_mss.toPart[0].x>0)
            {
                if(current_mss.caseItemIdList.Count>0||current_mss.getOutItemIdList.Count>0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Case items take precedence over throw items. In both branches the jump is made before
    /// StartNewSentence loads the target. With neither, StartNewSentence reloads whatever position
    /// the story fields already hold.
    /// </summary>
    public static void CheckSwitchCase()
    {
        Debug.Log("count = " + current_mss.caseItemIdList.Count);
        if (current_mss.caseItemIdList.Count > 0 && current_mss.toPart[0].x > 0)
        {
            CheckCurrentMMSJumpAndMissionDisplayState(current_mss, dataBag.HasItemGroupByOr(current_mss.caseItemIdList, current_mss.caseItemLvList) > 0, false);
        }
        else if(current_mss.getOutItemIdList.Count>0&&current_mss.toPart[0].x>0)
        {
            CheckCurrentMMSJumpAndMissionDisplayState(current_mss, HasThrownLegalItemOrList(current_mss.getOutItemIdList,current_mss.getOutItemLvList),true);
        }
        
        StartNewSentence();
    }

    /// <summary>
    /// Moves to the first sentence of the given part and marks the knot as reached, which drives
    /// KnotReachCount and the ending counts. With instantChangeTime, the day/night target of that
    /// first sentence is applied at once.
    /// </summary>
    public static void StoryJumpTo(int timeLineId, int knotId, int smallPartId, bool instantChangeTime = false)
    {
        currentStoryTimeLine = timeLineId;
        currentStoryKnot = knotId;
        currentStoryPartSmall = smallPartId;
        currentSentenceId = 1;
        storyCompleteState.SetReachValue(timeLineId, knotId, 1);
        if(instantChangeTime)
        {
            newDayNightTime = MapStory.GetSentence(timeLineId, knotId, smallPartId, 1).targetDayNightTime;
            instantTimeChange = true;
        }
    }

    //game中支持就地跳转的任务列表
    public static void StoryJumpToAndSkipToSwitchMission(int timeLineId, int knotId, int smallPartId,int sentenceId=1)
    {
        // Moves to the position MapStory.GetFirstMissionId returns and always applies its
        // day/night target at once. Unlike StoryJumpTo, it does not mark the knot as reached.
        SentencePosition firstMissionLine = MapStory.GetFirstMissionId(timeLineId, knotId, smallPartId,sentenceId);
        currentStoryTimeLine = firstMissionLine.timeLineId;
        currentStoryKnot = firstMissionLine.knotId;
        currentStoryPartSmall = firstMissionLine.smallPartId;
        currentSentenceId = firstMissionLine.sentenceId;
        newDayNightTime = MapStory.GetSentence(firstMissionLine.timeLineId, firstMissionLine.knotId, firstMissionLine.smallPartId, firstMissionLine.sentenceId).targetDayNightTime;
        instantTimeChange = true;
    }

    /// <summary>
    /// Replaces "$BagLv" with the bag level, and "$ItemLv&lt;id&gt;" with GetItemMaxLv for each
    /// item id currently in the bag. Placeholders for ids not in the bag stay as written.
    /// </summary>
    public static string ReplaceSentence(string rawSentence)
    {
        string result = rawSentence;
        if (result.Contains("$BagLv"))
        {
            result = result.Replace("$BagLv", dataBag.bagLevel.ToString());
        }
        if (result.Contains("$ItemLv"))
        {
            for (int i = 1; i <= dataBag.item.Count; i++)
            {
                if (result.Contains("$ItemLv" + dataBag.item[i - 1].id))
                {
                    result = result.Replace("$ItemLv" + dataBag.item[i - 1].id, dataBag.GetItemMaxLv(dataBag.item[i - 1].id).ToString());
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Refills the shop with 14 items, each from dataBag.GetShopItemId and each with a random
    /// level.
    /// </summary>
    public static void GenerateShopItem()
    {
        shop.item.Clear();
        for (int i = 1; i <= 14; i++)
        {
            int itemId = dataBag.GetShopItemId;
            // Random.Range with ints excludes the upper bound, so levels run from 1 to 3 × stage.
            // For example, stage 5 gives 1..15, and stage 0 is treated as 1, giving 1..3.
            int itemLv = Random.Range(1, Mathf.Max(1, dataBag.currentAbyssStageId) * 3 + 1);
            shop.AddNewItem(itemId, itemLv);
        }
        Debug.Log(shop.DataBriefStr);
    }

    /// <summary>
    /// Returns 1 when an item was sold and 0 when the shop is full (16 items) or the position holds
    /// no item.
    /// </summary>
    public static int TrySellItem(int positionId)
    {
        if (shop.item.Count >= 16)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_refuse_sell"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            return 0;
        }
        int orderId = dataBag.GetItemOrderId(positionId);
        if (orderId > 0)
        {
            SellItem(orderId);
            return 1;
        }
        Debug.Log("no item here");
        return 0;
    }

    /// <summary>
    /// The price, id, level and exp are read before RemoveItemByOrder, which must run last because
    /// it invalidates the order id. Items with id 9 or below get the crystal message instead of the
    /// trade message.
    /// </summary>
    public static void SellItem(int oId)
    {
        int price = dataBag.item[oId - 1].SellPrice;
        dataBag.money += price;
        shop.AddNewItem(dataBag.item[oId - 1].id, dataBag.item[oId - 1].lv, dataBag.item[oId - 1].exp);
        if (dataBag.item[oId - 1].id <= 9)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_shop_buy_crystal"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
        }
        else
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_complete_trade"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
        }
        dataBag.RemoveItemByOrder(oId);
    }

    /// <summary>
    /// Returns 1 on purchase and 0 when the bag is full, the position is empty, or money is short.
    /// Money is taken here, before BuyItem, which does not charge.
    /// </summary>
    public static int TryBuyItem(int positionId)
    {
        if (dataBag.item.Count >= 16)
        {
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bag_has_full"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            return 0;
        }
        int orderId = shop.GetItemOrderId(positionId);
        if (orderId > 0)
        {
            int price = shop.item[orderId - 1].Price;
            if (dataBag.money >= price)
            {
                dataBag.money -= price;
                BuyItem(orderId);
                return 1;
            }
            COMsgbox.newMsgBoxList.Add(new MsgBox("……", SentenceBank.pack.sentences["abyss_not_enough_money"].ToString()));
            return 0;
        }
        Debug.Log("no item here");
        return 0;
    }

    /// <summary>
    /// Moves the item at shop order oId into the bag with its level and exp, then removes it from
    /// the shop.
    /// </summary>
    public static void BuyItem(int oId)
    {
        dataBag.AddNewItem(shop.item[oId - 1].id, shop.item[oId - 1].lv, shop.item[oId - 1].exp);
        shop.RemoveItemByOrder(oId);
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_complete_trade"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
    }

    /// <summary>
    /// Start-up loader. In order, it loads: knot progress (or a fresh state), the three play-time
    /// counters, abyss hero data (reset when missing or unreadable), ranking records, and settings.
    /// Then it flags the ending list and abyss UI to refresh and marks slot data as loaded.
    /// </summary>
    public static void LoadGlobalSlot()
    {
        if (PlayerPrefs.HasKey("storyCompleteState"))
        {
            storyCompleteState = new StoryCompleteState(PlayerPrefs.GetString("storyCompleteState"));
        }
        else
        {
            // With the newApp type, ClearStoryKnots queues no message, and every progress slot key
            // from 0 to 120 is deleted.
            ClearStoryKnots(ClearStoryKnotsType.newApp);

            Debug.Log("no knot slot");
        }


        //加载总游戏时间
        if (PlayerPrefs.HasKey("totalPlayingTime"))
        {
            try
            {
                totalPlayingTime = PlayerPrefs.GetInt("totalPlayingTime");
                Debug.Log("totalPlayingTime = " + totalPlayingTime);
            }
            catch
            {
                totalPlayingTime = 0;
                Debug.Log("wrong total playing time");
            }
        }
        else
        {
            totalPlayingTime = 0;
            Debug.Log("no total playing time");
        }


        //加载本次游戏时间
        if (PlayerPrefs.HasKey("currentRoundPlayingTime"))
        {
            try
            {
                currentRoundPlayingTime = PlayerPrefs.GetInt("currentRoundPlayingTime");
            }
            catch
            {
                currentRoundPlayingTime = 0;
                Debug.Log("wrong playing time");
            }
        }
        else
        {
            currentRoundPlayingTime = 0;
            Debug.Log("no playing time");
        }

        if (PlayerPrefs.HasKey("totalAbyssPlayingTime"))
        {
            try
            {
                totalAbyssPlayingTime = PlayerPrefs.GetInt("totalAbyssPlayingTime");
            }
            catch
            {
                totalAbyssPlayingTime = 0;
                Debug.Log("wrong abyss playing time");
            }
        }
        else
        {
            totalAbyssPlayingTime = 0;
            Debug.Log("no abyss playing time");
        }

        // If parsing or padding throws, all hero data is reset. The reset is not saved until the
        // next SaveAbyssGlobalData.
        if (PlayerPrefs.HasKey("abyssData2"))
        {
            try
            {
                LoadAbyssHeroData(PlayerPrefs.GetString("abyssData2"));
                FixAbyssHeroData();
            }
            catch
            {
                //如果最低档的档也读取失败则归零
                InitAbyssHeroData();
                COMsgbox.newMsgBoxList.Add(new MsgBox("wrong abyss slot","abyss slot resetted"));
                Debug.Log("wrong abyss hero data");
            }
        }
        else
        {
            //否则是第一次启动游戏
            InitAbyssHeroData();
            Debug.Log("no abyss hero data");
            SaveAbyssGlobalData();

        }

        // Current ranking data lives under the "2" key. The older key is read only when the newer
        // one is missing.
        if (PlayerPrefs.HasKey("AbyssRecordListStr2"))
        {
            try
            {
                LoadAbyssRecordStr(PlayerPrefs.GetString("AbyssRecordListStr2"));
            }
            catch
            {
                Debug.Log("wrong abyss record data");
            }

        }
        else if (PlayerPrefs.HasKey("AbyssRecordListStr"))
        {
            try
            {
                LoadAbyssRecordStr(PlayerPrefs.GetString("AbyssRecordListStr"));
                // Migrating older records drops any with a stage above 50, and any at stage 50
                // with a time under 20 × 60 = 1200 s. The cleaned list is then saved under the new
                // key.
                for (int i=abyssRecordList.Count;i>=1;i--)
                {
                    if(abyssRecordList[i-1].reachedStage>50)
                    {
                        abyssRecordList.RemoveAt(i - 1);
                        TextBullet.printErrorInfoBullet("清除了一条层数越界深渊成绩");
                    }
                    else if(abyssRecordList[i - 1].recordTime<20*60&& abyssRecordList[i - 1].reachedStage>=50)
                    {
                        abyssRecordList.RemoveAt(i - 1);
                        TextBullet.printErrorInfoBullet("清除了一条未限速深渊成绩");
                    }
                }
                SaveAbyssGlobalData();
            }
            catch
            {
                Debug.Log("wrong abyss record data");
            }

        }
        else
        {
            Debug.Log("no abyss record data");
        }

        if (PlayerPrefs.HasKey("setting"))
        {
            try
            {
                LoadSetting(PlayerPrefs.GetString("setting"));
            }
            catch
            {
                Debug.Log("wrong setting data");
            }
        }
        else
        {
            Debug.Log("no setting data");
        }
        COEndingList.statisticsChanged = true;
        COAbyss.abyssHeroChanged = true;

        GameStatus.hasLoadSlotData = true;
    }

    /// <summary>
    /// A slot that fails to parse is deleted and reported. A missing slot only shows a message.
    /// </summary>
    public static void LoadSingleSlot(int id=0)
    {
        currentReadSlotId = id;
        if (PlayerPrefs.HasKey("ProgressSlotStr3_" + id))
        {
            try
            {
                LoadProgressSlotStr(PlayerPrefs.GetString("ProgressSlotStr3_" + id));
            }
            catch
            {
                Debug.Log("wrong progress slot");
                PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error_data_ana"].ToString(),
                    SentenceBank.pack.sentences["wrong_slot_delete"].ToString()));
            }
        }
        else
        {
            Debug.Log("no progress slot");
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                SentenceBank.pack.sentences["wrong_slot_exist"].ToString()));
        }
    }

    /// <summary>
    /// Replaces the bag's money and items with the saved layout. The board cell of each restored
    /// item (position id - 1) is flagged as changed so its icon redraws.
    /// </summary>
    public static void LoadSingleLayout(int realId=0)
    {
        //读取信息并使用
        DataBagLayout newLayout = new DataBagLayout(PlayerPrefs.GetString("abyss_start_layout_" + realId));
        dataBag.money = newLayout.money;
        dataBag.ClearAllItem();
        for (int i = 1; i <= newLayout.item.Count; i++)
        {
            dataBag.AddNewItem(newLayout.item[i - 1].id, newLayout.item[i - 1].lv, newLayout.item[i - 1].exp);
            dataBag.boardHasChanged[newLayout.item[i - 1].pId-1] = true;
        }
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(), 
            SentenceBank.pack.sentences["abyss_start_layout_load_complete"].ToString()));
    }



    //返回存档摘要
    private static string GetSlotBriefStr(string dataStr)
    {
        // Setting XmlResolver to null stops the parser from resolving external resources while
        // loading the stored string. LoadXml sits outside the try, so malformed XML propagates to
        // the public overload, which deletes the slot.
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        string result = "";
        try
        {
            result += xmlDoc.GetElementsByTagName("knotName")[0].InnerText + "\n";
            result += xmlDoc.GetElementsByTagName("dateTime")[0].InnerText;
        }
        catch
        {
            result = SentenceBank.pack.sentences["error_data_ana"].ToString();
            TextBullet.printErrorInfoBullet("存档摘要格式错误");
        }
        return result;
    }

    /// <summary>
    /// Summarizes a layout as "[level and hero name]" followed by up to three item names, and "……"
    /// when there are more.
    /// </summary>
    private static string GetLayoutBriefStr(string dataStr)
    {
        DataBagLayout newLayout;
        string result = "";
        try
        {
            newLayout = new DataBagLayout(dataStr);
            string hName = MapDataLib.abyss.abyssHeroList[newLayout.heroId - 1].name;

            result += "["+SentenceBank.pack.sentences["lv_active_string"].ToString().Replace("n",newLayout.lv+"") + hName + "] ";
            for (int i = 1; i <= Mathf.Min(3, newLayout.item.Count); i++)
            {
                result += newLayout.item[i - 1].NameWithLv + " ";
            }
            if (newLayout.item.Count > 3)
            {
                result += "……";
            }
        }
        catch
        {
            result = SentenceBank.pack.sentences["error_data_ana"].ToString();
            TextBullet.printErrorInfoBullet("存档摘要格式错误");
        }
        return result;
    }

    /// <summary>
    /// The scene state chooses which key family to read. The progress-slot screens read
    /// ProgressSlotStr3_ keys, the abyss layout screens read abyss_start_layout_ keys, and any
    /// other state returns an empty string. A slot whose summary throws is deleted and reported.
    /// </summary>
    public static string GetSlotBriefStr(int id = 0)
    {
        string result;
        if(GameStatus.CurrentSceneState==SceneState.playing_savelist
            || GameStatus.CurrentSceneState == SceneState.playing_loadlist
            || GameStatus.CurrentSceneState== SceneState.title_loadlist)
        {
            if (PlayerPrefs.HasKey("ProgressSlotStr3_" + id))
            {
                try
                {
                    result = GetSlotBriefStr(PlayerPrefs.GetString("ProgressSlotStr3_" + id));
                }
                catch
                {
                    PlayerPrefs.DeleteKey("ProgressSlotStr3_" + id);
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), 
                        id + "号存档异常，已清除"));
                    result = "";
                }
                
            }
            else
            {
                return SentenceBank.pack.sentences["blank_slot"].ToString();// "空的坑位";
            }
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save
            || GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            if (PlayerPrefs.HasKey("abyss_start_layout_" + id))
            {
                try
                {
                    result = GetLayoutBriefStr(PlayerPrefs.GetString("abyss_start_layout_" + id));
                }
                catch
                {
                    PlayerPrefs.DeleteKey("abyss_start_layout_" + id);
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(),
                        id + "号存档异常，已清除"));
                    result = "";
                }

            }
            else
            {
                return SentenceBank.pack.sentences["blank_slot"].ToString();//"空的坑位";
            }
        }
        else
        {
            return "";
        }

        return result;
    }

    /// <summary>
    /// Besides the progress slot, rewrites knot progress, play times and abyss data. Every save
    /// therefore also persists global state. Id -1 shows the abyss autosave bubble.
    /// </summary>
    public static void SaveSlot(int id=0)
    {
        
        PlayerPrefs.SetString("ProgressSlotStr3_" + id, ProgressSlotStr);

        PlayerPrefs.SetString("storyCompleteState", storyCompleteState.DataStr);
        PlayerPrefs.SetInt("totalPlayingTime", Mathf.FloorToInt(totalPlayingTime));
        PlayerPrefs.SetInt("currentRoundPlayingTime", Mathf.FloorToInt(currentRoundPlayingTime));
        PlayerPrefs.SetInt("totalAbyssPlayingTime", Mathf.FloorToInt(totalAbyssPlayingTime));

        SaveAbyssGlobalData();

        if(id==-1)
        {
            Debug.Log("深渊存档中");
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise,
                SentenceBank.pack.sentences["abyss_has_auto_saved"].ToString(), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 200, 0)));
        }
    }

    /// <summary>
    /// Saves a snapshot of hero, level, money and copies of all bag items as layout version 1. Id 0
    /// saves without a message.
    /// </summary>
    public static void SaveLayout(int id=0)
    {
        DataBagLayout newLayout = new DataBagLayout();
        newLayout.heroId = dataBag.hero.id;
        newLayout.lv = dataBag.hero.lv;
        newLayout.money = dataBag.money;
        newLayout.layoutVersion = 1;
        for (int i = 1; i <= dataBag.item.Count; i++)
        {
            newLayout.item.Add(new DataItem(dataBag.item[i - 1]));
        }
        PlayerPrefs.SetString("abyss_start_layout_" + id, newLayout.DataStr);
        if(id>0)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(), SentenceBank.pack.sentences["abyss_start_layout_save_complete"].ToString()));
        }
    }

    /// <summary>
    /// Restores the bag, then, for story saves, the position, sentence time, day/night target and
    /// thrown items. Abyss saves restore only the bag here. Any exception resets the bag and
    /// position to timeline 1 knot 2, deletes the slot and reports it.
    /// </summary>
    public static void LoadProgressSlotStr(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        try
        {
            // The saved version is scaled by 1000 and rounded. For example, "0.775" becomes 775,
            // and that value or lower selects the older waitSentenceCD field.
            int preVersion = Mathf.RoundToInt( float.Parse(xmlDoc.GetElementsByTagName("slotVersion")[0].InnerText)*1000);
            Debug.Log(preVersion);
            dataBag.LoadSlotData(xmlDoc.GetElementsByTagName("bag")[0].OuterXml);
            if (xmlDoc.GetElementsByTagName("playMode")[0].InnerText == "story")
            {

                currentStoryTimeLine = int.Parse(xmlDoc.GetElementsByTagName("currentStoryTimeLine")[0].InnerText);
                currentStoryKnot = int.Parse(xmlDoc.GetElementsByTagName("currentStoryKnot")[0].InnerText);
                currentStoryPartSmall = int.Parse(xmlDoc.GetElementsByTagName("currentStoryPartSmall")[0].InnerText);
                currentSentenceId = int.Parse(xmlDoc.GetElementsByTagName("currentSentenceId")[0].InnerText);
                if(preVersion <= 775)
                {
                    //弯曲代码，确保775版本的存档不会发生问题
                    slotSaved_waitSentenceCD = float.Parse(xmlDoc.GetElementsByTagName("waitSentenceCD")[0].InnerText);
                }
                else
                {
                    // Newer saves resume mid-sentence. The saved time is kept both as
                    // currentSentenceTime and as the one-shot value StartNewSentence picks up.
                    currentSentenceState = SentenceState.reading;
                    currentSentenceTime = float.Parse(xmlDoc.GetElementsByTagName("currentSentenceTime")[0].InnerText);
                    slotSaved_waitSentenceCD = currentSentenceTime;
                }
                newDayNightTime = int.Parse(xmlDoc.GetElementsByTagName("targetDayNightTime")[0].InnerText);
                instantTimeChange = true;
                toShowMissionList.Clear();
                missionListChanged = true;
                manualThrowOutItem.Clear();
                // throwId and throwLv elements are paired by their order in the document, as
                // ProgressSlotStr writes them.
                int throwItemCount = xmlDoc.GetElementsByTagName("throwId").Count;
                for (int i = 1; i <= throwItemCount; i++)
                {
                    manualThrowOutItem.Add(new Vector2Int(int.Parse(xmlDoc.GetElementsByTagName("throwId")[i - 1].InnerText),
                        int.Parse(xmlDoc.GetElementsByTagName("throwLv")[i - 1].InnerText)));
                }
                // Loading re-applies the current read-speed setting as rush power.
                playerReadRushPower = defaultReadSpeed;
                // When the saved sentence text no longer matches the sentence now at that
                // position, the slot is deleted and play restarts at the first sentence of the
                // same knot. This check runs only when the bag is not in an abyss stage.
                if (xmlDoc.GetElementsByTagName("checkString").Count > 0&&GameSlot.dataBag.currentAbyssStageId==0)
                {
                    string gotStr = xmlDoc.GetElementsByTagName("checkString")[0].InnerText;
                    if (MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId).Sentence != gotStr)
                    {
                        PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);



                        currentStoryPartSmall = 1;
                        currentSentenceId = 1;

                        toShowMissionList.Clear();
                        manualThrowOutItem.Clear();

                        slotSaved_waitSentenceCD = -99999;

                        current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);
                        newDayNightTime = current_mss.targetDayNightTime;
                        instantTimeChange = true;

                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), 
                            SentenceBank.pack.sentences["wrong_slot_version_reset"].ToString()));


                    }
                }
            }
        }
        catch
        {
            Debug.Log("这个存档不行啊");
            dataBag.Init();

            currentStoryTimeLine = 1;
            currentStoryKnot = 2;
            currentStoryPartSmall = 1;
            currentSentenceId = 1;


            toShowMissionList.Clear();
            manualThrowOutItem.Clear();

            slotSaved_waitSentenceCD = -99999;

            current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);
            newDayNightTime = current_mss.targetDayNightTime;
            instantTimeChange = true;

            PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);

            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error"].ToString(), 
                SentenceBank.pack.sentences["wrong_slot_delete"].ToString()));

            GameSlot.AddSystemOrderFunction(SystemFunctionType.updateBagValues);
            GameSlot.AddSystemOrderFunction(SystemFunctionType.forceUpdateAllItemIcon);
        }
    }

    /// <summary>
    /// Builds the slot as hand-concatenated XML. Text values (knot name, check string) go through
    /// SecurityElement.Escape; numbers are written as they are. dataBag.DataStr is inserted as is
    /// and read back via the "bag" element.
    /// </summary>
    public static string ProgressSlotStr
    {
        get
        {
            string result = "<ProgressSlot>";
            result += "<slotVersion>" + Application.version + "</slotVersion>";
            result += "<dateTime>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") +" "+ SentenceBank.pack.sentences["lv"].ToString() + dataBag.bagLevel + "</dateTime>";
            if (GameStatus.CurrentPlayMode == PlayMode.story)
            {
                result += "<playMode>story</playMode>";
            }
            else
            {
                result += "<playMode>abyss</playMode>";
            }
            result += dataBag.DataStr;
            if (GameStatus.CurrentPlayMode == PlayMode.story)
            {
                result += "<knotName>" + System.Security.SecurityElement.Escape(MapDataLib.storyKnots.title[currentStoryTimeLine - 1][currentStoryKnot - 1]) + "</knotName>";
                result += "<currentStoryTimeLine>" + currentStoryTimeLine + "</currentStoryTimeLine>";
                result += "<currentStoryKnot>" + currentStoryKnot + "</currentStoryKnot>";
                result += "<currentStoryPartSmall>" + currentStoryPartSmall + "</currentStoryPartSmall>";
                result += "<currentSentenceId>" + currentSentenceId + "</currentSentenceId>";
                result += "<currentSentenceTime>" + currentSentenceTime + "</currentSentenceTime>";
                result += "<targetDayNightTime>" + current_mss.targetDayNightTime + "</targetDayNightTime>";
                for (int i = 1; i <= manualThrowOutItem.Count; i++)
                {
                    result += "<throwId>" + manualThrowOutItem[i - 1].x + "</throwId>";
                    result += "<throwLv>" + manualThrowOutItem[i - 1].y + "</throwLv>";
                }
                // The current sentence's text is stored so LoadProgressSlotStr can detect that
                // story data has changed since the save.
                result += "<checkString>" + System.Security.SecurityElement.Escape(current_mss.Sentence) + "</checkString>";
            }
            else
            {
                result += "<knotName>" + System.Security.SecurityElement.Escape(dataBag.CurrentAbyssStage.name) + "</knotName>";
            }

            result += "</ProgressSlot>";
            return result;
        }
    }

    /// <summary>
    /// Runs only on the first sentence of a part's first small part. It keeps, per knot, the best
    /// bag level, bag exp and item set reached on arrival, starting from the user's stored record
    /// or else the official one, and writes it back only when something improved.
    /// </summary>
    private static void CheckHigherKnotSlot()
    {
        //进入新长途剧情的时候执行一次
        if (currentStoryPartSmall == 1 && currentSentenceId == 1)
        {
            Debug.Log(currentStoryTimeLine + "_" + currentStoryKnot);
            MapDataOfficialSlot thisSlot;

            if (PlayerPrefs.HasKey("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot))
            {
                thisSlot = new MapDataOfficialSlot(PlayerPrefs.GetString("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot), false);
            }
            else
            {
                thisSlot = new MapDataOfficialSlot(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].DataStr, false);
            }
            bool updateHere = false;
            //判断更高的包等级
            if (dataBag.bagLevel > thisSlot.bagLv)
            {
                thisSlot.bagLv = dataBag.bagLevel;
                updateHere = true;
                Debug.Log("更高的包等级");
            }
            if (dataBag.BagExp > thisSlot.bagExp)
            {
                thisSlot.bagExp = dataBag.BagExp;
                updateHere = true;
                Debug.Log("更高的包经验");
            }
            // A higher item level sum replaces the whole item set with the current bag. Room is
            // reserved for official items marked important that the bag lacks. For example, with
            // 16 bag items and 2 such items missing, the first 14 are kept and the 2 are appended.
            if (dataBag.ItemLevelSum > thisSlot.ItemLevelSum)
            {
                thisSlot.itemId.Clear();
                thisSlot.itemLv.Clear();
                thisSlot.isImportant.Clear();
                for (int i = 1; i <= dataBag.item.Count; i++)
                {
                    thisSlot.itemId.Add(dataBag.item[i - 1].id);
                    thisSlot.itemLv.Add(dataBag.item[i - 1].lv);
                    thisSlot.isImportant.Add(0);

                }
                int needItemSave = 0;
                for (int i = 1; i <= MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId.Count; i++)
                {
                    if (!thisSlot.itemId.Contains(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1])
                        && MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].isImportant[i - 1] == 1)
                    {
                        needItemSave++;
                    }
                }
                // Trimming from the end keeps the bag's earlier items.
                int maxRecordId = 16 - needItemSave;
                while (thisSlot.itemId.Count > maxRecordId)
                {
                    thisSlot.itemId.RemoveAt(thisSlot.itemId.Count - 1);
                    thisSlot.itemLv.RemoveAt(thisSlot.itemLv.Count - 1);
                    thisSlot.isImportant.RemoveAt(thisSlot.isImportant.Count - 1);
                }
                for (int i = 1; i <= MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId.Count; i++)
                {
                    if (!thisSlot.itemId.Contains(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1])
                        && MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].isImportant[i - 1] == 1)
                    {
                        thisSlot.itemId.Add(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1]);
                        thisSlot.itemLv.Add(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemLv[i - 1]);
                        thisSlot.isImportant.Add(1);
                        Debug.Log("必要道具补充中");
                    }

                }

                updateHere = true;
                Debug.Log("更高的道具等级");
            }

            if (updateHere)
            {
                PlayerPrefs.SetString("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot, thisSlot.DataStr);
            }
        }


    }

    /// <summary>
    /// Saving needs both the sentence's own permission and an empty mission list.
    /// </summary>
    public static bool CanSave
    {
        get
        {
            if (current_mss.CanSave)
            {
                if (MissionListCount == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }




    /// <summary>
    /// Resets knot progress and the round play time, and deletes progress slots 0 through 120. The
    /// type only chooses which message, if any, is shown.
    /// </summary>
    public static void ClearStoryKnots(ClearStoryKnotsType type = ClearStoryKnotsType.ManualClear)
    {
        storyCompleteState = new StoryCompleteState();
        PlayerPrefs.DeleteKey("storyCompleteState");
        currentRoundPlayingTime = 0;

        for (int i = 0; i <= 120; i++)
        {
            PlayerPrefs.DeleteKey("ProgressSlotStr3_" + i);
        }

        if (type == ClearStoryKnotsType.ManualClear)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["complete"].ToString(), SentenceBank.pack.sentences["complete_all_slot_clear"].ToString()));
        }
        else if (type == ClearStoryKnotsType.ClearAfterWrongData)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["error_data_ana"].ToString(), SentenceBank.pack.sentences["complete_all_slot_reset"].ToString()));
        }

        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;

    }

    /// <summary>
    /// Marks all knots through StoryCompleteState.FullStoryState and flags the ending views to
    /// rebuild.
    /// </summary>
    public static void FullStoryKnots()
    {
        storyCompleteState.FullStoryState();

        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }

    /// <summary>
    /// Resets per-run state: bag, shop, timers, icon flags, position 1/1/1/1 and rain levels. It
    /// ends with ClearSpeakBubbleAndMission, which also re-enables mission checking.
    /// </summary>
    public static void InitData()
    {

        dataBag.Init();
        shop.Init();

        energyRecoverCD = 0;
        for (int i = 1; i <= 4; i++) { autoForgeCD[i - 1] = 0; }
        for (int i = 1; i <= 16; i++) { itemIconIsMoving[i - 1] = false; }
        currentStoryTimeLine = 1;
        currentStoryKnot = 1;
        currentStoryPartSmall = 1;

        currentSentenceId = 1;

        justEndOfPart = false;

        COWeather.rainPoolLevel = 0;
        COWeather.rainPoolTargetLevel = 0;

        ClearSpeakBubbleAndMission();
    }
}
