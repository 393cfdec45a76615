/*
 * Parses one line of a story file into a sentence record and fills omitted trailing fields with
 * defaults. errorId is set to 1 for a wrong field count, an unparsable number, a bad colour or a
 * malformed throw jump. The copy constructor gives a new object with its own toPart array that
 * shares the item, weather, system, scene and throw lists with its source. The other members
 * answer questions about the sentence: which functions the lock digits leave open, which items and
 * levels a case needs, and whether a thrown item triggers a jump, which CheckThrowJump then
 * performs through GameSlot.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 剧情文件的一句话（一行）。字段用逗号分开（含半角逗号的字段加双引号），缺省的尾部字段取默认值：
/// 时间线,节点,小段落,句子类型,对话框类型,说话者,句子,每字毫秒(50),句后毫秒(1000),功能锁(0),投掷等级(5),
/// 可存档(1),可暂停(1),可回结局树(0),自动跳转(0),跳转 时间线#节点#小段落|失败跳转(0#0#0|0#0#0),
/// 需求物品,取出物品,放入物品(物品id#等级&且…|或…),挂起任务号(0),昼夜时间(12000),音效(0),音乐盒(0),
/// 天气(0),系统指令(0，#后为参数),场景(1),说话者颜色(#000000),句子颜色(#000000),丢弃跳转(物品id#最低等级#时间线#节点#小段落#是否拒绝|…)
/// </summary>
public class MapStorySentence
{
    /// <summary>
    /// 0 means the line parsed. 1 marks any error, and fields parsed before the error keep their
    /// values.
    /// </summary>
    public int errorId = 0;

    public int timeLineId;
    public int knotId;
    public int smallPartId;
    /// <summary>
    /// sentenceOrderId and the flags below are not read from the line; the parsing constructor
    /// leaves them at 0 and false.
    /// </summary>
    public int sentenceOrderId;

    public bool isEndOfTimeLine;
    public bool isEndOfKnot;
    public bool isEndSentence;
    public bool isBeforeEndOfKnot;
    public bool isHideBagPanel;

    public int sentenceType;    //1对话泡泡 2对话框(1消息框 2选择框) 3全屏段落 4任务 5旁白泡泡
    public int diaBoxType;      //泡泡样式(<=2在左边)、对话框类型或段落背景
    public string speaker = "";
    public string sentence = "";
    /// <summary>
    /// The value is worked out through GameSlot.ReplaceSentence on every get and is not cached.
    /// </summary>
    public string Sentence
    {
        get { return GameSlot.ReplaceSentence(sentence); }
    }

    public int msPerWord;
    public int msAfterSentence;//句后等待，任务中为限时(0为不限时)

    /// <summary>
    /// Example: "01000" parses as 1000; its first digit reads as 0, so the panel stays open and
    /// only combine is locked.
    /// </summary>
    public int functionOpenState;//五位数字，1为关闭：面板(锻造分解与自动) 合成 高级合成 生成晶体 丢弃；11111全部关闭
    public int ThrowLevel;
    public bool CanSave;
    public bool CanPause;
    public bool CanReturnToEndingList;

    public bool canAutoJump;
    public Vector3Int autoJumpTo;
    /// <summary>
    /// The parsing constructor fills both entries from the '|' pair in sl[15].
    /// </summary>
    public Vector3Int[] toPart = new Vector3Int[2];//[0]跳转或任务成功 [1]任务失败

    public List<List<int>> caseItemIdList = new List<List<int>>();
    public List<List<int>> caseItemLvList = new List<List<int>>();
    public List<List<int>> getOutItemIdList = new List<List<int>>();
    public List<List<int>> getOutItemLvList = new List<List<int>>();
    public List<List<int>> putInItemIdList = new List<List<int>>();
    public List<List<int>> putInItemLvList = new List<List<int>>();

    public int waitMissionId;
    public int targetDayNightTime;
    public int soundId;
    public int BGMId;
    public List<int> weather = new List<int>();
    public List<int> systemFunctionIdList = new List<int>();
    public List<int> scenePrefabSwitchInt = new List<int>();
    public Color speakerFontColor = Color.black;
    public Color sentenceFontColor = Color.black;
    public List<List<int>> throwJumpToList = new List<List<int>>();

    /// <summary>
    /// Defaults for the 29 columns, by index. The first seven are blank because those columns are
    /// required, and the length check rejects shorter lines.
    /// </summary>
    private static readonly string[] defaultStr = { "", "", "", "", "", "", "", "50", "1000", "0", "5", "1", "1", "0", "0", "0#0#0|0#0#0",
        "", "", "", "0", "12000", "0", "0", "0", "0", "1", "#000000", "#000000", "" };

    public MapStorySentence(string dataStr)
    {
        List<string> sl = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        // Example: a 7-field line is accepted and gets 22 defaults appended, while a 30-field line
        // is rejected before any field is read.
        if (sl.Count < 7 || sl.Count > defaultStr.Length)
        {
            errorId = 1;
            return;
        }
        // i runs from the first missing 1-based column to 29, so sl ends with exactly
        // defaultStr.Length entries.
        for (int i = sl.Count + 1; i <= defaultStr.Length; i++)
        {
            sl.Add(defaultStr[i - 1]);
        }
        // Any exception, such as a non-number or a jump field with fewer than two parts (which
        // makes parts[1] throw), goes to the catch and only sets errorId.
        try
        {
            timeLineId = int.Parse(sl[0]);
            knotId = int.Parse(sl[1]);
            smallPartId = int.Parse(sl[2]);
            sentenceType = int.Parse(sl[3]);
            diaBoxType = int.Parse(sl[4]);
            speaker = sl[5];
            sentence = sl[6];
            msPerWord = int.Parse(sl[7]);
            msAfterSentence = int.Parse(sl[8]);
            functionOpenState = int.Parse(sl[9]);
            ThrowLevel = int.Parse(sl[10]);
            // These flags are true only for exactly 1; any other number, 2 included, gives false.
            CanSave = int.Parse(sl[11]) == 1;
            CanPause = int.Parse(sl[12]) == 1;
            CanReturnToEndingList = int.Parse(sl[13]) == 1;
            canAutoJump = int.Parse(sl[14]) == 1;
            List<Vector3Int> parts = MyStrFunc.GetSplitVector3IntListBy2Char(sl[15], '|', '#');
            toPart[0] = parts[0];
            toPart[1] = parts[1];
            // autoJumpTo takes a copy of the success target, since Vector3Int is a struct.
            autoJumpTo = toPart[0];
            SetItemList(sl[16], caseItemIdList, caseItemLvList);
            SetItemList(sl[17], getOutItemIdList, getOutItemLvList);
            SetItemList(sl[18], putInItemIdList, putInItemLvList);
            waitMissionId = int.Parse(sl[19]);
            targetDayNightTime = int.Parse(sl[20]);
            soundId = int.Parse(sl[21]);
            BGMId = int.Parse(sl[22]);
            weather = MyStrFunc.GetSplitIntByChar(sl[23]);
            systemFunctionIdList = MyStrFunc.GetSplitIntByChar(sl[24]);
            scenePrefabSwitchInt = MyStrFunc.GetSplitIntByChar(sl[25]);
            throwJumpToList = MyStrFunc.Get2DSplitIntListBy2Char(sl[28], '|', '#');
            // Because || stops at the first true test, the colour columns are parsed only when
            // every earlier test passes; otherwise both colours keep their initial black.
            if (timeLineId < 1 || knotId < 1 || smallPartId < 1 || weather.Count == 0 || systemFunctionIdList.Count == 0
                || scenePrefabSwitchInt.Count == 0 || scenePrefabSwitchInt[0] < 1
                || !ColorUtility.TryParseHtmlString(sl[26], out speakerFontColor) || !ColorUtility.TryParseHtmlString(sl[27], out sentenceFontColor))
            {
                errorId = 1;
            }
            // Each entry must have exactly six numbers, because GetThrowJumpId,
            // IsRefuseTypeThrowJump and CheckThrowJump index [0] to [5].
            for (int i = 1; i <= throwJumpToList.Count; i++)
            {
                if (throwJumpToList[i - 1].Count != 6)
                {
                    errorId = 1;
                }
            }
        }
        catch
        {
            errorId = 1;
        }
    }

    //id#lv&id#lv|id#lv：|分开的是“或”的各组，&分开的是同组内“且”的物品
    private static void SetItemList(string str, List<List<int>> idList, List<List<int>> lvList)
    {
        // Example: the groups [[(3,2),(5,1)],[(7,4)]] become ids [[3,5],[7]] and levels
        // [[2,1],[4]].
        List<List<Vector2Int>> orList = MyStrFunc.Get2DSplitVector2IntListBy3Char(str, '|', '&', '#');
        for (int i = 1; i <= orList.Count; i++)
        {
            // Matching inner lists are added in pairs, so idList[i][j] and lvList[i][j] always
            // describe the same item.
            idList.Add(new List<int>());
            lvList.Add(new List<int>());
            for (int j = 1; j <= orList[i - 1].Count; j++)
            {
                idList[i - 1].Add(orList[i - 1][j - 1].x);
                lvList[i - 1].Add(orList[i - 1][j - 1].y);
            }
        }
    }

    //复制一句（GetSentence交出的是副本，调用方会改它的跳转）；各列表读完后不再改动，副本共用
    public MapStorySentence(MapStorySentence src)
    {
        errorId = src.errorId;
        timeLineId = src.timeLineId;
        knotId = src.knotId;
        smallPartId = src.smallPartId;
        sentenceOrderId = src.sentenceOrderId;
        isEndOfTimeLine = src.isEndOfTimeLine;
        isEndOfKnot = src.isEndOfKnot;
        isEndSentence = src.isEndSentence;
        isBeforeEndOfKnot = src.isBeforeEndOfKnot;
        isHideBagPanel = src.isHideBagPanel;
        sentenceType = src.sentenceType;
        diaBoxType = src.diaBoxType;
        speaker = src.speaker;
        sentence = src.sentence;
        msPerWord = src.msPerWord;
        msAfterSentence = src.msAfterSentence;
        functionOpenState = src.functionOpenState;
        ThrowLevel = src.ThrowLevel;
        CanSave = src.CanSave;
        CanPause = src.CanPause;
        CanReturnToEndingList = src.CanReturnToEndingList;
        canAutoJump = src.canAutoJump;
        autoJumpTo = src.autoJumpTo;
        // toPart is copied entry by entry into this object's own array, so changing a copy's jumps
        // leaves the source unchanged.
        toPart[0] = src.toPart[0];
        toPart[1] = src.toPart[1];
        caseItemIdList = src.caseItemIdList;
        caseItemLvList = src.caseItemLvList;
        getOutItemIdList = src.getOutItemIdList;
        getOutItemLvList = src.getOutItemLvList;
        putInItemIdList = src.putInItemIdList;
        putInItemLvList = src.putInItemLvList;
        waitMissionId = src.waitMissionId;
        targetDayNightTime = src.targetDayNightTime;
        soundId = src.soundId;
        BGMId = src.BGMId;
        weather = src.weather;
        systemFunctionIdList = src.systemFunctionIdList;
        scenePrefabSwitchInt = src.scenePrefabSwitchInt;
        speakerFontColor = src.speakerFontColor;
        sentenceFontColor = src.sentenceFontColor;
        throwJumpToList = src.throwJumpToList;
    }

    //功能锁的第n位（从左数，共5位）为0时该功能开放
    private bool IsOpen(int n)
    {
        // Mathf.Pow returns a float, which is cast to int before the division. Example: 10100 with
        // n=3 gives 10100 / 100 = 101 and 101 % 10 = 1, so advanced combine is closed.
        return functionOpenState / (int)Mathf.Pow(10, 5 - n) % 10 == 0;
    }
    /// <summary>
    /// Compares the whole number with MapStory.lockAllFunctionNum rather than testing each digit.
    /// </summary>
    public bool IsAllFunctionClose { get { return functionOpenState == MapStory.lockAllFunctionNum; } }
    /// <summary>
    /// All four panel properties read the first digit, so they open and close together.
    /// </summary>
    public bool IsOpenPanel { get { return IsOpen(1); } }
    public bool IsOpenDissolve { get { return IsOpen(1); } }
    public bool IsOpenAutoForge { get { return IsOpen(1); } }
    public bool IsOpenAutoDissolve { get { return IsOpen(1); } }
    public bool IsOpenCombine { get { return IsOpen(2); } }
    public bool IsOpenAdvanceCombine { get { return IsOpen(3); } }
    public bool IsOpenCreateCrystal { get { return IsOpen(4); } }
    public bool IsOpenThrow { get { return IsOpen(5); } }

    /// <summary>
    /// True when the id appears in any '|' group of required items.
    /// </summary>
    public bool ContainCaseItemId(int id)
    {
        for (int i = 1; i <= caseItemIdList.Count; i++)
        {
            if (caseItemIdList[i - 1].Contains(id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches the groups in order and returns the level paired with the first occurrence of the
    /// id, or 0 when the id is not required.
    /// </summary>
    public int GetCaseItemLvByCaseItemId(int id)
    {
        for (int i = 1; i <= caseItemIdList.Count; i++)
        {
            int j = caseItemIdList[i - 1].IndexOf(id);
            if (j >= 0)
            {
                return caseItemLvList[i - 1][j];
            }
        }
        return 0;
    }

    //丢弃的物品对上丢弃跳转中的一项（同id且等级不低于最低等级）
    private int GetThrowJumpId(int itemId, int lv)
    {
        // The first match wins, and the result is a 1-based position, with 0 for none. Example:
        // entries (5, min 3) and (5, min 1) with item 5 at level 2 give 2.
        for (int i = 1; i <= throwJumpToList.Count; i++)
        {
            if (throwJumpToList[i - 1][0] == itemId && lv >= throwJumpToList[i - 1][1])
            {
                return i;
            }
        }
        return 0;
    }

    public bool IsRefuseTypeThrowJump(int itemId, int lv)
    {
        int i = GetThrowJumpId(itemId, lv);
        // Only the value exactly 1 at [5] counts as a refusal.
        return i > 0 && throwJumpToList[i - 1][5] == 1;
    }

    //对上时剧情跳到该项的小段落，返回该项序号；没对上返回0
    public int CheckThrowJump(int itemId, int lv)
    {
        int i = GetThrowJumpId(itemId, lv);
        if (i > 0)
        {
            // Jumps to timeline [2], knot [3], small part [4] on any match, whatever the refuse
            // flag, then starts the new sentence.
            GameSlot.StoryJumpTo(throwJumpToList[i - 1][2], throwJumpToList[i - 1][3], throwJumpToList[i - 1][4]);
            GameSlot.StartNewSentence();
        }
        return i;
    }
}
