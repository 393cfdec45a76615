/*
 * Keeps the player's 16-cell bag and, in the endless (abyss) mode, the whole run: stage, money,
 * wait countdown, hero and monster. Items sit in a list reached two ways, by 1-based list index
 * ("order id") and by board cell ("pId", 1..16); the boardHasChanged flags tell the display which
 * cells to redraw after any insert, removal or change. The load methods fill the bag from a story
 * knot, a fresh endless start or a saved string, and DataStr writes back what LoadSlotData reads.
 * During an endless fight UpdateAbyssFight is called every frame and drives the timers, the
 * automatic eating and equipping, and both sides' attacks. HasItem and its group forms evaluate
 * condition lists against items and bag values.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two index spaces run through every method: order ids are 1-based positions in the item list, and
/// pIds are board cells 1..16. Inserts made through GetInsertOrderId keep the list sorted by pId,
/// which the position lookups rely on.
/// </summary>
public class DataBag {
    /// <summary>
    /// 背包属性
    /// </summary>
    private int bagExp;
    /// <summary>
    /// 背包经验，越过上限后赠送背包等级
    /// </summary>
    public int BagExp {
        get { return bagExp; }
        // Assigning the total re-runs the level-up loop, so one large gain can raise several
        // levels.
        set {
            bagExp = value;
            // Each pass compares against the need of the current level (index bagLevel-1). With
            // expNeed[0]=100 and expNeed[1]=120, setting 250 at level 1 gives 150 at level 2, then
            // 30 at level 3, provided expNeed[2] exceeds 30.
            while (bagExp >= MapDataLib.mdBag.expNeed[bagLevel - 1]) {
                bagExp -= MapDataLib.mdBag.expNeed[bagLevel - 1];
                bagLevel++;
                // The report and bag refresh are only queued while the new level is still 30 or
                // lower, so surplus experience at the cap makes no announcement.
                if (bagLevel <= 30) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["bagLv"] + "+1", 39, new Color(0.7f, 0.2f, 0.2f), GameStatus.bagLvUpReportPosition, ""));
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.updateBagValues);
                }
                // At the cap the level is pushed back to 30 and the loop keeps taking chunks the
                // size of expNeed[29], so only the remainder below that need is kept.
                if (bagLevel > 30) {
                    bagLevel = 30;
                }
            }
        }
    }
    /// <summary>
    /// 背包等级，10级背包栏开1格，20级开2格，30级开3格
    /// </summary>
    public int bagLevel = 1;
    /// <summary>
    /// 背包体力
    /// </summary>
    private int bagEnergy = 300;
    public int BagEnergy {
        get { return bagEnergy; }
        set {
            // Only the upper bound is enforced, against the maximum of the current level; lower
            // values, negative ones included, are stored as given. Init and the load methods write
            // the field directly and skip this clamp.
            bagEnergy = value;
            if (bagEnergy > MapDataLib.mdBag.maxEnergy[bagLevel - 1]) {
                bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
            }
        }
    }
    /// <summary>
    /// 背包中物件的list
    /// </summary>
    public List<DataItem> item = new List<DataItem>();
    /// <summary>
    /// 上一个选择物件的位置，决定了截止到下一次选择物件之前，玩家合并的都是该物件
    /// </summary>
    public int currentChoosedPositionId;
    /// <summary>
    /// 背包是否有物品改变，要求重新加载图片
    /// </summary>
    public bool[] boardHasChanged = new bool[16];
    /// <summary>
    /// 当前选择的orderid
    /// </summary>
    public int CurrentChoosedOrderId {
        // Turns the remembered cell into a list index; this is 0 when that cell is empty.
        get { return GetItemOrderId(currentChoosedPositionId); }
    }
    /// <summary>
    /// 当前选中的物品
    /// </summary>
    public DataItem CurrentItem {
        get {
            // Callers must make sure the chosen cell holds an item; otherwise the index is -1 and
            // List throws.
            return item[CurrentChoosedOrderId - 1];
        }
    }
    /// <summary>
    /// 剧本里限制背包存档，普通物件的最高等级
    /// </summary>
    public int NormalItemMaxLevel {
        // Ten levels per bag level, so a level-7 bag caps normal items at 70.
        get { return bagLevel * 10; }
    }
    /// <summary>
    /// 剧本里限制背包存档，进化物件的最高等级
    /// </summary>
    public int EvolveMaxLevel {
        get {
            // Stages 1 to 30 share a flat cap of 300. After that the cap is ten per stage, so
            // stage 45 gives 450, and stage 100 and beyond hit the 999 ceiling.
            if (currentAbyssStageId <= 30) {
                return 300;
            } else {
                return Mathf.Min(999, currentAbyssStageId * 10);
            }
        }
    }
    /// <summary>
    /// 剧本里限制背包存档，当前限制物件的最高等级
    /// </summary>
    public int EvolveItemMaxLevel {
        get {
            // The stage-based cap only replaces the normal one once the bag reaches level 30.
            // Level 29 yields 290, while level 30 on stage 12 yields 300.
            if (bagLevel < 30) {
                return NormalItemMaxLevel;
            } else {
                return EvolveMaxLevel;
            }
        }
    }
    /// <summary>
    /// 无尽里遇敌加的经验
    /// </summary>
    public int CurrentAddExp {
        get {
            // Positive when the monster outranks the hero. Both hero and monster must be set
            // before this is read.
            int levelCut = monster.lv - hero.lv;
            int addExp = 0;
            // Ten or more levels below the hero gives 1; from nine below up to equal gives 5.
            // Above that, every started block of five levels adds 5 more: a gap of 1 gives 10, a
            // gap of 5 gives 10, and a gap of 6 gives ceil(1.2)=2, so 15.
            if (levelCut <= -10) {
                addExp = 1;
            } else if (levelCut <= 0) {
                addExp = 5;
            } else {
                addExp = 5 + Mathf.CeilToInt(levelCut * 0.2f) * 5;
            }
            return addExp;
        }
    }
    /// <summary>
    /// 当前所处的关卡数据
    /// </summary>
    public MapDataAbyssStage CurrentAbyssStage {
        get {
            // The id is clamped into 1..AbyssRealStageCount, so stage 0 or a stage past the real
            // list still maps to an existing entry.
            int id = currentAbyssStageId;
            if (id < 1) {
                id = 1;
            }
            if (id > MapDataLib.abyss.AbyssRealStageCount) {
                id = MapDataLib.abyss.AbyssRealStageCount;
            }
            return MapDataLib.abyss.stageList[id - 1];
        }
    }
    /// <summary>
    /// 当前是否是第5n关
    /// </summary>
    public bool CurrentIsAbyssBossStage {
        get {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                // Only endless mode has boss stages; stages 5, 10, 15 and so on count.
                if (currentAbyssStageId % 5 == 0) {
                    return true;
                }
                return false;
            } else {
                return false;
            }
        }
    }
    /// <summary>
    /// 当前是否开商店
    /// </summary>
    public bool GetShopOpen {
        get {
            // Unlike CurrentAbyssStage this index is not clamped, so the stage id must already lie
            // inside the stage list.
            int currentShopRate = MapDataLib.abyss.stageList[currentAbyssStageId - 1].shopProb;
            // The integer Range excludes its upper bound, so the roll runs from 1 to 100.
            int randomInt = UnityEngine.Random.Range(1, 101);
            int totalShopRate = currentShopRate + hero.BasicShopRate + TotalAddShopRate;
            Debug.Log("totalShopRate = " + totalShopRate);
            // A total of 100 or more always opens the shop, and 0 or less never does. Every read
            // makes a new roll, so read it once per decision.
            if (randomInt <= totalShopRate) {
                //开商店了
                return true;
            } else {
                return false;
            }
        }
    }
    /// <summary>
    /// 当前商店内物品
    /// </summary>
    public int GetShopItemId {
        get {
            // Max(1, …) lets stage 0 fall back to the first stage's shop table.
            return MapDataLib.abyss.stageList[Mathf.Max(1, currentAbyssStageId) - 1].GetShopItemId;
        }
    }
    /// <summary>
    /// 当前关卡bgmId
    /// </summary>
    public int BGMId {
        get {
            // Indexed straight from the stage id, so the id must be at least 1.
            return MapDataLib.abyss.stageList[currentAbyssStageId - 1].BGMId;
        }
    }
    /// <summary>
    /// 当前关卡背景id
    /// </summary>
    public int ScenePicId {
        get {
            return MapDataLib.abyss.stageList[currentAbyssStageId - 1].scenePicId;
        }
    }
    /// <summary>
    /// 前些关卡背景id，用于渐变
    /// </summary>
    public int PreScenePicId {
        get {
            // Gives the background of the stage before, for the crossfade; stage 1 or lower has
            // none and yields 0.
            if (currentAbyssStageId >= 2) {
                return MapDataLib.abyss.stageList[currentAbyssStageId - 2].scenePicId;
            } else {
                return 0;
            }
        }
    }
    /// <summary>
    /// 刷新商店花费钱数
    /// </summary>
    public int ShopRefreshPrice {
        get {
            int stageId = currentAbyssStageId;
            int refreshId = shopRefreshTimes;
            int occu = currentAbyssStageId;
            bool freeRefresh = hero.FreeShopRefresh;
            return 0;
        }
    }
    /// <summary>
    /// 无尽里商店刷新的次数
    /// </summary>
    public int shopRefreshTimes;
    /// <summary>
    /// 错误提示
    /// </summary>
    public int errorId;
    /// <summary>
    /// 无尽里本局用时
    /// </summary>
    public float currentAbyssRoundTime;
    /// <summary>
    /// 无尽里当前关卡id
    /// </summary>
    public int currentAbyssStageId;
    /// <summary>
    /// 无尽里当前获得的经验
    /// </summary>
    public int currentExpGot;
    /// <summary>
    /// 无尽里当前怪物id
    /// </summary>
    public int currentMonsterId;
    /// <summary>
    /// 无尽里的钱
    /// </summary>
    public int money;
    /// <summary>
    /// 怪物出现前的等待时间
    /// </summary>
    public float monsterWaitCD;
    /// <summary>
    /// 无尽里的旅人
    /// </summary>
    public DataAbyssHero hero;
    /// <summary>
    /// 无尽里当前的怪物
    /// </summary>
    public DataAbyssHero monster;
    /// <summary>
    /// 无尽里下一个怪物
    /// </summary>
    public DataAbyssHero nextMonster;
    /// <summary>
    /// 初始化
    /// </summary>
    public DataBag() {
        // A new bag starts in the reset state. The endless fields, hero and monster included, keep
        // their defaults until an endless load fills them.
        Init();
    }
    /// <summary>
    /// 清空背包并重置属性
    /// </summary>
    public void Init() {
        // Clears the items and all 16 redraw flags and sets level, experience and energy through
        // their fields, so no level-up report fires. Stage, money, hero and monster are left as
        // they were.
        item.Clear();
        for (int i = 1; i <= 16; i++) {
            boardHasChanged[i - 1] = false;
        }
        bagLevel = 1;
        bagExp = 0;
        bagEnergy = 300;
        currentChoosedPositionId = 0;
        errorId = 0;
    }
    /// <summary>
    /// 物品等级和，用于统计显示
    /// </summary>
    public int ItemLevelSum {
        get {
            int result = 0;
            // Adds up the levels of all items; an empty bag gives 0.
            for (int i = 1; i <= item.Count; i++) {
                result += item[i - 1].lv;
            }
            return result;
        }
    }
    /// <summary>
    /// 背包最高等级
    /// </summary>
    public int MaxLevel {
        // The same ceiling the BagExp setter clamps to.
        get { return 30; }
    }
    /// <summary>
    /// 怪物是否已出现且存活
    /// </summary>
    public bool IsMonsterAlive {
        get {
            // The monster only counts once the wait countdown has run out and its hp is above
            // zero.
            if (monsterWaitCD <= 0f) {
                try {
                    if (monster.hp > 0) {
                        return true;
                    }
                    return false;
                } catch {
                    return false;
                }
            } else {
                return false;
            }
        }
    }
    /// <summary>
    /// 背包中第一个有箭的箭袋orderid，没有则为0
    /// </summary>
    public int FirstArrowBagOrderId {
        get {
            // Scans in list order, which is cell order, and returns the first order id whose item
            // still holds arrows, or 0 when none does. The bow attack reads this.
            for (int i = 1; i <= item.Count; i++) {
                if (item[i - 1].ArrowCount > 0) {
                    return i;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// 背包物品增加的偷窃率
    /// </summary>
    public int TotalAddStealRate {
        get {
            // Each item adds element 0 of the values it reports for add_steal_rate; the three sums
            // below follow the same pattern for their own attribute.
            int total = 0;
            for (int i = 1; i <= item.Count; i++) {
                total += item[i - 1].GetValueByAttribute(AttributeType.add_steal_rate)[0];
            }
            return total;
        }
    }
    /// <summary>
    /// 背包物品增加的掉落率
    /// </summary>
    public int TotalAddDropRate {
        get {
            int total = 0;
            for (int i = 1; i <= item.Count; i++) {
                total += item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0];
            }
            return total;
        }
    }
    /// <summary>
    /// 背包物品增加的遇敌等待时间
    /// </summary>
    public int TotalAddWaitTime {
        get {
            int total = 0;
            for (int i = 1; i <= item.Count; i++) {
                // This sum is added to the first stage's wait when an endless run starts.
                total += item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0];
            }
            return total;
        }
    }
    /// <summary>
    /// 背包物品增加的商店出现率
    /// </summary>
    public int TotalAddShopRate {
        get {
            int total = 0;
            for (int i = 1; i <= item.Count; i++) {
                // This sum feeds the roll in GetShopOpen.
                total += item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0];
            }
            return total;
        }
    }
    /// <summary>
    /// 向下传送的物品列表，x为层数，y为概率，z为orderid
    /// </summary>
    public List<Vector3Int> AddPortDownRateList {
        get {
            List<Vector3Int> result = new List<Vector3Int>();
            for (int i = 1; i <= item.Count; i++) {
                // For portal attributes element 0 is the number of stages and element 1 the
                // chance.
                List<int> values = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down);
                // Items whose stage count is 0 or less are left out, so the list holds only active
                // portal items. The third component is the item's 1-based order id at the time of
                // the call.
                if (values[0] > 0) {
                    result.Add(new Vector3Int(values[0], values[1], i));
                }
            }
            return result;
        }
    }
    /// <summary>
    /// 向上传送的物品列表，x为层数，y为概率，z为orderid
    /// </summary>
    public List<Vector3Int> AddPortUpRateList {
        get {
            List<Vector3Int> result = new List<Vector3Int>();
            for (int i = 1; i <= item.Count; i++) {
                List<int> values = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up);
                if (values[0] > 0) {
                    result.Add(new Vector3Int(values[0], values[1], i));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 载入剧本的存档，玩家背包栏所带入
    /// </summary>
    public void LoadStoryOfficialSlot(int timeLineId, int knotId) {
        // timeLineId and knotId are 1-based indexes into the official slot table.
        item.Clear();
        MapDataOfficialSlot slotData;
        // A player save for this knot is stored under a key built from both ids.
        if (PlayerPrefs.HasKey("user_knot_slot_" + timeLineId + "_" + knotId)) {   //存在玩家存档
            Debug.Log("有玩家高等级存档#id =" + timeLineId + "_" + knotId);
            slotData = new MapDataOfficialSlot(PlayerPrefs.GetString("user_knot_slot_" + timeLineId + "_" + knotId));
            MapDataOfficialSlotComparer valueComparer = new MapDataOfficialSlotComparer();
            // The player's save is kept unless the comparer ranks it below the official slot, in
            // which case the official data replaces it.
            int compareResult = valueComparer.Compare(slotData, MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1]);
            if (compareResult < 0) {
                slotData = MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1];
            }
        } else {
            slotData = MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1];
        }
        int count = slotData.itemId.Count;
        // At most 16 items are loaded, and they fill cells 1, 2, 3… in the slot's order, whatever
        // cells they had before.
        for (int i = 1; i <= Mathf.Min(16, count); i++) {
            AddItemByOrder(i, new DataItem(slotData.itemId[i - 1], slotData.itemLv[i - 1], 0, i));
        }
        bagLevel = slotData.bagLv;
        bagExp = slotData.bagExp;
        // Energy starts full for the loaded level, so bagLevel has to be set first because the
        // maximum is looked up by level.
        bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
        // The rain pools are reset and the reading speed returns to its default, so these values
        // from a previous session do not carry into the story.
        COWeather.rainPoolLevel = 0;
        COWeather.rainPoolTargetLevel = 0;
        GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
    }

    /// <summary>
    /// 载入无尽患难存档，玩家背包栏继承背包挑战中的背包栏
    /// 改！无尽里因为没有死亡惩罚，无尽中义气值也是根本不可能变少的
    /// 所以可以把当前义气值传下来
    /// 经过可读性修正之后，除了乌格里奥外角色都不再漏抄了
    /// 2021-2-7 英雄等级和宝箱动态绑定了，数据录成7，实际可能是11！
    /// 所以10级重新又有用了，有11级的可能了，衣服等也不漏抄了
    /// </summary>
    /// <param name="restrictLv">强行指定英雄等级</param>
    public void LoadAbyssHeroSlot(int restrictLv = 0) {
        // Everything a run depends on is reset before the hero is built, because items added below
        // read the bag state and the wait countdown sums item bonuses.
        item.Clear();
        // A new run starts without the cheat mark; only LoadSlotData sets it again from a save.
        GameSlot.abyssHasCheat = false;
        bagLevel = 1;
        bagExp = 0;
        //无尽环境里体力不允许恢复，因此开始游戏必须300全满
        bagEnergy = 300;
        //旅行包都要从0开始
        currentExpGot = 0;
        //记录当前选择物品归0
        currentChoosedPositionId = 0;
        currentAbyssStageId = 1;
        currentMonsterId = 1;
        //根据当前选择旅人取出战士库中对应id旅人的信息的预置信息
        int heroId = GameSlot.currentChoosedAbyssHero;
        // The hero starts at the higher of its table start level and its recorded level. A
        // positive restrictLv overrides both.
        int wearLv = Mathf.Max(MapDataLib.abyss.abyssHeroList[heroId - 1].startLv, GameSlot.abyssHeroLvList[heroId - 1]);
        if (restrictLv > 0) {
            wearLv = restrictLv;
        }
        // The hero has to exist before money is read from its StartMoney.
        hero = new DataAbyssHero(heroId, wearLv, -1);
        //从战士库中抄录固定物品入背包
        money = hero.StartMoney;
        if (wearLv < 15) {
            // Heroes below level 15 get extra starting money, 50% more per missing level. At level
            // 11 the multiplier is 1+4×0.5=3, and at level 1 it is 8.
            money = Mathf.RoundToInt(money * (1f + (15 - wearLv) * 0.5f));
        }
        // Each entry of the fixed item list is placed by AddNewItem with x as the id and y as the
        // level, into the lowest free cells.
        for (int i = 1; i <= MapDataAbyss.testTempItemList.Count; i++) {
            AddNewItem(MapDataAbyss.testTempItemList[i - 1].x, MapDataAbyss.testTempItemList[i - 1].y, 0);
        }
        // The starting weapon id is 20 plus the chosen weapon type, and its level follows wearLv.
        hero.equip[0].id = 20 + COAbyss.initWeaponType;
        hero.startWeaponId = 20 + COAbyss.initWeaponType;
        hero.equip[0].lv = wearLv;
        if (COAbyss.initWeaponType == 3) {
            // Weapon type 3 also gets item 24 in the bag, at a level of at least 3.
            AddNewItem(24, Mathf.Max(3, wearLv), 0);
        }
        //随机数随机生成旅人初始物品，注意有顺序
        for (int i = 6; i <= 9; i++) {
            if (MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].x > 0) {
                if (UnityEngine.Random.Range(1, 101) <= MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].y) {//roll了成功
                    int itemId = MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].x;
                    if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag) {
                        // Arrow bags start at level 3 or more, other items at wearLv. The new cell
                        // is item.Count+1, which is the next free cell only while the occupied
                        // cells are exactly 1..Count, as they are after AddNewItem.
                        AddItemByOrder(item.Count + 1, new DataItem(itemId, Mathf.Max(3, wearLv), 0, item.Count + 1));
                    } else {
                        AddItemByOrder(item.Count + 1, new DataItem(itemId, wearLv, 0, item.Count + 1));
                    }
                }
            }
        }
        // The first wait is computed only after all items are in, because TotalAddWaitTime sums
        // their bonuses.
        monsterWaitCD = MapDataLib.abyss.stageList[0].waitSecondsList[0] + TotalAddWaitTime;
        COWeather.rainPoolLevel = 0;
        COWeather.rainPoolTargetLevel = 0;

        // For this one hero id both rain levels start at 804 instead of 0.
        if (heroId == 22) {//不忘佳人病了，一上来天就是下雨的
            COWeather.rainPoolLevel = 804f;
            COWeather.rainPoolTargetLevel = 804f;
        }
        // Wait-time scrolls lose five levels right after their bonus has been counted into the
        // first wait.
        FadeHideScroll();
    }

    /// <summary>
    /// 从存档字符串载入背包
    /// </summary>
    /// <param name="dataStr"></param>
    public void LoadSlotData(string dataStr) {
        Debug.Log(dataStr);
        item.Clear();
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the XML parser fetches no external resources while it reads the save.
        xmlDoc.XmlResolver = null;
        try {
            xmlDoc.LoadXml(dataStr);
            int slotVersion = 1;
            // Saves without a version tag are read as format 1, the layout DataXML writes.
            if (xmlDoc.GetElementsByTagName("version").Count > 0) {
                Debug.Log("新版存档");
                slotVersion = int.Parse(xmlDoc.GetElementsByTagName("version")[0].InnerText);
            } else {
                slotVersion = 1;
            }
            Debug.Log("slotversion = " + slotVersion);
            if (slotVersion == 1) {
                // Format 1 keeps each value in its own tag. The four item tags are read side by
                // side by index, and the items are inserted in saved order with their saved cells.
                bagLevel = int.Parse(xmlDoc.GetElementsByTagName("bagLevel")[0].InnerText);
                bagExp = int.Parse(xmlDoc.GetElementsByTagName("bagExp")[0].InnerText);
                bagEnergy = int.Parse(xmlDoc.GetElementsByTagName("bagEnergy")[0].InnerText);
                int count = xmlDoc.GetElementsByTagName("itemId").Count;
                for (int i = 1; i <= count; i++) {
                    AddItemByOrder(i, new DataItem(int.Parse(xmlDoc.GetElementsByTagName("itemId")[i - 1].InnerText), int.Parse(xmlDoc.GetElementsByTagName("itemLv")[i - 1].InnerText), int.Parse(xmlDoc.GetElementsByTagName("itemProgress")[i - 1].InnerText), int.Parse(xmlDoc.GetElementsByTagName("itemPosition")[i - 1].InnerText)));
                }
            } else {
                // In every later format the bag values are one "level#exp#energy" string, and
                // items are one comma-separated list parsed as CSV, with each entry handed to the
                // DataItem string constructor.
                List<int> bagInfoList = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("bagInfo")[0].InnerText, '#');
                bagLevel = bagInfoList[0];
                bagExp = bagInfoList[1];
                bagEnergy = bagInfoList[2];
                Debug.Log("batinfolist=" + MyStrFunc.IntListString(bagInfoList));
                Debug.Log(xmlDoc.GetElementsByTagName("item")[0].InnerText);
                List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(xmlDoc.GetElementsByTagName("item")[0].InnerText);
                for (int i = 1; i <= itemStrList.Count; i++) {
                    AddItemByOrder(i, new DataItem(itemStrList[i - 1]));
                }
                Debug.Log("itemStrList=" + MyStrFunc.StringListString(itemStrList));
                // The endless values are '#'-separated floats whose order matches what DataStr
                // writes; indexes 5 to 9 are optional and get defaults when the list is shorter.
                List<float> abyssBasicList = MyStrFunc.GetSplitFloatByChar(xmlDoc.GetElementsByTagName("abyssBasic")[0].InnerText, '#');
                currentAbyssStageId = Mathf.RoundToInt(abyssBasicList[0]);
                currentMonsterId = Mathf.RoundToInt(abyssBasicList[1]);
                // The wait is raised to at least 0.1, so right after loading the monster does not
                // count as present until the countdown reaches zero.
                monsterWaitCD = Mathf.Max(0.1f, abyssBasicList[2]);
                money = Mathf.RoundToInt(abyssBasicList[3]);
                currentExpGot = Mathf.RoundToInt(abyssBasicList[4]);
                if (abyssBasicList.Count >= 6) {
                    currentAbyssRoundTime = abyssBasicList[5];
                } else {
                    // Older saves without a round time get 9999.
                    currentAbyssRoundTime = 9999f;
                }
                if (abyssBasicList.Count >= 7) {
                    // Both rain levels take the saved target, so the pool starts at its goal with
                    // no transition.
                    COWeather.rainPoolTargetLevel = abyssBasicList[6];
                    COWeather.rainPoolLevel = abyssBasicList[6];
                } else {
                    COWeather.rainPoolTargetLevel = 0f;
                    COWeather.rainPoolLevel = 0f;
                }
                if (abyssBasicList.Count >= 8) {
                    environmentCD = abyssBasicList[7];
                } else {
                    environmentCD = 0f;
                }
                int cheatFlag = 0;
                if (abyssBasicList.Count >= 9) {
                    // Any positive flag, 1 or 2, sets only abyssHasCheat on load.
                    cheatFlag = Mathf.RoundToInt(abyssBasicList[8]);
                }
                Debug.Log("abyssBasic=" + MyStrFunc.FloatListString(abyssBasicList));
                if (cheatFlag > 0) {
                    GameSlot.abyssHasCheat = true;
                }
                // Without a tenth value the result time falls back to the round time. A
                // non-endless save writes nine zeros, so both end up 0.
                if (abyssBasicList.Count >= 10) {
                    GameSlot.currentAbyssRoundResultTime = abyssBasicList[9];
                } else {
                    GameSlot.currentAbyssRoundResultTime = currentAbyssRoundTime;
                    Debug.Log("no new time record 2021-4-25");
                }
                Debug.Log("GameSlot.currentAbyssRoundResultTime in slot load= " + GameSlot.currentAbyssRoundResultTime);
                // Hero and monster are built from their tag text even when the tag is empty.
                hero = new DataAbyssHero(xmlDoc.GetElementsByTagName("abyssHero")[0].InnerText);
                monster = new DataAbyssHero(xmlDoc.GetElementsByTagName("abyssMonster")[0].InnerText);
                Debug.Log("FullDataStr = " + FullDataStr);
            }
        } catch {
            errorId = 1;
            TextBullet.printErrorInfoBullet("bag data wrong in Load DataBag!");
        }
    }
    /// <summary>
    /// 旧版存档格式
    /// </summary>
    public string DataXML {
        // Writes the format LoadSlotData reads as version 1: no version tag, and four tags per
        // item in list order.
        get {
            string result = "<bag>";
            result = result + "<bagLevel>" + bagLevel + "</bagLevel>";
            result = result + "<bagExp>" + bagExp + "</bagExp>";
            result = result + "<bagEnergy>" + bagEnergy + "</bagEnergy>";
            for (int i = 1; i <= item.Count; i++) {
                result = result + "<itemId>" + item[i - 1].id + "</itemId>";
                result = result + "<itemLv>" + item[i - 1].lv + "</itemLv>";
                result = result + "<itemProgress>" + item[i - 1].exp + "</itemProgress>";
                result = result + "<itemPosition>" + item[i - 1].pId + "</itemPosition>";
            }
            result += "</bag>";
            return result;
        }
    }
    /// <summary>
    /// 新版存档格式，非无尽模式时无尽数据置空
    /// </summary>
    public string DataStr {
        get {
            string result = "<bag>";
            // The version tag makes LoadSlotData take the '#' and CSV branch.
            result = result + "<version>" + 2 + "</version>";
            result = result + "<bagInfo>" + bagLevel + "#" + bagExp + "#" + bagEnergy + "</bagInfo>";
            result += "<item>";
            for (int i = 1; i <= item.Count; i++) {
                result += item[i - 1].DataStr;
                // Items are joined by commas with none after the last, and LoadSlotData splits
                // them again with its CSV reader.
                if (i < item.Count) {
                    result += ",";
                }
            }
            result += "</item>";
            if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                // The saved flag is 1 when abyssHasCheat is set, otherwise 2 when abyssHasCheat2
                // is set, otherwise 0.
                int cheatFlag = 0;
                if (GameSlot.abyssHasCheat) {
                    cheatFlag = 1;
                } else if (GameSlot.abyssHasCheat2) {
                    cheatFlag = 2;
                }
                // Ten fields whose positions must stay in step with the indexes LoadSlotData
                // reads: stage, monster id, wait, money, exp, round time, rain target, environment
                // timer, cheat flag, result time.
                result = result + "<abyssBasic>" + currentAbyssStageId + "#" + currentMonsterId + "#" + monsterWaitCD + "#" + money + "#" + currentExpGot + "#" + currentAbyssRoundTime + "#" + COWeather.rainPoolTargetLevel + "#" + environmentCD + "#" + cheatFlag + "#" + GameSlot.currentAbyssRoundResultTime + "</abyssBasic>";
                result = result + "<abyssHero>" + hero.DataStr + "</abyssHero>";
                // The monster is only written while it is present. During a wait the tag is empty,
                // and loading it back clamps the wait to at least 0.1.
                if (monsterWaitCD <= 0f) {
                    result = result + "<abyssMonster>" + monster.DataStr + "</abyssMonster>";
                } else {
                    result += "<abyssMonster></abyssMonster>";
                }
            } else {
                // Outside endless mode nine zero fields are written; LoadSlotData then uses its
                // fallback for the missing result time.
                result += "<abyssBasic>0#0#0#0#0#0#0#0#0</abyssBasic>";
                result += "<abyssHero></abyssHero>";
                result += "<abyssMonster></abyssMonster>";
            }
            result += "</bag>";
            return result;
        }
    }
    /// <summary>
    /// 完整数据，用于调试输出
    /// </summary>
    public string FullDataStr {
        // Writes only six endless fields and always calls DataStr on hero and monster, so both
        // must be set before this is read.
        get {
            string result = "<bag>";
            result = result + "<version>" + 2 + "</version>";
            result = result + "<bagInfo>" + bagLevel + "#" + bagExp + "#" + bagEnergy + "</bagInfo>";
            result += "<item>";
            for (int i = 1; i <= item.Count; i++) {
                result += item[i - 1].DataStr;
                if (i < item.Count) {
                    result += ",";
                }
            }
            result += "</item>";
            result = result + "<abyssBasic>" + currentAbyssStageId + "#" + currentMonsterId + "#" + monsterWaitCD + "#" + money + "#" + currentExpGot + "#" + currentAbyssRoundTime + "</abyssBasic>";
            result = result + "<abyssHero>" + hero.DataStr + "</abyssHero>";
            result = result + "<abyssMonster>" + monster.DataStr + "</abyssMonster>";
            result += "</bag>";
            return result;
        }
    }
    /// <summary>
    /// 简要数据：id#lv#pId#exp;
    /// </summary>
    public string DataBriefStr {
        get {
            string result = "";
            for (int i = 1; i <= item.Count; i++) {
                // Four '#'-joined fields per item, each ended by ';'. An item with id 3, level 2,
                // cell 5 and experience 7 gives "3#2#5#7;", and an empty bag gives "".
                result = result + item[i - 1].id + "#" + item[i - 1].lv + "#" + item[i - 1].pId + "#" + item[i - 1].exp + ";";
            }
            return result;
        }
    }

    /// <summary>
    /// 背包更新战斗流程
    /// </summary>
    private float hpCriticalCheckCD;
    /// <summary>
    /// Collects frame time toward the once-per-second AI step.
    /// </summary>
    private float AICD;
    /// <summary>
    /// Collects time toward the ten-second environment step; it is also saved and restored, so a
    /// reload keeps its phase.
    /// </summary>
    private float environmentCD;
    /// <summary>
    /// 每10秒检查下环境
    /// </summary>
    private const float environmentDelta = 10f;
    /// <summary>
    /// Collects time toward the once-per-second land and water damage.
    /// </summary>
    private float landWaterChangeHPCD;
    /// <summary>
    /// Meant to run every frame during an endless fight. The timers and hero upkeep run even during
    /// the monster's wait, but attacks from either side only run once monsterWaitCD is zero or
    /// lower.
    /// </summary>
    public void UpdateAbyssFight() {
        CheckEnvironment();
        CheckLandWaterChangeHP();
        CheckHPCritical();
        AICD += Time.deltaTime;
        if (AICD > 1f) {
            // Subtracting one second instead of resetting keeps the leftover time, so on average
            // the AI acts once per second. A single long frame still triggers it only once.
            AICD -= 1f;
            AIEat();
            AIChangeCloth();
        }
        hero.UpdateDebuffFade();
        hero.UpdateBuffFade();
        hero.UpdatePoisonEquip();
        hero.ItemGenerate();

        if (monsterWaitCD <= 0f) {
            // Speed shortens the attack interval, capped at 60. Speed 20 gives 100/80=1.25, speed
            // 60 or more gives 2.5, and negative speed slows the clock (speed -100 gives 0.5).
            float timeScale = 100f / (100 - Mathf.Min(60, hero.TotalSpeedWithAll));
            hero.attackCD += Time.deltaTime * timeScale;
            if (hero.attackCD > hero.AttackDelta) {
                // Keeping the remainder holds the attack rate steady, but only one attack can
                // happen per frame.
                hero.attackCD -= hero.AttackDelta;
                int hitRate = 0;
                // The hit chance is 100 plus the hero's level lead (never negative) minus the
                // monster's evasion, held between 20 and 100. Hero 12 against monster 10 with
                // evasion 30 gives 72, and evasion 200 gives 20.
                hitRate = Mathf.Max(20, Mathf.Min(100, 100 + Mathf.Max(0, hero.lv - monster.lv) - monster.TotalEvadeWithEquipment));
                if (UnityEngine.Random.Range(1, 101) <= hitRate) {
                    //攻击命中后先看看有没有投掷物
                    int heroFirstThrowId = hero.FirstThrowId;
                    // A carried throwing item is used before the weapon whenever the hero may
                    // throw.
                    if (heroFirstThrowId > 0 && hero.CanThrow) {
                        int id = hero.hasList[heroFirstThrowId - 1].id;
                        // The name is read before the item leaves hasList below, because the
                        // message needs it.
                        string name = hero.hasList[heroFirstThrowId - 1].Name;
                        int damage = RealDamage(hero.CurrentThrowAtk, monster.Defence);
                        // The second argument is a random 2 to 5, since the integer Range excludes
                        // 6.
                        monster.RemoveHP(damage, UnityEngine.Random.Range(2, 6), hero.GetErosionAttackValue, true);
                        // The thrown item's food effects are applied to the monster before the
                        // item is removed from the hero.
                        monster.RecoverFromFood(hero.hasList[heroFirstThrowId - 1], ThrowItemFromType.enemy);
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                        hero.hasList.RemoveAt(heroFirstThrowId - 1);
                        string resultTextAgain = SentenceBank.pack.sentences["abyss_chess_throw"].ToString().Replace("i", name);
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(resultTextAgain, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(-50f, 240f, 0f)));


                    } else if (hero.equip[0].WeaponTypeInt == 3) {
                        int heroFirstArrowBagOrderId = FirstArrowBagOrderId;
                        if (heroFirstArrowBagOrderId > 0) {
                            // A copy is taken before UseArrow, so the damage and the effects on
                            // the monster use the bag's state before this shot.
                            DataItem tempArrowBag = new DataItem(item[heroFirstArrowBagOrderId - 1]);
                            int damage = RealDamage(hero.ATKWithLowHPBonus + tempArrowBag.GetValueByAttribute(AttributeType.arrow_atk)[0], monster.Defence);
                            monster.RemoveHP(damage, UnityEngine.Random.Range(2, 6), hero.GetErosionAttackValue, true);
                            monster.RecoverFromFood(tempArrowBag, ThrowItemFromType.enemy);
                            WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
                            hero.EquipFade(EquipType.hand, 0);
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                            // The cell is read before any removal, so the right cell is flagged
                            // even when the bag is used up and deleted.
                            int heroFirstArrowBagPid = item[heroFirstArrowBagOrderId - 1].pId;
                            item[heroFirstArrowBagOrderId - 1].UseArrow();
                            if (item[heroFirstArrowBagOrderId - 1].lv == 0) {
                                RemoveItemByOrder(heroFirstArrowBagOrderId);
                            }
                            boardHasChanged[heroFirstArrowBagPid - 1] = true;

                        } else {
                            // With no arrows the hero deals no damage, and the weapon neither
                            // fades nor casts poison.
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_out_of_arrow"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-135f, 240f, 0f)));
                        }
                    } else {
                        int damage = RealDamage(hero.ATKWithLowHPBonus, monster.Defence);
                        monster.RemoveHP(damage, UnityEngine.Random.Range(2, 6), hero.GetErosionAttackValue, true);
                        if (hero.SuckBloodPct > 0f) {
                            // Life steal is a percent of the damage dealt, rounded: 40 damage at
                            // 15% heals 6.
                            int suckHP = Mathf.RoundToInt(damage * hero.SuckBloodPct / 100f);
                            hero.RecoverHPBySuck(suckHP);
                        }
                        if (monster.ReflectDamagePct > 0f) {
                            // The monster's reflect percent sends part of the same damage back to
                            // the hero.
                            int reflectHP = Mathf.RoundToInt(damage * monster.ReflectDamagePct / 100f);
                            hero.RemoveHPByReflect(reflectHP);
                        }
                        WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
                        hero.EquipFade(EquipType.hand, 0);
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                    }
                } else {
                    //被全部躲了
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_miss"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(135f, 240f, 0f)));
                    // On a miss the monster's equipment grows through EquipEvolveWhileEvade.
                    monster.EquipEvolveWhileEvade();

                }
            }
            // The monster's upkeep runs only while it is present, unlike the hero's upkeep above.
            monster.UpdateDebuffFade();
            monster.UpdateBuffFade();
            monster.UpdatePoisonEquip();
            monster.ItemGenerate();

            monster.UpdateStolenCD();
            timeScale = 100f / (100 - Mathf.Min(60, monster.TotalSpeedWithAll));
            monster.attackCD += Time.deltaTime * timeScale;
            if (monster.attackCD > monster.AttackDelta) {
                monster.attackCD -= monster.AttackDelta;
                int hitRate = 0;
                // The same formula as the hero's attack, with the roles swapped.
                hitRate = Mathf.Max(20, Mathf.Min(100, 100 + Mathf.Max(0, monster.lv - hero.lv) - hero.TotalEvadeWithEquipment));
                if (UnityEngine.Random.Range(1, 101) <= hitRate) {
                    //攻击命中后先看看有没有投掷物
                    int monsterFirstThrowId = monster.FirstThrowId;
                    if (monsterFirstThrowId > 0 && monster.CanThrow) {
                        int id = monster.hasList[monsterFirstThrowId - 1].id;
                        string name = monster.hasList[monsterFirstThrowId - 1].Name;
                        int damage = RealDamage(monster.CurrentThrowAtk, hero.Defence);
                        hero.RemoveHP(damage, UnityEngine.Random.Range(2, 6), monster.GetErosionAttackValue, true);
                        hero.RecoverFromFood(monster.hasList[monsterFirstThrowId - 1], ThrowItemFromType.enemy);
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                        monster.hasList.RemoveAt(monsterFirstThrowId - 1);
                        string resultTextAgain = SentenceBank.pack.sentences["abyss_chess_throw"].ToString().Replace("i", name);
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(resultTextAgain, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(50f, 240f, 0f)));
                    } else {
                        if (monster.equip[0].WeaponTypeInt == 3) {
                            // The monster's arrows come from its own hasList, not from the bag.
                            int monsterFirstArrowBagOrderId = monster.FirstArrowBagOrderId;
                            if (monsterFirstArrowBagOrderId > 0) {
                                DataItem tempArrowBag = new DataItem(monster.hasList[monsterFirstArrowBagOrderId - 1]);
                                int damage = RealDamage(monster.ATKWithLowHPBonus + tempArrowBag.GetValueByAttribute(AttributeType.arrow_atk)[0], hero.Defence);
                                hero.RemoveHP(damage, UnityEngine.Random.Range(2, 6), monster.GetErosionAttackValue, true);
                                hero.RecoverFromFood(tempArrowBag, ThrowItemFromType.enemy);
                                WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
                                monster.EquipFade(EquipType.hand, 0);
                                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                                // UseArrow runs on the monster's carried item, and a bag that
                                // reaches level 0 is removed from hasList.
                                monster.hasList[monsterFirstArrowBagOrderId - 1].UseArrow();
                                if (monster.hasList[monsterFirstArrowBagOrderId - 1].lv == 0) {
                                    monster.hasList.RemoveAt(monsterFirstArrowBagOrderId - 1);
                                }

                            } else {
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_out_of_arrow"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(135f, 240f, 0f)));
                                // Returns from the update; nothing else follows in this frame.
                                return;
                            }
                        } else {
                            int damage = RealDamage(monster.ATKWithLowHPBonus, hero.Defence);
                            hero.RemoveHP(damage, UnityEngine.Random.Range(2, 6), monster.GetErosionAttackValue, true);
                            if (monster.SuckBloodPct > 0f) {
                                int suckHP = Mathf.RoundToInt(damage * monster.SuckBloodPct / 100f);
                                monster.RecoverHPBySuck(suckHP);
                            }
                            if (hero.ReflectDamagePct > 0f) {
                                int reflectHP = Mathf.RoundToInt(damage * hero.ReflectDamagePct / 100f);
                                monster.RemoveHPByReflect(reflectHP);
                            }
                            WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
                            monster.EquipFade(EquipType.hand, 0);
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                        }
                    }
                } else {
                    //被全部躲了
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_miss"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-135f, 240f, 0f)));
                    // On a miss the hero's equipment grows through EquipEvolveWhileEvade.
                    hero.EquipEvolveWhileEvade();


                }

            }
        }
    }
    /// <summary>
    /// 武器触发药品式debuff
    /// </summary>
    /// <param name="direction"></param>
    private void WeaponCastBuff(AbyssAttackDirection direction) {
        // Each attack that lands with the weapon adds hot and cold poison experience to the
        // target, equal to the attacker's weapon totals. Totals of zero or below add nothing.
        if (direction == AbyssAttackDirection.HeroToMonster) {
            int heroWeaponHotPoisonAddExp = hero.TotalWeaponHotPoisonAddExp;
            int heroWeaponColdPoisonAddExp = hero.TotalWeaponColdPoisonAddExp;
            if (heroWeaponHotPoisonAddExp > 0) {
                monster.GetPoison(AttributeType.add_hot_exp_per_attack, heroWeaponHotPoisonAddExp);
            }
            if (heroWeaponColdPoisonAddExp > 0) {
                monster.GetPoison(AttributeType.add_cold_exp_per_attack, heroWeaponColdPoisonAddExp);
            }
        } else if (direction == AbyssAttackDirection.MonsterToHero) {
            int monsterWeaponHotPoisonAddExp = monster.TotalWeaponHotPoisonAddExp;
            int monsterWeaponColdPoisonAddExp = monster.TotalWeaponColdPoisonAddExp;
            if (monsterWeaponHotPoisonAddExp > 0) {
                hero.GetPoison(AttributeType.add_hot_exp_per_attack, monsterWeaponHotPoisonAddExp);
            }
            if (monsterWeaponColdPoisonAddExp > 0) {
                hero.GetPoison(AttributeType.add_cold_exp_per_attack, monsterWeaponColdPoisonAddExp);
            }
        }
    }
    /// <summary>
    /// 陆地水域每秒掉血
    /// </summary>
    private void CheckLandWaterChangeHP() {
        // Subtracting one second keeps the leftover time, so the effect runs about once per
        // second.
        landWaterChangeHPCD += Time.deltaTime;
        if (landWaterChangeHPCD > 1f) {
            landWaterChangeHPCD--;
            // On land, element 0 of the per-mille table removes that share of max HP. Max 500 with
            // rate 20 gives round(10.0)=10.
            if (COWeather.LandWaterState == 1) {//陆地
                if (hero.LandWaterHPDropRate1000[0] > 0) {
                    hero.RemoveHPByDrought(Mathf.RoundToInt(hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[0] / 1000f));
                }
                // The monster only takes terrain damage while it is present.
                if (monsterWaitCD <= 0f) {
                    if (monster.LandWaterHPDropRate1000[0] > 0) {
                        monster.RemoveHPByDrought(Mathf.RoundToInt(monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[0] / 1000f));
                    }
                }
            } else if (COWeather.LandWaterState == 2) {//水域
                //毫不在意干涸的状态
            } else {//半水域
                // The remaining state uses element 2. A positive rate drains HP, a negative one
                // heals the same share, and zero does nothing.
                if (hero.LandWaterHPDropRate1000[2] > 0) {
                    hero.RemoveHPByDrown(Mathf.RoundToInt(hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[2] / 1000f));
                }
                if (hero.LandWaterHPDropRate1000[2] < 0) {
                    hero.RecoverHPByDrown(Mathf.RoundToInt(hero.HPMaxWithEquipment * -hero.LandWaterHPDropRate1000[2] / 1000f));
                }

                if (monsterWaitCD <= 0f) {

                    if (monster.LandWaterHPDropRate1000[2] > 0) {
                        monster.RemoveHPByDrown(Mathf.RoundToInt(monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[2] / 1000f));
                    }
                    if (monster.LandWaterHPDropRate1000[2] < 0) {
                        monster.RecoverHPByDrown(Mathf.RoundToInt(monster.HPMaxWithEquipment * -monster.LandWaterHPDropRate1000[2] / 1000f));                        
                    }
                }
            }
        }
    }
    /// <summary>
    /// 检查下环境
    /// </summary>
    private void CheckEnvironment() {
        environmentCD += Time.deltaTime;
        if (environmentCD > environmentDelta) {
            environmentCD -= environmentDelta;
            // Every ten seconds the current stage's scene type applies its effect. Boss stages
            // apply it three times and show three fly-by warnings.
            if (CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.hot) {
                if (CurrentIsAbyssBossStage) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_hot"].ToString(), 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(500f, 200f),""));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_hot"].ToString(), 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(800f, 50f),""));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_hot"].ToString(), 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(1100f, -100f,0f), ""));
                    hero.GetPoison(AttributeType.hot_poison_lv, CurrentAbyssStage.sceneAttriValue);
                    hero.GetPoison(AttributeType.hot_poison_lv, CurrentAbyssStage.sceneAttriValue);
                    hero.GetPoison(AttributeType.hot_poison_lv, CurrentAbyssStage.sceneAttriValue);
                } else {
                    hero.GetPoison(AttributeType.hot_poison_lv, CurrentAbyssStage.sceneAttriValue);
                }
            } else if (CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.cold) {
                if (CurrentIsAbyssBossStage) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_snow"].ToString(), 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(500f, 200f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_snow"].ToString(), 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(800f, 50f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_snow"].ToString(), 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(1100f, -100f)));
                    hero.GetPoison(AttributeType.cold_poison_lv, CurrentAbyssStage.sceneAttriValue);
                    hero.GetPoison(AttributeType.cold_poison_lv, CurrentAbyssStage.sceneAttriValue);
                    hero.GetPoison(AttributeType.cold_poison_lv, CurrentAbyssStage.sceneAttriValue);
                } else {
                    hero.GetPoison(AttributeType.cold_poison_lv, CurrentAbyssStage.sceneAttriValue);
                }
            } else if (CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.stone) {
                GameSound.PlayStorySound(26);
                if (CurrentIsAbyssBossStage) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_stone"].ToString(), 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(500f, 200f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_stone"].ToString(), 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(800f, 50f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_stone"].ToString(), 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(1100f, -100f)));
                }
                // Stone scenes only play a sound and set the wind-stone flag on the weather.
                COWeather.IsToAddWindStone = true;
            } else if (CurrentAbyssStage.sceneAttriType == AbyssSceneAttributeType.water) {
                if (CurrentIsAbyssBossStage) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_water"].ToString(), 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(500f, 200f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_water"].ToString(), 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(800f, 50f)));
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.fly_by, SentenceBank.pack.sentences["weather_boss_water"].ToString(), 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(1100f, -100f)));
                    // Water scenes raise the rain target by the stage value, three times that on
                    // boss stages, capped at 960.
                    COWeather.rainPoolTargetLevel += CurrentAbyssStage.sceneAttriValue * 3;
                } else {
                    COWeather.rainPoolTargetLevel += CurrentAbyssStage.sceneAttriValue;
                }
                if (COWeather.rainPoolTargetLevel > 960f) {
                    COWeather.rainPoolTargetLevel = 960f;
                }
            }
            // Every tick then lowers the target by 10, floored at 0. On a water stage with value
            // 30 the target rises by 30-10=20 every ten seconds, and on other stages it drains by
            // 10.
            COWeather.rainPoolTargetLevel -= environmentDelta;
            if (COWeather.rainPoolTargetLevel < 0f) {
                COWeather.rainPoolTargetLevel = 0f;
            }
        }
    }
    /// <summary>
    /// 濒死弹信息
    /// </summary>
    private void CheckHPCritical() {
        hpCriticalCheckCD += Time.deltaTime;
        // Checked every two seconds, so the warning repeats for as long as hp stays at or below a
        // quarter of max.
        if (hpCriticalCheckCD > 2f) {
            hpCriticalCheckCD -= 2f;
            if (hero.hp <= hero.HPMaxWithEquipment * 0.25f) {
                // The device vibrates only when the OS family reports Other and the player's
                // vibration setting is on.
                if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Other) {
                    if (GameSlot.isVibrationOn) {
                        Handheld.Vibrate();
                    }
                }
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_self_hp_danger"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
            }
        }
    }
    /// <summary>
    /// 玩家背包里药品数量
    /// </summary>
    private int PotionCount {
        get {
            int count = 0;
            for (int i = 1; i <= item.Count; i++) {
                // Counts items that have the potion_food_recover attribute; only the debug log in
                // AIEat reads it.
                if (item[i - 1].AttriTypeList.Contains(AttributeType.potion_food_recover)) {
                    count++;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// 药品的List，一定长度
    /// </summary>
    private List<DataItem> PotionPrepareList {
        get {
            List<DataItem> preparePotionList = new List<DataItem>();
            for (int i = 1; i <= item.Count; i++) {
                // Collects copies of the food items in list order, so the candidate indexes below
                // match this list, not the bag.
                if (item[i - 1].IsFood) {
                    preparePotionList.Add(new DataItem(item[i - 1]));
                }
            }
            return preparePotionList;
        }
    }
    /// <summary>
    /// 返回当前玩家背包里最优化的orderid
    /// </summary>
    private int BestPotionOrderId {
        get {
            List<DataItem> preparePotionList = PotionPrepareList;
            if (preparePotionList.Count == 0) {
                return 0;
            } else {
                // Finds the food that brings hp closest to max, counting overhealing as distance.
                // With max 100 and hp 40, foods of 50 and 70 both end up 10 away, and the earlier
                // one wins because only a strictly smaller distance replaces it.
                int total = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[0].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
                int bestId = 1;
                for (int i = 2; i <= preparePotionList.Count; i++) {
                    int thisTotal = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[i - 1].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
                    if (thisTotal < total) {
                        total = thisTotal;
                        bestId = i;
                    }
                }
                int pid = preparePotionList[bestId - 1].pId;
                // The winner's cell is turned back into an order id in the bag, since the
                // candidate index only counts food items.
                return GetItemOrderId(pid);
            }
        }           
    }
    /// <summary>
    /// 无尽里AI吃该吃
    /// </summary>
    private void AIEat() {
        //只要hp<血量上限，就吃药，此为英雄即玩家
        hero.AIEatFood();
        hero.AICureHotPoison();
        hero.AICureColdPoison();
        // Eating triggers at the lower of max-1 and the alert percent of max. Max 200 with alert
        // 50 triggers at 100 or less, and with alert 100 at 199, so a hero at full hp never eats.
        if (hero.hp <= Mathf.Min(hero.HPMaxWithEquipment - 1,GameSlot.abyss_hero_eat_alert * 0.01f * hero.HPMaxWithEquipment)) {
            int potionOrderId = BestPotionOrderId;
            if (potionOrderId > 0) {
                Debug.Log("PotionCount = " + PotionCount + ",potionOrderId =" + potionOrderId);
                string itemName = item[potionOrderId - 1].Name;
                // A food that heals a negative amount still gets eaten; a message box only warns
                // the player about it.
                if (item[potionOrderId - 1].GetValueByAttribute(AttributeType.potion_food_recover)[0] < 0) {//药品是仇敌
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_eat_wrong_title"].ToString(), SentenceBank.pack.sentences["abyss_eat_wrong_desc"].ToString().Replace("f",itemName).Replace("n",hero.Name)));
                }
                hero.RecoverFromFood(new DataItem(item[potionOrderId - 1]), ThrowItemFromType.self);
                // Cell and id are read before removal, for the panel check below.
                int itemPid = item[potionOrderId - 1].pId;
                int itemId = item[potionOrderId - 1].id;
                RemoveItemByOrder(potionOrderId);
                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                // If the eaten item was the one selected, its info panel is closed.
                if (itemPid == currentChoosedPositionId) {
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                }
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_eat_by_self"].ToString().Replace("$i",itemName), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
            }
        }
        if (monsterWaitCD <= 0f) {
            //仅当怪物存在时，怪物才有吃喝
            monster.AIEatFood();
            monster.AICureHotPoison();
            monster.AICureColdPoison();
        }
    }
    /// <summary>
    /// 无尽里AI换该换的装备
    /// </summary>
    private void AIChangeCloth() {
        // Heroes whose table entry cannot wear equipment skip the automatic changes.
        if (!MapDataLib.abyss.abyssHeroList[hero.id - 1].canWear) {
            return;
        }
        for (int i = 1; i <= 5; i++) {
            // Slots 1 to 5 are checked in order, and only slots at or below the alert level are
            // upgraded.
            if (hero.equip[i - 1].lv <= GameSlot.abyss_hero_equip_alert) {//equip低于警戒值的才换
                int bestOrderId = GetBestEquipOrderId(i, hero.id);
                if (bestOrderId > 0) {
                    int bestPid = item[bestOrderId - 1].pId;
                    //还得判断是否用着衣服，如果已经穿着衣服就要交换，如果是空位置就是更原则
                    if (hero.ExistEquip(i)) {
                        // Only id, level and experience are swapped, so the bag item keeps its
                        // cell and the list order stays valid.
                        DataItem tempItem = new DataItem(item[bestOrderId - 1]);
                        item[bestOrderId - 1].id = hero.equip[i - 1].id;
                        item[bestOrderId - 1].lv = hero.equip[i - 1].lv;
                        item[bestOrderId - 1].exp = hero.equip[i - 1].exp;
                        hero.equip[i - 1].id = tempItem.id;
                        hero.equip[i - 1].lv = tempItem.lv;
                        hero.equip[i - 1].exp = tempItem.exp;
                        boardHasChanged[bestPid - 1] = true;
                        // The swapped cell is flagged for redraw and gets a cell-cover order with
                        // the value 2.
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { bestPid, 2 });
                    } else {
                        hero.equip[i - 1].id = item[bestOrderId - 1].id;
                        hero.equip[i - 1].lv = item[bestOrderId - 1].lv;
                        hero.equip[i - 1].exp = item[bestOrderId - 1].exp;
                        RemoveItemByOrder(bestOrderId);
                        Debug.Log("空换装成功");
                    }
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
                    if (bestPid == currentChoosedPositionId) {
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                    }
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_changed"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
                    // A new piece of equipment can lower max HP, so current hp is pulled down to
                    // match.
                    if (hero.hp > hero.HPMaxWithEquipment) {
                        hero.hp = hero.HPMaxWithEquipment;
                    }
                }
            }
        }
        
    }
    /// <summary>
    /// 换装，交换装备槽与背包格栏。玩家可以泡敌人的装备换进来，敌人同样可以。
    /// side为-1时是主角换装，否则是把物品丢给怪物
    /// </summary>
    /// <param name="side"></param>
    /// <param name="pId"></param>
    /// <param name="itemOrderId"></param>
    public void ExchangeEquipment(int side, int pId, int itemOrderId) {
        // When side is -1 the hero puts the item at itemOrderId into slot pId; any other side
        // hands the item to the monster.
        if (side == -1) {//主角换装游戏
            if (!MapDataLib.abyss.abyssHeroList[hero.id - 1].canWear) {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_cannot_equip_all"].ToString().Replace("n",hero.Name), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
                return;
            }

            if (pId == 1) {
                int weaponType = item[itemOrderId-1].WeaponTypeInt;
                // A weapon goes into slot 1 only if the hero's power for its type is above 1;
                // otherwise a message explains and nothing changes.
                if (hero.WeaponPowerList[weaponType - 1] <= 1f) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_cannot_equip"].ToString().Replace("n", hero.Name).Replace("e",item[itemOrderId-1].Name), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
                    return;
                }
            }
            if (hero.ExistEquip(pId)) {//有装备则交换
                DataItem tempItem = new DataItem(item[itemOrderId - 1]);
                item[itemOrderId - 1].id = hero.equip[pId - 1].id;
                item[itemOrderId - 1].lv = hero.equip[pId - 1].lv;
                item[itemOrderId - 1].exp = hero.equip[pId - 1].exp;
                hero.equip[pId - 1].id = tempItem.id;
                hero.equip[pId - 1].lv = tempItem.lv;
                hero.equip[pId - 1].exp = tempItem.exp;
                // The swapped-out equipment takes the bag item's cell, so only that cell is
                // flagged.
                boardHasChanged[tempItem.pId - 1] = true;
            } else {//无装备则换入，地上物品删除
                hero.equip[pId - 1].id = item[itemOrderId - 1].id;
                hero.equip[pId - 1].lv = item[itemOrderId - 1].lv;
                hero.equip[pId - 1].exp = item[itemOrderId - 1].exp;
                RemoveItemByOrder(itemOrderId);
            }
            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_equip_changed"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
            // The hero's hp is pulled down to the new max.
            if (hero.hp > hero.HPMaxWithEquipment) {
                hero.hp = hero.HPMaxWithEquipment;
            }

        } else {//怪物换装游戏
            // The item leaves the bag before the monster's choice, so in the refusal branches
            // below it is not returned to the bag.
            DataItem tempItem = new DataItem(item[itemOrderId - 1]);
            RemoveItemByOrder(itemOrderId);
            int monsterId = monster.id;
            bool toEquip = MapDataLib.abyss.abyssHeroList[monsterId - 1].canWear;
            // Slot 1 turns the item into a throw: it deals the item's throw attack, applies its
            // poison to the monster, and returns before the hp clamp.
            if (pId == 1) {//要换进武器，这种情况下作为投掷物伤害怪物体力
                monster.RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(tempItem.id, tempItem.lv), UnityEngine.Random.Range(2, 6), hero.GetErosionAttackValue, true);
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_throw_attack"].ToString(), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(50f, 0f, 0f), ""));
                monster.GetPoison(tempItem);
                return;
            } else {
                if (toEquip) {//有时敌人是装备队友，这时就会直接换装
                    int wornLv = monster.equip[pId - 1].lv;
                    // The monster takes the item only when it is at least as high as what the
                    // monster wears.
                    if (tempItem.lv >= wornLv) {//有装备则交换
                        string monsterOriginWear = monster.equip[pId - 1].Name;
                        // With fewer than four carried items, or an empty slot, the old piece goes
                        // into hasList (if there was one). Otherwise the old piece is dropped
                        // through a queued order carrying its id, level and experience.
                        if (monster.hasList.Count < 4 || !monster.ExistEquip(pId)) {//原装备收进随身物品，空位则直接穿上
                            if (monster.ExistEquip(pId)) {
                                monster.hasList.Add(new DataItem(monster.equip[pId - 1].id, monster.equip[pId - 1].lv, monster.equip[pId - 1].exp, 0));
                            }
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_equip"].ToString().Replace("n", monster.Name).Replace("e", tempItem.Name)));
                        } else {
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.abyssMonsterDropAfterTake, new int[] { monster.equip[pId - 1].id, monster.equip[pId - 1].lv, monster.equip[pId - 1].exp });
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_equip2"].ToString().Replace("n", monster.Name).Replace("e", tempItem.Name).Replace("i", monsterOriginWear)));
                        }
                        monster.equip[pId - 1].id = tempItem.id;
                        monster.equip[pId - 1].lv = tempItem.lv;
                        monster.equip[pId - 1].exp = tempItem.exp;
                    } else {
                        // A lower item is carried when hasList has room (under four). Otherwise
                        // only a failure message is shown.
                        if (monster.hasList.Count < 4) {
                            monster.hasList.Add(new DataItem(tempItem.id, tempItem.lv, tempItem.exp, 0));
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_equip_stored"].ToString().Replace("n", monster.Name).Replace("e", tempItem.Name)));
                        } else {
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_fail_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_equip_cannot_store"].ToString().Replace("n", monster.Name).Replace("e", tempItem.Name)));
                        }
                    }
                } else {//非装备队友则怪物不要该物品
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_monster_pick_up_fail_title"].ToString(), SentenceBank.pack.sentences["abyss_monster_pick_up_donot_like"].ToString().Replace("n", monster.Name).Replace("e", tempItem.Name)));
                }
            }
            if (monster.hp > monster.HPMaxWithEquipment) {
                monster.hp = monster.HPMaxWithEquipment;
            }
            return;
        }
    }

    /// <summary>
    /// 根据id删除背包中物品
    /// 传入等级lv用于动态减少数量
    /// return值为删除掉的物品position（规定为0时失败）
    /// </summary>
    public int RemoveItemBySystem(int id, int lv) {
        // With a positive lv this removes the first item with that id at that level or above, and
        // returns its cell. A return of 0 means nothing matched.
        int order = HasItem(id, lv);
        if (order > 0) {
            int pid = item[order - 1].pId;
            RemoveItemByOrder(order);
            return pid;
        } else {
            return 0;
        }
    }
    public int AddItemBySystem(int id, int lv) {
        // A full bag returns 17, one past the last cell, so callers can tell it apart from a real
        // cell.
        if (item.Count >= 16) {
            return 17;
        }
        int position = 0;
        for (int i = 1; i <= 16; i++) {
            // The first cell with no item becomes the target, and the sorted index keeps the list
            // ordered by cell.
            if (GetItemId(i) == 0) {
                position = i;
                break;
            }
        }
        AddItemByOrder(GetInsertOrderId(position), new DataItem(id, lv, 0, position));
        return position;
    }

    /// <summary>
    /// 按索引插入物品
    /// </summary>
    /// <param name="orderId"></param>
    /// <param name="newItem"></param>
    public void AddItemByOrder(int orderId, DataItem newItem) {
        // A copy is stored, so the caller's object does not share state with the bag. newItem.pId
        // must lie in 1..16.
        item.Insert(orderId - 1, new DataItem(newItem));
        boardHasChanged[newItem.pId - 1] = true;
    }
    /// <summary>
    /// 按索引删除物品
    /// </summary>
    /// <param name="orderId"></param>
    public void RemoveItemByOrder(int orderId) {
        // The cell is read before the removal shifts the list.
        int pId = item[orderId - 1].pId;
        item.RemoveAt(orderId - 1);
        boardHasChanged[pId - 1] = true;
    }
    /// <summary>
    /// 无限读书中，统一减弱意志力
    /// </summary>
    public void FadeStealScroll() {
        // The scan runs backwards, so removing an item does not shift the indexes still to be
        // visited. Steal-rate scrolls lose five levels each, and those at level 0 or below are
        // removed.
        for (int i = item.Count; i >= 1; i--) {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_steal_rate)[0] > 0) {
                item[i - 1].FadeLevel(5);
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
                    RemoveItemByOrder(i);
                }
            }
        }
    }
    /// <summary>
    /// 无限读书中，统一减弱敌意
    /// </summary>
    public void FadeDropScroll() {
        // Same backward fade for drop-rate scrolls.
        for (int i = item.Count; i >= 1; i--) {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0] > 0) {
                item[i - 1].FadeLevel(5);
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), ""));
                    RemoveItemByOrder(i);
                }
            }
        }
    }
    /// <summary>
    /// 无限读书中，统一减弱隐匿度
    /// </summary>
    public void FadeHideScroll() {
        // Same backward fade for wait-time scrolls; LoadAbyssHeroSlot calls it once the first wait
        // has been computed.
        for (int i = item.Count; i >= 1; i--) {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0] > 0) {
                item[i - 1].FadeLevel(5);
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f),""));
                    RemoveItemByOrder(i);
                }
            }
        }
    }
    /// <summary>
    /// 无限读书中，统一减弱交易欲
    /// </summary>
    public void FadeTradeScroll() {
        // Same backward fade for shop-rate scrolls.
        for (int i = item.Count; i >= 1; i--) {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0] > 0) {
                item[i - 1].FadeLevel(5);
                int pid = item[i - 1].pId;

                boardHasChanged[pid - 1] = true;
                if (item[i - 1].lv <= 0) {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f),""));
                    RemoveItemByOrder(i);
                }
            }
        }
    }
    /// <summary>
    /// 无限局的传送机制，向上向下传
    /// 返回值：-1上1下，0为没有传送
    /// </summary>
    public int TryPort() {
        // Acts as the step to the next stage. The first portal item in list order whose roll
        // succeeds is used up and moves the stage; if none succeeds, the stage simply advances by
        // one.
        for (int i = 1; i <= item.Count; i++) {
            // An item that has both attributes only rolls for going up.
            if (item[i - 1].AttriTypeList.Contains(AttributeType.abyss_port_up)) {
                int rate = UnityEngine.Random.Range(1, 101);
                // The roll must be strictly below the chance, so a chance of 100 succeeds on 99 of
                // the 100 results.
                if (rate < item[i-1].GetValueByAttribute(AttributeType.abyss_port_up)[1]) {
                    int upNum = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up)[0];
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, 100f, 0f),""));
                    RemoveItemByOrder(i);
                    // Going up 3 from stage 10 gives 10-3+1=8. Results below 1 are clamped to
                    // stage 1, and a note about the stop is added.
                    int newStageId = currentAbyssStageId - upNum + 1;
                    string extraInfo = SentenceBank.pack.sentences["abyss_port_up"].ToString().Replace("$n",upNum.ToString()) + ",";
                    if (newStageId < 1) {
                        extraInfo += SentenceBank.pack.sentences["abyss_port_stop"].ToString().Replace("$m","1") + ",";
                        newStageId = 1;
                    }
                    extraInfo += SentenceBank.pack.sentences["abyss_port_scroll_used"].ToString().Replace("$m", "1");
                    currentAbyssStageId = newStageId;
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_port_happen"].ToString(), extraInfo));
                    return -1;
                    
                }
            } else if (item[i - 1].AttriTypeList.Contains(AttributeType.abyss_port_down)) {
                int rate = UnityEngine.Random.Range(1, 101);
                if (rate < item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down)[1]) {
                    int downNum = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down)[0];
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.pack.sentences["abyss_scroll_used_up"].ToString().Replace("$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, 100f, 0f), ""));
                    RemoveItemByOrder(i);
                    // The destination comes from NewPortStageId. If the jump is shorter than asked
                    // for, a stop message naming the destination is added.
                    int newStageId = MapDataAbyssStage.NewPortStageId(currentAbyssStageId, downNum);
                    string extraInfo = SentenceBank.pack.sentences["abyss_port_down"].ToString().Replace("$n", downNum.ToString()) + ",";
                    if (newStageId - currentAbyssStageId - 1 < downNum) {
                        extraInfo += SentenceBank.pack.sentences["abyss_port_stop"].ToString().Replace("$m", newStageId.ToString()) + ",";
                    }
                    extraInfo += SentenceBank.pack.sentences["abyss_port_scroll_used"].ToString().Replace("$m", "1");
                    currentAbyssStageId = newStageId;
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.pack.sentences["abyss_port_happen"].ToString(), extraInfo));
                    return 1;
                }
            }
        }
        // No portal fired, so the run moves on one stage and 0 is returned.
        currentAbyssStageId++;
        return 0;
    }
    /// <summary>
    /// 清除背包物件
    /// </summary>
    public void ClearAll() {
        // Resets items and bag values only; the redraw flags, the selection and errorId stay as
        // they are, unlike Init.
        item.Clear();
        bagLevel = 1;
        bagExp = 0;
        bagEnergy = 300;
    }
    /// <summary>
    /// 仅清除物品，不清除背包级别
    /// </summary>
    public void ClearAllItem() {
        item.Clear();
    }
    /// <summary>
    /// 背包是否已经满了
    /// </summary>
    public bool BagEnergyIsFull {
        get {
            // Exact equality with the current level's maximum.
            if (bagEnergy == MapDataLib.mdBag.maxEnergy[bagLevel - 1])
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// 对物件或者剧情的itemReal组合组集合进行判定
    /// 核心判定
    /// -1为背包级别判定，-2为背包经验判定，-3为背包体力判定，-4为背包空余格子判定，-6为解锁节点数判定
    /// 当lv传负数时，判定条件转为小于
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int HasItem(int id, int lv) {
        // For a positive id and a positive lv, returns the order id of the first item with that id
        // at level lv or higher. A negative lv asks for an item below -lv, and lv 0 never matches.
        if (id > 0) {
            // With a negative lv, having no item of that id at level 1 or above already satisfies
            // the condition, and 1 is returned as a plain true rather than an order id.
            if(lv<0 && HasItem(id, 1) == 0) {
                return 1;
            }
            for (int i = 1; i <= item.Count; i++) {
                if (lv > 0) {
                    if (item[i - 1].id == id && item[i - 1].lv >= lv) {
                        return i;
                    }
                } else if (lv < 0) {
                    if (item[i - 1].id == id && item[i - 1].lv < -lv) {
                        return i;
                    }
                }
            }
            return 0;
        } else if(id == -1) {
            if(lv >= 0) {
                if(bagLevel >= lv) {
                    return 1;
                } else {
                    return 0;
                }
            } else {
                if(bagLevel < -lv) {
                    return 1;
                } else {
                    return 0;
                }
            }
        } else if (id == -2) {
            if (lv >= 0) {
                if (bagExp >= lv) {
                    return 1;
                } else {
                    return 0;
                }
            } else {
                if (bagExp < -lv) {
                    return 1;
                } else {
                    return 0;
                }
            }
        } else if (id == -3) {
            if (lv >= 0) {
                if (bagEnergy >= lv) {
                    return 1;
                } else {
                    return 0;
                }
            } else {
                if (bagEnergy < -lv) {
                    return 1;
                } else {
                    return 0;
                }
            }
        } else if (id == -4) {
            if (lv >= 0) {
                if (GetBlankCount >= lv) {
                    return 1;
                } else {
                    return 0;
                }
            } else {
                if (GetBlankCount < -lv) {
                    return 1;
                } else {
                    return 0;
                }
            }
        } else if (id == -6) {
            if (lv >= 0) {
                if (GameSlot.UnlockCalcKnotCount >= lv) {
                    return 1;
                } else {
                    return 0;
                }
            } else {
                if (GameSlot.UnlockCalcKnotCount < -lv) {
                    return 1;
                } else {
                    return 0;
                }
            }
        } else {
            return 0;
        }
    }
    /// <summary>
    /// 专门用于按helpitem和条件集合判定先后不可逆的HasItem
    /// </summary>
    /// <param name="idList"></param>
    /// <param name="lvList"></param>
    /// <returns></returns>
    public int HasItemGroup(List<int> idList, List<int> lvList) {
        // Every pair must hold (AND). Only as many pairs as the shorter list are checked, and an
        // empty group counts as met.
        int count = Mathf.Min(idList.Count,lvList.Count);
        if (count == 0) {
            return 1;
        } else {
            for (int i = 1; i <= count; i++) {
                if (HasItem(idList[i - 1],lvList[i - 1]) == 0) {
                    return 0;
                }
            }
            return 1;
        }
    }
    /// <summary>
    /// The same AND check, with x as the id and y as the lv.
    /// </summary>
    public int HasItemGroup(List<Vector2Int> andList) {
        
        int count = andList.Count;
        if (count == 0) {
            return 1;
        } else {
            for (int i = 1; i <= count; i++) {
                if (HasItem(andList[i-1].x, andList[i-1].y) == 0) {
                    return 0;
                }
            }
            return 1;
        }
    }
    /// <summary>
    /// True when any inner AND group holds. An empty outer list counts as met, and so does any
    /// empty inner group.
    /// </summary>
    public int HasItemGroupByOr(List<List<int>> idOrList, List<List<int>> lvOrList) {
        int count = Mathf.Min(idOrList.Count, lvOrList.Count);
        if (count == 0) {
            return 1;
        } else {
            for (int i = 1; i <= count; i++) {
                if (HasItemGroup(idOrList[i - 1], lvOrList[i - 1]) > 0) {
                    return 1;
                }
            }
            return 0;
        }
    }
    /// <summary>
    /// The same OR check, over pair lists.
    /// </summary>
    public int HasItemGroupByOr(List<List<Vector2Int>> orList) {
        int count = orList.Count;
        if (count == 0) {
            return 1;
        } else {
            for (int i = 1; i <= count; i++) {
                if (HasItemGroup(orList[i - 1]) > 0) {
                    return 1;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// True when any group could still be met, as judged by HasProbToHasItemGroup. An empty list
    /// counts as possible.
    /// </summary>
    public bool HasProbToHasItemGroupByOr(List<List<int>> idOrList,List<List<int>> lvOrList) {
        int count = Mathf.Min(idOrList.Count, lvOrList.Count);
        if (count == 0) {
            return true;
        } else {
            for (int i = 1; i <= count; i++) {
                if (HasProbToHasItemGroup(idOrList[i-1], lvOrList[i-1])) {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// Ignores the required level: entries with a positive lv only need the id present at level 1
    /// or more, and entries with lv of zero or below are skipped. One missing entry makes the group
    /// impossible.
    /// </summary>
    public bool HasProbToHasItemGroup(List<int> idList,List<int> lvList) {
        int count = Mathf.Min(idList.Count, lvList.Count);
        if(count == 0) {
            return true;
        } else {
            for(int i = 1; i <= count; i++) {
                if (lvList[i - 1] > 0) {
                    if (HasItem(idList[i - 1], 1) == 0) {//这是烈性组合，组合中一个为0则后面都不判定了
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 根据position返回该位置的id
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetItemId(int position) {
        // Returns the id of the item in that cell, or 0 for an empty cell.
        for (int i = 1; i <= item.Count; i++) {
            if (position == item[i - 1].pId) {
                return item[i - 1].id;
            }
        }
        return 0;
    }
    /// <summary>
    /// 返回某position对应的索引号
    /// 输入物品栏的position
    /// 0代表未查到
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetItemOrderId(int position) {
        for(int i = 1; i <= item.Count; i++) {
            if (position == item[i-1].pId) {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// 在位置position即将插入物品时，合适的插入索引
    /// 这个插入索引等价为：小于position的卡片数量+1
    /// 用途：比如双击将位置和物品都放入背包，用这个方法将其插入合适的位置
    /// 不应条件判定能否插入position位置，来方便移动物品。
    /// 所以比如position位置有物品时也运行，但返回值必须为0
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public int GetInsertOrderId(int position) {
        // Counts the items on cells below the target. With cells 2, 5 and 9 filled, cell 7 gives
        // order 3, and an empty bag gives 1. An occupied target returns 0. The list must already
        // be sorted by cell.
        if (GetItemOrderId(position) == 0) {
            for(int i = 1; i <= item.Count; i++) {
                if(position < item[i - 1].pId) {
                    return i;
                }
            }
            return item.Count + 1;
        } else {
            return 0;
        }
    }

    /// <summary>
    /// 寻找背包内有没有目标物品，如有，返回物品的等级
    /// 没有则返回0
    /// </summary>
    /// <param name="theItemId"></param>
    /// <returns></returns>
    public int GetItemMaxLv(int theItemId) {
        // Returns the highest level among items with this id, or 0 when there is none.
        int targetLv = 0;
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].id == theItemId) {
                if (item[i-1].lv>targetLv) {
                    targetLv = item[i - 1].lv;
                }
            }
        }
        return targetLv;
    }

    /// <summary>
    /// 寻找当前某种装备的最大等级与对应orderid
    /// 在物品索引id中寻找，一中寻找当前装备部位最优id
    /// 目前只用于AI换装
    /// </summary>
    /// <param name="equipPosition"></param>
    /// <param name="heroId"></param>
    public int GetBestEquipOrderId(int equipPosition, int heroId) {
        int bestOrderId = 0;
        int currentLv = 0;
        int weaponType = 0;
        float weaponPower = 100;
        //由n身上穿着的该级别衣服开始
        if (hero.ExistEquip(equipPosition)) {
            if (equipPosition == 1) {//要服气武器
                weaponType = hero.equip[equipPosition - 1].WeaponTypeInt;
                weaponPower = hero.WeaponPowerList[weaponType - 1];
                currentLv = Mathf.RoundToInt(hero.equip[equipPosition - 1].lv * weaponPower * 0.01f);
            } else {
                currentLv = hero.equip[equipPosition - 1].lv;
            }
        }
        for (int i = 1; i <= item.Count; i++) {
            // Only items for this slot are considered. Weapons the hero cannot use (power 1 or
            // below) are skipped, and a candidate must strictly beat the best so far. 0 means
            // nothing beats what is worn.
            if (item[i - 1].EquipTypeInt == equipPosition) {
                int tempLv = item[i - 1].lv;
                if (equipPosition == 1) {
                    int tempWeaponType = item[i - 1].WeaponTypeInt;
                    weaponPower = hero.WeaponPowerList[tempWeaponType - 1];
                    if (weaponPower <= 1f) {//武器无法装备
                        continue;
                    } else {
                        tempLv = Mathf.RoundToInt(tempLv * weaponPower * 0.01f);
                    }
                }
                if (tempLv > currentLv) {
                    bestOrderId = i;
                    currentLv = tempLv;
                }
            }
        }
        return bestOrderId;
    }

    public int GetProgressLeft(int i) {
        // Experience still needed for the next level: a need of 50 with 32 already gained leaves
        // 18.
        int lv = item[i - 1].lv;
        int expNeed = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
        int progress = item[i - 1].exp;
        return expNeed - progress;
    }
    /// <summary>
    /// 背包中所有不正则物品的演化力量。
    /// 演化物品的泡敌人， 非演化物品的泡主角！通过源头数值正负来定。
    /// </summary>
    public int GetTotalForgeAtkPlus() {
        // Adds up the forgeAtk values of all items, keeping each item's sign.
        int forgePlus = 0;
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.forgeAtk)) {
                forgePlus += item[i - 1].GetValueByAttribute(AttributeType.forgeAtk)[0];
            }
        }
        return forgePlus;
    }
    /// <summary>
    /// 无尽里的自动演化增益值
    /// </summary>
    /// <param name="autoOrder"></param>
    /// <returns></returns>
    public int GetTotalAutoForge(int autoOrder) {
        int autoPlus = 0;
        // Order 1 reads autoAtk and 2 reads autoAtk2; any other value sums the AttributeType.other
        // attribute.
        AttributeType autoType = AttributeType.other;
        if (autoOrder == 1) {
            autoType = AttributeType.autoAtk;
        } else if (autoOrder == 2) {
            autoType = AttributeType.autoAtk2;
        }
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(autoType)) {
                autoPlus += item[i - 1].GetValueByAttribute(autoType)[0];
            }
        }
        return autoPlus;
    }
    /// <summary>
    /// 无尽里，献祭体力系数，无类型
    /// </summary>
    /// <returns></returns>
    public int GetTotalEnergyRecoverPlus() {
        // Adds up energyPct over all items.
        int plus = 0;
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.energyPct)) {
                plus += item[i - 1].GetValueByAttribute(AttributeType.energyPct)[0];
            }
        }
        return plus;
    }
    /// <summary>
    /// 无尽里，削减献祭经验，无类型
    /// </summary>
    /// <returns></returns>
    public int GetTotalDissolveGetPlus() {
        // Adds up dissolvePct over all items; the two dissolve conversions below read it as a
        // per-mille bonus.
        int plus = 0;
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.dissolvePct)) {
                plus += item[i - 1].GetValueByAttribute(AttributeType.dissolvePct)[0];
            }
        }
        return plus;
    }

    /// <summary>
    /// 根据当前道具栏里面的道具，返回当前某个道具在献祭时会为玩家带来的演化力
    /// 因为献祭时的演化力基于道具类型而不同，所以可以放在一起算演化力，
    /// 可以本身放在DataBag类里计算，
    /// 也可以发给游戏功能库COAbyss计算,在COAbyss中计算时当前道具需要先减一个道具。
    /// </summary>
    /// <param name="forgeAtk"></param>
    /// <returns></returns>
    public int GetForgeAtkAfterDissolvePlus(int forgeAtk, int orderId) {
        // Positive values come back unchanged. The rest works on GameSlot.dataBag and its item at
        // orderId, not necessarily on this instance.
        if (forgeAtk > 0) {
            return forgeAtk;//正的不处理，比如药品猫薄荷债的情况
        }
        int itemLv = GameSlot.dataBag.item[orderId - 1].lv;
        int itemExp = GameSlot.dataBag.item[orderId - 1].exp;
        int dissolveGetPlus = GameSlot.dataBag.GetTotalDissolveGetPlus();
        // The magnitude grows by plus/1000 and is rounded at random by its fraction. -7 with a
        // plus of 250 gives 8.75, which becomes 9 about three times in four and 8 otherwise.
        float convertForgeAtk = -forgeAtk * (1 + dissolveGetPlus * 0.001f);
        int floorForgeAtk = Mathf.FloorToInt(convertForgeAtk);
        float randomFactor = UnityEngine.Random.Range(0f, 1f);
        int forgeOperate = 0;
        if (randomFactor <= convertForgeAtk - floorForgeAtk) {
            forgeOperate = floorForgeAtk + 1;
        } else {
            forgeOperate = floorForgeAtk;
        }
        int itemForge = 0;
        // The result cannot exceed everything the item has gained: 5 plus its experience at level
        // 1, or 5 plus the sum of needs up to the level below, plus experience.
        if (itemLv == 1) {
            itemForge = 5 + itemExp;
        } else {
            itemForge = 5 + MapDataLib.mdItemLib.expNeedSum[itemLv - 2] + itemExp;
        }
        return -Mathf.Min(itemForge, forgeOperate);
    }
    /// <summary>
    /// 背包整体的经验加成
    /// </summary>
    /// <returns></returns>
    public int GetTotalExpBonus() {
        // Adds up ExpPct over all items.
        int plus = 0;
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.ExpPct)) {
                plus += item[i - 1].GetValueByAttribute(AttributeType.ExpPct)[0];
            }
        }
        return plus;
    }
    /// <summary>
    /// 返回包里的药剂List，内容是药剂生成的等级
    /// </summary>
    /// <returns></returns>
    public List<int> GetTotalPotionGenerateLv() {
        // One entry per item with generatePotion, holding element 0 of its values, in list order.
        List<int> potionGenerateLv = new List<int>();
        for (int i = 1; i <= item.Count; i++) {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.generatePotion)) {
                potionGenerateLv.Add(item[i - 1].GetValueByAttribute(AttributeType.generatePotion)[0]);
            }
        }
        return potionGenerateLv;
    }
    /// <summary>
    /// 获取第一个空位置
    /// </summary>
    /// <returns></returns>
    public int GetFirstEmptyPosition() {
        // The lowest free cell from 1 to 16, or 0 when all are used.
        for (int i = 1; i <= 16; i++) {
            if (GetItemOrderId(i) == 0) {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// 寻找背包中第一个非投掷物的pId
    /// 用于无尽里跳过投掷物片段
    /// </summary>
    /// <returns></returns>
    public int FirstUnattackPid {
        get {
            for (int i = 1; i <= item.Count; i++) {
                // Returns the cell of the first item without attack_unit_atk_value. If all have
                // it, the first item's cell is returned, which needs a non-empty bag.
                if (!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value)) {
                    return item[i - 1].pId;
                }
            }
            return item[0].pId;
        }
    }
    /// <summary>
    /// 找到目标物品的pid
    /// 没找到则返回0
    /// </summary>
    /// <param name="targetId"></param>
    /// <returns></returns>
    public int GetTargetAttackPid(int targetId) {
        for (int i = 1; i <= item.Count; i++) {
            // The cell of the first item with this id, or 0 when there is none.
            if(item[i - 1].id == targetId) {
                return item[i - 1].pId;
            }
        }
        return 0;
    }
    /// <summary>
    /// 第一个非投掷物片段
    /// </summary>
    public int FirstUnattackOrderId {
        get {
            for (int i = 1; i <= item.Count; i++) {
                // The first order id without attack_unit_atk_value, falling back to 1.
                if (!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value)) {
                    return i;
                }
            }
            return 1;
        }
    }
    /// <summary>
    /// 和FirstUnattackOrderId反过来
    /// 输出最后一格能量实体
    /// </summary>
    public int FirstUnliveOrderId {
        get {
            // Scans from the end and returns the id field of the last item whose IsLive is 0, or 1
            // when none is found.
            for (int i = item.Count; i >= 1; i--) {
                if (item[i - 1].IsLive == 0) {
                    return item[i - 1].id;
                }
            }
            return 1;
        }
    }
    /// <summary>
    /// 背包空白格数量
    /// </summary>
    /// <returns></returns>
    public int GetBlankCount {
        // Items never exceed 16, so this runs from 16 down to 0.
        get { return 16 - item.Count; }
    }
    /// <summary>
    /// 返回目前背包内等级最低物品的position
    /// 用于环保扬尘
    /// </summary>
    /// <returns></returns>
    public int GetLeastLevelId() {
        // The cell of the lowest-level item. Ties keep the earliest in list order, and an empty
        // bag gives 0.
        if (item.Count == 0) {
            return 0;
        } else {
            int leastId = 1;
            for (int i = 2; i <= item.Count; i++) {
                if (item[i - 1].lv < item[leastId - 1].lv) {
                    leastId = i;
                }
            }
            return item[leastId - 1].pId;
        }
    }
    /// <summary>
    /// 获取药剂数量
    /// </summary>
    /// <returns></returns>
    public int GetPotionCount() {
        int num = 0;
        for (int i = 1; i <= item.Count; i++) {
            // Counts items whose id is 10, the same id GetFeedPotionGroup looks for.
            if (item[i - 1].id == 10) {
                num++;
            }
        }
        return num;
    }
    /// <summary>
    /// 返回献祭值
    /// </summary>
    /// <param name="j"></param>
    /// <returns></returns>
    public int ValueOfCombine(int j) {
        // The value starts at half the starting need and adds all experience the item has built
        // up. It is then scaled by combineProgressUsePct and by (1000+dissolve bonus)/1000 and
        // rounded.
        int progress = Mathf.RoundToInt(MapDataLib.mdItemLib.startExpNeed * 0.5f);
        int itemLv = item[j - 1].lv;
        int itemExp = item[j - 1].exp;
        if (itemLv <= 1) {
            progress += itemExp;
        } else {
            progress += MapDataLib.mdItemLib.expNeedSum[itemLv - 2] + itemExp;
        }
        progress = Mathf.RoundToInt(progress * MapDataLib.mdItemLib.combineProgressUsePct * (1000 + GameSlot.dataBag.GetTotalDissolveGetPlus()) / 1000f);
        return progress;
    }
    /// <summary>
    /// 用于日本果冻的献祭，寻找等级最低可获得药剂值
    /// 如果没有可能够升级的药剂，就只返回pid为零的方案
    /// </summary>
    /// <returns></returns>
    public Vector2Int GetFeedPotionGroup() {
        if (GetPotionCount() > 0) {
            // Tries each target item in list order against each id-10 item other than itself. It
            // returns the first pair as (target cell, potion cell) once the potion's value would
            // push the target strictly past its level need.
            for (int i = 1; i <= item.Count; i++) {
                for (int j = 1; j <= item.Count; j++) {
                    if (i != j) {
                        if (item[j - 1].id == 10) {//找药剂
                            int itemLv = item[i - 1].lv;
                            int needValue = MapDataLib.mdItemLib.GetExpNeedByLv(itemLv);
                            int value = ValueOfCombine(j);
                            if (item[i - 1].exp + value > needValue) {
                                return new Vector2Int(item[i - 1].pId, item[j - 1].pId);
                            }
                        }

                    }
                }
            }
            // (0, 0) means no pairing reaches a level.
            return new Vector2Int(0, 0);
        } else {
            return new Vector2Int(0, 0);
        }
    }
    /// <summary>
    /// 向背包中放入一个物品
    /// 用于编辑器中的测试存档，方便摆放。
    /// 成功则返回position，失败返回0.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <param name="exp"></param>
    public int AddNewItem(int id, int lv, int exp = 0) {
        // A full bag returns 0. Otherwise the item goes into the lowest free cell at its sorted
        // place in the list.
        if (item.Count < 16) {
            int emptyPosition = GetFirstEmptyPosition();
            int orderId = GetInsertOrderId(emptyPosition);
            AddItemByOrder(orderId, new DataItem(id, lv, exp, emptyPosition));
            // In endless mode the basic values are refreshed so the display shows the new item.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);
            }
            return emptyPosition;
        } else {
            return 0;
        }
    }
    /// <summary>
    /// 伤害下限为攻击的20%
    /// </summary>
    /// <param name="atk"></param>
    /// <param name="def"></param>
    /// <returns></returns>
    public static int RealDamage(int atk, int def) {
        // Positive attacks do at least a fifth of their value (and at least 1) whatever the
        // defence: 50 against 45 gives 10, and 3 against 10 gives 1. Zero or negative attack
        // values pass through unchanged.
        if (atk > 0) {
            int minDamage = Mathf.Max(1, Mathf.RoundToInt(atk * 0.2f));
            return Mathf.Max(atk - def, minDamage);
        } else {
            return atk;
        }
    }
}
